/*
 * Gives the search-options panel Select All and Clear All buttons, which tick or untick every
 * CheckBox found anywhere in the control's visual tree.
 */
namespace BelveNex.SMC.GUI
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    
    public partial class SearchOptionsUC
    : UserControl
    {
        public SearchOptionsUC()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Walks the visual tree depth first. Each matching child is yielded before its own
        /// descendants, and the walk also reaches children whose type does not match. A null root
        /// yields nothing.
        /// </summary>
        private static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Every CheckBox under this control is affected, whatever option it stands for.
            foreach (var item in FindVisualChildren<CheckBox>(this))
            {
                item.IsChecked = true;
            }
        }

        private void ClearAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in FindVisualChildren<CheckBox>(this))
            {
                item.IsChecked = false;
            }
        }
    }
}
