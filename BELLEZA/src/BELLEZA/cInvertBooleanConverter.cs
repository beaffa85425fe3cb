/*
 * WPF converter that negates a bool both ways, so a binding shows and stores the opposite value.
 */
using System;
using System.Windows.Data;

namespace BELLEZA
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class InvertBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Casting throws if the bound value is null or not a bool.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
