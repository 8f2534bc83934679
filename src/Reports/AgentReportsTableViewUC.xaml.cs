/*
 * Shows agent reports in a main grid grouped by type, and a second grid of repository content for
 * one selected row; only one of the two is visible at a time. The host fills the grids through
 * BindData and BindDetailData after calling ClearTable or ClearDetailTable, and switches between
 * them with SetMainView and SetDetailView. The control asks the host for data by raising
 * ReloadTableView from the refresh toggle and LoadDetailTableView from a row hyperlink. Printing
 * previews whichever grid is visible, and its fit-to-page choice comes from the shared reporting
 * preferences that the context menus set.
 */
namespace BelveNex.SMC.GUI.Reports
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Threading;

	using DevExpress.Xpf.Grid;
	using DevExpress.Xpf.Printing;

    using BelveNex.SMC.GUI.Constructs;
	using BelveNex.SMC.GUI.Utilities;
	using BelveNex.Resources.SMC;
	using BelveNex.Utilities.v11;

    public partial class AgentReportsTableViewUC : TableBase
	{
		// Eleven Detail Columns
		// ID    Name    Type    Path    CreatedBy    CreatedOn    ModifiedOn    Trigger Type    Enabled    Is Empty    Notes
		#region Public properties
		public GridControl MainContentGrid
		{
			get { return contentMainGrid; }
		}
		public GridControl DetailContentGrid
		{
			get { return contentDetailGrid; }
		}
		public ObservableCollection<TabularAgentReportsConstruct> TableContent
		{ 
			get;
			private set;
		}
		#endregion Public properties

		#region Private properties
		private ObservableCollection<TabularRepositoryContentConstruct> DetailTableContent
		{
			get;
            set;
		}
		#endregion Private properties

		#region Constructor
		/// <summary>
		/// Each grid is bound once to a collection that is later only added to or cleared, never
		/// replaced, so those changes appear in the grid directly. The main grid starts grouped by
		/// Type with ID, creator, both dates and Notes hidden. The detail grid hides ID and Is
		/// Empty, and the detail pane starts collapsed.
		/// </summary>
		public AgentReportsTableViewUC()
		{
			InitializeComponent();
			
			m_HelpTopic = HelpTopics.BelvenexAgentReports;

			progressCircle.LoadAnimatedBitmap(Properties.Resources.circle);
			loadProgress.LoadAnimatedBitmap(Properties.Resources.circle);

			TableContent = new ObservableCollection<TabularAgentReportsConstruct>();
			contentMainGrid.ItemsSource = TableContent;
			// The "G" format shows the short date followed by the long time.
			gridColumnMainCreatedOn.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings { DisplayFormat = "G" };
			gridColumnMainModifiedOn.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings { DisplayFormat = "G" };
			gridColumnMainID.Visible = false;
			gridColumnMainCreatedBy.Visible = false;
			gridColumnMainCreatedOn.Visible = false;
			gridColumnMainModifiedOn.Visible = false;
			gridColumnMainNotes.Visible = false;
			contentMainGrid.GroupBy(gridColumnMainType);

			DetailTableContent = new ObservableCollection<TabularRepositoryContentConstruct>();
			contentDetailGrid.ItemsSource = DetailTableContent;
			gridColumnDetailCreatedOn.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings { DisplayFormat = "G" };
			gridColumnDetailModifiedOn.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings { DisplayFormat = "G" };
			gridColumnDetailID.Visible = false;
			gridColumnDetailEmpty.Visible = false;
			contentDetailGrid.GroupBy(gridColumnDetailType);

			grdDetail.Visibility = System.Windows.Visibility.Collapsed;
		}
		#endregion Constructor

		#region Internal methods
		/// <summary>
		/// Appends the items sorted by Name without clearing the table first, so callers run
		/// ClearTable before rebinding or the rows are doubled; a null list throws from OrderBy.
		/// </summary>
		internal void BindData(List<TabularAgentReportsConstruct> itemsList)
		{
			var allItems = itemsList.OrderBy(trcc => trcc.Name);

			foreach (TabularAgentReportsConstruct item in allItems)
			{
				TableContent.Add(item);
			}

			// Unchecking the toggle lets the next click count as a new reload request; see
			// btnRefresh_Click.
			btnRefresh.IsChecked = false;

			// Only ClearTable hides the empty-state border again.
			if (itemsList.Count == 0)
			{
				noItemBorderMain.Visibility = Visibility.Visible;
			}

			// Grouping by Type and the ascending sort by Name are set again on every bind.
			gridColumnMainType.GroupIndex = 0;
            gridColumnMainName.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
		}
		/// <summary>
		/// Sets the title from the selected name and appends the rows sorted by Name; like BindData
		/// it does not clear, so ClearDetailTable has to run first.
		/// </summary>
		internal void BindDetailData(List<TabularRepositoryContentConstruct> itemsList, string name)
		{
			txtTableName.Text = String.Format(R.CommonDetailReportsTitleTextFormat, name);

			var allItems = itemsList.OrderBy(trcc => trcc.Name);

			foreach (TabularRepositoryContentConstruct item in allItems)
			{
				DetailTableContent.Add(item);
			}

			if (itemsList.Count == 0)
			{
				noItemBorderDetail.Visibility = Visibility.Visible;
			}
		}
		internal void ClearTable()
		{
			TableContent.Clear();
			noItemBorderMain.Visibility = System.Windows.Visibility.Collapsed;
		}
		internal void ClearDetailTable()
		{
			DetailTableContent.Clear();
			noItemBorderDetail.Visibility = System.Windows.Visibility.Collapsed;
		}
		private void ProgressCircleShowing(bool show)
		{
			if (show)
			{
				progressLayer.Visibility = System.Windows.Visibility.Visible;
				progressCircle.StartAnimate();
			}
			else
			{
				progressLayer.Visibility = System.Windows.Visibility.Collapsed;
				progressCircle.StopAnimate();
			}
		}
		internal void SetMainView()
		{
			grdDetail.Visibility = System.Windows.Visibility.Collapsed;
			grdMain.Visibility = System.Windows.Visibility.Visible;
		}
		internal void SetDetailView()
		{
			grdDetail.Visibility = System.Windows.Visibility.Visible;
			grdMain.Visibility = System.Windows.Visibility.Collapsed;
		}
		#endregion Internal methods

		#region Event handlers
		/// <summary>
		/// Only a click that checks the toggle raises ReloadTableView. The toggle stays checked
		/// until BindData unchecks it, so a click that unchecks it during a load raises nothing.
		/// </summary>
		private void btnRefresh_Click(object sender, RoutedEventArgs e)
		{
			if (btnRefresh.IsChecked.Value)
			{
				RaiseReloadTableView();
			}
		}

		/// <summary>
		/// Shows the wait cursor and progress layer first, then defers the print work through a
		/// timer. Its interval of 10000 ticks is one millisecond, which lets the dispatcher draw
		/// them before the document is built on the UI thread.
		/// </summary>
		private void btnPrint_Click(object sender, RoutedEventArgs e)
		{
			Mouse.OverrideCursor = Cursors.Wait;
			ProgressCircleShowing(true);

			DispatcherTimer timer = new DispatcherTimer() { Interval = new TimeSpan(10000) };
			timer.Tick += new EventHandler(dispatcherTimer_Tick);
			timer.Start();
		}
		private void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			DispatcherTimer timer = sender as DispatcherTimer;
			// The timer is stopped at once, so each click builds one preview.
			timer.Stop();
			
			DocumentPreviewWindow PreviewWindow = new DocumentPreviewWindow();
			PreviewWindow.Owner = Application.Current.MainWindow;

			GridControl gridControl;
			TableView tableView;
			PrintableControlLink link;
			// Prints whichever pane is visible; the detail document name also includes the title
			// text set by BindDetailData.
			if (grdMain.Visibility == Visibility.Visible)
			{
				gridControl = contentMainGrid;
				tableView = (TableView)gridControl.View;
				tableView.PrintAutoWidth = OperationManager.SMCReportingPrefs.ReportFitToPage;
				link = new PrintableControlLink(tableView) { DocumentName = String.Format("Agent Reports {0}", DateTime.Today.ToShortDateString()) };
			}
			else
			{
				gridControl = contentDetailGrid;
				tableView = (TableView)gridControl.View;
				tableView.PrintAutoWidth = OperationManager.SMCReportingPrefs.ReportFitToPage;
				link = new PrintableControlLink(tableView) { DocumentName = String.Format("Agent Reports {0} {1}", txtTableName.Text, DateTime.Today.ToShortDateString()) };
			}

			PreviewWindow.PreviewControl.DocumentSource = link;

			link.PaperKind = System.Drawing.Printing.PaperKind.Letter;
			link.Landscape = true;
			// The progress layer and wait cursor are cleared when the pages finish building, not
			// when the preview dialog closes.
			link.PrintingSystem.AfterBuildPages += new EventHandler(PrintingSystem_AfterBuildPages);
			// Passing true builds the pages in the background while the preview window is shown.
			link.CreateDocument(true);
			DevExpress.Xpf.Core.ThemeManager.SetThemeName(PreviewWindow, "Office2016Black");

			PreviewWindow.ShowDialog();
		}

		/// <summary>
		/// Each column menu item carries its GridColumn as DataContext, and a click flips that
		/// column's visibility.
		/// </summary>
		private void columnsMenu_Click(object sender, RoutedEventArgs e)
		{
			MenuItem item = e.OriginalSource as MenuItem;
			GridColumn col = (item.DataContext as GridColumn);
			col.Visible = !col.Visible;
        }
        
		private void PrintingSystem_AfterBuildPages(object sender, EventArgs e)
		{
			ProgressCircleShowing(false);
			Mouse.OverrideCursor = null;
		}

		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			// The grid's focused row is taken as the clicked item. isGroup is true when Type
			// equals the agent-group resource text.
			TabularAgentReportsConstruct item = contentMainGrid.GetFocusedRow() as TabularAgentReportsConstruct;
			RaiseLoadDetailTableView(item.ID, item.Name, item.Type == R.ConstructTypeAgentGroup);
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
			// Both panes' menus are synced from the one shared preference each time a menu opens,
			// because either menu can change it.
			btnMainFitToPage.IsChecked = OperationManager.SMCReportingPrefs.ReportFitToPage;
			btnMainActualSize.IsChecked = !OperationManager.SMCReportingPrefs.ReportFitToPage;
			btnDetailFitToPage.IsChecked = OperationManager.SMCReportingPrefs.ReportFitToPage;
			btnDetailActualSize.IsChecked = !OperationManager.SMCReportingPrefs.ReportFitToPage;
		}

		#endregion Event handlers
	}
}
