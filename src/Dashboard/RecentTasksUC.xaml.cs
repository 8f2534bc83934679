/*
 * A dashboard widget that holds task execution events from a recent time window and shows them one
 * page at a time, newest first. BindData adds new task events to a master collection. Its
 * CollectionChanged handler drops events older than the chosen scope and then calls SetListView,
 * which filters by status and copies the current page into a second collection bound to the list.
 * The page size comes from the list's height divided by a fixed row height. Scope, status filter
 * and font are committed through ApplyNewSettings, from Apply or ApplySettings, while Cancel
 * resets the controls from Settings.
 */
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelveNex.SMC.GUI.Dashboard
{
    /// <summary>
    /// Interaction logic for RecentTasksUC.xaml
    /// </summary>
    public partial class RecentTasksUC : DashboardUCBase
    {
        /// <summary>
        /// Master set of held events. Any change to it runs the prune-and-refresh handler.
        /// </summary>
        private ObservableCollection<ExecutionEventItemGUIConstruct> m_ExecutionEventsCollection;
        /// <summary>
        /// The page on screen. It is the list's ItemsSource, so it is cleared and refilled, never
        /// replaced.
        /// </summary>
        private ObservableCollection<ExecutionEventItemGUIConstruct> m_ExecutionEventsPagedCollection;

        /// <summary>
        /// One-based page index, reset to 1 whenever settings are applied.
        /// </summary>
        private int m_PageNumber = 1;
        /// <summary>
        /// Rows per page: list height over row height, minus one. A height of 200 gives 7 - 1 = 6.
        /// </summary>
        private int m_ListViewItemsSize;
        private const double LISTVIEWITEM_HEIGHT = 26;

        /// <summary>
        /// Guard against re-entry, since each removal made by the handler raises CollectionChanged
        /// again.
        /// </summary>
        private bool m_ChangingCollection;

        public RecentTasksUC() : base()
        {
            InitializeComponent();
            m_DashboardItemType = DashboardItemType.Recent_Tasks;
            SetTitle();

            foreach (ListScope scope in Enum.GetValues(typeof(ListScope)))
                cboScopes.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(scope));

            SetAllFonts();

            // Recomputed in resizableContentControl_SizeChanged once the list has a real height.
            m_ListViewItemsSize = (int)(lstEvents.ActualHeight / LISTVIEWITEM_HEIGHT) - 1;
            ExpandingControlHeight = 250;
            ExpandingControlWidth = 350;
            btnBack.IsEnabled = false;
            btnNext.IsEnabled = false;
            // Settings must exist before any event arrives, because the CollectionChanged handler
            // reads its ListScope.
            Settings = new DashboardItemSettings() { ListViewableItems = ListViewableItems.All };
            rdoAll.IsChecked = true;

            m_ExecutionEventsCollection = new ObservableCollection<ExecutionEventItemGUIConstruct>();
            m_ExecutionEventsPagedCollection = new ObservableCollection<ExecutionEventItemGUIConstruct>();
            // Subscribed before the list is bound, so every later add goes through pruning.
            m_ExecutionEventsCollection.CollectionChanged += m_ExecutionEventsCollection_CollectionChanged;
            lstEvents.ItemsSource = m_ExecutionEventsPagedCollection;
        }

        public override void BindData(object ReportMetric)
        {
            if (ReportMetric == null) return;
            ExecutionEventItemGUIConstruct eventItem = ReportMetric as ExecutionEventItemGUIConstruct;
            // Null and non-task items are ignored, as the canvas sends only task events, and so
            // are those already held, as the window sends every run again at each tick; an add
            // triggers the prune and refresh handler.
            if (eventItem != null && eventItem.Type == ConstructType.Task && !m_ExecutionEventsCollection.Contains(eventItem))
            {
                m_ExecutionEventsCollection.Add(eventItem);
            }
        }

        /// <summary>
        /// Values that differ from the current Settings are pushed into the controls, and the
        /// incoming object is adopted. ApplyNewSettings then reads the controls back, so the
        /// controls decide the final values. A null argument resets to all items, the first scope
        /// and the list's current font.
        /// </summary>
        public override void ApplySettings(DashboardItemSettings settings)
        {
            if (settings != null)
            {
                bool needToUpdate = false;
                if (Settings.ListScope != settings.ListScope)
                {
                    cboScopes.SelectedIndex = (int)(settings.ListScope);
                    needToUpdate = true;
                }
                if (Settings.ListViewableItems != settings.ListViewableItems)
                {
                    switch (settings.ListViewableItems)
                    {
                        case ListViewableItems.All:
                            rdoAll.IsChecked = true;
                            break;
                        case ListViewableItems.OnlySuccess:
                            rdoSuccess.IsChecked = true;
                            break;
                        case ListViewableItems.OnlyFailure:
                            rdoFailure.IsChecked = true;
                            break;
                        default:
                            rdoAll.IsChecked = true;
                            break;
                    }
                    needToUpdate = true;
                }

                if (Settings.FontFamilyName != settings.FontFamilyName)
                {
                    cboFonts.Text = settings.FontFamilyName.ToString();
                    needToUpdate = true;
                }
                if (needToUpdate)
                {
                    // Once adopted, the caller's object is the one ApplyNewSettings writes into.
                    Settings = settings;
                }
            }
            else
            {
                Settings.ListViewableItems = ListViewableItems.All;
                rdoAll.IsChecked = true;
                Settings.FontFamilyName = lstEvents.FontFamily.ToString();
                Settings.ListScope = ListScope.Last_Hour;
                cboScopes.SelectedIndex = 0;
            }
            ApplyNewSettings();
        }

        protected override void SetTitle()
        {
            widgetTitle.Text = BelveNex.Resources.SMC.GUI.R.DashboardListsRecentTasksTitle;
        }

        /// <summary>
        /// Reads the radio buttons to set the filter and title, returns to page 1, rebuilds the
        /// page, then stores scope and font. A new scope only prunes at the next change to the
        /// master collection.
        /// </summary>
        private void ApplyNewSettings()
        {
            if (rdoSuccess.IsChecked.HasValue && rdoSuccess.IsChecked.Value)
            {
                Settings.ListViewableItems = ListViewableItems.OnlySuccess;
                widgetTitle.Text = BelveNex.Resources.SMC.GUI.R.DashboardListsRecentTasksTitle + " " + BelveNex.Resources.SMC.GUI.R.DashboardListsSuccessOnly;
            }
            else if (rdoFailure.IsChecked.HasValue && rdoFailure.IsChecked.Value)
            {
                Settings.ListViewableItems = ListViewableItems.OnlyFailure;
                widgetTitle.Text = BelveNex.Resources.SMC.GUI.R.DashboardListsRecentTasksTitle + " " + BelveNex.Resources.SMC.GUI.R.DashboardListsFailureOnly;
            }
            else
            {
                Settings.ListViewableItems = ListViewableItems.All;
                widgetTitle.Text = BelveNex.Resources.SMC.GUI.R.DashboardListsRecentTasksTitle;
            }
            m_PageNumber = 1;
            btnBack.IsEnabled = false;
            SetListView();

            Settings.ListScope = (ListScope)(cboScopes.SelectedIndex);

            Settings.FontFamilyName = cboFonts.SelectedItem != null ? cboFonts.SelectedItem.ToString() : lstEvents.FontFamily.ToString();
            lstEvents.FontFamily = new System.Windows.Media.FontFamily(Settings.FontFamilyName);
        }

        /// <summary>
        /// Sorts, filters, and copies only the current page's slice. With a page size of 5 and page
        /// 2, items 6 to 10 are added and the loop stops at item 11.
        /// </summary>
        private void SetListView()
        {
            IOrderedEnumerable<ExecutionEventItemGUIConstruct> items = m_ExecutionEventsCollection.OrderByDescending(item => item.EventTime);

            switch (Settings.ListViewableItems)
            {
                case ListViewableItems.OnlySuccess:
                    // The filtered results are sorted again so that items stays an ordered
                    // sequence.
                    items = items.Where(item => item.Status == WorkFlowItemExecutionStatus.Success).OrderByDescending(item => item.EventTime);
                    break;
                case ListViewableItems.OnlyFailure:
                    items = items.Where(item => item.Status != WorkFlowItemExecutionStatus.Success).OrderByDescending(item => item.EventTime);
                    break;
                default:
                    break;
            }

            m_ExecutionEventsPagedCollection.Clear();
            int currentIndex = 0;
            foreach (var item in items)
            {
                currentIndex++;
                if (currentIndex > m_ListViewItemsSize * m_PageNumber)
                {
                    break;
                }
                else if (currentIndex > (m_ListViewItemsSize * (m_PageNumber - 1)))
                {
                    m_ExecutionEventsPagedCollection.Add(item);
                }
            }
            // Count runs the filter query again over the master collection.
            int totalItems = items.Count();
            // Next stays enabled only while items remain past this page. With size 5 and page 2,
            // 11 items give 10 > 10 as false, so Next is on and page 3 holds item 11. With 10
            // items, 10 > 9 disables it.
            if ((m_ListViewItemsSize * m_PageNumber) > (totalItems - 1)) //disable the next button if there are no more items
            {
                btnNext.IsEnabled = false;
            }
            else
            {
                btnNext.IsEnabled = true;
            }
            txtCurrentPage.Text = m_PageNumber.ToString();
            // Ceiling division with a floor of one page: 12 items at size 5 give 3 pages, and 0
            // items (or a page size of 0) give 1.
            int total = m_ListViewItemsSize != 0 ? totalItems / m_ListViewItemsSize : 0;
            if ((m_ListViewItemsSize != 0 && (totalItems % m_ListViewItemsSize) > 0) || total == 0)
            {
                total += 1;
            }
            txtTotalPages.Text = total.ToString();
        }

        private void SetAllFonts()
        {
            // The installed font families are read through System.Drawing and the collection is
            // disposed after the names are copied.
            using (var fonts = new System.Drawing.Text.InstalledFontCollection())
            {
                for (int i = 0, j = fonts.Families.Length; i < j; i++)
                    cboFonts.Items.Add(fonts.Families[i].Name);
            }
            cboFonts.Text = lstEvents.FontFamily.ToString();
        }

        /// <summary>
        /// Runs after every add or removal. It trims events older than the scope's cut-off, then
        /// refreshes the page once.
        /// </summary>
        private void m_ExecutionEventsCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (m_ChangingCollection)
            {
                return;
            }

            // Set before the removals so the nested events they raise return at once.
            m_ChangingCollection = true;
            DateTime cutOffTime;
            switch (Settings.ListScope)
            {
                case ListScope.Last_Day:
                    cutOffTime = DateTime.Now.AddDays(-1);
                    break;
                case ListScope.Last_Week:
                    cutOffTime = DateTime.Now.AddDays(-7);
                    break;
                case ListScope.Last_Month:
                    // Goes back a calendar month, not a fixed count of days.
                    cutOffTime = DateTime.Now.AddMonths(-1);
                    break;
                default:
                    cutOffTime = DateTime.Now.AddHours(-1);
                    break;
            }

            // Matches are copied to a list first, because removing while the Where query is still
            // enumerating the collection would throw.
            List<ExecutionEventItemGUIConstruct> filteredItems = new List<ExecutionEventItemGUIConstruct>(
                m_ExecutionEventsCollection.Where(p => p.EventTime < cutOffTime));

            for (int i = 0; i < filteredItems.Count; i++)
            {
                m_ExecutionEventsCollection.Remove(filteredItems[i]);
            }
            m_ChangingCollection = false;
            // Called after the guard is cleared, so the page is rebuilt once from the trimmed set.
            SetListView();
        }

        private void Settings_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Hiding the main panel reveals the settings; Apply and Cancel make it visible again.
            if (mainPanel.Visibility == Visibility.Visible)
            {
                mainPanel.Visibility = Visibility.Hidden;
            }
        }

        private void Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The widget takes itself off its parent drag canvas.
            DragCanvas parentDragCanvas = this.Parent as DragCanvas;
            parentDragCanvas.Children.Remove(this);
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Back is only enabled beyond page 1, so this does not go below 1.
            m_PageNumber--;
            SetListView();
            if (m_PageNumber == 1)
            {
                btnBack.IsEnabled = false;
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            m_PageNumber++;
            SetListView();
            btnBack.IsEnabled = true;
        }

        private void resizableContentControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Recomputed from the new height. If the page shown before this refresh was empty and
            // not the first, the view steps back a page.
            m_ListViewItemsSize = (int)(lstEvents.ActualHeight / LISTVIEWITEM_HEIGHT) - 1;
            if (lstEvents.Items.Count < 1 && m_PageNumber > 1)
            {
                m_PageNumber--;
            }
            SetListView();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is copied into Settings here; the controls are set back from Settings.
            cboScopes.SelectedIndex = (int)(Settings.ListScope);
            switch (Settings.ListViewableItems)
            {
                case ListViewableItems.All:
                    rdoAll.IsChecked = true;
                    break;
                case ListViewableItems.OnlySuccess:
                    rdoSuccess.IsChecked = true;
                    break;
                case ListViewableItems.OnlyFailure:
                    rdoFailure.IsChecked = true;
                    break;
                default:
                    rdoAll.IsChecked = true;
                    break;
            }

            if (Settings.FontFamilyName != null)
            {
                cboFonts.Text = Settings.FontFamilyName.ToString();
            }
            // Returns to the list view without committing anything.
            mainPanel.Visibility = Visibility.Visible;
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // Shows the list again, then commits the control values to Settings and rebuilds the
            // page.
            mainPanel.Visibility = Visibility.Visible;
            ApplyNewSettings();
        }
    }
}
