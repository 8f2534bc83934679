/*
 * Hosts a search result item whose details toggle when clicked, and supplies comparers that sort
 * search result view models by name, type text or modification date. Each comparer casts both
 * arguments to ObjectSearchResultViewModel, so it only works on lists of those. Each descending
 * variant swaps the arguments of its ascending twin.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Windows.Controls.Primitives;

namespace BelveNex.SMC.GUI
{
    public partial class ObjectSearchResultUC : UserControl
    {
        public ObjectSearchResultUC()
        {
            InitializeComponent();
        }
        private void ToggleDetails_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; negation turns true and false into each other and
            // leaves null as null.
            tglDetails.IsChecked = !tglDetails.IsChecked;
        }
    }

    public class SortByNameAsc : IComparer
    {
        public int Compare(object x, object y)
        {
            ObjectSearchResultViewModel _x = (ObjectSearchResultViewModel)x;
            ObjectSearchResultViewModel _y = (ObjectSearchResultViewModel)y;
            // String.CompareTo compares using the current culture, so the order can differ between
            // cultures.
            return _x.ObjectInfo.Name.CompareTo(_y.ObjectInfo.Name);
        }
    }

    public class SortByNameDesc : IComparer
    {
        public int Compare(object x, object y)
        {
            ObjectSearchResultViewModel _x = (ObjectSearchResultViewModel)x;
            ObjectSearchResultViewModel _y = (ObjectSearchResultViewModel)y;
            // Swapping _y and _x reverses the ascending result, while equal names still compare as
            // 0.
            return _y.ObjectInfo.Name.CompareTo(_x.ObjectInfo.Name);
        }
    }

    public class SortByTypeAsc : IComparer
    {
        public int Compare(object x, object y)
        {
            ObjectSearchResultViewModel _x = (ObjectSearchResultViewModel)x;
            ObjectSearchResultViewModel _y = (ObjectSearchResultViewModel)y;
            // Types are compared by their ToString text, so the order is alphabetical by that text
            // rather than by any underlying value.
            return _x.ObjectInfo.Type.ToString().CompareTo(_y.ObjectInfo.Type.ToString());
        }
    }

    public class SortByTypeDesc : IComparer
    {
        public int Compare(object x, object y)
        {
            ObjectSearchResultViewModel _x = (ObjectSearchResultViewModel)x;
            ObjectSearchResultViewModel _y = (ObjectSearchResultViewModel)y;
            return _y.ObjectInfo.Type.ToString().CompareTo(_x.ObjectInfo.Type.ToString());
        }
    }

    public class SortByDateAsc : IComparer
    {
        public int Compare(object x, object y)
        {
            ObjectSearchResultViewModel _x = (ObjectSearchResultViewModel)x;
            ObjectSearchResultViewModel _y = (ObjectSearchResultViewModel)y;
            return _x.ObjectInfo.ModifiedOn.CompareTo(_y.ObjectInfo.ModifiedOn);
        }
    }

    public class SortByDateDesc : IComparer
    {
        public int Compare(object x, object y)
        {
            ObjectSearchResultViewModel _x = (ObjectSearchResultViewModel)x;
            ObjectSearchResultViewModel _y = (ObjectSearchResultViewModel)y;
            return _y.ObjectInfo.ModifiedOn.CompareTo(_x.ObjectInfo.ModifiedOn);
        }
    }
}
