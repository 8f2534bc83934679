// Stand-in for DevExpress.Xpf.Grid.TableView: shows its GridControl's rows in a WPF DataGrid, with a
// group panel above it, and lays them out on printed pages for a PrintableControlLink.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DevExpress.Data;
using DevExpress.Xpf.Printing;

namespace DevExpress.Xpf.Grid
{
    public class TableView : FrameworkElement, IPrintableControl
    {
        private const double PrintRowHeight = 20;
        private const double PrintGroupIndent = 12;

        private readonly DockPanel root = new DockPanel();
        private readonly WrapPanel groupPanel = new WrapPanel();
        private readonly DataGrid dataGrid = new DataGrid();
        private readonly Dictionary<GridColumn, DataGridColumn> shownColumns = new Dictionary<GridColumn, DataGridColumn>();
        private bool allowEditing = true;
        private bool showGroupPanel = true;
        private bool autoWidth;
        private GridControl owner;

        public TableView()
        {
            dataGrid.AutoGenerateColumns = false;
            dataGrid.CanUserAddRows = false;
            dataGrid.CanUserDeleteRows = false;
            dataGrid.SelectionMode = DataGridSelectionMode.Single;
            dataGrid.HeadersVisibility = DataGridHeadersVisibility.Column;
            dataGrid.IsReadOnly = !allowEditing;
            VirtualizingPanel.SetIsVirtualizingWhenGrouping(dataGrid, true);
            dataGrid.GroupStyle.Add(CreateGroupStyle());
            dataGrid.Sorting += DataGrid_Sorting;
            dataGrid.BeginningEdit += DataGrid_BeginningEdit;
            dataGrid.ColumnDisplayIndexChanged += (sender, e) => ReadColumnLayout();

            groupPanel.Margin = new Thickness(2);
            DockPanel.SetDock(groupPanel, Dock.Top);
            root.Children.Add(groupPanel);
            root.Children.Add(dataGrid);
            AddLogicalChild(root);
            AddVisualChild(root);
        }

        public bool AllowEditing
        {
            get
            {
                return allowEditing;
            }
            set
            {
                allowEditing = value;
                dataGrid.IsReadOnly = !value;
            }
        }

        public bool ShowGroupPanel
        {
            get
            {
                return showGroupPanel;
            }
            set
            {
                showGroupPanel = value;
                UpdateGroupPanel();
            }
        }

        /// <summary>
        /// Whether the columns share the view's width instead of sizing to their content.
        /// </summary>
        public bool AutoWidth
        {
            get
            {
                return autoWidth;
            }
            set
            {
                autoWidth = value;
                RebuildColumns(true);
            }
        }

        /// <summary>
        /// Whether printed columns are scaled to the page's width; otherwise they keep their width
        /// and the columns that do not fit go on further pages.
        /// </summary>
        public bool PrintAutoWidth { get; set; }

