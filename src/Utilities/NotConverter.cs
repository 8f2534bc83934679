/*
 * Inverts a boolean for WPF bindings, in both directions.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Globalization;

namespace BelveNex.SMC.GUI.Utilities
{
    [ValueConversion(typeof(bool), typeof(bool))]
    public class NotConverter : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing throws InvalidCastException for a non-boolean value and
            // NullReferenceException for null.
            return !(bool)value;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Negating again restores the source value.
            return !(bool)value;
        }
    }
}
