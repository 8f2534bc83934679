/*
 * A WPF user control that lists execution events in a DevExpress grid, with a date-range preset
 * box, start and end editors, a refresh toggle, a column menu and a print preview. A load cycle
 * runs in order: LoadingChanged(true) clears TableContent and locks the date inputs, BindData
 * appends the rows, and LoadingChanged(false) unlocks them and shows the empty notice if nothing
 * arrived. TableContent is the grid's items source, so every add or clear shows at once. Printing
 * waits for a one-shot timer so the progress overlay can render before the document is built.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;
using DevExpress.Xpf.DocumentViewer;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cursors = System.Windows.Input.Cursors;
using DateTimeEditBox = ActiproSoftware.Windows.Controls.Editors.DateTimeEditBox;
using DispatcherTimer = System.Windows.Threading.DispatcherTimer;
using Menu = ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu;
using MenuItem = System.Windows.Controls.MenuItem;

namespace BelveNex.SMC.GUI.Reports
{
    /// <summary>
    /// Interaction logic for ExecutionEventsTableViewUC.xaml
    /// </summary>
    public partial class ExecutionEventsTableViewUC
    {
        public GridControl ContentGrid
        {
            get
            {
                return contentGrid;
            }
        }

        /// <summary>
        /// Usercontrol content
        /// </summary>
        public ObservableCollection<TabularExecutionEventsConstruct> TableContent { get; private set; }

        /// <summary>
        /// An empty start editor yields InfoManager.GetMinDateTime(); the print title compares
        /// against that value to tell an open-ended range.
        /// </summary>
        public DateTime StartDateTime
        {
            get
            {
                if (dtpStartDateTime.Value.HasValue)
                {
                    return dtpStartDateTime.Value.Value;
                }
                else
                {
                    return InfoManager.GetMinDateTime();
                }
            }
        }

        public DateTime EndDateTime
        {
            // An empty end editor falls back to the end of today, as the All preset uses.
            get { return dtpEndDateTime.Value ?? DateTime.Today.Add(m_Daylength); }
        }

        /// <summary>
        /// default constructor
        /// </summary>
        public ExecutionEventsTableViewUC()
        {
            // Must run first, because every later line uses controls created by the XAML.
            InitializeComponent();
            m_HelpTopic = HelpTopics.EXECUTION_EVENTS_REPORT;

            progressCircle.LoadAnimatedBitmap(Properties.Resources.circle);
            loadProgress.LoadAnimatedBitmap(Properties.Resources.circle);

            // This is computed once, so the cap stays at the day the control was constructed.
            dtpEndDateTime.Maximum = DateTime.Today.Add(m_Daylength);

            // Selects the Today preset, so the editors start at midnight today through today plus
            // m_Daylength.
            cboDates.SelectedIndex = 1;
            TableContent = new ObservableCollection<TabularExecutionEventsConstruct>();
            // Binding the grid to the collection lets BindData and LoadingChanged update rows
            // without touching the grid.
            contentGrid.ItemsSource = TableContent;
            gridColumnStart.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings() { DisplayFormat = "G" };
            // When the switch is set, End and Duration are removed and the grid groups by
            // transaction ID. Otherwise the user, transaction, workflow-instance and instance
            // columns are removed. Hidden columns stay in Columns, so their Visible flag can be
            // toggled later, but removed ones cannot.
            if (InfoManagerConstants.MASTER_SWITCH)
            {
                contentGrid.Columns.Remove(gridColumnEnd);
                contentGrid.Columns.Remove(gridColumnDuration);
                gridColumnEventID.Visible = false;
                gridColumnWorkflowInstanceID.Visible = false;
                contentGrid.GroupBy(gridColumnTransactionID);
            }
            else
            {
                contentGrid.Columns.Remove(gridColumnUser);
                contentGrid.Columns.Remove(gridColumnTransactionID);
                contentGrid.Columns.Remove(gridColumnWorkflowInstanceID);
                contentGrid.Columns.Remove(gridColumnInstanceID);
                gridColumnEnd.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings() { DisplayFormat = "G" };
                gridColumnDuration.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings() { DisplayTextConverter = new Utilities.DurationConverter() };
            }
            // Hidden in both modes, not removed.
            gridColumnConstructID.Visible = false;
        }

        /// <summary>
        /// Bind ordered list to grid table
        /// </summary>
        /// <param name="itemsList"></param>
        internal void BindData(IOrderedEnumerable<TabularExecutionEventsConstruct> itemsList)
        {
            // Appends in the given order without clearing, so callers rely on LoadingChanged(true)
            // to empty the table first.
            foreach (var item in itemsList)
            {
                TableContent.Add(item);
            }
        }

        /// <summary>
        /// Shows or hides the overlay and its animation. It is used only by the print path, which
        /// turns it on before the build and off in AfterBuildPages.
        /// </summary>
        private void ProgressCircleShowing(bool show)
        {
            if (show)
            {
                progressLayer.Visibility = Visibility.Visible;
                progressCircle.StartAnimate();
            }
            else
            {
                progressLayer.Visibility = Visibility.Hidden;
                progressCircle.StopAnimate();
            }
        }

        /// <summary>
        /// Besides the cursor and rows, this sets the refresh toggle to match the state and
        /// disables all three date inputs while loading, so the range cannot change mid-load.
        /// </summary>
        internal void LoadingChanged(bool IsStarting)
        {
            if (IsStarting)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                TableContent.Clear();
                noItemBorder.Visibility = Visibility.Hidden;
            }
            else
            {
                Mouse.OverrideCursor = null;
                if (TableContent.Count == 0)
                {
                    noItemBorder.Visibility = Visibility.Visible;
                }
            }

            btnRefresh.IsChecked = IsStarting;
            cboDates.IsEnabled = !IsStarting;
            dtpStartDateTime.IsEnabled = !IsStarting;
            dtpEndDateTime.IsEnabled = !IsStarting;
        }

        /// <summary>
        /// The refresh button works as a toggle. Checking it asks for a reload. Unchecking it asks
        /// for a stop and resets the UI right away, without waiting for the loader.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            if (btnRefresh.IsChecked == true)
            {
                RaiseReloadTableView();
            }
            else
            {
                RaiseStopTableViewLoading();
                LoadingChanged(false);
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            ProgressCircleShowing(true);

            var dispatcherTimer = new DispatcherTimer();
            // 10000 ticks is 1 ms. The delay only lets the wait cursor and overlay draw before the
            // heavy build in the tick handler.
            dispatcherTimer.Interval = new TimeSpan(10000);
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Start();

        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            var timer = sender as DispatcherTimer;
            // Stopped immediately, so the preview is built once per click.
            timer.Stop();

            DocumentPreviewWindow documentPreviewWindow = new DocumentPreviewWindow() { Owner = Application.Current.MainWindow };
            var tableView = (TableView)contentGrid.View;
            // Applies the preference set through the fit-to-page and actual-size menu items.
            tableView.PrintAutoWidth = OperationManager.SMCReportingPrefs.ReportFitToPage;

            PrintableControlLink link = new PrintableControlLink(tableView);
            string dateString;
            // With the All preset the start editor is empty, StartDateTime equals the minimum
            // date, and the title reads "Ending <end>". Otherwise it reads "<start> - <end>".
            if (StartDateTime == InfoManager.GetMinDateTime())
                dateString = "Ending " + EndDateTime.ToString();
            else
                dateString = string.Format(@"{0} - {1}", StartDateTime, EndDateTime);
            link.DocumentName = string.Format(@"Execution Events {0}", dateString);

            documentPreviewWindow.PreviewControl.DocumentSource = link;

            link.PaperKind = System.Drawing.Printing.PaperKind.Letter;
            link.Landscape = true;
            // Subscribed before CreateDocument so the overlay and wait cursor are cleared once
            // pages are built.
            link.PrintingSystem.AfterBuildPages += PrintingSystem_AfterBuildPages;
            link.CreateDocument(true);

            DevExpress.Xpf.Core.ThemeManager.SetThemeName(documentPreviewWindow, @"Office2016Black");
            documentPreviewWindow.ShowDialog();
        }

        private void columnsMenu_Click(object sender, RoutedEventArgs e)
        {
            var item = e.OriginalSource as MenuItem;
            // Each menu item's DataContext is expected to be the GridColumn it controls. Clicking
            // flips that column's visibility.
            var menuColumn = item.DataContext as GridColumn;
            menuColumn.Visible = !menuColumn.Visible;
        }

        private void PrintingSystem_AfterBuildPages(object sender, EventArgs e)
        {
            ProgressCircleShowing(false);
            Mouse.OverrideCursor = null;
        }

        private void cboDates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Detached so the preset's own writes to the editors don't fire
            // TimeControls_ValueChanged and force the selection to Custom. They are reattached
            // after the switch.
            dtpStartDateTime.ValueChanged -= TimeControls_ValueChanged;
            dtpEndDateTime.ValueChanged -= TimeControls_ValueChanged;

            switch (cboDates.SelectedIndex)
            {
                // Leaving the start empty makes StartDateTime fall back to the minimum date.
                case 0: //All
                    dtpStartDateTime.Value = null;
                    dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 1: //Today
                    dtpStartDateTime.Value = DateTime.Today;
                    dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 2: //Yesterday
                    dtpStartDateTime.Value = DateTime.Today.AddDays(-1);
                    dtpEndDateTime.Value = DateTime.Today.AddDays(-1).Add(m_Daylength);
                    break;
                case 3: //Last 7 Days
                    // Covers midnight seven days ago through the end of today, so eight calendar
                    // days.
                    dtpStartDateTime.Value = DateTime.Today.AddDays(-7);
                    dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 4: //Last 30 Days
                    // Uses a calendar month, not 30 days. For example, on 15 March in a non-leap
                    // year the start is 15 February, 28 days back.
                    dtpStartDateTime.Value = DateTime.Today.AddMonths(-1);
                    dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 5: //Custom
                    break;

            }
            dtpStartDateTime.ValueChanged += TimeControls_ValueChanged;
            dtpEndDateTime.ValueChanged += TimeControls_ValueChanged;

            // Every preset except Custom reloads immediately. Custom waits for the user to press
            // refresh.
            if (cboDates.SelectedIndex != 5)
            {
                RaiseReloadTableView();
            }
        }

        private void TimeControls_ValueChanged(object sender, ActiproSoftware.Windows.PropertyChangedRoutedEventArgs<DateTime?> e)
        {
            // Any manual edit of either editor switches the preset box to Custom, which does not
            // trigger a reload.
            cboDates.SelectedIndex = 5;
        }

        private void PrintFitToPage_Click(object sender, ExecuteRoutedEventArgs e)
        {
            // Stored in the shared preferences and read at the next print.
            OperationManager.SMCReportingPrefs.ReportFitToPage = true;
        }

        private void PrintActualSize_Click(object sender, ExecuteRoutedEventArgs e)
        {
            OperationManager.SMCReportingPrefs.ReportFitToPage = false;
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Syncs both radio-style items with the stored preference each time the menu opens.
            btnFitToPage.IsChecked = OperationManager.SMCReportingPrefs.ReportFitToPage;
            btnActualSize.IsChecked = !OperationManager.SMCReportingPrefs.ReportFitToPage;
        }
    }
}