        internal GridControl Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
                RebuildColumns(false);
                OnItemsChanged();
            }
        }

        internal object FocusedRow
        {
            get { return dataGrid.CurrentItem ?? dataGrid.SelectedItem; }
        }

        internal void OnItemsChanged()
        {
            dataGrid.ItemsSource = owner == null ? null : owner.Items;
            OnDataOrderChanged();
        }

        internal void OnDataOrderChanged()
        {
            foreach (KeyValuePair<GridColumn, DataGridColumn> pair in shownColumns)
            {
                pair.Value.SortDirection = pair.Key.SortDirection;
            }
            UpdateGroupPanel();
        }

        internal void OnColumnVisibleChanged(GridColumn column)
        {
            DataGridColumn shown;
            if (shownColumns.TryGetValue(column, out shown))
            {
                shown.Visibility = column.Visible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Keeps the shown order and the widths the user gave in the columns.
        /// </summary>
        internal void ReadColumnLayout()
        {
            foreach (KeyValuePair<GridColumn, DataGridColumn> pair in shownColumns)
            {
                pair.Key.VisibleIndex = pair.Value.DisplayIndex;
                if (pair.Value.Width.IsAbsolute)
                {
                    pair.Key.Width = pair.Value.Width.Value;
                }
            }
        }

        /// <summary>
        /// Shows the grid's columns anew, in their VisibleIndex order (first reading the current
        /// order and widths when keepShownLayout is set).
        /// </summary>
        internal void RebuildColumns(bool keepShownLayout)
        {
            if (keepShownLayout)
            {
                ReadColumnLayout();
            }
            shownColumns.Clear();
            dataGrid.Columns.Clear();
            if (owner != null)
            {
                IEnumerable<GridColumn> ordered = owner.Columns
                    .Select((column, index) => new { column, index })
                    .OrderBy(x => x.column.VisibleIndex < 0 ? int.MaxValue : x.column.VisibleIndex)
                    .ThenBy(x => x.index)
                    .Select(x => x.column)
                    .ToList();
                foreach (GridColumn column in ordered)
                {
                    DataGridColumn shown = CreateColumn(column);
                    shownColumns.Add(column, shown);
                    dataGrid.Columns.Add(shown);
                }
                ReadColumnLayout();
            }
            OnDataOrderChanged();
        }

        IList<FrameworkElement> IPrintableControl.CreatePrintPages(Size area)
        {
            List<GridColumn> columns = owner == null ? new List<GridColumn>() : owner.Columns
                .Where(c => c.Visible)
                .OrderBy(c => shownColumns.ContainsKey(c) ? shownColumns[c].DisplayIndex : int.MaxValue)
                .ToList();
            List<double> widths = columns.Select(c => PrintWidth(c)).ToList();

            // Bands of columns that fit across a page: one band scaled to the page when
            // PrintAutoWidth is set, otherwise as many bands as the widths need.
            List<List<int>> bands = new List<List<int>>();
            if (PrintAutoWidth)
            {
                double total = widths.Sum();
                if (total > 0)
                {
                    widths = widths.Select(w => w * area.Width / total).ToList();
                }
                bands.Add(Enumerable.Range(0, columns.Count).ToList());
            }
            else
            {
                double used = 0;
                for (int i = 0; i < columns.Count; i++)
                {
                    if (bands.Count == 0 || (used > 0 && used + widths[i] > area.Width))
                    {
                        bands.Add(new List<int>());
                        used = 0;
                    }
                    bands[bands.Count - 1].Add(i);
                    used += widths[i];
                }
                if (bands.Count == 0)
                {
                    bands.Add(new List<int>());
                }
            }

            List<PrintLine> lines = new List<PrintLine>();
            if (owner != null && owner.Items != null)
            {
                IEnumerable top = owner.Items.Groups != null ? (IEnumerable)owner.Items.Groups : owner.Items;
                AddPrintLines(top, 0, owner.GroupColumns, lines);
            }

            int rowsPerPage = Math.Max(1, (int)((area.Height - PrintRowHeight) / PrintRowHeight));
            List<FrameworkElement> pages = new List<FrameworkElement>();
            foreach (List<int> band in bands)
            {
                int start = 0;
                do
                {
                    pages.Add(CreatePrintPage(area, columns, widths, band, lines, start, rowsPerPage));
                    start += rowsPerPage;
                }
                while (start < lines.Count);
            }
            return pages;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override IEnumerator LogicalChildren
        {
            get { return new object[] { root }.GetEnumerator(); }
        }

        protected override Visual GetVisualChild(int index)
        {
            return root;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            root.Measure(availableSize);
            return root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            root.Arrange(new Rect(finalSize));
            return finalSize;
        }

        private DataGridColumn CreateColumn(GridColumn column)
        {
            DataGridColumn shown;
            if (column.CellTemplate != null)
            {
                // The column's template gets a cell object whose Value is the row's field.
                FrameworkElementFactory cell = new FrameworkElementFactory(typeof(ContentPresenter));
                // Templated cells get only Value as their DataContext in this stub, unlike the
                // DevExpress grid, whose cell data also carries the row and the column.
                cell.SetBinding(ContentPresenter.ContentProperty, new Binding { Converter = new CellConverter(column) });
                cell.SetValue(ContentPresenter.ContentTemplateProperty, column.CellTemplate);
                shown = new DataGridTemplateColumn { CellTemplate = new DataTemplate { VisualTree = cell } };
            }
            else
            {
                shown = new DataGridTextColumn { Binding = column.CreateDisplayBinding(), IsReadOnly = column.EditSettings != null };
            }

            shown.Header = column.HeaderCaption;
            shown.SortMemberPath = column.FieldName;
            shown.Visibility = column.Visible ? Visibility.Visible : Visibility.Collapsed;
            if (autoWidth)
            {
                shown.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            }
            else if (!double.IsNaN(column.Width))
            {
                shown.Width = new DataGridLength(column.Width);
            }
            return shown;
        }

        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            // A header click sorts by its column (the other way round when it already sorts
            // ascending); without Shift it also ends sorting by other ungrouped columns.
            e.Handled = true;
            GridColumn column = shownColumns.FirstOrDefault(p => p.Value == e.Column).Key;
            if (column == null || owner == null)
            {
                return;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == 0)
            {
                foreach (GridColumn other in owner.Columns.Where(c => c != column && c.GroupIndex < 0))
                {
                    other.SortOrder = ColumnSortOrder.None;
                }
            }
            column.SortOrder = column.SortDirection == ListSortDirection.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
        }

        /// <summary>
        /// A cell whose row has no public setter for its field is read-only, as in the grid: its
        /// edit box could not bind to the field two-way.
        /// </summary>
        private void DataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            GridColumn column = shownColumns.FirstOrDefault(p => p.Value == e.Column).Key;
            PropertyInfo field = column == null || column.FieldName == null || e.Row.Item == null ? null : e.Row.Item.GetType().GetProperty(column.FieldName);
            e.Cancel = field != null && field.GetSetMethod() == null;
        }

        private void UpdateGroupPanel()
        {
            groupPanel.Children.Clear();
            groupPanel.Visibility = showGroupPanel && owner != null ? Visibility.Visible : Visibility.Collapsed;
            if (groupPanel.Visibility != Visibility.Visible)
            {
                return;
            }

            // One button per grouping column (a click ends that grouping), and a list of the other
            // columns to group by.
            groupPanel.Children.Add(new TextBlock { Text = "Group by:", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(2, 0, 4, 0) });
            // Grouping is chosen here through these buttons and the combo box, while the
            // DevExpress group panel takes column headers dragged into it and out of it.
            foreach (GridColumn column in owner.GroupColumns)
            {
                Button ungroup = new Button { Content = column.HeaderCaption + "  \u2715", Margin = new Thickness(2), Padding = new Thickness(4, 0, 4, 0), ToolTip = "Stop grouping by this column" };
                GridColumn grouped = column;
                ungroup.Click += (sender, e) => grouped.GroupIndex = -1;
                groupPanel.Children.Add(ungroup);
            }
            ComboBox chooser = new ComboBox
            {
                Margin = new Thickness(2),
                MinWidth = 120,
                DisplayMemberPath = "HeaderCaption",
                ItemsSource = owner.Columns.Where(c => c.GroupIndex < 0).ToList(),
            };
            chooser.SelectionChanged += (sender, e) =>
            {
                GridColumn column = chooser.SelectedItem as GridColumn;
                if (column != null && owner != null)
                {
                    owner.GroupBy(column);
                }
            };
            groupPanel.Children.Add(chooser);
        }

        private double PrintWidth(GridColumn column)
        {
            DataGridColumn shown;
            if (shownColumns.TryGetValue(column, out shown) && shown.ActualWidth > 0)
            {
                return shown.ActualWidth;
            }
            return double.IsNaN(column.Width) ? 100 : column.Width;
        }

        private static void AddPrintLines(IEnumerable items, int level, GridColumn[] groupColumns, List<PrintLine> lines)
        {
            foreach (object item in items)
            {
                CollectionViewGroup group = item as CollectionViewGroup;
                if (group == null)
                {
                    lines.Add(new PrintLine { Level = level, Row = item });
                    continue;
                }
                string caption = level < groupColumns.Length
                    ? groupColumns[level].HeaderCaption + ": " + groupColumns[level].FormatValue(group.Name)
                    : Convert.ToString(group.Name, CultureInfo.CurrentCulture);
                lines.Add(new PrintLine { Level = level, GroupText = string.Format("{0} ({1})", caption, group.ItemCount) });
                AddPrintLines(group.Items, level + 1, groupColumns, lines);
            }
        }

        private static FrameworkElement CreatePrintPage(Size area, List<GridColumn> columns, List<double> widths, List<int> band, List<PrintLine> lines, int start, int count)
        {
            Canvas page = new Canvas { Width = area.Width, Height = area.Height };
            double bandWidth = Math.Min(area.Width, band.Sum(i => widths[i]));

            Rectangle headerBackground = new Rectangle { Width = bandWidth, Height = PrintRowHeight, Fill = Brushes.Gainsboro };
            page.Children.Add(headerBackground);
            double x = 0;
            foreach (int i in band)
            {
                AddPrintText(page, columns[i].HeaderCaption, x, 0, widths[i], true);
                x += widths[i];
            }

            double y = PrintRowHeight;
            for (int l = start; l < lines.Count && l < start + count; l++)
            {
                PrintLine line = lines[l];
                if (line.GroupText != null)
                {
                    double indent = line.Level * PrintGroupIndent;
                    AddPrintText(page, line.GroupText, indent, y, Math.Max(0, bandWidth - indent), true);
                }
                else
                {
                    x = 0;
                    foreach (int i in band)
                    {
                        AddPrintText(page, columns[i].GetDisplayText(line.Row), x, y, widths[i], false);
                        x += widths[i];
                    }
                }
                Line rule = new Line { X1 = 0, X2 = bandWidth, Y1 = y + PrintRowHeight, Y2 = y + PrintRowHeight, Stroke = Brushes.LightGray, StrokeThickness = 0.5 };
                page.Children.Add(rule);
                y += PrintRowHeight;
            }
            return page;
        }

        private static void AddPrintText(Canvas page, string text, double x, double y, double width, bool bold)
        {
            TextBlock block = new TextBlock
            {
                Text = text,
                FontSize = 11,
                FontWeight = bold ? FontWeights.Bold : FontWeights.Normal,
                Width = Math.Max(0, width - 6),
                TextTrimming = TextTrimming.CharacterEllipsis,
            };
            Canvas.SetLeft(block, x + 3);
            Canvas.SetTop(block, y + 3);
            page.Children.Add(block);
        }

        private static GroupStyle CreateGroupStyle()
        {
            // Each group is an expander headed "value (row count)".
            MultiBinding header = new MultiBinding { Converter = new GroupHeaderConverter() };
            header.Bindings.Add(new Binding("Name"));
            header.Bindings.Add(new Binding("ItemCount"));

            FrameworkElementFactory expander = new FrameworkElementFactory(typeof(Expander));
            // Every group starts expanded in this stub, while DevExpress grid groups start
            // collapsed unless AutoExpandAllGroups is set.
            expander.SetValue(Expander.IsExpandedProperty, true);
            expander.SetBinding(HeaderedContentControl.HeaderProperty, header);
            expander.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));

            Style container = new Style(typeof(GroupItem));
            container.Setters.Add(new Setter(Control.TemplateProperty, new ControlTemplate(typeof(GroupItem)) { VisualTree = expander }));
            return new GroupStyle { ContainerStyle = container };
        }

        private sealed class GroupHeaderConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                return string.Format(culture, "{0} ({1})", values[0], values[1]);
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        private sealed class PrintLine
        {
            public int Level;
            public string GroupText;
            public object Row;
        }

        /// <summary>
        /// Gives a templated cell its value as Value.
        /// </summary>
        private sealed class CellConverter : IValueConverter
        {
            private readonly GridColumn column;

            public CellConverter(GridColumn column)
            {
                this.column = column;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return new CellData(column.GetCellValue(value));
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        private sealed class CellData
        {
            public CellData(object value)
            {
                Value = value;
            }

            public object Value { get; private set; }
        }
    }
}
