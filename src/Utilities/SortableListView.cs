using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace BelveNex.SMC.GUI.Utilities
{
    /// <summary>
    /// A ListView whose rows are sorted by clicking a column header: the first click sorts that
    /// column ascending, the next click on the same column descending. The column's
    /// SortPropertyName (for a SortableGridViewColumn) or the path of its DisplayMemberBinding
    /// names the property. Columns with neither are not sortable.
    /// </summary>
    public class SortableListView : ListView
    {
        private string m_LastSortProperty;
        private ListSortDirection m_LastSortDirection = ListSortDirection.Ascending;

        public SortableListView()
        {
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(ColumnHeader_Click));
        }

        private void ColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // Buttons inside a header (such as a filter button) raise Click too; only a click on
            // the header itself sorts.
            GridViewColumnHeader header = e.OriginalSource as GridViewColumnHeader;
            if (header == null || header.Column == null || header.Role == GridViewColumnHeaderRole.Padding)
                return;

            string property = GetSortPropertyName(header.Column);
            if (string.IsNullOrEmpty(property))
                return;

            ListSortDirection direction = ListSortDirection.Ascending;
            if (property == m_LastSortProperty && m_LastSortDirection == ListSortDirection.Ascending)
                direction = ListSortDirection.Descending;

            Items.SortDescriptions.Clear();
            Items.SortDescriptions.Add(new SortDescription(property, direction));

            m_LastSortProperty = property;
            m_LastSortDirection = direction;
        }

        private static string GetSortPropertyName(GridViewColumn column)
        {
            SortableGridViewColumn sortableColumn = column as SortableGridViewColumn;
            if (sortableColumn != null && !string.IsNullOrEmpty(sortableColumn.SortPropertyName))
                return sortableColumn.SortPropertyName;

            Binding binding = column.DisplayMemberBinding as Binding;
            if (binding != null && binding.Path != null)
                return binding.Path.Path;

            return null;
        }
    }
}
