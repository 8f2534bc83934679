/*
 * Turns a TriggerType value into its localized field name for display in a binding; any value that
 * fails the cast or lookup becomes an empty string, and converting back always throws.
 */
using System;
using System.Windows.Data;
using BelveNex.Constructs.v11;

namespace BelveNex.SMC.GUI.Utilities
{
	/// <summary>
	/// Converts the contents of a text block to the "TriggerType" field name in 
	/// <see cref="BelveNex.Constructs.v11.Trigger"/>.
	/// </summary>
	[ValueConversion(typeof(TriggerType), typeof(string))]
    class TriggerNameConverter : IValueConverter
    {
        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                TriggerType trigger = (TriggerType)value;
                return BelveNex.Resources.SMC.LocalizedEnumConverter.GetLocalizedFieldName(trigger);
            }
            catch
            {
                // Catches everything, so a null or non-TriggerType value shows as blank text
                // instead of failing the binding.
                return string.Empty;
            }
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Text cannot be mapped back to a trigger, so only one-way bindings can use this
            // converter.
            throw new NotImplementedException("No conversion for text to text block");
        }
        #endregion
    }
}
