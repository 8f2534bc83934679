/*
 * Drives a report view that charts how long tasks take to execute, for a repository item picked
 * from a tree in a drop-down and for a chosen date range. Picking an item or a date preset calls
 * the base class's reload methods. The base class then brackets each load with LoadingChanged,
 * which clears the shared data and locks the inputs, and fills the chart through LoadChart. Print
 * renders the chart into a bitmap for a print preview, and Export writes the bound ChartData rows
 * to a comma-separated file. The fit-to-page print choice lives in a shared reporting preference,
 * so it is read at print time rather than kept here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using ADODB;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Printing;
using Microsoft.Win32;

using BelveNex.Constructs.v11;
using BelveNex.Messages.WCF;
using BelveNex.Resources.SMC;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Properties;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.Reports
{
    /// <summary>
    /// Interaction logic for TaskExecutionDurationChartViewUC.xaml
    /// </summary>
    public partial class TaskExecutionDurationChartViewUC : ChartBase
    {
        #region Public Properties
        public override TreeView RepositoryTreeView { get { return repositoryObjectsTreeView; } }
        /// <summary>
        /// An empty start box, which the "All" preset produces by setting it to null, widens the
        /// range back to whatever InfoManager reports as the earliest time.
        /// </summary>
        public override DateTime StartDateTime {
            get {
                if (dtpStartDateTime.Value.HasValue)
                    return dtpStartDateTime.Value.Value;
                return InfoManager.GetMinDateTime();
            }
        }
        /// <summary>
        /// An empty end box falls back to the end of today, as the "All" preset uses.
        /// </summary>
        public override DateTime EndDateTime { get { return dtpEndDateTime.Value ?? DateTime.Today.Add(m_Daylength); } }
        #endregion

        #region Constructors
        /// <summary>
        /// The picker's maximum is capped at today plus m_Daylength so a custom end cannot pass the
        /// end of the current day. Index 1 selects the Today preset as the starting range.
        /// </summary>
        public TaskExecutionDurationChartViewUC()
        {
            InitializeComponent();

            m_HelpTopic = BelveNex.Utilities.v11.HelpTopics.TaskExecutionsDurationReport;
            progressCircle.LoadAnimatedBitmap(Properties.Resources.circle);
            loadProgress.LoadAnimatedBitmap(Properties.Resources.circle);
            this.dtpEndDateTime.Maximum = DateTime.Today.Add(m_Daylength);
            this.cboDates.SelectedIndex = 1;

            ChartData = new ObservableCollection<ChartViewExecutionsConstruct>();
        }
        #endregion

        #region Load Repository
        /// <summary>
        /// The tree's Tag holds the committed selection, set only by Enter or a click on the
        /// selected item. Moving through the tree therefore does not change the report until one of
        /// those happens. The drop-down text is built from that item: one fixed ID gets the
        /// all-tasks text, a folder gets the folder format, and any other type gets its localized
        /// type name with the item name. Only a tagged item whose own Tag is set triggers a chart
        /// reload. Anything else just shows a prompt or an invalid-item message.
        /// </summary>
        private void HandleRepositoryTreeViewSelectedForReport()
        {
            if (repositoryObjectsTreeView.Tag != null)
            {
                var treeViewItem = repositoryObjectsTreeView.Tag as TreeViewItem;
                if (treeViewItem != null && treeViewItem.Tag != null)
                {
                    AutomationObjectInfoConstruct oic = treeViewItem.Tag as AutomationObjectInfoConstruct;
                    if (oic.ID == "{E893A7FD-2758-4315-9181-93F8728332E5}")
                    {
                        repositoryObjectSelection.Text = R.CommonAllTasks;
                    }
                    else if (oic.AutomationObjectType == BelveNex.Constructs.v11.ConstructType.Folder)
                    {
                        repositoryObjectSelection.Text = string.Format(R.CommonRepositoryDropDownTextFormatFolderContent, R.CommonTasks, oic.Name);
                    }
                    else
                    {
                        var objectType = LocalizedEnumConverter.GetLocalizedFieldName(oic.AutomationObjectType);
                        repositoryObjectSelection.Text = string.Format(R.CommonRepositoryDropDownTextFormatObject, objectType, oic.Name);
                    }

                    RaiseReloadChartView();
                }
                else
                {
                    repositoryObjectSelection.Text = R.CommonRepositoryDropDownInvalidItem;
                }
            }
            else
            {
                repositoryObjectSelection.Text = R.CommonRepositoryDropDownSelectItem;
            }
        }
        #endregion

        #region Progress Circle
        /// <summary>
        /// The overlay's visibility and the animation are switched together, so a hidden circle
        /// never keeps animating.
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
                progressLayer.Visibility = Visibility.Collapsed;
                progressCircle.StopAnimate();
            }
        }
        #endregion

        #region Overriden Methods
        /// <summary>
        /// BeginInit and EndInit bracket the refill so the chart can hold off redrawing while the
        /// collection is cleared and refilled one item at a time. UpdateLayout then forces the new
        /// series to be measured at once.
        /// </summary>
        internal override void LoadChart(IEnumerable<ChartViewExecutionsConstruct> chartItems)
        {
            contentChart.BeginInit();

            ChartData.Clear();
            foreach (var chartItem in chartItems)
                ChartData.Add(chartItem);

            contentChart.EndInit();
            contentChart.UpdateLayout();
        }

        /// <summary>
        /// At the start of a load the cached execution and duration dictionaries and the chart data
        /// are emptied, so results from an earlier range or item cannot mix in. The "no items"
        /// border is shown only after a load ends with nothing added. The refresh toggle mirrors
        /// the loading state, and the date and repository inputs stay disabled until the load
        /// finishes or is stopped.
        /// </summary>
        internal override void LoadingChanged(bool IsStarting)
        {
            if (IsStarting)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                m_ExecutionDictionary.Clear();
                m_DurationDictionary.Clear();
                ChartData.Clear();
                noItemBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                Mouse.OverrideCursor = null;

                if (ChartData.Count == 0)
                    noItemBorder.Visibility = Visibility.Visible;
            }
            btnRefresh.IsChecked = IsStarting;
            cboDates.IsEnabled = !IsStarting;
            dtpStartDateTime.IsEnabled = !IsStarting;
            dtpEndDateTime.IsEnabled = !IsStarting;
            repositoryObjectsDropDown.IsEnabled = !IsStarting;
        }
        #endregion

        #region Event Handlers
        #region Repository DropDown
        /// <summary>
        /// Enter toggles the drop-down, Down only opens it and Up only closes it, so repeated arrow
        /// presses are harmless.
        /// </summary>
        protected void repositoryObjectsDropDown_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    {
                        repositoryObjectsDropDown.IsDropDownOpen = !repositoryObjectsDropDown.IsDropDownOpen;
                        break;
                    }
                case Key.Down:
                    {
                        if (!repositoryObjectsDropDown.IsDropDownOpen)
                            repositoryObjectsDropDown.IsDropDownOpen = true;
                        break;
                    }
                case Key.Up:
                    {
                        if (repositoryObjectsDropDown.IsDropDownOpen)
                            repositoryObjectsDropDown.IsDropDownOpen = false;
                        break;
                    }
            }
        }
        protected void repositoryObjectsTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Enter commits the highlighted tree item as the report source in the same way a
                // click on it does.
                case Key.Enter:
                    {
                        if (repositoryObjectsTreeView.SelectedItem != null)
                        {
                            repositoryObjectsDropDown.IsDropDownOpen = false;
                            repositoryObjectsTreeView.Tag = repositoryObjectsTreeView.SelectedItem;

                            HandleRepositoryTreeViewSelectedForReport();
                        }
                        break;
                    }
                // Focus moves on before the drop-down closes, so Tab leaves the control instead of
                // staying inside the collapsed tree.
                case Key.Tab:
                    {
                        repositoryObjectsTreeView.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));//move focus on tab
                        repositoryObjectsDropDown.IsDropDownOpen = false;//close dropdown
                        break;
                    }
            }
        }
        /// <summary>
        /// The selection counts only when the button is released over the selected item itself.
        /// This stops a release elsewhere in the tree from committing a stale selection.
        /// </summary>
        protected void repositoryObjectsTreeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (repositoryObjectsTreeView.SelectedItem != null)
            {
                UIElement dep = (UIElement)e.MouseDevice.DirectlyOver;
                TreeViewItem selectedItem = repositoryObjectsTreeView.SelectedItem as TreeViewItem;
                if (selectedItem != null && dep.IsDescendantOf(selectedItem))
                {
                    repositoryObjectsDropDown.IsDropDownOpen = false;
                    repositoryObjectsTreeView.Tag = repositoryObjectsTreeView.SelectedItem;

                    HandleRepositoryTreeViewSelectedForReport();
                }
            }
        }
        /// <summary>
        /// Children are sorted on expand by Name and then by Header, which covers items carrying
        /// either kind of label. One fixed ID keeps its own order.
        /// </summary>
        protected void repositoryObjectsTreeView_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)e.OriginalSource;
            var construct = item.Tag as AutomationObjectInfoConstruct;
            if (construct != null && construct.ID != "{B1114A8C-6429-49ca-85AA-B09711BBCAB6}")
            {
                item.Items.SortDescriptions.Clear();
                item.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", ListSortDirection.Ascending));
                item.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Header", ListSortDirection.Ascending));
            }

        }
        /// <summary>
        /// On opening, the committed item is scrolled into view and focus goes to the tree, so the
        /// keyboard handlers above take effect right away.
        /// </summary>
        protected void repositoryObjectsDropDown_IsDropDownOpenChanged(object sender, C1.WPF.PropertyChangedEventArgs<bool> e)
        {
            if (e.NewValue)
            {
                TreeViewItem twi = repositoryObjectsTreeView.Tag as TreeViewItem;
                if (twi != null)
                    twi.BringIntoView();

                repositoryObjectsTreeView.Focus();
            }
        }
        #endregion

        #region Refresh
        /// <summary>
        /// The toggle's new checked state decides the action. Checking it starts a fresh load from
        /// the repository tree. Unchecking it stops the running load and restores the idle UI
        /// straight away rather than waiting for the load to report back.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            if (btnRefresh.IsChecked.Value)
                RaiseReloadRepositoryTreeView();
            else
            {
                RaiseStopChartViewLoading();
                LoadingChanged(false);
            }
        }
        #endregion

        #region Print
        /// <summary>
        /// The wait cursor and progress circle are cleared only in PrintingSystem_AfterBuildPages,
        /// once the document pages exist.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            //setup Progress circle
            ProgressCircleShowing(true);

            //give circle a chance to start
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // A TimeSpan of 10000 ticks is one millisecond. The point is only to return to the
            // dispatcher so the circle can render before the preview is built.
            dispatcherTimer.Interval = new TimeSpan(10000);
            dispatcherTimer.Start();
        }

        //build print document after a delay to allow circle to start
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer at once makes it fire a single time. Otherwise a new preview
            // window would open every millisecond.
            DispatcherTimer timer = sender as DispatcherTimer;
            timer.Stop();

            DocumentPreviewWindow preview = new DocumentPreviewWindow();
            preview.Owner = Application.Current.MainWindow;

            // The link has a single detail area, filled by link_CreateDetail with a bitmap of the
            // chart and laid out through the "PrintingData" template on landscape letter paper.
            SimpleLink link = new SimpleLink();
            link.DetailCount = 1;
            link.DetailTemplate = this.Resources["PrintingData"] as DataTemplate;
            link.CreateDetail += new EventHandler<DevExpress.Xpf.Printing.CreateAreaEventArgs>(link_CreateDetail);

            preview.PreviewControl.DocumentSource = link;

            link.PaperKind = System.Drawing.Printing.PaperKind.Letter;
            link.Landscape = true;

            link.PrintingSystem.AfterBuildPages += new EventHandler(PrintingSystem_AfterBuildPages);
            link.CreateDocument(true);

            DevExpress.Xpf.Core.ThemeManager.SetThemeName(preview, "Office2016Black");
            preview.ShowDialog();
        }

        /// <summary>
        /// A legend is attached only while the chart is captured and removed afterwards, so the
        /// printout has one while the on-screen chart stays without one. The chart is painted
        /// through a VisualBrush into a DrawingVisual and rasterized at 96 dpi, so the bitmap's
        /// pixel size equals the chosen width and height.
        /// </summary>
        void link_CreateDetail(object sender, DevExpress.Xpf.Printing.CreateAreaEventArgs e)
        {
            // Show a legend on the print layout while rendering...
            contentChart.Legend = new Legend();
            contentChart.UpdateLayout();

            VisualBrush chartBrush = new VisualBrush(contentChart);
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
            double height = contentChart.ActualHeight;
            double width = contentChart.ActualWidth;
            // Fit-to-page scales the chart into an 800 by 600 box and keeps its shape. Without it
            // the on-screen size is used as it is.
            if (OperationManager.SMCReportingPrefs.ReportFitToPage)
            {
                double pageHeight = 600.0;
                double pageWidth = 800.0;

                // First, determine the page ratio
                double pageRatio = pageHeight / pageWidth;

                // Next, determine chart's aspect ratio
                double chartAspectRatio = height / width;
                // Example: a chart 900 high and 600 wide has ratio 1.5, above the page's 0.75, so
                // height becomes 600 and width 600 / 1.5 = 400. A chart 400 high and 1000 wide has
                // ratio 0.4, so width becomes 800 and height 800 × 0.4 = 320.
                if (chartAspectRatio > pageRatio)
                {
                    width = pageHeight / chartAspectRatio;
                    height = pageHeight;
                }
                else
                {
                    height = pageWidth * chartAspectRatio;
                    width = pageWidth;
                }
            }
            drawingContext.DrawRectangle(chartBrush, null, new Rect(0, 0, width, height));
            drawingContext.Close();
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)width, (int)height, 96, 96, PixelFormats.Pbgra32);

            bmp.Render(drawingVisual);
            contentChart.Legend = null;
            contentChart.UpdateLayout();
            e.Data = bmp;
        }

        /// <summary>
        /// Runs once the printing system has built the pages, ending the busy state that
        /// btnPrint_Click began.
        /// </summary>
        private void PrintingSystem_AfterBuildPages(object sender, EventArgs e)
        {
            ProgressCircleShowing(false);
            Mouse.OverrideCursor = null;
        }
        #endregion Print

        #region Date Selection
        /// <summary>
        /// The picker handlers are detached while a preset writes its dates. Otherwise each write
        /// would raise TimeControls_ValueChanged and switch the combo to Custom in the middle of
        /// the switch.
        /// </summary>
        private void cboDates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.dtpStartDateTime.ValueChanged -= new EventHandler<ActiproSoftware.Windows.PropertyChangedRoutedEventArgs<DateTime?>>(TimeControls_ValueChanged);
            this.dtpEndDateTime.ValueChanged -= new EventHandler<ActiproSoftware.Windows.PropertyChangedRoutedEventArgs<DateTime?>>(TimeControls_ValueChanged);

            switch (this.cboDates.SelectedIndex)
            {
                // End dates are the chosen day plus m_Daylength, so the range covers through the
                // end of that day rather than stopping at its midnight.
                case 0:             //All
                    this.dtpStartDateTime.Value = null;
                    this.dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 1:             //Today
                    this.dtpStartDateTime.Value = DateTime.Today;
                    this.dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 2:             //Yesterday
                    this.dtpStartDateTime.Value = DateTime.Today.AddDays(-1);
                    this.dtpEndDateTime.Value = DateTime.Today.AddDays(-1).Add(m_Daylength);
                    break;
                case 3:             //Last 7 Days
                    this.dtpStartDateTime.Value = DateTime.Today.AddDays(-7);
                    this.dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 4:             //Last 30 Days
                    // This preset steps back one calendar month with AddMonths, not a fixed count
                    // of days.
                    this.dtpStartDateTime.Value = DateTime.Today.AddMonths(-1);
                    this.dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 5:             //Custom
                default:
                    break;
            }

            this.dtpStartDateTime.ValueChanged += new EventHandler<ActiproSoftware.Windows.PropertyChangedRoutedEventArgs<DateTime?>>(TimeControls_ValueChanged);
            this.dtpEndDateTime.ValueChanged += new EventHandler<ActiproSoftware.Windows.PropertyChangedRoutedEventArgs<DateTime?>>(TimeControls_ValueChanged);

            // Custom does not reload by itself, since its dates come from the pickers the user is
            // still editing.
            if (this.cboDates.SelectedIndex != 5)
                RaiseReloadChartView();
        }

        //Custom start and/or end date manually set
        private void TimeControls_ValueChanged(object sender, ActiproSoftware.Windows.PropertyChangedRoutedEventArgs<DateTime?> e)
        {
            this.cboDates.SelectedIndex = 5;
        }
        #endregion Date Selection

        #region Print Preferences
        /// <summary>
        /// Both print-size choices write the shared reporting preference, which link_CreateDetail
        /// reads the next time a print is made.
        /// </summary>
        private void PrintFitToPage_Click(object sender, ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs e)
        {
            OperationManager.SMCReportingPrefs.ReportFitToPage = true;
        }

        private void PrintActualSize_Click(object sender, ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs e)
        {
            OperationManager.SMCReportingPrefs.ReportFitToPage = false;
        }

        /// <summary>
        /// The check marks are refreshed from the preference on every opening, so they stay in step
        /// even if it was changed elsewhere.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            this.btnFitToPage.IsChecked = OperationManager.SMCReportingPrefs.ReportFitToPage;
            this.btnActualSize.IsChecked = !OperationManager.SMCReportingPrefs.ReportFitToPage;
        }
        #endregion Print Preferences

        #region Export
        /// <summary>
        /// The file is written only after the dialog returns true. A cancel or close returns false,
        /// and nothing is written.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            var sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.ValidateNames = true;
            sfd.DereferenceLinks = true;
            sfd.Title = BelveNex.Resources.SMC.GUI.R.ReportsCommonExportChartDataTitle;
            sfd.Filter = BelveNex.Resources.SMC.GUI.R.ReportsCommonExportChartDataFilter;
            sfd.FileName = string.Empty;
            bool? showDialog = sfd.ShowDialog();
            if (showDialog.HasValue && showDialog.Value)
            {
                try
                {
                    StringBuilder sb = new StringBuilder();

                    // add header row
                    sb.Append(string.Format("{0},{1},{2},{3}{4}", R.ConstructTypeTask, BelveNex.Resources.SMC.GUI.R.ReportsCommonMaxTime, BelveNex.Resources.SMC.GUI.R.ReportsCommonMinTime, BelveNex.Resources.SMC.GUI.R.ReportsCommonAvgTime, System.Environment.NewLine));

                    // add data row
                    foreach (var item in ChartData)
                    {
                        // Names go through EscapeCsvField, while the three durations are written
                        // with three decimals, for example 12.3456 becomes "12.346".
                        sb.Append(string.Format("{0},{1:0.000},{2:0.000},{3:0.000}{4}", EscapeCsvField(item.Name), item.Maximum, item.Minimum, item.Average, System.Environment.NewLine));
                    }
                    // The whole text is built in memory before one write, so a formatting error
                    // happens before the file is touched.
                    FileUtilities.WriteAllText(sfd.FileName, sb.ToString());
                }
                catch (Exception ex)
                {
                    // Any failure while building or writing the file is passed to ExceptionManager
                    // instead of escaping the click handler.
                    ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
                }
            }
        }
        #endregion Export
        #endregion

    }
}
