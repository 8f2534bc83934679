/*
 * Gives WPF multi-bindings the distance between their first two bound doubles, always as a
 * non-negative number.
 */
using System;
using System.Windows.Data;

namespace BelveNex.SMC.GUI.Utilities
{
    [ValueConversion(typeof(Double[]), typeof(Double))]
    public class SubtractConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                Double v1 = (Double)values[0];
                Double v2 = (Double)values[1];

                // Taking the smaller value from the larger gives the absolute difference: inputs 3
                // and 10 yield 7 in either order.
                if (v1 < v2)
                {
                    return v2 - v1;
                }
                else
                {
                    return v1 - v2;
                }
            }
            catch (Exception)
            {
                // Any failure yields 0 rather than an exception. This covers fewer than two
                // values, a null, or an entry that is not a boxed double, such as a boxed int or
                // DependencyProperty.UnsetValue.
                return 0d;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
                                    System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
