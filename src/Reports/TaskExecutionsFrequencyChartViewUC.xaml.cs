/*
 * Shows per-task execution results (success, failure, stopped, aborted, timed out) for a chosen
 * repository object and date range in two chart controls, contentChart and stackedChart, with
 * print preview and CSV export. A tree selection or a date preset updates the controls and then
 * calls the base class's RaiseReloadChartView. Loading is bracketed by LoadingChanged(true) and
 * LoadingChanged(false), and the rows arrive through LoadChart into ChartData. Printing runs from
 * the button, through a one-shot DispatcherTimer, to a preview window whose single detail is a
 * bitmap of whichever chart chkStacked selects. The fit-to-page choice lives in
 * OperationManager.SMCReportingPrefs, where the context menu writes it and link_CreateDetail reads
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Threading;

using AM = BelveNex;
using AMC = BelveNex.Constructs.v11;
using AMG = BelveNex.SMC.GUI;
using AMRes = BelveNex.Resources.SMC;
using AMGRes = BelveNex.Resources.SMC.GUI;
using AMU = BelveNex.Utilities.v11;

using ADODB;

using DevExpress.Xpf.DocumentViewer;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using ActiproSoftware.Windows;
using System.Drawing.Printing;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Microsoft.Win32;

namespace BelveNex.SMC.GUI.Reports
{
    public partial class TaskExecutionsFrequencyChartViewUC : ChartBase
    {
        /// <summary>
        /// Hands the control's own repository tree to the base class.
        /// </summary>
        public override TreeView RepositoryTreeView
        {
            get
            {
                return repositoryObjectsTreeView;
            }
        }

        public override DateTime StartDateTime
        {
            get
            {
                // A cleared start picker is what preset 0 in cboDates_SelectionChanged produces,
                // so that preset asks for everything from InfoManager's minimum date onward.
                if (dtpStartDateTime.Value.HasValue)
                {
                    return dtpStartDateTime.Value.Value;
                }
                else
                {
                    return AMU.InfoManager.GetMinDateTime();
                }
            }
        }

        public override DateTime EndDateTime
        {
            get
            {
                // A cleared end picker is reported as today plus m_Daylength, the same end
                // that the "All" preset in cboDates_SelectionChanged uses.
                if (dtpEndDateTime.Value.HasValue)
                {
                    return dtpEndDateTime.Value.Value;
                }
                else
                {
                    return DateTime.Today.Add(m_Daylength);
                }
            }
        }

        public TaskExecutionsFrequencyChartViewUC()
        {
            InitializeComponent();

            m_HelpTopic = AMU.HelpTopics.TaskExecutionFrequencyChartView;
            progressCircle.LoadAnimatedBitmap(Properties.Resources.circle);
            loadProgress.LoadAnimatedBitmap(Properties.Resources.circle);

            // The end picker is capped at the same end-of-range value that the presets assign, so
            // no preset value goes over the maximum.
            dtpEndDateTime.Maximum = DateTime.Today.Add(m_Daylength);

            // Index 1 is the "today" preset in cboDates_SelectionChanged, which fills both pickers
            // and raises a reload.
            cboDates.SelectedIndex = 1;

            ChartData = new ObservableCollection<BelveNex.SMC.GUI.Constructs.ChartViewExecutionsConstruct>();
        }

        /// <summary>
        /// Adds all chartitems to the series collection
        /// </summary>
        /// <param name="chartItems">The chart items.</param>
        internal override void LoadChart(IEnumerable<BelveNex.SMC.GUI.Constructs.ChartViewExecutionsConstruct> chartItems)
        {
            // Clears and refills the existing ObservableCollection instead of replacing it, so
            // anything holding ChartData gets Reset and Add notifications. Items keep the order in
            // which the enumerable yields them.
            ChartData.Clear();

            foreach (BelveNex.SMC.GUI.Constructs.ChartViewExecutionsConstruct item in chartItems)
            {
                ChartData.Add(item);
            }
        }

        /// <summary>
        /// Handles when the repository tree view is selected.
        /// </summary>
        private void HandleRepositoryTreeViewSelectedForReport()
        {
            // The tree view's Tag holds the TreeViewItem the user last committed with Enter or a
            // click, not just the highlighted one.
            if (repositoryObjectsTreeView.Tag != null)
            {
                TreeViewItem tag = repositoryObjectsTreeView.Tag as TreeViewItem;

                if (tag != null && tag.Tag != null)
                {
                    AMC.AutomationObjectInfoConstruct infoConstruct = tag.Tag as AMC.AutomationObjectInfoConstruct;

                    // The committed item's ID is matched against a fixed ID, and that one entry
                    // gets the "all tasks" label. Folders get the folder-content format, and any
                    // other object gets its localized type name plus its name.
                    if (infoConstruct.ID == "{E893A7FD-2758-4315-9181-93F8728332E5}")
                    {
                        repositoryObjectSelection.Text = AMRes.R.CommonAllTasks;
                    }
                    else if (infoConstruct.AutomationObjectType == AMC.ConstructType.Folder)
                    {
                        repositoryObjectSelection.Text = String.Format(AMRes.R.CommonRepositoryDropDownTextFormatFolderContent,
                            AMRes.R.CommonTasks, infoConstruct.Name);
                    }
                    else
                    {
                        string objType = AMRes.LocalizedEnumConverter.GetLocalizedFieldName(infoConstruct.AutomationObjectType);
                        repositoryObjectSelection.Text = String.Format(AMRes.R.CommonRepositoryDropDownTextFormatObject,
                            objType, infoConstruct.Name);
                    }

                    // A reload is raised only when a valid item was committed. The invalid-item
                    // and select-item branches only change the label text.
                    RaiseReloadChartView();
                }
                else
                {
                    repositoryObjectSelection.Text = AMRes.R.CommonRepositoryDropDownInvalidItem;
                }
            }
            else
            {
                repositoryObjectSelection.Text = AMRes.R.CommonRepositoryDropDownSelectItem;
            }
        }

        /// <summary>
        /// Shows or hides the overlay and starts or stops its animation together, so the spinner
        /// never animates while hidden.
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

        internal override void LoadingChanged(bool IsStarting)
        {
            if (IsStarting)
            {
                // While loading, the wait cursor applies to the whole application until the false
                // call resets it.
                Mouse.OverrideCursor = Cursors.Wait;

                m_ExecutionDictionary.Clear();
                m_DurationDictionary.Clear();
                ChartData.Clear();
                
                noItemBorder.Visibility = Visibility.Collapsed;
                
                // BeginInit on both charts holds off their updates while ChartData is filled. The
                // flag makes sure EndInit runs once and only after a matching BeginInit, even if
                // LoadingChanged(false) is called again, as the stop path in btnRefresh_Click can
                // do.
                contentChart.BeginInit();
                stackedChart.BeginInit();
                m_ControlIsInitializing = true;
            }
            else
            {
                Mouse.OverrideCursor = null;

                // The "no items" border is shown only after loading finishes with an empty
                // ChartData. At the start it is hidden, so stale state does not show during a
                // load.
                if (ChartData.Count == 0)
                {
                    noItemBorder.Visibility = Visibility.Visible;
                }

                if (m_ControlIsInitializing)
                {
                    m_ControlIsInitializing = false;
                    contentChart.EndInit();
                    stackedChart.EndInit();
                }
            }

            // This has to be done for those instances when the SMC is loading itself from the menu
            btnRefresh.IsChecked = IsStarting;
            // The range and object inputs are locked while loading, so a reload cannot be raised
            // in the middle of one.
            cboDates.IsEnabled = !(IsStarting);
            dtpStartDateTime.IsEnabled = !(IsStarting);
            dtpEndDateTime.IsEnabled = !(IsStarting);
            repositoryObjectsDropDown.IsEnabled = !(IsStarting);
        }

        /// <summary>
        /// Called when the repository tree view's drop down label is clicked
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        protected void repositoryObjectsDropDown_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter toggles the drop-down, Down opens it only if closed, and Up closes it only if
            // open. Other keys pass through unchanged.
            if (e.Key == Key.Return)
            {
                repositoryObjectsDropDown.IsDropDownOpen = !repositoryObjectsDropDown.IsDropDownOpen;
            }
            else if (e.Key == Key.Down && repositoryObjectsDropDown.IsDropDownOpen == false)
            {
                repositoryObjectsDropDown.IsDropDownOpen = true;
            }
            else if (e.Key == Key.Up && repositoryObjectsDropDown.IsDropDownOpen == true)
            {
                repositoryObjectsDropDown.IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// Handle selection change
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        protected void repositoryObjectsTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits the highlighted node by copying it into the tree's Tag, which
            // HandleRepositoryTreeViewSelectedForReport then reads. Tab moves focus on and closes
            // the drop-down without committing.
            if (repositoryObjectsTreeView.SelectedItem != null && e.Key == Key.Return)
            {
                repositoryObjectsDropDown.IsDropDownOpen = false;
                repositoryObjectsTreeView.Tag = repositoryObjectsTreeView.SelectedItem;
                HandleRepositoryTreeViewSelectedForReport();
            }
            else if (e.Key == Key.Tab)
            {
                repositoryObjectsTreeView.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                repositoryObjectsDropDown.IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// Handle selection change
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        protected void repositoryObjectsTreeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (repositoryObjectsTreeView.SelectedItem != null)
            {
                UIElement directlyOverElement = (UIElement)e.MouseDevice.DirectlyOver;
                TreeViewItem selectedItem = repositoryObjectsTreeView.SelectedItem as TreeViewItem;

                if (selectedItem != null)
                {
                    // The commit happens only when the element under the pointer lies inside the
                    // selected item's visual subtree. A button release anywhere else in the tree
                    // leaves the committed choice as it was.
                    if (directlyOverElement.IsDescendantOf(selectedItem))
                    {
                        repositoryObjectsDropDown.IsDropDownOpen = false;
                        repositoryObjectsTreeView.Tag = repositoryObjectsTreeView.SelectedItem;
                        HandleRepositoryTreeViewSelectedForReport();
                    }
                }
            }
        }

        /// <summary>
        /// Before the tree view expands will sort the root folders to appear at top and children will appear below root folders
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        protected void repositoryObjectsTreeView_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanded bubbles, so OriginalSource is the item that actually expanded, which is not
            // always the sender.
            TreeViewItem parentNode = (TreeViewItem)e.OriginalSource;

            AMC.AutomationObjectInfoConstruct parentInfoConstruct = parentNode.Tag as AMC.AutomationObjectInfoConstruct;

            // Nodes whose ID matches this fixed ID keep their children's existing order. Every
            // other node sorts by Name and then by Header.
            if (parentInfoConstruct != null && parentInfoConstruct.ID != "{B1114A8C-6429-49ca-85AA-B09711BBCAB6}")
            {
                // Clearing first keeps repeated expansions from stacking duplicate sort
                // descriptions.
                parentNode.Items.SortDescriptions.Clear();
                parentNode.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                parentNode.Items.SortDescriptions.Add(new SortDescription("Header", ListSortDirection.Ascending));
            }
        }

        protected void repositoryObjectsDropDown_IsDropDownOpenChanged(object sender, C1.WPF.PropertyChangedEventArgs<bool> e)
        {
            // On opening, the committed item is scrolled into view and the tree takes focus, so
            // the tree's KeyDown handler receives Enter, Tab and the arrow keys.
            if (e.NewValue == true)
            {
                TreeViewItem tvi = repositoryObjectsTreeView.Tag as TreeViewItem;
                if (tvi != null)
                {
                    tvi.BringIntoView();
                }
                repositoryObjectsTreeView.Focus();
            }
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // The toggle's checked state is the request. Checking starts a fresh load through the
            // tree reload. Unchecking asks the loader to stop, then runs the end-of-load steps
            // directly to restore the cursor, the inputs and the chart init state.
            if (btnRefresh.IsChecked.Value)
            {
                RaiseReloadRepositoryTreeView();
            }
            else
            {
                RaiseStopChartViewLoading();
                LoadingChanged(false);
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // We have to kludge this otherwise the progress
            //  image will not appear if you right click from
            //  the chart. It works when you use the keyboard because
            //  we message a dpc call.
            Mouse.OverrideCursor = Cursors.Wait;
            ProgressCircleShowing(true);

            // The preview is built on a timer tick instead of inline, so the dispatcher can first
            // render the progress overlay. 10000 ticks is one millisecond.
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(10000);
            dispatcherTimer.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer dis = (DispatcherTimer)sender;
            // Stopping the timer at once makes it fire only one time per print request.
            dis.Stop();

            DocumentPreviewWindow preview = new DocumentPreviewWindow();
            preview.Owner = Application.Current.MainWindow;

            SimpleLink link = new SimpleLink();
            // One detail row, laid out by the "PrintingData" template from the control's
            // resources, carries the chart image that link_CreateDetail supplies.
            link.DetailCount = 1;
            link.DetailTemplate = this.Resources["PrintingData"] as DataTemplate;

            // chart to print
            link.CreateDetail += new EventHandler<CreateAreaEventArgs>(link_CreateDetail);
            preview.PreviewControl.DocumentSource = link;

            // document properties
            link.PaperKind = System.Drawing.Printing.PaperKind.Letter;
            link.Landscape = true;
            // The overlay and wait cursor stay up until the pages are built.
            // PrintingSystem_AfterBuildPages clears them before ShowDialog blocks.
            link.PrintingSystem.AfterBuildPages += PrintingSystem_AfterBuildPages;
            // Document creation is started here, and ShowDialog then keeps this handler blocked
            // until the modal preview closes.
            link.CreateDocument(true);

            ThemeManager.SetThemeName(preview, "Office2016Black");
            preview.ShowDialog();
            return;
        }

        private void link_CreateDetail(object sender, CreateAreaEventArgs e)
        {
            ChartControl chart = null;

            // The printed chart is the one the stacked checkbox selects, so it matches what the
            // user is viewing.
            if (chkStacked.IsChecked.Value)
            {
                chart = stackedChart;
            }
            else
            {
                chart = contentChart;
            }

            // A legend exists only for the snapshot. UpdateLayout makes it measured before
            // capture, and the legend is removed and laid out again after rendering.
            chart.Legend = new Legend();
            chart.UpdateLayout();

            VisualBrush visual = new VisualBrush(chart);
            DrawingVisual visualMap = new DrawingVisual();
            DrawingContext context = visualMap.RenderOpen();
            double height = chart.ActualHeight;
            double width = chart.ActualWidth;

            // Fit to page scales the chart, keeping its height-to-width ratio, to fit 600 by 800
            // units. With pagedRatio 0.75, a chart 900 high and 600 wide has ratio 1.5, so it
            // becomes 400 wide and 600 high. A chart 400 high and 1000 wide has ratio 0.4, so it
            // becomes 800 wide and 320 high.
            if (OperationManager.SMCReportingPrefs.ReportFitToPage)
            {
                double pagedWidth = 600d;
                double pagedHeight = 800d;
                double pagedRatio = pagedWidth / pagedHeight;
                double startRatio = height / width;

                if (startRatio > pagedRatio)
                {
                    width = pagedWidth / startRatio;
                    height = pagedWidth;
                }
                else
                {
                    height = pagedHeight * startRatio;
                    width = pagedHeight;
                }
            }

            // The VisualBrush stretches the live chart into the target rectangle, so the bitmap
            // holds the chart scaled to width by height rather than cropped.
            context.DrawRectangle(new VisualBrush(chart), null, new Rect(0, 0, width, height));
            context.Close();

            // The bitmap is 96 DPI, so one device-independent unit is one pixel. The sizes are
            // truncated to whole pixels.
            RenderTargetBitmap image = new RenderTargetBitmap((int)width, (int)height, 96, 96, PixelFormats.Pbgra32);
            image.Render(visualMap);
            chart.Legend = null;
            chart.UpdateLayout();

            e.Data = image;
        }

        private void PrintingSystem_AfterBuildPages(object sender, EventArgs e)
        {
            ProgressCircleShowing(false);
            Mouse.OverrideCursor = null;
        }

        private void TimeControls_ValueChanged(object sender, PropertyChangedRoutedEventArgs<DateTime?> e)
        {
            // A hand edit of either picker switches the combo to index 5, the custom range. That
            // preset changes nothing and raises no reload.
            cboDates.SelectedIndex = 5;
        }

        private void cboDates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The pickers' handlers are detached while a preset writes them. Otherwise each write
            // would run TimeControls_ValueChanged and jump the combo to the custom index.
            dtpStartDateTime.ValueChanged -= TimeControls_ValueChanged;
            dtpEndDateTime.ValueChanged -= TimeControls_ValueChanged;
            switch (cboDates.SelectedIndex)
            {
                // Presets: 0 clears the start for all history, 1 is today, 2 is yesterday only, 3
                // is the last seven days through today, and 4 is the last month through today.
                // Each end is a day start plus m_Daylength.
                case 0:
                    dtpStartDateTime.Value = null;
                    dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 1:
                    dtpStartDateTime.Value = DateTime.Today;
                    dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 2:
                    dtpStartDateTime.Value = DateTime.Today.AddDays(-1);
                    dtpEndDateTime.Value = DateTime.Today.AddDays(-1).Add(m_Daylength);
                    break;
                case 3:
                    dtpStartDateTime.Value = DateTime.Today.AddDays(-7);
                    dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 4:
                    dtpStartDateTime.Value = DateTime.Today.AddMonths(-1);
                    dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 5:
                    break;
            }
            dtpStartDateTime.ValueChanged += TimeControls_ValueChanged;
            dtpEndDateTime.ValueChanged += TimeControls_ValueChanged;
            // Only a real preset raises a reload. Custom ranges are left for the user to apply.
            if (cboDates.SelectedIndex != 5)
            {
                RaiseReloadChartView();
            }
        }

        private void PrintFitToPage_Click(object sender, ExecuteRoutedEventArgs e)
        {
            // Both menu handlers write the shared preference that link_CreateDetail reads at print
            // time.
            OperationManager.SMCReportingPrefs.ReportFitToPage = true;
        }

        private void PrintActualSize_Click(object sender, ExecuteRoutedEventArgs e)
        {
            OperationManager.SMCReportingPrefs.ReportFitToPage = false;
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The two menu checks mirror the preference as exclusive options every time the menu
            // opens.
            btnFitToPage.IsChecked = OperationManager.SMCReportingPrefs.ReportFitToPage;
            btnActualSize.IsChecked = !OperationManager.SMCReportingPrefs.ReportFitToPage;
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.ValidateNames = true;
            saveFileDialog.DereferenceLinks = true;
            saveFileDialog.Title = AMGRes.R.ReportsCommonExportChartDataTitle;
            saveFileDialog.Filter = AMGRes.R.ReportsCommonExportChartDataFilter;
            // The export uses the chart's in-memory ChartData, not a fresh query, so it matches
            // what was last loaded.
            saveFileDialog.FileName = String.Empty;

            // Show save file dialog box
            Nullable<bool> result = saveFileDialog.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                try
                {
                    StringBuilder csv = new StringBuilder();

                    //Add header 
                    csv.Append(String.Format("{0},{1},{2},{3},{4},{5}{6}",
                        AMRes.R.ConstructTypeTask, 
                        AMRes.R.ConstructRunResultTypeSuccess,
                        AMRes.R.ConstructRunResultTypeFailure,
                        AMRes.R.ConstructRunResultTypeStopped, 
                        AMRes.R.ConstructRunResultTypeAborted,
                        AMRes.R.ConstructRunResultTimedOut,
                        Environment.NewLine));

                    // Add rows
                    foreach (BelveNex.SMC.GUI.Constructs.ChartViewExecutionsConstruct record in ChartData)
                    {
                        // The total is used only for the stacked percentages. A zero total becomes
                        // 1, so a task with no runs exports 0 for every share instead of dividing
                        // by zero.
                        double totalCount = record.Success + record.Failure + record.Stopped + record.Aborted + record.TimedOut;

                        if (totalCount == 0)
                        {
                            totalCount = 1;
                        }

                        // Stacked mode writes each result's share with two decimals in the current
                        // culture's percent format. For example, Success 3 and Failure 1 give a
                        // total of 4, which writes 75.00 and 25.00 percent. Otherwise the raw
                        // counts are written.
                        if (chkStacked.IsChecked.Value)
                        {
                            csv.Append(String.Format("{0},{1:P2},{2:P2},{3:P2},{4:P2},{5:P2}{6}",
                               EscapeCsvField(record.Name),
                               Convert.ToDouble(record.Success) / totalCount,
                               Convert.ToDouble(record.Failure) / totalCount,
                               Convert.ToDouble(record.Stopped) / totalCount,
                               Convert.ToDouble(record.Aborted) / totalCount,
                               Convert.ToDouble(record.TimedOut) / totalCount,
                               Environment.NewLine));
                        }
                        else
                        {
                            csv.Append(String.Format("{0},{1},{2},{3},{4},{5}{6}",
                               EscapeCsvField(record.Name),
                               record.Success,
                               record.Failure,
                               record.Stopped,
                               record.Aborted,
                                record.TimedOut,
                               Environment.NewLine));
                        }
                    }

                    AMU.FileUtilities.WriteAllText(saveFileDialog.FileName, csv.ToString());
                }
                catch (Exception ex)
                {
                    // Any failure while building or writing the file goes to the shared exception
                    // handler, and no partial result is reported to the user here.
                    AMU.ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
                }
            }
        }
    }
}
