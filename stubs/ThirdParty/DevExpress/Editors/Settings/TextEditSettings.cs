// Stand-in for DevExpress.Xpf.Editors.Settings.TextEditSettings: how a grid column turns its values
// into display text, by a format string or by a converter.
using System.Windows.Data;

namespace DevExpress.Xpf.Editors.Settings
{
    public class TextEditSettings
    {
        /// <summary>
        /// A .NET format string for the value, e.g. "G" for a general date and time.
        /// </summary>
        public string DisplayFormat { get; set; }

        /// <summary>
        /// Turns the value into its display text; it wins over DisplayFormat.
        /// </summary>
        public IValueConverter DisplayTextConverter { get; set; }
    }
}
