/*
 * Shows search results in lbResults through a sortable collection view and raises
 * NavigationRequested when a result is double-clicked. Setting ResultList creates the view and
 * resets it to name ascending. The sort menu items and the direction toggle record a sort type and
 * direction, and UpdateSort swaps the view's CustomSort comparer to match. Show and Hide All set
 * ShowDetails on every result.
 */
namespace BelveNex.SMC.GUI
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using BelveNex.Triggers.Stock.UI;

    
    public partial class SearchUC
    : PropertyUCBase
    {
        ObservableCollection<ObjectSearchResultViewModel> m_ResultList;
        /// <summary>
        /// This view is created only in the ResultList setter. Until a list is assigned, it is
        /// null.
        /// </summary>
        ListCollectionView view;
        /// <summary>
        /// Name matches the comparer that the ResultList setter installs.
        /// </summary>
        SearchSortType m_SortType = SearchSortType.Name;

        public SearchUC()
        {
            InitializeComponent();
        }

        public event NavigationRequestedHandler NavigationRequested;
        public delegate void NavigationRequestedHandler(object sender, ObjectSearchResultViewModel requestedItem);


        protected void RaiseNavigationRequested(object sender, ObjectSearchResultViewModel requestedItem)
        {
            // Nothing is raised when no handler is attached.
            if (NavigationRequested != null)
                NavigationRequested(sender, requestedItem);
        }

        public ObservableCollection<ObjectSearchResultViewModel> ResultList
        {
            get { return m_ResultList; }
            set
            {
                // A null assignment is ignored, so the previous list and view stay bound.
                if (value != null)
                {
                    m_ResultList = value;
                    // GetDefaultView returns the view shared by every binding to this collection,
                    // so the sort set here applies wherever the collection is bound. The cast
                    // assumes a ListCollectionView.
                    view = (ListCollectionView) CollectionViewSource.GetDefaultView(value);
                    // Each newly assigned list starts sorted by name, ascending, until UpdateSort
                    // runs again.
                    view.CustomSort = new SortByNameAsc();
                    lbResults.DataContext = view;
                }
            }
        }

        void SortByDate(bool ascending)
        {
            // Checking ResultList works as a guard on view, because both are set together. Before
            // any list is assigned, these sort methods do nothing.
            if (ResultList != null)
            {
                if (ascending)
                {
                    view.CustomSort = new SortByDateAsc();
                }
                else
                {
                    view.CustomSort = new SortByDateDesc();
                }
            }
        }

        void SortByType(bool ascending)
        {
            if (ResultList != null)
            {
                if (ascending)
                {
                    view.CustomSort = new SortByTypeAsc();
                }
                else
                {
                    view.CustomSort = new SortByTypeDesc();
                }
            }
        }

        void SortByName(bool ascending)
        {
            if (ResultList != null)
            {
                if (ascending)
                {
                    view.CustomSort = new SortByNameAsc();
                }
                else
                {
                    view.CustomSort = new SortByNameDesc();
                }
            }
        }

        public void ShowAllDetails()
        {
            // This needs ResultList to have been assigned. Each item raises its own ShowDetails
            // notice.
            foreach (ObjectSearchResultViewModel item in ResultList)
            {
                item.ShowDetails = true;
            }
        }

        public void HideAllDetails()
        {
            foreach (ObjectSearchResultViewModel item in ResultList)
            {
                item.ShowDetails = false;
            }
        }

        void SearchResult_DoubleClick(object sender, RoutedEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            if (item != null)
            {
                ObjectSearchResultViewModel vm = item.Content as ObjectSearchResultViewModel;
                if (vm != null)
                {
                    // A Condition result navigates only when its trigger type is active in the
                    // trigger UI. Otherwise the double click is silently ignored.
                    if (vm.ObjectInfo.AutomationObjectType == BelveNex.Constructs.v11.ConstructType.Condition)
                    {
                        if (!TriggerUISingleton.Instance.IsTriggerConstructActive(vm.ObjectInfo.TriggerType))
                            return;
                    }
                    RaiseNavigationRequested(this, vm);
                }
            }
        }

        void ShowAll_Click(object sender, RoutedEventArgs e)
        {
            ShowAllDetails();
        }

        void HideAll_Click(object sender, RoutedEventArgs e)
        {
            HideAllDetails();
        }

        void UpdateSort()
        {
            // IsChecked is nullable, so an unset (null) toggle counts as descending, the same as
            // false.
            bool ascending = (sortToggle.IsChecked == true) ? true : false;

            // There is no default case, so a sort type outside these three leaves the current
            // comparer in place.
            switch (m_SortType)
            {
                case SearchSortType.Name:
                    SortByName(ascending);
                    break;
                case SearchSortType.Date:
                    SortByDate(ascending);
                    break;
                case SearchSortType.Type:
                    SortByType(ascending);
                    break;
            }
        }

        void toggleSort_Click(object sender, RoutedEventArgs e)
        {
            // Flips the toggle: true becomes false, and false or null becomes true. The sort is
            // then applied again with the new direction.
            sortToggle.IsChecked = (sortToggle.IsChecked == true) ? false : true;
            UpdateSort();
        }

        void NameSort_Click(object sender, RoutedEventArgs e)
        {
            m_SortType = SearchSortType.Name;
            // The other two sort menu items are unchecked so they behave like a radio group. The
            // same sort direction is kept.
            menuDate.IsChecked = false;
            menuType.IsChecked = false;
            UpdateSort();
        }

        void TypeSort_Click(object sender, RoutedEventArgs e)
        {
            m_SortType = SearchSortType.Type;
            menuDate.IsChecked = false;
            menuName.IsChecked = false;
            UpdateSort();
        }

        void DateSort_Click(object sender, RoutedEventArgs e)
        {
            m_SortType = SearchSortType.Date;
            menuName.IsChecked = false;
            menuType.IsChecked = false;
            UpdateSort();
        }

    }
}
