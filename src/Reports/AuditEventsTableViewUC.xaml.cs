/*
 * A WPF user control that lists audit events in a DevExpress grid and filters them by a date
 * range, which comes from a preset combo box or from two date pickers. Choosing a preset or
 * pressing refresh asks the TableBase base for a reload, and pressing refresh again asks it to
 * stop. The internal members expect the order LoadingChanged(true), then BindData, then
 * LoadingChanged(false), because starting a load clears the table. Printing waits one dispatcher
 * tick before building a landscape preview, so the wait cursor and progress circle appear first,
 * and hides them once the pages are built.
 */
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Properties;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.DocumentViewer;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using DevExpress.XtraPrinting;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace BelveNex.SMC.GUI.Reports
{
    /// <summary>
    /// Interaction logic for AuditEventsTableViewUC.xaml
    /// </summary>
    public partial class AuditEventsTableViewUC : TableBase
    {
        #region Properties
        /// <summary>
        /// This is the grid's ItemsSource and is created once in the constructor. BindData appends
        /// to it and LoadingChanged(true) clears it, and the grid follows through collection change
        /// notifications.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<TabularGeneralEventsConstruct> TableContent { get; private set; }
        public DevExpress.Xpf.Grid.GridControl ContentGrid
        {
            get
            {
                return this.contentGrid;
            }
        }

        public DateTime StartDateTime
        {
            get
            {
                // An empty start picker falls back to InfoManager.GetMinDateTime(), and
                // dispatcherTimer_Tick compares against that same value to title the printout
                // "Ending ...".
                return (dtpStartDateTime.Value.HasValue) ? dtpStartDateTime.Value.Value : InfoManager.GetMinDateTime();
            }
        }

        public DateTime EndDateTime
        {
            get
            {
                // An empty end picker means no upper bound and maps to the end of today.
                return (dtpEndDateTime.Value.HasValue) ? dtpEndDateTime.Value.Value : System.DateTime.Today.Add(m_Daylength);
            }
        }
        #endregion

        /// <summary>
        /// Initializes the AuditEventsTableViewUC class, creating a blank display on which
        /// audit events can be displayed
        /// </summary>
        public AuditEventsTableViewUC()
        {
            this.InitializeComponent();

            this.m_HelpTopic = HelpTopics.AuditEvents;

            progressCircle.LoadAnimatedBitmap(Properties.Resources.circle);
            loadProgress.LoadAnimatedBitmap(Properties.Resources.circle);

            // The end picker cannot go past today plus m_Daylength, which is the same value the
            // presets and EndDateTime use for "end of today".
            dtpEndDateTime.Maximum = System.DateTime.Today.Add(m_Daylength);
            cboDates.SelectedIndex = 1;//TODAY

            TableContent = new System.Collections.ObjectModel.ObservableCollection<TabularGeneralEventsConstruct>();
            contentGrid.ItemsSource = TableContent;
            // The "G" format shows the short date together with the long time, so events on the
            // same day can be told apart.
            gridColumnDateTime.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings { DisplayFormat = "G" };
            // These columns start hidden, and columnsMenu_Click can show them again.
            gridColumnEventID.Visible = false;
            gridColumnConstructID.Visible = false;
            gridColumnData.Visible = false;

        }

        internal void BindData(List<TabularGeneralEventsConstruct> itemsList)
        {
            // Only the incoming list is sorted, oldest first, and rows already in TableContent are
            // left as they are. Each load should therefore start with LoadingChanged(true) so the
            // grid shows one ordered run.
            var itemsSorted = from item in itemsList orderby item.DateTime select item;
            foreach (var item in itemsSorted)
            {
                TableContent.Add(item);
            }
        }

        /// <summary>
        /// Toggles whether or not the progress circle is shown
        /// </summary>
        /// <param name="show">wether or not to show the progress circle</param>
        private void ProgressCircleShowing(bool show)
        {
            if (show)
            {
                progressLayer.Visibility = System.Windows.Visibility.Visible;
                progressCircle.StartAnimate();
            }
            else
            {
                progressLayer.Visibility = System.Windows.Visibility.Hidden;
                progressCircle.StopAnimate();
            }
        }



        internal void LoadingChanged(bool IsStarting)
        {
            if (IsStarting)
            {
                // Starting a load sets a wait cursor, empties the grid and hides the no-items
                // banner.
                Mouse.OverrideCursor = Cursors.Wait;
                TableContent.Clear();
                noItemBorder.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                Mouse.OverrideCursor = null;
                // The banner shows only when a finished load added nothing.
                if (TableContent.Count == 0)
                {
                    noItemBorder.Visibility = System.Windows.Visibility.Visible;
                }
            }
            // The refresh toggle mirrors the loading state, so a click during a load reads
            // unchecked and cancels. The filters are locked while the load runs.
            btnRefresh.IsChecked = IsStarting;
            cboDates.IsEnabled = !IsStarting;
            dtpStartDateTime.IsEnabled = !IsStarting;
            dtpEndDateTime.IsEnabled = !IsStarting;
        }

        /// <summary>
        /// Handles the Click event for the button that refreshes the filterbar's information
        /// </summary>
        /// <param name="sender">object that fired the event</param>
        /// <param name="e">event params</param>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // WPF has already flipped IsChecked when Click fires. Checked means a new load was
            // requested, and unchecked means the user stopped a running one, so the UI is restored
            // at once.
            if (btnRefresh.IsChecked.Value)
            {
                this.RaiseReloadTableView();
            }
            else
            {
                this.RaiseStopTableViewLoading();
                LoadingChanged(false);
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            ProgressCircleShowing(true);

            // create the print time delay timer 
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            // 10,000 ticks of 100 ns each gives the dispatcher a chance to render the wait cursor
            // and progress circle before the tick handler blocks while building the document.
            dispatcherTimer.Interval = new TimeSpan(10000);            //1 millisecond
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Start();

        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer dispatcherTimer = sender as DispatcherTimer;
            // The timer is stopped first so the preview is built only once.
            dispatcherTimer.Stop();
            // create the print windows
            DocumentPreviewWindow pw = new DocumentPreviewWindow();
            pw.Owner = Application.Current.MainWindow;
            DevExpress.Xpf.Grid.TableView tv = (DevExpress.Xpf.Grid.TableView)contentGrid.View;
            // The fit-to-page preference is read at print time, so the ribbon choice made through
            // PrintFitToPage_Click or PrintActualSize_Click applies to the next print.
            tv.PrintAutoWidth = OperationManager.SMCReportingPrefs.ReportFitToPage;
            PrintableControlLink pcl = new PrintableControlLink(tv);

            string dateString = StartDateTime + " - " + EndDateTime;
            // For example, when the start picker is empty, the title becomes "Ending " followed by
            // the end date instead of a range.
            if (StartDateTime == InfoManager.GetMinDateTime())
            {
                dateString = "Ending " + EndDateTime;
            }

            pcl.DocumentName = string.Format("Audit Events - {0}", dateString);
            pw.PreviewControl.DocumentSource = pcl;
            pcl.PaperKind = PaperKind.Letter;
            pcl.Landscape = true;

            // The handler is attached before CreateDocument(true), which asks for pages to be
            // built in the background, so the progress indicator is cleared when building ends.
            // ShowDialog then blocks until the preview closes.
            pcl.PrintingSystem.AfterBuildPages += PrintingSystem_AfterBuildPages;
            pcl.CreateDocument(true);
            ThemeManager.SetThemeName(pw, "Office2016Black");
            pw.ShowDialog();



        }

        private void columnsMenu_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = e.OriginalSource as MenuItem;
            // Each column menu item's DataContext is expected to be a GridColumn, and a click
            // toggles that column's visibility.
            var tblClmn = menuItem.DataContext as DevExpress.Xpf.Grid.GridColumn;
            tblClmn.Visible = !tblClmn.Visible;
        }

        #region PrintEvents

        private void PrintingSystem_AfterBuildPages(object sender, EventArgs e)
        {
            ProgressCircleShowing(false);
            Mouse.OverrideCursor = null;
        }

        #endregion

        private void cboDates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The picker handlers are detached so that these preset assignments do not switch the
            // combo to Custom (index 5) and re-enter this method.
            dtpStartDateTime.ValueChanged -= TimeControls_ValueChanged;
            dtpEndDateTime.ValueChanged -= TimeControls_ValueChanged;
            switch (cboDates.SelectedIndex)
            {
                case 0:     //1ST POSSIBLE EVENT
                    // Clearing the start picker makes StartDateTime fall back to the minimum date,
                    // which means events from the earliest one onward.
                    dtpStartDateTime.Value = default(DateTime?);
                    dtpEndDateTime.Value = System.DateTime.Today.Add(m_Daylength);
                    break;
                case 1:     //TODAY
                    dtpStartDateTime.Value = System.DateTime.Today;
                    dtpEndDateTime.Value = System.DateTime.Today.Add(m_Daylength);
                    break;
                case 2:     //YESTERDAY
                    dtpStartDateTime.Value = System.DateTime.Today.AddDays(-1);
                    dtpEndDateTime.Value = (System.DateTime.Today.AddDays(-1)).Add(m_Daylength);
                    break;
                case 3:     //LAST WEEK
                    dtpStartDateTime.Value = System.DateTime.Today.AddDays(-7);
                    dtpEndDateTime.Value = System.DateTime.Today.Add(m_Daylength);
                    break;
                case 4:     //LAST MONTH
                    dtpStartDateTime.Value = System.DateTime.Today.AddMonths(-1);
                    dtpEndDateTime.Value = System.DateTime.Today.Add(m_Daylength);
                    break;
                case 5:     //CUSTOM RANGE
                    break;
            }
            dtpStartDateTime.ValueChanged += TimeControls_ValueChanged;
            dtpEndDateTime.ValueChanged += TimeControls_ValueChanged;
            // Custom range does not reload by itself. The user edits the pickers and then presses
            // refresh.
            if (cboDates.SelectedIndex != 5)
            {
                this.RaiseReloadTableView();
            }
        }

        private void TimeControls_ValueChanged(object sender, ActiproSoftware.Windows.PropertyChangedRoutedEventArgs<DateTime?> e)
        {
            // Any user edit to either picker switches the combo to Custom range. That selection
            // does not trigger a reload, so the edit takes effect on the next refresh.
            cboDates.SelectedIndex = 5;
        }

        private void PrintFitToPage_Click(object sender, ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs e)
        {
            OperationManager.SMCReportingPrefs.ReportFitToPage = true;
        }

        private void PrintActualSize_Click(object sender, ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs e)
        {
            OperationManager.SMCReportingPrefs.ReportFitToPage = false;
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Each time the menu opens, the two check states are synced with the stored preference
            // so they always show the opposite choices.
            btnFitToPage.IsChecked = OperationManager.SMCReportingPrefs.ReportFitToPage;
            btnActualSize.IsChecked = !OperationManager.SMCReportingPrefs.ReportFitToPage;
        }
    }
}
