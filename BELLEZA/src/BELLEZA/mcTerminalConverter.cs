/*
 * Shows a terminal ID as text from the shared master data: its Bez, else its COM_IP, else the bare
 * ID; 0 gives an empty string.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Linq;

namespace BELLEZA
{
    public class cTerminalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value converts to 0, so it also shows as empty.
            int lvID = System.Convert.ToInt32(value);

            if (lvID != 0)
            {
                // gv.Stammdaten must already be loaded, and SingleOrDefault throws if two rows
                // share the ID.
                var ldr = gv.Stammdaten.tblTerminals.SingleOrDefault(x => x.ID == lvID);
                if (ldr != null)
                {
                    if (!ldr.IsBezNull())
                        return ldr.Bez;
                    else
                        return ldr.COM_IP;
                }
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
