/*
 * Hosts a chart of workflow execution durations, with a repository tree picker, a date-range
 * selector, printing and CSV export. Committing an object in the tree or choosing a preset range
 * raises a chart reload. The refresh toggle raises either a tree reload or a stop. Loaded rows
 * arrive through LoadChart into ChartData, which both the chart and the export read.
 * LoadingChanged brackets each load by clearing state, locking the inputs and showing an
 * empty-result notice. Printing runs from a one-shot timer, renders the chart to a bitmap for a
 * preview window and sizes it by the shared fit-to-page preference that the print menu sets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing.Printing;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.Utilities.v11;
using BelveNex.Constructs.v11;
using DevExpress.Xpf.Charts;
using System.Text;
using System.ComponentModel;
using System.Windows.Threading;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Core;

namespace BelveNex.SMC.GUI.Reports
{
	public partial class WorkflowExecutionsDurationChartViewUC : ChartBase
	{
		public override TreeView RepositoryTreeView
		{
			get { return this.repositoryObjectsTreeView; }
		}

		public override DateTime StartDateTime
		{
            // An empty start box means no lower bound, read as InfoManager.GetMinDateTime().
            // Preset 0 produces this by clearing the start picker.
            get { return (this.dtpStartDateTime.Value.HasValue) ? dtpStartDateTime.Value.Value : InfoManager.GetMinDateTime(); }
		}

		public override DateTime EndDateTime
		{
			// An empty end box is read as the end of today, the same end the presets use.
			get { return (this.dtpEndDateTime.Value.HasValue) ? this.dtpEndDateTime.Value.Value : DateTime.Today.Add(m_Daylength); }
		}
		
		public WorkflowExecutionsDurationChartViewUC()
		{
			this.InitializeComponent();

            this.m_HelpTopic = HelpTopics.WorkFlowExecutionDurationChart;

            // Both animated circles share one resource. progressCircle belongs to the print
            // overlay toggled by ProgressCircleShowing.
            this.progressCircle.LoadAnimatedBitmap(Properties.Resources.circle);
            this.loadProgress.LoadAnimatedBitmap(Properties.Resources.circle);

            // Caps the end picker at the same end-of-today value that the presets and EndDateTime
            // use, so later days cannot be picked.
            dtpEndDateTime.Maximum = DateTime.Today.Add(m_Daylength);
            // Index 1 is the today preset in cboDates_SelectionChanged.
            cboDates.SelectedIndex = 1;
               
			this.ChartData = new ObservableCollection<ChartViewExecutionsConstruct>();
		}

		internal override void LoadChart(IEnumerable<ChartViewExecutionsConstruct> chartItems)
		{
			// BeginInit and EndInit wrap the whole refill, so the chart takes all items as one
			// update instead of redrawing for every Clear and Add.
			this.contentChart.BeginInit();
			this.ChartData.Clear();
			foreach (ChartViewExecutionsConstruct chartItem in chartItems)
				this.ChartData.Add(chartItem);
			this.contentChart.EndInit();
			this.contentChart.UpdateLayout();
		}

        #region Repository Object TreeView Events

        /// <summary>
        /// The tree's Tag holds the committed TreeViewItem, and that item's Tag holds its
        /// AutomationObjectInfoConstruct. The keyboard and mouse handlers set the tree's Tag before
        /// calling this method. A reload is raised only when a construct is found. A null tree Tag
        /// shows the select-an-item prompt, and an item without a Tag shows the invalid-item text.
        /// </summary>
        private void HandleRepositoryTreeViewSelectedForReport()
        {
            if (repositoryObjectsTreeView.Tag != null )
            {
                TreeViewItem treeItem = repositoryObjectsTreeView.Tag as TreeViewItem;
                if (treeItem != null && treeItem.Tag != null)
                {
                    AutomationObjectInfoConstruct automationObject = treeItem.Tag as AutomationObjectInfoConstruct;
                    // This fixed ID gets the all-workflows caption instead of a name-based one.
                    if (automationObject.ID == "{589D12C2-1282-4466-B7E3-FE547509AF31}")
                    {
                        repositoryObjectSelection.Text = BelveNex.Resources.SMC.R.CommonAllWorkFlows;
                    }
                    else if (automationObject.AutomationObjectType == ConstructType.Folder)
                    {
                        // Folders get the folder-content format, filled with
                        // ConstructType.Workflow and the folder name.
                        repositoryObjectSelection.Text = string.Format(BelveNex.Resources.SMC.R.CommonRepositoryDropDownTextFormatFolderContent, ConstructType.Workflow, automationObject.Name);
                    }
                    else 
                    {
                        // Every other object type is shown with its localized type name and its
                        // own name.
                        String constructType = BelveNex.Resources.SMC.LocalizedEnumConverter.GetLocalizedFieldName(automationObject.AutomationObjectType);
                        repositoryObjectSelection.Text = string.Format(BelveNex.Resources.SMC.R.CommonRepositoryDropDownTextFormatObject, constructType, automationObject.Name);
                    }
                    RaiseReloadChartView();
                }
                else
                {
                    repositoryObjectSelection.Text = BelveNex.Resources.SMC.R.CommonRepositoryDropDownInvalidItem;
                }
            }
            else
            {
                repositoryObjectSelection.Text = BelveNex.Resources.SMC.R.CommonRepositoryDropDownSelectItem;
            }
        }

        protected void repositoryObjectsDropDown_KeyDown(object sender, KeyEventArgs e)
        {
            // Return toggles the drop-down, Down only opens it and Up only closes it, so the arrow
            // keys do nothing when the drop-down is already in the requested state.
            if (e.Key == Key.Return)
            {
                this.repositoryObjectsDropDown.IsDropDownOpen = !this.repositoryObjectsDropDown.IsDropDownOpen;
            }
            else if (e.Key == Key.Down && !this.repositoryObjectsDropDown.IsDropDownOpen)
            {
                this.repositoryObjectsDropDown.IsDropDownOpen = true;
            }
            else if (e.Key == Key.Up && this.repositoryObjectsDropDown.IsDropDownOpen)
            {
                this.repositoryObjectsDropDown.IsDropDownOpen = false;
            }
        }

        protected void repositoryObjectsTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            // Return commits the highlighted item by closing the drop-down and storing it in the
            // tree's Tag, which HandleRepositoryTreeViewSelectedForReport reads. Plain arrow
            // navigation only moves the selection and does not reload.
            if (this.repositoryObjectsTreeView.SelectedItem != null && e.Key == Key.Return)
            {
                this.repositoryObjectsDropDown.IsDropDownOpen = false;
                repositoryObjectsTreeView.Tag = this.repositoryObjectsTreeView.SelectedItem;
                HandleRepositoryTreeViewSelectedForReport();
            }
            else if (e.Key == Key.Tab)
            {
                // Tab moves focus on to the next control and then closes the drop-down, leaving
                // the committed selection unchanged.
                this.repositoryObjectsTreeView.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                this.repositoryObjectsDropDown.IsDropDownOpen = false;
            }
        }

        protected void repositoryObjectsTreeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.repositoryObjectsTreeView.SelectedItem != null)
            {
                UIElement clickedElement = e.MouseDevice.DirectlyOver as UIElement;
                TreeViewItem selectionContainer = this.repositoryObjectsTreeView.SelectedItem as TreeViewItem;
                // The selection is committed only when the mouse is released over an element
                // inside the selected item's container. A release over blank tree space or another
                // part of the control leaves the earlier choice in place.
                if (selectionContainer != null && clickedElement.IsDescendantOf(selectionContainer))
                {
                    this.repositoryObjectsDropDown.IsDropDownOpen = false;
                    repositoryObjectsTreeView.Tag = this.repositoryObjectsTreeView.SelectedItem;
                    HandleRepositoryTreeViewSelectedForReport();
                }
            }
        }

        protected void repositoryObjectsTreeView_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanded is a routed event, so OriginalSource is the item that actually expanded,
            // which can be a nested item rather than the one the handler is attached to.
            TreeViewItem item = (TreeViewItem)e.OriginalSource;
            AutomationObjectInfoConstruct aoConstruct = item.Tag as AutomationObjectInfoConstruct;

            // Children are sorted by Name and then by Header, except under the item with this
            // fixed ID or under items whose Tag is not a construct. Those keep their existing
            // order.
            if (aoConstruct != null && aoConstruct.ID != "{B1114A8C-6429-49ca-85AA-B09711BBCAB6}")
            {
                item.Items.SortDescriptions.Clear();
                item.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                item.Items.SortDescriptions.Add(new SortDescription("Header", ListSortDirection.Ascending));
            }
        }

        protected void repositoryObjectsDropDown_IsDropDownOpenChanged(object sender, C1.WPF.PropertyChangedEventArgs<bool> e)
        {
            // On opening, the committed item is scrolled into view and the tree takes focus, so
            // the tree's KeyDown handler receives Return and Tab right away.
            if (e.NewValue == true)
            {
                TreeViewItem treeItem = repositoryObjectsTreeView.Tag as TreeViewItem;
                if (treeItem != null)
                {
                    treeItem.BringIntoView();
                }
                this.repositoryObjectsTreeView.Focus();
            }
        }

        #endregion Repository Object TreeView Events

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            //Indicates we are starting a load...clicking buton again indicates we are trying to stop load.
            if (btnRefresh.IsChecked.Value)
            {
                // Checked means start, so the load begins with a tree reload. Unchecking during a
                // load means stop.
                RaiseReloadRepositoryTreeView();
            }
            else
            {
                RaiseStopChartViewLoading();
                LoadingChanged(false); //Visual indication we are trying to stop load.
            }
        }  

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // The wait cursor and progress overlay are set here. PrintingSystem_AfterBuildPages
            // clears them again once the pages are built.
            Mouse.OverrideCursor = Cursors.Wait;
            ProgressCircleShowing(true);
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            // 10000 ticks is one millisecond. The preview is then built on a later dispatcher
            // pass, after this handler returns, so the overlay shown just before can be drawn
            // first.
            dispatcherTimer.Interval = new TimeSpan(10000);
            dispatcherTimer.Start();
           
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer dt = sender as DispatcherTimer;
            // Stopping on the first tick makes the timer fire only once per click.
            dt.Stop();
            var window = new DocumentPreviewWindow
            {
                Owner = Application.Current.MainWindow
            };
           
            var link = new SimpleLink();
            // With one detail, link_CreateDetail runs once and supplies the single chart image,
            // shown through the PrintingData template.
            link.DetailCount = 1;
            link.DetailTemplate = (DataTemplate)this.Resources["PrintingData"];
            link.CreateDetail += link_CreateDetail;
            window.PreviewControl.DocumentSource = link;

            link.PaperKind = PaperKind.Letter;
            link.Landscape = true;
            link.PrintingSystem.AfterBuildPages += PrintingSystem_AfterBuildPages;
            // Building the document raises CreateDetail and then AfterBuildPages, which hides the
            // overlay before the modal preview opens.
            link.CreateDocument(true);

            ThemeManager.SetThemeName(window, "Office2016Black");

            window.ShowDialog();
        }

        void link_CreateDetail(object sender, CreateAreaEventArgs e)
        {
            // A legend is attached only for the snapshot and removed after rendering. UpdateLayout
            // makes ActualWidth and ActualHeight, read below, include it.
            this.contentChart.Legend = new Legend();
            this.contentChart.UpdateLayout();
            VisualBrush vb = new VisualBrush(this.contentChart);
            DrawingVisual dv = new DrawingVisual();
            DrawingContext dc = dv.RenderOpen();
            double tempHeight = this.contentChart.ActualHeight;
            double tempWidth = this.contentChart.ActualWidth;


            // Fit-to-page scales the chart to an 800 or 600 limit while keeping its
            // height-to-width ratio. For example, a chart 1000 wide and 500 high has ratio 0.5,
            // which is not above 0.75, so it becomes 800 wide and 400 high. A chart 400 wide and
            // 800 high has ratio 2, which is above 0.75, so it becomes 300 wide and 600 high.
            // Without this setting the on-screen size is used as is.
            if (OperationManager.SMCReportingPrefs.ReportFitToPage)
            {
                double fitWidth = 600;
                double fitHeight = 800;
                double fittedRatio = fitWidth / fitHeight;

                double oldAspectRatio = tempHeight / tempWidth;
                if (oldAspectRatio > fittedRatio)
                {
                    tempWidth = fitWidth / oldAspectRatio;
                    tempHeight = fitWidth;
                }
                else
                {
                    tempHeight = fitHeight * oldAspectRatio;
                    tempWidth = fitHeight;
                }
            }

            // The VisualBrush paints the live chart into the rectangle, stretched to the computed
            // size. That drawing is then rasterized at 96 dpi, so one unit becomes one pixel.
            dc.DrawRectangle(vb, null, new Rect(0, 0, tempWidth, tempHeight));
            dc.Close();
            var RTB = new RenderTargetBitmap(
                (int)tempWidth,         
                (int)tempHeight,         
                96,                     
                96,                    
                PixelFormats.Pbgra32);

            RTB.Render(dv);
            this.contentChart.Legend = null;            
            this.contentChart.UpdateLayout();
            // The bitmap becomes the data of the single detail row bound by the PrintingData
            // template.
            e.Data = RTB;
        }

        void PrintingSystem_AfterBuildPages(object sender, EventArgs e)
        {
            ProgressCircleShowing(false);
            Mouse.OverrideCursor = null;
        }

        #region TimeSelector
        private void cboDates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The picker handlers are detached while a preset writes the dates. Otherwise each
            // write would run TimeControls_ValueChanged and switch the combo to custom in the
            // middle of the update.
            dtpStartDateTime.ValueChanged -= TimeControls_ValueChanged;
            dtpEndDateTime.ValueChanged -= TimeControls_ValueChanged;

            switch (cboDates.SelectedIndex)
            {
                // Preset 0 clears the start, so StartDateTime falls back to the minimum date, with
                // the end at the end of today.
                case 0:
                    dtpStartDateTime.Value = null;                    
                    dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 1:
                    dtpStartDateTime.Value = DateTime.Today;                    
                    dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);

                    break;
                // Preset 2 covers all of yesterday, from its midnight to its day-length end.
                case 2:
                    dtpStartDateTime.Value = DateTime.Today.AddDays(-1);
                    dtpEndDateTime.Value = (DateTime.Today.AddDays(-1)).Add(m_Daylength);
                    break;
                case 3:
                    dtpStartDateTime.Value = DateTime.Today.AddDays(-7);
                    dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                case 4:
                    dtpStartDateTime.Value = DateTime.Today.AddMonths(-1);
                    dtpEndDateTime.Value = DateTime.Today.Add(m_Daylength);
                    break;
                // Preset 5 is the custom range: it leaves whatever the pickers already hold.
                case 5:
                    break;
            }

            dtpStartDateTime.ValueChanged += TimeControls_ValueChanged;
            dtpEndDateTime.ValueChanged += TimeControls_ValueChanged;            
                       
            // Custom selections do not reload. Only the fixed presets raise a chart reload here.
            if (!(cboDates.SelectedIndex == 5))
            {
                RaiseReloadChartView();
            }
        }

        private void TimeControls_ValueChanged(object sender, ActiproSoftware.Windows.PropertyChangedRoutedEventArgs<DateTime?> e)
        {           
            // Any edit the user makes to a picker marks the range as custom. Through
            // cboDates_SelectionChanged this leaves the dates as typed and does not reload.
            this.cboDates.SelectedIndex = 5;
        }
        #endregion TimeSelector

        #region PrintPreferences

        private void PrintFitToPage_Click(object sender, ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs e)
        {
            // The preference is shared through OperationManager and read at print time by
            // link_CreateDetail, so it applies to the next print.
            OperationManager.SMCReportingPrefs.ReportFitToPage = true;
        }

        private void PrintActualSize_Click(object sender, ActiproSoftware.Windows.Controls.Ribbon.Controls.ExecuteRoutedEventArgs e)
        {
            OperationManager.SMCReportingPrefs.ReportFitToPage = false;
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

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The two menu checks mirror the shared preference each time the menu opens, so
            // exactly one of them shows as checked.
            this.btnFitToPage.IsChecked = OperationManager.SMCReportingPrefs.ReportFitToPage;
            this.btnActualSize.IsChecked = !OperationManager.SMCReportingPrefs.ReportFitToPage;
        }
        #endregion PrintPreferences
        internal override void LoadingChanged(bool IsStarting)
        {
            if (IsStarting)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // Starting a load clears the execution and duration dictionaries and the chart
                // rows, so results from the previous run are not mixed with the new one.
                this.m_ExecutionDictionary.Clear();
                this.m_DurationDictionary.Clear();
                ChartData.Clear();
                noItemBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                Mouse.OverrideCursor = null;
                // The no-items notice appears only after a load that ended with no rows, including
                // a load stopped through btnRefresh_Click.
                if (this.ChartData.Count == 0)
                {
                    noItemBorder.Visibility = Visibility.Visible;
                }
            }
           
            // The refresh toggle tracks the load state, and the range and repository inputs stay
            // disabled while a load runs.
            btnRefresh.IsChecked = IsStarting;
            cboDates.IsEnabled = !IsStarting;
            dtpStartDateTime.IsEnabled = !IsStarting;
            dtpEndDateTime.IsEnabled = !IsStarting;
            repositoryObjectsDropDown.IsEnabled = !IsStarting;
        }

        #region export button
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog()
            {
                ValidateNames = true,
                DereferenceLinks = true,
                Title = BelveNex.Resources.SMC.GUI.R.ReportsCommonExportChartDataTitle,
                Filter = BelveNex.Resources.SMC.GUI.R.ReportsCommonExportChartDataFilter,
                FileName = string.Empty
            };

            bool? dialogResult = saveFileDialog.ShowDialog();
            // ShowDialog returns null or false on cancel, and then nothing is written.
            if (dialogResult.HasValue && dialogResult.Value)
            {
                try
                {
                    StringBuilder resultBuilder = new StringBuilder();
                    // The header row has four columns: workflow name, maximum, minimum and average
                    // time.
                    resultBuilder.Append(string.Format("{0},{1},{2},{3}{4}",
                                                    BelveNex.Resources.SMC.R.ConstructTypeWorkflow,                                                 
                                                    BelveNex.Resources.SMC.GUI.R.ReportsCommonMaxTime,
                                                    BelveNex.Resources.SMC.GUI.R.ReportsCommonMinTime,
                                                    BelveNex.Resources.SMC.GUI.R.ReportsCommonAvgTime,
                                                    Environment.NewLine));

                    foreach (ChartViewExecutionsConstruct chartItem in this.ChartData)
                    {
                        // Each row passes the name through EscapeCsvField and writes each number
                        // with three decimals in the current culture, in the same order as the
                        // header.
                        resultBuilder.Append(string.Format("{0},{1:0.000},{2:0.000},{3:0.000}{4}",
                                                EscapeCsvField(chartItem.Name),
                                                chartItem.Maximum,
                                                chartItem.Minimum,
                                                chartItem.Average,
                                                Environment.NewLine));
                    }
                    FileUtilities.WriteAllText(saveFileDialog.FileName, resultBuilder.ToString());
                }
                catch (Exception ex)
                {
                    // A failure while building or writing the file goes to ExceptionManager
                    // instead of propagating out of the click handler.
                    ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
                }
            }
        }
        #endregion export button
    }
}
