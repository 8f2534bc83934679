using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Threading;
using System.Reflection;
using System.ComponentModel;
using System.Threading;
using BelveNex.Resources.SMC;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.Utilities
{
    /// <summary>
    /// Represents a List of items that can be sorted and filtered by clicking
    /// on each of the columns' headers.
    /// </summary>
    public class FilterableListView : SortableListView
    {
        /// <summary>
        /// Property descriptors for each column's SortPropertyName are looked up on this type. When
        /// it is null, the popup shows only the "ListView Item Type Not Set!" entry.
        /// </summary>
        public static readonly DependencyProperty ItemTypeProperty = DependencyProperty.Register("ItemType", typeof(Type), typeof(FilterableListView), new UIPropertyMetadata(null));
        public static readonly DependencyProperty FilterButtonActiveStyleProperty = DependencyProperty.Register("FilterButtonActiveStyle", typeof(Style), typeof(FilterableListView), new UIPropertyMetadata(null));
        public static readonly DependencyProperty FilterButtonInactiveStyleProperty = DependencyProperty.Register("FilterButtonInActiveStyle", typeof(Style), typeof(FilterableListView), new UIPropertyMetadata(null));

        /// <summary>
        /// The OriginalSource must be a Button inside a GridViewColumnHeader whose template also
        /// holds a Popup with a ListView child using a GridView.
        /// </summary>
        public static readonly ICommand ShowFilter = new RoutedCommand();
        /// <summary>
        /// One list is shared by every column's popup. It is cleared and rebuilt on each open and
        /// becomes the popup's DataContext.
        /// </summary>
        private ArrayList filterList;
        private ResourceDictionary dictionary;

        public Type ItemType
        {
            get { return (Type)GetValue(ItemTypeProperty); }
            set { SetValue(ItemTypeProperty, value); }
        }

        public Style FilterButtonActiveStyle
        {
            get { return (Style)GetValue(FilterButtonActiveStyleProperty); }
            set { SetValue(FilterButtonActiveStyleProperty, value); }
        }

        public Style FilterButtonInactiveStyle
        {
            get { return (Style)GetValue(FilterButtonInactiveStyleProperty); }
            set { SetValue(FilterButtonInactiveStyleProperty, value); }
        }

        #region Filter Object

        /// <summary>
        /// A class that stores information about the current property being filtered. The 
        /// "value" parameter
        /// </summary>
        private class FilterItem : IComparable
        {
            /// <summary>
            /// Item is the raw value that rows are compared against. ItemView is what the popup
            /// displays.
            /// </summary>
            private object item;
            private object itemView;
            public object Item
            {
                get { return item; }
                set { item = value; }
            }

            public object ItemView
            {
                get { return itemView; }
                set { itemView = value; }
            }

            /// <summary>
            /// A null item, or one whose ToString is empty, keeps Item as given but displays
            /// R.FilterableListViewFilterEmpty, so blank rows still get a selectable entry.
            /// </summary>
            public FilterItem(IComparable item)
            {
                this.item = itemView = item;
                if (item == null || string.IsNullOrEmpty(item.ToString()))
                {
                    itemView = R.FilterableListViewFilterEmpty;
                }
            }

            /// <summary>
            /// The hash follows Item. A null Item hashes to 0.
            /// </summary>
            public override int GetHashCode()
            {
                return (item != null) ? item.GetHashCode() : 0;
            }

            public override bool Equals(object obj)
            {
                FilterItem other = obj as FilterItem;
                if (other != null)
                {
                    if (other.Item == this.Item)
                    {
                        // the other item has the same message, so we'll assume that
                        // the item is already in the list
                        return true;
                    }
                }
                return false;
            }

            #region IComparable Members

            /// <summary>
            /// The cast is unchecked, so comparing against anything other than a FilterItem throws
            /// InvalidCastException.
            /// </summary>
            public int CompareTo(object obj)
            {
                FilterItem other = (FilterItem)obj;
                if (this.Item == null && obj == null)
                {
                    return 0;
                }
                else if (other.Item != null && this.Item != null)
                {
                    // This delegates to the value's own CompareTo. All entries in one popup come
                    // from one column, so the comparison is between values of a single property.
                    return ((IComparable)item).CompareTo(other.item);
                }
                else if (other.Item != null)
                {
                    return -1;
                }
                else
                {
                    return -1;
                }
            }

            #endregion
        }

        #endregion

        #region IFilter

        /// <summary>
        /// This struct holds all information relevant to a Filtering block:
        /// <br>The value of the content to be filtered (such as "A"), as well as
        /// the content to be excluded from the Filter (such as "B")
        /// </br>
        /// <br>The property name of the column header being filtered (such as "SortPropertyName")
        /// </br>
        /// <br>The button whose style should be changed (just to maintain UI consitency) when
        /// a column header is being filtered</br>
        /// </summary>
        private struct FilterStruct
        {
            /// <summary>
            /// The header button is kept with the filter so that clearing it can restore the
            /// button's inactive template and style.
            /// </summary>
            public Button button;
            public FilterItem value;
            public string property;

            public FilterStruct(string property, Button button, FilterItem value)
            {
                this.value = value;
                this.button = button;
                this.property = property;
            }
        };

        /// <summary>
        /// Keyed by SortPropertyName, so a column has at most one filter. A row stays visible only
        /// if it matches every entry.
        /// </summary>
        private Hashtable currentFilters = new Hashtable();

        /// <summary>
        /// Sets the current filter (replacing any existing one) for the given property name,
        /// which is usually found in the GridViewHeaderCollection.
        /// </summary>
        /// <param name="property">The name of the property being filtered</param>
        /// <param name="button">The button which holds the style it's supposed to be applied to</param>
        /// <param name="value">The object being stored in the dictionary relating property and value</param>
        private void AddFilter(string property, FilterItem value, Button button)
        {
            // Hashtable.Add throws on a duplicate key. Removing first makes a new value for a
            // column replace the old one.
            if (currentFilters.ContainsKey(property))
            {
                currentFilters.Remove(property);                
            }            
            currentFilters.Add(property, new FilterStruct(property, button, value));
        }

        /// <summary>
        /// Keys and stored property names are the same string, so this is true exactly when the
        /// column already has a filter.
        /// </summary>
        private bool IsPropertyFiltered(string property)
        {
            foreach (string key in currentFilters.Keys)
            {
                if (((FilterStruct)currentFilters[key]).property == property)
                    return true;
            }
            return false;
        }

        #endregion

        public FilterableListView()
            : base()
        {
            // Header filter buttons raise ShowFilter. The command bubbles up from any column
            // header to this binding.
            this.CommandBindings.Add(new CommandBinding(ShowFilter, ShowFilterCommand));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // This dictionary supplies filterButtonActiveTemplate and
            // filterButtonInactiveTemplate, which are swapped onto header buttons when a filter is
            // set or cleared.
            Uri resourceLocater = new Uri("/BelveNex.SMC.GUI;component/Themes/FilterListView.xaml", UriKind.Relative);
            dictionary = Application.LoadComponent(resourceLocater) as ResourceDictionary;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            // Headers exist only after the template is applied. Each header's first Button starts
            // with the inactive style; with no inactive style set, the template's own styling
            // stays.
            if (FilterButtonInactiveStyle != null)
            {

                List<System.Windows.FrameworkElement> buttons = Helpers.FindElementsOfType(this, typeof(GridViewColumnHeader));
                foreach (FrameworkElement element in buttons)
                {
                    Button button = (Button)Helpers.FindElementOfType(element, typeof(Button));
                    if (button != null)
                    {
                        button.Style = FilterButtonInactiveStyle;
                    }
                }
            }

        }
        private void ShowFilterCommand(object sender, ExecutedRoutedEventArgs e)
        {
            Button source = e.OriginalSource as Button;
            if (source != null)
            {
                // Walks up from the clicked button to its header, then down to the popup hosted in
                // that header.
                GridViewColumnHeader originatingColumn = (GridViewColumnHeader)Helpers.FindElementOfTypeUp(source, typeof(GridViewColumnHeader));                
                Popup popup = (Popup)Helpers.FindElementOfType(originatingColumn, typeof(Popup));                

                if (popup != null)
                {                    
                    // The column must be a SortableGridViewColumn. Its SortPropertyName names the
                    // ItemType property to filter on.
                    SortableGridViewColumn selectedColumn = (SortableGridViewColumn)originatingColumn.Column;
                    string property = selectedColumn.SortPropertyName;

                    if (filterList == null)
                    {
                        filterList = new ArrayList();
                    }
                    filterList.Clear();                    
                    
                    // An already filtered column offers only the clear entry. Its filter must be
                    // cleared before a different value can be picked.
                    if (IsPropertyFiltered(property))
                    {
                        filterList.Add(new FilterItem(R.FilterableListViewFilterClear));
                    }
                    else
                    {
                        bool hasNull = false;

                        /*
                         * Some very important notes:
                         * 
                         * 1. The Filterable ListView assumes that the item type in the ListView will be a single type
                         * set by the programmer for IComparable filtering to be enabled.
                         * 
                         * 2. The way I accomplished this was by using reflection on the ItemType and retrieving its properties
                         * so it can be dynamically enumerated at runtime and applied to the enumerable as a filter. The
                         * problem with this is that the Item object tends to lose its type, since the Items are enumerated
                         * as object instances.
                         * 
                         * 3. For sorting object properties, the CompareTo method contained in the IComparable interface is
                         * used to sort dynamically. 
                         */
                        if (ItemType != null)
                        {
                            bool isDateTime = false;
                            // SortPropertyName must name a public property of ItemType.
                            PropertyDescriptor pd = TypeDescriptor.GetProperties(ItemType)[property];
                            if (pd.PropertyType == typeof(DateTime))
                            {
                                isDateTime = true;
                            }

                            foreach (object item in this.Items)
                            {
                                object value = pd.GetValue(item);


                                // the value is not null
                                if (value != null)
                                {
                                    FilterItem itemView;
                                    if (isDateTime)
                                    {
                                        string dateTimeString = string.Empty;
                                        // Dates at or below InfoManager.GetMinDateTime() count as
                                        // unset. They become an empty string, which FilterItem
                                        // shows as the empty entry. Other dates become the UI
                                        // culture's short date, so all times on one day collapse
                                        // into one entry.
                                        if ((DateTime)value > InfoManager.GetMinDateTime())
                                        {
                                            dateTimeString = ((DateTime)value).ToString("d", Thread.CurrentThread.CurrentUICulture);
                                        }
                                        itemView = new FilterItem(dateTimeString);
                                    }
                                    else
                                    {
                                        itemView = new FilterItem(value as IComparable);
                                    }
                                    
                                    bool isContained = true;
                                    // Duplicates are detected by display text: several rows on the
                                    // same day at different times yield one entry. The scan is
                                    // linear per row, so building the list grows with rows ×
                                    // distinct values.
                                    for (int i = 0; i < filterList.Count; i++)
                                    {
                                        if (((FilterItem)filterList[i]).Item.ToString() == itemView.Item.ToString())
                                        {
                                            isContained = false;
                                            break;
                                        }
                                    }
                                    if (isContained)
                                    {
                                        filterList.Add(itemView);
                                    }
                                }
                                else
                                {
                                    // the value in the list item is null [empty]
                                    // we'll add it now since we're already looping through the items,
                                    // then add it in later at the end
                                    hasNull = true;
                                }                                
                            }

                            // Sorting runs before the null entry is appended. This keeps the empty
                            // entry last and out of the comparison.
                            filterList.Sort();

                            // the list is already sorted, so we head to the end of the list
                            // and add the null value we've found previously
                            if (hasNull)
                            {
                                filterList.Add(new FilterItem(null));
                            }
                        }
                        else
                        {
                            // SelectionChangedHandler checks for this exact string and ignores a
                            // selection of it.
                            filterList.Add(new FilterItem("ListView Item Type Not Set!"));
                        }
                    }

                    popup.DataContext = filterList;
                    // The same ArrayList instance is assigned every time, and ArrayList raises no
                    // change notifications. Refreshing the default view makes the popup's list
                    // re-read the new contents.
                    CollectionViewSource.GetDefaultView(filterList).Refresh();
                    popup.IsOpen = true;

                    ListView lv = (ListView)popup.Child;
                    GridView view = (GridView)lv.View;
                    foreach (GridViewColumn gridViewColumn in view.Columns)
                    {
                        // Setting the measured width and then NaN forces GridView to recompute the
                        // auto width for the new entries. Assigning NaN alone when it is already
                        // NaN changes nothing.
                        gridViewColumn.Width = gridViewColumn.ActualWidth;
                        gridViewColumn.Width = Double.NaN;
                    }

                    // The handler unsubscribes itself on its first call, so each open needs a
                    // fresh subscription.
                    lv.SelectionChanged += new SelectionChangedEventHandler(SelectionChangedHandler);
                }
            }
        }

        /// <summary>
        /// Applies all the currently loaded filters to the collection.
        /// </summary>
        private void ApplyCurrentFilters()
        {
            // A null Filter lets the view skip per-item filtering entirely.
            if (currentFilters.Count == 0)
            {
                // no filters are set
                this.Items.Filter = null;
            }
            else
            {
                // Assigning Filter re-evaluates the view, so this call is what applies a change to
                // currentFilters. Rows must match every column filter.
                this.Items.Filter = delegate(object item)
                {
                    bool pass = true;
                    foreach (FilterStruct filter in currentFilters.Values)
                    {
                        bool isDateTime = false;
                        PropertyDescriptor pd = TypeDescriptor.GetProperties(ItemType)[filter.property];
                        if (pd.PropertyType == typeof(DateTime))
                            isDateTime = true;

                        // We need to cast to ItemType even though the properties in the ItemType table
                        // should theoretically be one of the item's properties because WPF automatically
                        // converts the object to a CollectionViewItem or ItemContainerGenerator. To fix this,
                        // we can just convert back to our ItemType with Convert.ChangeType.
                        
                        object value = pd.GetValue(Convert.ChangeType(item, ItemType));

                        if (value != null)
                        {
                            if (isDateTime)
                            {
                                // we want to filter on the date, not the time,
                                // so separate the date + time and convert to short date
                                DateTime date = (DateTime)value;
                                // This uses the same min-date and short-date conversion as
                                // ShowFilterCommand, so row values compare equal to the strings
                                // stored in the popup entries.
                                if (date <= InfoManager.GetMinDateTime())
                                {
                                    value = string.Empty;
                                }
                                else
                                {
                                    value = date.ToString("d", Thread.CurrentThread.CurrentUICulture);
                                }
                            }

                            // Equals is called on the row's value, so matching follows that value
                            // type's Equals against the stored Item.
                            if (!value.Equals(filter.value.Item))
                            {
                                // if this condition is not satisified, then we want to exclude it from
                                // the ListView
                                pass = false;
                            }
                        }
                        else
                        {
                            // the value was empty
                            if (filter.value.Item != null)
                                pass = false;
                        }
                    }
                    return pass;
                };
            }            
        }
        
        /// <summary>
        /// Handler for when the user changes the selected item (or messageType) in the Filterable Columns
        /// popup.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectionChangedHandler(object sender, SelectionChangedEventArgs e)
        {
            // This is the popup's ListView. It sits inside the column header, which is why walking
            // up from it finds the header.
            ListView  lv = (ListView)sender;
            // remove the selection handler first, so when we're sorting the list popup again,
            // we don't recurse later;
            lv.SelectionChanged -= new SelectionChangedEventHandler(SelectionChangedHandler);

            FilterItem selectedItem = (FilterItem)lv.SelectedItem;

            GridViewColumnHeader originatingColumn;
            originatingColumn = (GridViewColumnHeader)Helpers.FindElementOfTypeUp(lv, typeof(GridViewColumnHeader));

            // Not inside a column header, so there is no column to filter.
            if (originatingColumn == null)
            {
                e.Handled = true;
                return;
            }

            SortableGridViewColumn sortableGridViewColumn = originatingColumn.Column as SortableGridViewColumn;
            string property = sortableGridViewColumn.SortPropertyName;
            Popup popup;

            // SelectedItem is null when the list is cleared or rebuilt, and the placeholder entry
            // is not a value. In both cases the popup stays open.
            if (selectedItem == null || selectedItem.ItemView.Equals("ListView Item Type Not Set!"))
            {
                e.Handled = true;
            }
            else
            {
                // The clear entry's ItemView holds the same resource string. The button's inactive
                // template and style are restored before the filter is dropped.
                if (selectedItem.ItemView.Equals(R.FilterableListViewFilterClear))
                {
                    // clears the current filter          
                    if (currentFilters.ContainsKey(sortableGridViewColumn.SortPropertyName))
                    {
                        FilterStruct itemToRemove = (FilterStruct)currentFilters[property];
                        itemToRemove.button.ContentTemplate = (DataTemplate)dictionary["filterButtonInactiveTemplate"];
                        if (FilterButtonInactiveStyle != null)
                        {
                            itemToRemove.button.Style = FilterButtonInactiveStyle;
                        }
                        currentFilters.Remove(property);
                    }
                    ApplyCurrentFilters();                    
                }
                else
                {
                    // The header template must name its button "filterButton" for this lookup.
                    Button clickedButton = (Button)Helpers.FindVisualElement(originatingColumn, "filterButton");
                    clickedButton.ContentTemplate = (DataTemplate)dictionary["filterButtonActiveTemplate"];
                    if (FilterButtonActiveStyle != null)
                    {
                        clickedButton.Style = FilterButtonActiveStyle;
                    }

                    // The button is stored with the filter so that clearing the filter can reset
                    // it.
                    AddFilter(property, selectedItem, clickedButton);
                    
                    ApplyCurrentFilters();
                    
                }                
                
                // The popup is found by walking up from the list. Closing it ends this selection.
                popup = (Popup)Helpers.FindElementOfTypeUp(lv, typeof(Popup));                
                popup.IsOpen = false;
                
                e.Handled = true;
            }
        }
    }
}
