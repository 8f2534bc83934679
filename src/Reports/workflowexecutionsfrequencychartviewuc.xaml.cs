/*
 * Shows a workflow-execution frequency chart for a repository object picked from a drop-down tree,
 * and lets the user choose a date range, print the chart or export its data to CSV. The refresh
 * toggle asks the base class to reload the repository tree. Confirming a tree item stores it in
 * the tree's Tag and raises a chart reload. LoadingChanged brackets each load by clearing state,
 * suspending both charts and locking the inputs, and LoadChart fills ChartData in between.
 * Printing and export both use the chart shown by the stacked check box: the stacked or the plain
 * chart for printing, and percentages or raw counts for export.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;
using Microsoft.Win32;
using BelveNex.Resources.SMC;
using DevExpress.Xpf.Charts;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Editors.Primitives;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Properties;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using AButton = ActiproSoftware.Windows.Controls.Ribbon.Controls.Button;
using AMenu = ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Printing;
using System.Drawing.Printing;
using DevExpress.Xpf.Core;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using C1.WPF;
using System;

namespace BelveNex.SMC.GUI.Reports
{
    public partial class WorkflowExecutionsFrequencyChartViewUC : ChartBase
    {
        #region Properties

        public override TreeView RepositoryTreeView
        {
            get { return repositoryObjectsTreeView; }
        }

        public override DateTime StartDateTime
        {
            // An empty start box falls back to InfoManager.GetMinDateTime(); the first date preset
            // relies on this by clearing the start value.
            get { return dtpStartDateTime.Value == null ? InfoManager.GetMinDateTime() : dtpStartDateTime.Value.Value; }
        }

        public override DateTime EndDateTime
        {
            // An empty end box falls back to the end of today, as the "All" preset uses.
            get { return dtpEndDateTime.Value ?? DateTime.Today.Add(m_Daylength); }
        }
    
        #endregion Properties

        #region Constructors

        public WorkflowExecutionsFrequencyChartViewUC()
        {
            InitializeComponent();
            m_HelpTopic = HelpTopics.Reports_WorkflowExecutionsFrequencyChartView;
            progressCircle.LoadAnimatedBitmap(Properties.Resources.circle);
            loadProgress.LoadAnimatedBitmap(Properties.Resources.circle);
            // Caps the end picker at the same end-of-today value that the presets use, so later
            // dates can't be chosen.
            dtpEndDateTime.Maximum = DateTime.Today.Add(m_Daylength);
            // Selects the second preset, "Today", as the starting range.
            cboDates.SelectedIndex = 1;
            ChartData = new ObservableCollection<ChartViewExecutionsConstruct>();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Replaces the whole contents of the shared ChartData collection instead of assigning a
        /// new one, so anything bound to it sees each added item.
        /// </summary>
        internal override void LoadChart(IEnumerable<ChartViewExecutionsConstruct> chartItems)
        {
            ChartData.Clear();
            foreach (ChartViewExecutionsConstruct item in chartItems) { ChartData.Add(item); }
        }

        /// <summary>
        /// Turns the item stored in the tree's Tag into the drop-down caption and raises a chart
        /// reload only when that item carries an AutomationObjectInfoConstruct. A Tag that isn't a
        /// TreeViewItem, or one with no Tag of its own, shows the invalid-item text. A null Tag
        /// shows the select-item prompt.
        /// </summary>
        private void HandleRepositoryTreeViewSelectedForReport()
        {
            if (repositoryObjectsTreeView.Tag != null)
            {
                var tvi = repositoryObjectsTreeView.Tag as TreeViewItem;
                if (tvi != null && tvi.Tag != null)
                {
                    AutomationObjectInfoConstruct oic = tvi.Tag as AutomationObjectInfoConstruct;
                    // One fixed ID gets the localized "all workflows" caption instead of a
                    // type-and-name caption.
                    if (oic.ID == "{589D12C2-1282-4466-B7E3-FE547509AF31}")
                    {
                        repositoryObjectSelection.Text = R.CommonAllWorkFlows;
                    }
                    else
                    {
                        if (oic.AutomationObjectType == ConstructType.Folder)
                        {
                            // Folders use the folder-content format, which always names the
                            // Workflow type together with the folder name.
                            repositoryObjectSelection.Text = string.Format(R.CommonRepositoryDropDownTextFormatFolderContent, ConstructType.Workflow, oic.Name);
                        }
                        else
                        {
                            string fieldName = LocalizedEnumConverter.GetLocalizedFieldName(oic.AutomationObjectType);
                            repositoryObjectSelection.Text = string.Format(R.CommonRepositoryDropDownTextFormatObject, fieldName, oic.Name);
                        }
                    }
                    this.RaiseReloadChartView();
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

        /// <summary>
        /// Called with true when a load starts and with false when it ends or is cancelled. The
        /// start branch empties both dictionaries and ChartData, then opens a BeginInit batch on
        /// both charts.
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
                contentChart.BeginInit();
                stackedChart.BeginInit();

                // Records that BeginInit was called, so the end branch calls EndInit only once and
                // only after a matching start.
                m_ControlIsInitializing = true;
            }
            else
            {
                Mouse.OverrideCursor = null;
                // An empty result after loading shows the no-items panel that the start branch
                // hid.
                if (ChartData.Count == 0) { noItemBorder.Visibility = Visibility.Visible; }
                
                if (m_ControlIsInitializing)
                {
                    m_ControlIsInitializing = false;
                    contentChart.EndInit();
                    stackedChart.EndInit();
                }
            }

            // The refresh toggle mirrors the loading state, so clicking it while checked cancels
            // the load through btnRefresh_Click. The range and object inputs stay locked until
            // loading ends.
            btnRefresh.IsChecked = IsStarting;
            cboDates.IsEnabled = !IsStarting;
            dtpStartDateTime.IsEnabled = !IsStarting;
            dtpEndDateTime.IsEnabled = !IsStarting;
            repositoryObjectsDropDown.IsEnabled = !IsStarting;
        }

        #region EVENT HANDLERS

        /// <summary>
        /// Return toggles the drop-down, Down opens it only while it is closed, and Up closes it
        /// only while it is open.
        /// </summary>
        protected void repositoryObjectsDropDown_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                repositoryObjectsDropDown.IsDropDownOpen = !repositoryObjectsDropDown.IsDropDownOpen;
            }
            else if (e.Key == Key.Down && !repositoryObjectsDropDown.IsDropDownOpen)
            {
                repositoryObjectsDropDown.IsDropDownOpen = true;
            }
            else if (e.Key == Key.Up && repositoryObjectsDropDown.IsDropDownOpen)
            {
                repositoryObjectsDropDown.IsDropDownOpen = false;
            }
        }

        protected void repositoryObjectsTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            // Return on a selected item closes the drop-down and commits the highlighted item as
            // the report selection. Tab moves focus onward and closes the list without committing.
            if (repositoryObjectsTreeView.SelectedItem != null && e.Key == Key.Return)
            {
                repositoryObjectsDropDown.IsDropDownOpen = false;
                repositoryObjectsTreeView.Tag = repositoryObjectsTreeView.SelectedItem;
                this.HandleRepositoryTreeViewSelectedForReport();
            }
            else if (e.Key == Key.Tab)
            {
                repositoryObjectsTreeView.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                repositoryObjectsDropDown.IsDropDownOpen = false;
            }
        }

        protected void repositoryObjectsTreeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (repositoryObjectsTreeView.SelectedItem != null)
            {
                // The release counts only if the element under the mouse lies inside the selected
                // item's visual tree. Releases elsewhere in the tree leave the committed selection
                // unchanged.
                UIElement clicked = (UIElement)e.MouseDevice.DirectlyOver;
                var tvi = repositoryObjectsTreeView.SelectedItem as TreeViewItem;
                if (tvi != null && clicked.IsDescendantOf(tvi))
                {
                    repositoryObjectsDropDown.IsDropDownOpen = false;
                    repositoryObjectsTreeView.Tag = repositoryObjectsTreeView.SelectedItem;
                    this.HandleRepositoryTreeViewSelectedForReport();
                }
            }
        }

        protected void repositoryObjectsTreeView_Expanded(object sender, RoutedEventArgs e)
        {
            var expandedItem = (TreeViewItem)e.OriginalSource;
            var expandedInfo = expandedItem.Tag as AutomationObjectInfoConstruct;
            // Items whose Tag is not an AutomationObjectInfoConstruct, and the one fixed ID, keep
            // their existing order. Every other expanded item is sorted by Name, then by Header.
            if (expandedInfo != null && expandedInfo.ID != "{B1114A8C-6429-49ca-85AA-B09711BBCAB6}")
            {
                //add the sort description before any access to the ItemsSource to avoid PropertyChanged Events Overload
                expandedItem.Items.SortDescriptions.Clear();
                expandedItem.Items.SortDescriptions.Add(new SortDescription("Name",ListSortDirection.Ascending));
                expandedItem.Items.SortDescriptions.Add(new SortDescription("Header",ListSortDirection.Ascending));
            }
        }

        protected void repositoryObjectsDropDown_IsDropDownOpenChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            if (e.NewValue)
            {
                // On opening, the committed item is scrolled into view and the tree takes keyboard
                // focus, so the arrow keys and Return work at once.
                var selectedTvi = repositoryObjectsTreeView.Tag as TreeViewItem;
                if (selectedTvi != null)
                {
                    selectedTvi.BringIntoView();
                }
                repositoryObjectsTreeView.Focus();
            }
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {

            // When checked, only the repository tree reload is raised here. The chart reload
            // follows once an item is committed.
            if (btnRefresh.IsChecked.Value)
            {
                //first, load the repository
                this.RaiseReloadRepositoryTreeView();
            }
            else
            {
                // When unchecked, the load is stopped and the UI is reset directly, since no
                // normal end of loading will arrive.
                this.RaiseStopChartViewLoading();
                this.LoadingChanged(false);
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            this.ProgressCircleShowing(true);
            // 10000 ticks is one millisecond. The one-shot timer lets the dispatcher show the wait
            // cursor and progress layer before the preview document is built on the UI thread.
            var task = new DispatcherTimer() { Interval = new TimeSpan(10000) };
            task.Tick += new EventHandler(dispatcherTimer_Tick);
            task.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            var timer = sender as DispatcherTimer;
            // The timer is stopped at once, so the preview opens only once per click.
            timer.Stop();

            DocumentPreviewWindow previewWindow = new DocumentPreviewWindow() { Owner = Application.Current.MainWindow };
            SimpleLink link = new SimpleLink();
            // A single detail row is requested, and link_CreateDetail supplies the chart bitmap
            // for it.
            link.DetailCount = 1;
            link.DetailTemplate = (DataTemplate)this.Resources["PrintingData"];
            link.CreateDetail += link_CreateDetail;
            previewWindow.PreviewControl.DocumentSource = link;
            
            link.PaperKind = PaperKind.Letter;
            link.Landscape = true;

            // The cursor and progress layer are restored in PrintingSystem_AfterBuildPages, after
            // the pages are built, rather than here.
            link.PrintingSystem.AfterBuildPages += PrintingSystem_AfterBuildPages;
            link.CreateDocument(true);
            ThemeManager.SetThemeName(previewWindow, "Office2016Black");
            // ShowDialog blocks until the preview closes. Its owner is the main window.
            previewWindow.ShowDialog();
        }

        private void link_CreateDetail(object sender, CreateAreaEventArgs e)
        {
            ChartControl chart = null;

            if (chkStacked.IsChecked.Value)
            {
                chart = stackedChart;
            }
            else
            {
                chart = contentChart;
            }

            // A legend is attached only for the print image and layout is updated, so the measured
            // size and the render include it. Both are undone after rendering.
            chart.Legend = new Legend();
            chart.UpdateLayout();

            // The chart is painted through a VisualBrush into a DrawingVisual, so it can be drawn
            // at a size other than its on-screen size.
            VisualBrush visualBrush = new VisualBrush(chart);
            DrawingVisual drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();
        
            double renderHeight = chart.ActualHeight;
            double renderWidth = chart.ActualWidth;

            // Fit-to-page scales to an 800×600 box while keeping the chart's aspect ratio. A
            // 1000×500 chart has ratio 0.5, not above 0.75, so it becomes 800×400. A 400×600 chart
            // has ratio 1.5, so it becomes 400×600.
            if (OperationManager.SMCReportingPrefs.ReportFitToPage)
            {
                double pageHeight = 600;
                double pageWidth = 800;
                double pageRatio = pageHeight / pageWidth;
                double graphRatio = renderHeight / renderWidth;

                if (graphRatio > pageRatio)
                {
                    renderWidth = pageHeight / graphRatio;
                    renderHeight = pageHeight;
                }
                else
                {
                    renderHeight = pageWidth * graphRatio;
                    renderWidth = pageWidth;
                }
            }

            drawingContext.DrawRectangle(visualBrush, null,
                          new Rect(0, 0, renderWidth, renderHeight));
            drawingContext.Close();

            // The size is truncated to whole pixels at 96 dpi, so one device-independent unit maps
            // to one pixel.
            RenderTargetBitmap bmpCopied = new RenderTargetBitmap((int)renderWidth,
                          (int)renderHeight, 96, 96, PixelFormats.Pbgra32);
            bmpCopied.Render(drawingVisual);

            chart.Legend = null;
            chart.UpdateLayout();
            e.Data = bmpCopied;
        }

        private void PrintingSystem_AfterBuildPages(object sender, EventArgs e)
        {
            ProgressCircleShowing(false);
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// The date-box handlers are detached while a preset writes the dates. Otherwise
        /// TimeControls_ValueChanged would switch the selection to Custom in the middle of the
        /// preset.
        /// </summary>
        private void cboDates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            dtpStartDateTime.ValueChanged -= TimeControls_ValueChanged;
            dtpEndDateTime.ValueChanged -= TimeControls_ValueChanged;
            switch(cboDates.SelectedIndex)
            {
                case 0:
                    //BelvenexManagementConsoleLifeSpan
                    dtpStartDateTime.Value = null;
                    dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 1:
                    //Today
                    dtpStartDateTime.Value = DateTime.Today;
                    dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 2:
                    //Yesterday
                    dtpStartDateTime.Value = DateTime.Today.AddDays(-1);
                    dtpEndDateTime.Value = DateTime.Today.AddDays(-1).Add(m_Daylength);
                    break;
                case 3:
                    //Last 7 days
                    dtpStartDateTime.Value = DateTime.Today.AddDays(-7);
                    dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 4:
                    //Last 30 days
                    dtpStartDateTime.Value = DateTime.Today.AddMonths(-1);
                    dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 5:
                    //Custom
                    break;
            }
       
            dtpStartDateTime.ValueChanged += TimeControls_ValueChanged;
            dtpEndDateTime.ValueChanged += TimeControls_ValueChanged;
            
            // Every preset except Custom raises a reload. Custom, including the switch made by
            // editing a date, leaves the user to refresh.
            if (cboDates.SelectedIndex != 5)
            {
                this.RaiseReloadChartView();
            }
        }

        private void TimeControls_ValueChanged(object sender, PropertyChangedRoutedEventArgs<DateTime?> e)
        {
            // Any manual date edit marks the range as Custom, index 5.
            cboDates.SelectedIndex = 5;
        }

        private void PrintFitToPage_Click(object sender, ExecuteRoutedEventArgs e)
        {
            // This preference is read by link_CreateDetail when the next print image is rendered,
            // and by ContextMenu_Opened for the check marks.
            OperationManager.SMCReportingPrefs.ReportFitToPage=true;
        }

        private void PrintActualSize_Click(object sender, ExecuteRoutedEventArgs e)
        {
            OperationManager.SMCReportingPrefs.ReportFitToPage=false;
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The two menu items are kept mutually exclusive, reflecting the stored preference
            // each time the menu opens.
            btnFitToPage.IsChecked = OperationManager.SMCReportingPrefs.ReportFitToPage;
            btnActualSize.IsChecked = !OperationManager.SMCReportingPrefs.ReportFitToPage;
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog df = new SaveFileDialog()
            {
                ValidateNames = true,
                DereferenceLinks = true,
                Title = BelveNex.Resources.SMC.GUI.R.ReportsCommonExportChartDataTitle,
                Filter = BelveNex.Resources.SMC.GUI.R.ReportsCommonExportChartDataFilter,
                FileName = string.Empty,
            };

            bool? dialogResult = df.ShowDialog();
            // A cancelled or closed dialog writes nothing.
            if (dialogResult.HasValue && dialogResult.Value == true)
            {
                try
                {
                    StringBuilder sb = new StringBuilder();
                    // The header row is the localized workflow label followed by the five result
                    // kinds, in the same order as the data columns.
                    sb.Append(string.Format("{0},{1},{2},{3},{4},{5}{6}", R.ConstructTypeWorkflow, R.ConstructRunResultTypeSuccess, R.ConstructRunResultTypeFailure, R.ConstructRunResultTypeStopped, R.ConstructRunResultTypeAborted, R.ConstructRunResultTimedOut,Environment.NewLine));
     
                    foreach(var item in ChartData)
                    {
                        double sum = item.Success + item.Failure + item.Stopped + item.Aborted + item.TimedOut;
                        // An all-zero row divides by 1 instead of 0, so it exports as zero
                        // percentages rather than NaN.
                        if (sum == 0) { sum = 1; }
                        if (chkStacked.IsChecked.Value)
                        {
                            // In stacked mode each count is written as a share of the row total
                            // with two decimals. For example, Success 3 and Failure 1 give 75.00%
                            // and 25.00%.
                            sb.Append(string.Format("{0},{1:P2},{2:P2},{3:P2},{4:P2},{5:P2}{6}", EscapeCsvField(item.Name), item.Success / sum, item.Failure / sum, item.Stopped / sum, item.Aborted / sum, item.TimedOut / sum, Environment.NewLine));
                        }
                        else
                        {
                            // In normal mode the raw counts are written. Only the name passes
                            // through EscapeCsvField.
                            sb.Append(string.Format("{0},{1},{2},{3},{4},{5}{6}", EscapeCsvField(item.Name), item.Success, item.Failure, item.Stopped, item.Aborted, item.TimedOut, Environment.NewLine));
                        }

                    }
                    FileUtilities.WriteAllText(df.FileName, sb.ToString());
                }
                catch (Exception ex)
                {
                    // Any failure while building or writing the file goes to the shared exception
                    // handler instead of propagating out of the click handler.
                    BelveNex.Utilities.v11.ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
                }
            }
        }
        #endregion EVENT HANDLERS

        #endregion  Methods
    }
}
