/*
 * Shows a tblZeitschemas ID as its Bezeichnung from the shared master data, or the bare ID if no
 * row matches; 0 or null gives an empty string.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Globalization;

namespace BELLEZA
{
    public class cZeitschemaConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int lvID = System.Convert.ToInt32(value);

            if (lvID != 0)
            {
                // SingleOrDefault throws on duplicate IDs, and gv.Stammdaten must already be
                // loaded.
                var ldrZSchema = gv.Stammdaten.tblZeitschemas.SingleOrDefault(x => x.ID == lvID);
                if (ldrZSchema != null)
                    return ldrZSchema.Bezeichnung;
                else
                    return lvID.ToString();


            }
            else
                return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
