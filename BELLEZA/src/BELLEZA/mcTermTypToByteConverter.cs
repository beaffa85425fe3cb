using System;
using System.Windows.Data;
using System.Globalization;

namespace BELLEZA
{
    public class cTermTypToByteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            eTermTypes ldr = (eTermTypes)System.Convert.ToByte(value);
            return ldr;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            eTermTypes ldr = (eTermTypes)value;
            return (byte)ldr;
        }
    }
}
