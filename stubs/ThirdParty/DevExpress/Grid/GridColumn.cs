// Stand-in for DevExpress.Xpf.Grid.GridColumn: one column of a GridControl, naming the row field it
// shows, its header, whether it is visible, and how the grid groups, sorts and formats it.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DevExpress.Data;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Grid
{
    public class GridColumn : DependencyObject
    {
        public static readonly DependencyProperty FieldNameProperty =
            DependencyProperty.Register("FieldName", typeof(string), typeof(GridColumn),
                new PropertyMetadata(null, OnCellsChanged));

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(GridColumn),
                new PropertyMetadata(null, OnCellsChanged));

        private static readonly DependencyPropertyKey HeaderCaptionPropertyKey =
            DependencyProperty.RegisterReadOnly("HeaderCaption", typeof(string), typeof(GridColumn),
                new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderCaptionProperty = HeaderCaptionPropertyKey.DependencyProperty;

        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(GridColumn),
                new PropertyMetadata(true, OnVisibleChanged));

        public static readonly DependencyProperty GroupIndexProperty =
            DependencyProperty.Register("GroupIndex", typeof(int), typeof(GridColumn),
                new PropertyMetadata(-1, OnDataOrderChanged));

        public static readonly DependencyProperty SortOrderProperty =
            DependencyProperty.Register("SortOrder", typeof(ColumnSortOrder), typeof(GridColumn),
                new PropertyMetadata(ColumnSortOrder.None, OnDataOrderChanged));

        public static readonly DependencyProperty EditSettingsProperty =
            DependencyProperty.Register("EditSettings", typeof(TextEditSettings), typeof(GridColumn),
                new PropertyMetadata(null, OnCellsChanged));

        public static readonly DependencyProperty CellTemplateProperty =
            DependencyProperty.Register("CellTemplate", typeof(DataTemplate), typeof(GridColumn),
                new PropertyMetadata(null, OnCellsChanged));

        public string FieldName
        {
            get { return (string)GetValue(FieldNameProperty); }
            set { SetValue(FieldNameProperty, value); }
        }

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// The header's text, or the field name when there is no header.
        /// </summary>
        public string HeaderCaption
        {
            get { return (string)GetValue(HeaderCaptionProperty); }
        }

        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// The column's place among the columns the rows are grouped by; -1 when it groups nothing.
        /// </summary>
        public int GroupIndex
        {
            get { return (int)GetValue(GroupIndexProperty); }
            set { SetValue(GroupIndexProperty, value); }
        }

        public ColumnSortOrder SortOrder
        {
            get { return (ColumnSortOrder)GetValue(SortOrderProperty); }
            set { SetValue(SortOrderProperty, value); }
        }

        public TextEditSettings EditSettings
        {
            get { return (TextEditSettings)GetValue(EditSettingsProperty); }
            set { SetValue(EditSettingsProperty, value); }
        }

        /// <summary>
        /// Shows a cell; its DataContext offers the cell's value as Value.
        /// </summary>
        public DataTemplate CellTemplate
        {
            get { return (DataTemplate)GetValue(CellTemplateProperty); }
            set { SetValue(CellTemplateProperty, value); }
        }

        internal GridControl Owner { get; set; }

        /// <summary>
        /// The column's place in the shown order, -1 until the grid has shown it.
        /// </summary>
        internal int VisibleIndex { get; set; } = -1;

        /// <summary>
        /// The width the user gave the column, NaN while it sizes itself.
        /// </summary>
        internal double Width { get; set; } = double.NaN;

        /// <summary>
        /// The direction the rows are sorted in by this column: grouping sorts ascending unless a
        /// sort order is set.
        /// </summary>
        internal ListSortDirection? SortDirection
        {
            get
            {
                if (SortOrder == ColumnSortOrder.Descending)
                {
                    return ListSortDirection.Descending;
                }
                if (SortOrder == ColumnSortOrder.Ascending || GroupIndex >= 0)
                {
                    return ListSortDirection.Ascending;
                }
                return null;
            }
        }

        internal object GetCellValue(object row)
        {
            if (row == null || string.IsNullOrEmpty(FieldName))
            {
                return null;
            }
            // DevExpress accepts a dotted path such as "Customer.Name" as a field name. This
            // lookup finds only a property of the row itself, so such a name gives null here,
            // though CreateDisplayBinding's Binding path does follow it.
            PropertyDescriptor property = TypeDescriptor.GetProperties(row).Find(FieldName, false);
            return property == null ? null : property.GetValue(row);
        }

        internal string GetDisplayText(object row)
        {
            return FormatValue(GetCellValue(row));
        }

        internal string FormatValue(object value)
        {
            TextEditSettings settings = EditSettings;
            if (settings != null && settings.DisplayTextConverter != null)
            {
                value = settings.DisplayTextConverter.Convert(value, typeof(string), null, CultureInfo.CurrentCulture);
            }
            else if (settings != null && !string.IsNullOrEmpty(settings.DisplayFormat))
            {
                return string.Format(CultureInfo.CurrentCulture, "{0:" + settings.DisplayFormat + "}", value);
            }
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The binding a text cell shows the field through, formatted as FormatValue does.
        /// </summary>
        internal Binding CreateDisplayBinding()
        {
            Binding binding = new Binding(FieldName);
            TextEditSettings settings = EditSettings;
            if (settings != null)
            {
                binding.Mode = BindingMode.OneWay;
                binding.ConverterCulture = CultureInfo.CurrentCulture;
                if (settings.DisplayTextConverter != null)
                {
                    binding.Converter = settings.DisplayTextConverter;
                }
                else if (!string.IsNullOrEmpty(settings.DisplayFormat))
                {
                    binding.StringFormat = "{0:" + settings.DisplayFormat + "}";
                }
            }
            return binding;
        }

        private static void OnCellsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridColumn column = (GridColumn)d;
            // With no Header, this stub uses FieldName unchanged as the caption. DevExpress splits
            // the field name into words instead, so "UnitPrice" stays "UnitPrice" here rather than
            // becoming "Unit Price".
            column.SetValue(HeaderCaptionPropertyKey, column.Header != null ? column.Header.ToString() : column.FieldName);
            if (column.Owner != null)
            {
                column.Owner.OnColumnCellsChanged();
            }
        }

        private static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridColumn column = (GridColumn)d;
            if (column.Owner != null)
            {
                column.Owner.OnColumnVisibleChanged(column);
            }
        }

        private static void OnDataOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridColumn column = (GridColumn)d;
            if (column.Owner != null)
            {
                column.Owner.ApplyDataOrder();
            }
        }
    }
}
