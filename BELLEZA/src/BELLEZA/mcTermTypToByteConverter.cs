/*
 * Maps a stored byte to eTermTypes for display and the enum back to a byte on write.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace BELLEZA
{
    public class cTermTypToByteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToByte throws for numbers outside 0 to 255.
            return (eTermTypes)System.Convert.ToByte(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (byte)(eTermTypes)value;
        }
    }
}
