using System.Windows;
using System.Windows.Controls;

namespace BelveNex.SMC.GUI.Utilities
{
    /// <summary>
    /// A GridView column that names the item property its header sorts and filters on.
    /// </summary>
    public class SortableGridViewColumn : GridViewColumn
    {
        public static readonly DependencyProperty SortPropertyNameProperty = DependencyProperty.Register("SortPropertyName", typeof(string), typeof(SortableGridViewColumn), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// The name of a public property of the list's items.
        /// </summary>
        public string SortPropertyName
        {
            get { return (string)GetValue(SortPropertyNameProperty); }
            set { SetValue(SortPropertyNameProperty, value); }
        }
    }
}
