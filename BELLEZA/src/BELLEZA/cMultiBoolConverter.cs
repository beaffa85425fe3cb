using System;
using System.Windows.Data;
using System.Windows;

namespace BELLEZA
{
    /// <summary>
    /// This multi value converters transforms bool values to bool values. True is only returned if all source values evaluate to true.
    /// ConvertBack returns null.
    /// </summary>
    public class cMultiBoolConverter : IMultiValueConverter
    {
        /// <summary>
        /// A null entry counts as false, and an empty array yields true. A value that is not
        /// IConvertible, such as DependencyProperty.UnsetValue, makes ToBoolean throw.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            foreach (object lvObj in value)
                if (!System.Convert.ToBoolean(lvObj))
                    return false;

            return true;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
