// Stand-in for DevExpress.Xpf.Grid's DataControlBase and GridControl: a grid that lists the rows of
// its ItemsSource in its GridColumns through its TableView, groups and sorts them by the columns'
// GroupIndex and SortOrder, and saves and restores the column layout (order, width, visibility,
// grouping, sorting).
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml.Linq;
using DevExpress.Data;

namespace DevExpress.Xpf.Grid
{
    public abstract class DataControlBase : FrameworkElement
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DataControlBase),
                new PropertyMetadata(null, (d, e) => ((DataControlBase)d).OnItemsSourceChanged()));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        internal abstract void OnItemsSourceChanged();
    }

    public enum AutoGenerateColumnsMode
    {
        /// <summary>Only the columns in Columns are shown; the stand-in never generates columns.</summary>
        None,
    }

    public class GridControl : DataControlBase
    {
        private readonly ObservableCollection<GridColumn> columns = new ObservableCollection<GridColumn>();
        private TableView view;

        public GridControl()
        {
            columns.CollectionChanged += Columns_CollectionChanged;
        }

        public ObservableCollection<GridColumn> Columns
        {
            get { return columns; }
        }

        public AutoGenerateColumnsMode AutoGenerateColumns { get; set; }

        /// <summary>
        /// DevExpress creates a TableView when none is set. In this stub View stays null until it
        /// is assigned, and until then the grid has no child and measures to zero size.
        /// </summary>
        public TableView View
        {
            get
            {
                return view;
            }
            set
            {
                if (view != null)
                {
                    view.Owner = null;
                    RemoveVisualChild(view);
                    RemoveLogicalChild(view);
                }
                view = value;
                if (view != null)
                {
                    AddLogicalChild(view);
                    AddVisualChild(view);
                    view.Owner = this;
                }
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// The rows as shown: ItemsSource grouped and sorted.
        /// </summary>
        internal ICollectionView Items { get; private set; }

        internal GridColumn[] GroupColumns
        {
            get { return Columns.Where(c => c.GroupIndex >= 0).OrderBy(c => c.GroupIndex).ToArray(); }
        }

        /// <summary>
        /// Groups the rows by the column, after any columns they are already grouped by.
        /// </summary>
        public void GroupBy(GridColumn column)
        {
            if (column.GroupIndex < 0)
            {
                column.GroupIndex = Columns.Where(c => c.GroupIndex >= 0).Select(c => c.GroupIndex + 1).DefaultIfEmpty(0).Max();
            }
        }

        public object GetFocusedRow()
        {
            return view == null ? null : view.FocusedRow;
        }

        public void SaveLayoutToStream(Stream stream)
        {
            if (view != null)
            {
                view.ReadColumnLayout();
            }

            // DevExpress writes its serializer's own XML, which holds many more grid and view
            // settings. This stub writes a GridLayout format of its own that holds only these
            // column values, so its layouts cannot be exchanged with the library's.
            XElement layout = new XElement("GridLayout",
                Columns.Select(c => new XElement("Column",
                    new XAttribute("FieldName", c.FieldName ?? string.Empty),
                    new XAttribute("VisibleIndex", c.VisibleIndex),
                    new XAttribute("Width", c.Width),
                    new XAttribute("Visible", c.Visible),
                    new XAttribute("GroupIndex", c.GroupIndex),
                    new XAttribute("SortOrder", c.SortOrder))));
            layout.Save(stream);
        }

        public void RestoreLayoutFromStream(Stream stream)
        {
            XElement layout = XElement.Load(stream);
            foreach (XElement element in layout.Elements("Column"))
            {
                GridColumn column = Columns.FirstOrDefault(c => (c.FieldName ?? string.Empty) == (string)element.Attribute("FieldName"));
                if (column == null)
                {
                    continue;
                }
                column.VisibleIndex = (int)element.Attribute("VisibleIndex");
                column.Width = (double)element.Attribute("Width");
                column.Visible = (bool)element.Attribute("Visible");
                column.GroupIndex = (int)element.Attribute("GroupIndex");
                column.SortOrder = (ColumnSortOrder)Enum.Parse(typeof(ColumnSortOrder), (string)element.Attribute("SortOrder"));
            }

            if (view != null)
            {
                view.RebuildColumns(false);
            }
            ApplyDataOrder();
        }

        internal override void OnItemsSourceChanged()
        {
            IEnumerable source = ItemsSource;
            if (source == null)
            {
                Items = null;
            }
            else if (source is IList)
            {
                Items = new ListCollectionView((IList)source);
            }
            else
            {
                Items = CollectionViewSource.GetDefaultView(source);
            }

            if (view != null)
            {
                view.OnItemsChanged();
            }
            ApplyDataOrder();
        }

        /// <summary>
        /// Groups and sorts the rows as the columns' GroupIndex and SortOrder say.
        /// </summary>
        internal void ApplyDataOrder()
        {
            if (Items != null && Items.CanGroup && Items.CanSort)
            {
                using (Items.DeferRefresh())
                {
                    Items.GroupDescriptions.Clear();
                    Items.SortDescriptions.Clear();
                    foreach (GridColumn column in GroupColumns)
                    {
                        Items.GroupDescriptions.Add(new PropertyGroupDescription(column.FieldName));
                        Items.SortDescriptions.Add(new SortDescription(column.FieldName, column.SortDirection.Value));
                    }
                    foreach (GridColumn column in Columns.Where(c => c.GroupIndex < 0 && c.SortDirection.HasValue))
                    {
                        Items.SortDescriptions.Add(new SortDescription(column.FieldName, column.SortDirection.Value));
                    }
                }
            }

            if (view != null)
            {
                view.OnDataOrderChanged();
            }
        }

        internal void OnColumnCellsChanged()
        {
            if (view != null)
            {
                view.RebuildColumns(true);
            }
        }

        internal void OnColumnVisibleChanged(GridColumn column)
        {
            if (view != null)
            {
                view.OnColumnVisibleChanged(column);
            }
        }

        protected override int VisualChildrenCount
        {
            get { return view == null ? 0 : 1; }
        }

        protected override IEnumerator LogicalChildren
        {
            get { return (view == null ? new object[0] : new object[] { view }).GetEnumerator(); }
        }

        protected override Visual GetVisualChild(int index)
        {
            return view;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (view == null)
            {
                return new Size();
            }
            view.Measure(availableSize);
            return view.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (view != null)
            {
                view.Arrange(new Rect(finalSize));
            }
            return finalSize;
        }

        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (GridColumn column in e.OldItems)
                {
                    column.Owner = null;
                }
            }
            foreach (GridColumn column in Columns)
            {
                column.Owner = this;
            }

            if (view != null)
            {
                view.RebuildColumns(true);
            }
            ApplyDataOrder();
        }
    }
}
