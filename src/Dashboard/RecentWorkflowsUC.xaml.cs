/*
 * Keeps a dashboard widget's list of recent workflow runs, filtered by outcome, trimmed to a time
 * window and shown one page at a time. BindData feeds events into a master collection, and each
 * change to it prunes events older than the chosen scope and rebuilds the page through
 * SetListView. SetListView copies one page of the filtered, newest-first events into a second
 * collection that the list view stays bound to. The settings panel's radios, scope combo and font
 * combo are read into Settings by ApplyNewSettings, while ApplySettings and the cancel button push
 * Settings back into those controls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Utilities;

using System.Drawing.Text;
using System.Windows.Media;
using BelveNex.Resources.SMC.GUI;

namespace BelveNex.SMC.GUI.Dashboard
{
    /// <summary>
    /// Interaction logic for RecentWorkflowsUC.xaml
    /// </summary>
    public partial class RecentWorkflowsUC : DashboardUCBase
    {
        /// <summary>
        /// Every workflow event kept within the current time scope, unfiltered; its
        /// CollectionChanged handler prunes old entries and refreshes the page.
        /// </summary>
        ObservableCollection<ExecutionEventItemGUIConstruct> m_ExecutionEventsCollection;
        /// <summary>
        /// Only the rows of the current page; the list view's ItemsSource stays set to this one
        /// instance and SetListView clears and refills it.
        /// </summary>
        ObservableCollection<ExecutionEventItemGUIConstruct> m_ExecutionEventsPagedCollection;

        /// <summary>
        /// One-based page index; ApplyNewSettings resets it to 1 and the back and next buttons move
        /// it.
        /// </summary>
        int m_PageNumber = 1;
        /// <summary>
        /// Rows per page, one less than the number of fixed-height rows that fit: a list 260 units
        /// tall gives 260 / 26 = 10, so 9.
        /// </summary>
        int m_ListViewItemsSize;
        /// <summary>
        /// Set while pruning so that the removals, which raise CollectionChanged themselves, do not
        /// start the handler again.
        /// </summary>
        bool m_ChangingCollection;

        const double LISTVIEWITEM_HEIGHT = 26.0;

        #region Constructor

        public RecentWorkflowsUC()
            : base()
        {
            InitializeComponent();
            // WPF groups radios by name across the whole window, so each widget names its own group.
            rdoAll.GroupName = rdoSuccess.GroupName = rdoFailure.GroupName = Guid.NewGuid().ToString();

            // Set before SetTitle and the rest of the setup.
            m_DashboardItemType = DashboardItemType.Recent_Workflows;
            SetTitle();

            // The combo gets one entry per ListScope in enum order, which later code relies on
            // when it casts between SelectedIndex and ListScope.
            foreach (ListScope scope in Enum.GetValues(typeof(ListScope)))
            {
                cboScopes.Items.Add(DashboardCollectionConstruct.GetLocalizedFieldName(scope));
            }

            SetAllFonts();
            m_ListViewItemsSize = (int)(this.lstEvents.ActualHeight / LISTVIEWITEM_HEIGHT) - 1;
            ExpandingControlHeight = 250.0;
            ExpandingControlWidth = 350.0;
            btnBack.IsEnabled = false;
            btnNext.IsEnabled = false;

            // Starts with every outcome shown, matching the radio checked below.
            Settings = new DashboardItemSettings() { ListViewableItems = ListViewableItems.All };
            rdoAll.IsChecked = true;

            this.m_ExecutionEventsCollection = new ObservableCollection<ExecutionEventItemGUIConstruct>();
            this.m_ExecutionEventsPagedCollection = new ObservableCollection<ExecutionEventItemGUIConstruct>();

            //Required subscription so that events are removed after time scope changes
            m_ExecutionEventsCollection.CollectionChanged += m_ExecutionEventsCollection_CollectionChanged;

            //Listview bound to the paged collection so we can adjust itemssource only
            this.lstEvents.ItemsSource = this.m_ExecutionEventsPagedCollection;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This method is used by the Load Dashboard routines to add widget items
        /// for individual events that have been executed.
        /// </summary>
        /// <param name="ReportMetric"></param>
        public override void BindData(object ReportMetric)
        {
            if (ReportMetric == null)
                return;
            
            ExecutionEventItemGUIConstruct item = ReportMetric as ExecutionEventItemGUIConstruct;
            // Only workflow items not held yet are kept, as the canvas sends only workflow events
            // and the window sends every run again at each tick. Adding one triggers pruning and
            // a refresh through CollectionChanged.
            if (item != null && item.Type == ConstructType.Workflow && !m_ExecutionEventsCollection.Contains(item))
            {
                m_ExecutionEventsCollection.Add(item);
            }
        }

        /// <summary>
        /// Pushes the given settings into the controls and then reads them back into Settings, so
        /// the controls and Settings end up agreeing.
        /// </summary>
        public override void ApplySettings(DashboardItemSettings settings)
        {
            if (settings != null)
            {
                bool newSettings = false;

                // Each comparison is against the current Settings, and only a difference updates
                // the matching control.
                if (Settings.ListScope != settings.ListScope)
                {
                    cboScopes.SelectedIndex = (int)settings.ListScope;
                    newSettings = true;
                }

                if (Settings.ListViewableItems != settings.ListViewableItems)
                {
                    switch (settings.ListViewableItems)
                    {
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
                    newSettings = true;
                }

                if(Settings.FontFamilyName != settings.FontFamilyName)
                {
                    cboFonts.Text = settings.FontFamilyName.ToString();
                    newSettings = true;
                }

                // If anything differed, the incoming object replaces Settings and ApplyNewSettings
                // below then writes into it.
                if (newSettings)
                {
                    Settings = settings;
                }
            }
            else
            {
                // A null argument resets to the defaults: all outcomes, the list's current font
                // and the last hour.
                Settings.ListViewableItems = ListViewableItems.All;
                rdoAll.IsChecked = true;
                
                Settings.FontFamilyName = lstEvents.FontFamily.ToString();

                Settings.ListScope = ListScope.Last_Hour;
                cboScopes.SelectedIndex = 0;
            }

            // Runs in every case, even when nothing differed, so the page is reset to 1 and
            // rebuilt.
            ApplyNewSettings();
        }

        #endregion

        #region PrivateMethods

        protected override void SetTitle()
        {
            this.widgetTitle.Text = R.DashboardListsRecentWorkflowsTitle;
        }

        /// <summary>
        /// Reads the settings panel back into Settings: outcome filter first, since SetListView
        /// uses it, then scope and font.
        /// </summary>
        private void ApplyNewSettings()
        {
            // IsChecked is a nullable bool, so a radio counts as selected only when it holds true.
            if (this.rdoSuccess.IsChecked.HasValue && this.rdoSuccess.IsChecked.Value == true)
            {
                Settings.ListViewableItems = ListViewableItems.OnlySuccess;
                this.widgetTitle.Text = R.DashboardListsRecentWorkflowsTitle + " " + R.DashboardListsSuccessOnly;
            }
            else if (this.rdoFailure.IsChecked.HasValue && this.rdoFailure.IsChecked.Value == true)
            {
                Settings.ListViewableItems = ListViewableItems.OnlyFailure;
                this.widgetTitle.Text = R.DashboardListsRecentWorkflowsTitle + " " + R.DashboardListsFailureOnly;
            }
            else
            {
                Settings.ListViewableItems = ListViewableItems.All;
                this.widgetTitle.Text = R.DashboardListsRecentWorkflowsTitle;
            }

            // The filter may have shrunk the list, so paging restarts at the first page.
            m_PageNumber = 1;
            btnBack.IsEnabled = false;
            SetListView();
            // The scope is stored here but old events are only pruned in the CollectionChanged
            // handler, so a narrower scope takes effect on the next collection change.
            Settings.ListScope = (ListScope)cboScopes.SelectedIndex;

            // With no font selected, the list keeps its current font.
            Settings.FontFamilyName = cboFonts.SelectedItem != null ? cboFonts.SelectedItem.ToString() : lstEvents.FontFamily.ToString();
            lstEvents.FontFamily = new FontFamily(Settings.FontFamilyName);
         }

        private void SetListView()
        {
            // Events are shown newest first; the success filter keeps only Success, and the
            // failure filter keeps every other status.
            IOrderedEnumerable<ExecutionEventItemGUIConstruct> items = m_ExecutionEventsCollection.OrderByDescending(item => item.EventTime);

            switch (Settings.ListViewableItems)
            {
                case ListViewableItems.OnlySuccess:
                    items = m_ExecutionEventsCollection.Where(item => item.Status == WorkFlowItemExecutionStatus.Success).OrderByDescending(item => item.EventTime);
                    break;

                case ListViewableItems.OnlyFailure:
                    items = m_ExecutionEventsCollection.Where(item => item.Status != WorkFlowItemExecutionStatus.Success).OrderByDescending(item => item.EventTime);
                    break;

                case ListViewableItems.All:
                default:
                    break;
            }

            //Instead of setting the itemssource here we add the paged items to the paged collection
            //which is already bound
            m_ExecutionEventsPagedCollection.Clear();
            int i = 0;
            foreach (ExecutionEventItemGUIConstruct item in items)
            {
                i++;

                //Stop the iteration if we are above page limits
                if (i > (m_ListViewItemsSize * m_PageNumber))
                {
                    break;
                }

                //Start adding elements after we hit the page limit and leave once we hit the
                //next page limit
                if (i > (m_ListViewItemsSize * (m_PageNumber-1)))
                {
                    m_ExecutionEventsPagedCollection.Add(item);
                }
            }

            // Count runs the query again over the master collection.
            int NumEvents = items.Count<ExecutionEventItemGUIConstruct>();
            // Next stays enabled only while more events lie beyond this page: with 9 rows on page
            // 2, 18 events disable it and 19 enable it.
            if(m_ListViewItemsSize * this.m_PageNumber > NumEvents-1)
            {
                btnNext.IsEnabled = false;
            }

            else
            {
                btnNext.IsEnabled = true;
            }

            txtCurrentPage.Text = m_PageNumber.ToString();
            
            // Total pages rounds up and is never below 1: 19 events at 9 rows give 19 / 9 = 2 plus
            // 1 for the remainder, so 3, and 0 events give 1.
            int totalPages = m_ListViewItemsSize != 0 ? NumEvents / m_ListViewItemsSize : 0;
            if((m_ListViewItemsSize != 0 && NumEvents % m_ListViewItemsSize > 0) || totalPages == 0)
            {
                totalPages++;
            }

            txtTotalPages.Text = totalPages.ToString();
        }

        /// <summary>
        /// Fills the font combo with the installed font family names from System.Drawing, then
        /// shows the list's current font.
        /// </summary>
        private void SetAllFonts()
        {
            // The font collection is disposable, so it is released once the names are copied.
            using (InstalledFontCollection ifc = new InstalledFontCollection())
            {
                for(int j = ifc.Families.Length, i=0; i < j; i++)
                    cboFonts.Items.Add(ifc.Families[i].Name);
            }
            cboFonts.Text = lstEvents.FontFamily.ToString();
        }

        #endregion

        #region Events

        /// <summary>
        /// Whenever the collection changes either due to new data or due to a changed time scope
        /// we need to recalculate everything.  It checks to make sure we are not already changing
        /// the collection before it removes dates that are outside of the scope.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_ExecutionEventsCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (m_ChangingCollection)
                return;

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
                    cutOffTime = DateTime.Now.AddMonths(-1);
                    break;

                case ListScope.Last_Hour:
                    cutOffTime = DateTime.Now.AddHours(-1);
                    break;

                default:
                    cutOffTime = DateTime.Now.AddHours(-1);
                    break;

            }

            // The old events are copied into a list first, because removing from the collection
            // while enumerating it would throw.
            List<ExecutionEventItemGUIConstruct> listRemovals = new List<ExecutionEventItemGUIConstruct>(m_ExecutionEventsCollection.Where(p => p.EventTime < cutOffTime));
            for (int i = 0; i < listRemovals.Count; i++)
            {
                m_ExecutionEventsCollection.Remove(listRemovals[i]);
            }

            m_ChangingCollection = false;

            // Runs once after the pruning, with the guard cleared, whatever the change that caused
            // it.
            SetListView();
        }

        /// <summary>
        /// Clicking the settings icon hides the main panel; apply and cancel make it visible again.
        /// </summary>
        private void Settings_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.mainPanel.Visibility == Visibility.Visible)
            {
                this.mainPanel.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The widget closes by removing itself from its parent DragCanvas.
        /// </summary>
        private void Close_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DragCanvas panel = this.Parent as DragCanvas;
            panel.Children.Remove(this);
        }


        /// <summary>
        /// Back is clicked only when enabled, that is after a next click, so the page stays at 1 or
        /// above.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {            
            m_PageNumber--;
            SetListView();
            if (m_PageNumber == 1)
            {
                btnBack.IsEnabled = false;
            }
        }

        /// <summary>
        /// Next is enabled by SetListView only when events remain beyond the current page.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            m_PageNumber++;
            SetListView();
            btnBack.IsEnabled = true;
        }

        private void resizableContentControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Rows per page is recomputed from the new height, as in the constructor.
            m_ListViewItemsSize = (int)(this.lstEvents.ActualHeight / LISTVIEWITEM_HEIGHT) - 1;

            // The item count is read before the rebuild, so it is the old page's; when that page
            // was empty past page 1, the view steps back one page.
            if (this.lstEvents.Items.Count < 1 && m_PageNumber > 1)
            {
                m_PageNumber--;

            }

            SetListView();
        }

        /// <summary>
        /// Discards edits in the settings panel and shows the main panel again.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is copied into Settings here; the controls are set back from Settings.
            cboScopes.SelectedIndex = (int)Settings.ListScope;

            switch (Settings.ListViewableItems)
            {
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

            // A null font name leaves the font combo as it is.
            if(Settings.FontFamilyName != null)
            {
                cboFonts.Text = Settings.FontFamilyName.ToString();
            }
            this.mainPanel.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Shows the main panel and commits the panel's choices to Settings, which also sends the
        /// view back to page 1.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            this.mainPanel.Visibility = System.Windows.Visibility.Visible;
            ApplyNewSettings();
        }
        #endregion

    }
}
