using System;
using System.Globalization;
using System.Windows.Data;

namespace BelveNex.SMC.GUI.Utilities
{
    /// <summary>
    /// Shows a TimeSpan as hours, minutes and seconds (h:mm:ss), with the days counted into the
    /// hours, so 1 day 2 h 5 min 9 s shows as 26:05:09. A negative span gets a leading minus, and
    /// a value that is no TimeSpan shows as its own text.
    /// </summary>
    [ValueConversion(typeof(TimeSpan), typeof(string))]
    public class DurationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TimeSpan))
                return value == null ? string.Empty : value.ToString();

            TimeSpan duration = (TimeSpan)value;
            string sign = duration < TimeSpan.Zero ? "-" : string.Empty;
            duration = duration.Duration();
            return string.Format(culture, "{0}{1}:{2:00}:{3:00}", sign, (long)duration.TotalHours, duration.Minutes, duration.Seconds);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
