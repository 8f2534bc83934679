/*
 * Shows a user report as a grouped main grid and, for a chosen row, a detail grid; only one of the
 * two panels is visible at a time. Callers fill the grids with BindData and BindDetailData, empty
 * them with ClearTable and ClearDetailTable, and switch panels with SetMainView and SetDetailView.
 * Refresh and hyperlink clicks call back through the TableBase raise methods. Printing first shows
 * a progress layer and a wait cursor, then builds a preview of whichever grid is visible on a
 * later dispatcher tick. The fit-to-page choice is kept in OperationManager.SMCReportingPrefs,
 * which the menus write and the printing code reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.Resources.SMC;
using BelveNex.Utilities.v11;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Core;

namespace BelveNex.SMC.GUI.Reports
{
    public partial class UserReportsTableViewUC : TableBase
    {
        public GridControl MainContentGrid => contentMainGrid;
        public GridControl DetailContentGrid => contentDetailGrid;
        /// <summary>
        /// Bound as the main grid's ItemsSource, so adding or removing items here updates the grid
        /// directly.
        /// </summary>
        public ObservableCollection<TabularUserReportsConstruct> TableContent { get; private set; }
        private ObservableCollection<TabularUserDetailReportConstruct> DetailTableContent { get; set; }

        public UserReportsTableViewUC()
        {
            InitializeComponent();
            m_HelpTopic = HelpTopics.User_Reports;
            progressCircle.LoadAnimatedBitmap(SMC.GUI.Properties.Resources.circle);
            loadProgress.LoadAnimatedBitmap(SMC.GUI.Properties.Resources.circle);

            TableContent = new ObservableCollection<TabularUserReportsConstruct>();
            contentMainGrid.ItemsSource = TableContent;
            // The "G" format shows dates as a general date plus long time.
            gridColumnMainCreatedOn.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings { DisplayFormat = "G" };
            gridColumnMainModifiedOn.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings { DisplayFormat = "G" };
            gridColumnMainID.Visible = false;
            contentMainGrid.GroupBy(gridColumnMainType);

            DetailTableContent = new ObservableCollection<TabularUserDetailReportConstruct>();
            contentDetailGrid.ItemsSource = DetailTableContent;
            gridColumnDetailCreatedOn.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings { DisplayFormat = "G" };
            gridColumnDetailModifiedOn.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings { DisplayFormat = "G" };
            gridColumnDetailID.Visible = false;
            contentDetailGrid.GroupBy(gridColumnDetailType);

            // The control opens on the main view; the detail panel stays collapsed until
            // SetDetailView runs.
            grdDetail.Visibility = Visibility.Collapsed;
        }

        internal void BindData(List<TabularUserReportsConstruct> itemsList)
        {
            // Items are appended without clearing, so ClearTable must run first or rows from an
            // earlier load remain.
            foreach (TabularUserReportsConstruct item in itemsList.OrderBy(trcc => trcc.Name))
            {
                TableContent.Add(item);
            }

            // Unchecking the refresh toggle means the next click checks it again, and that is what
            // triggers the reload.
            btnRefresh.IsChecked = false;

            // The empty-list notice is only shown here; only ClearTable hides it again.
            if (itemsList.Count == 0)
            {
                noItemBorderMain.Visibility = Visibility.Visible;
            }

            // GroupIndex 0 makes Type the outermost group, with rows sorted by name within each
            // group.
            gridColumnMainType.GroupIndex = 0;
            gridColumnMainName.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
        }

        internal void BindDetailData(List<TabularUserDetailReportConstruct> itemsList, string name)
        {
            // The title text is reused later as part of the detail print document name.
            txtTableName.Text = string.Format(R.CommonDetailReportsTitleTextFormat, name);
            foreach (TabularUserDetailReportConstruct item in itemsList.OrderBy(trcc => trcc.Name))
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
            noItemBorderMain.Visibility = Visibility.Collapsed;
        }

        internal void ClearDetailTable()
        {
            DetailTableContent.Clear();
            noItemBorderDetail.Visibility = Visibility.Collapsed;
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

        internal void SetMainView()
        {
            grdDetail.Visibility = Visibility.Collapsed;
            grdMain.Visibility = Visibility.Visible;
        }

        internal void SetDetailView()
        {
            grdDetail.Visibility = Visibility.Visible;
            grdMain.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Refresh acts as a toggle and reloads only when a click turns it on; BindData turns it
        /// off again after the data arrives.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            if (btnRefresh.IsChecked.Value)
            {
                RaiseReloadTableView();
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            ProgressCircleShowing(true);
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            // 10000 ticks of 100 ns each is 1 ms. The delay lets the progress layer and wait
            // cursor show before the document build starts.
            dispatcherTimer.Interval = new TimeSpan(10000);
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Each print click creates its own timer, and stopping it here makes the tick run only
            // once.
            DispatcherTimer _dispatcherTimer = sender as DispatcherTimer;
            _dispatcherTimer.Stop();
            DocumentPreviewWindow preview = new DocumentPreviewWindow();
            preview.Owner = App.Current.MainWindow;
            PrintableControlLink link;
            // The grid to print is chosen by which panel is visible, so the detail grid is printed
            // whenever the main panel is hidden.
            if (grdMain.Visibility == Visibility.Visible)
            {
                GridControl contentGrid = contentMainGrid;
                TableView tableContentView = (TableView)contentGrid.View;
                // The stored preference decides whether columns are shrunk to fit the page width.
                tableContentView.PrintAutoWidth = OperationManager.SMCReportingPrefs.ReportFitToPage;
                link = new PrintableControlLink(tableContentView);
                link.DocumentName = $"User Reports {DateTime.Today.ToShortDateString()}";
            }
            else
            {
                GridControl contentGrid = contentDetailGrid;
                TableView tableContentView = (TableView)contentGrid.View;
                tableContentView.PrintAutoWidth = OperationManager.SMCReportingPrefs.ReportFitToPage;
                link = new PrintableControlLink(tableContentView);
                link.DocumentName = $"User Reports {txtTableName.Text} {DateTime.Today.ToShortDateString()}";
            }
            preview.PreviewControl.DocumentSource = link;
            link.PaperKind = System.Drawing.Printing.PaperKind.Letter;
            link.Landscape = true;
            // The progress layer and wait cursor are cleared only after the pages are built, not
            // when the preview opens.
            link.PrintingSystem.AfterBuildPages += new EventHandler(PrintingSystem_AfterBuildPages);
            // Passing true asks for the pages to be built in the background, so the preview can
            // open while AfterBuildPages is still pending.
            link.CreateDocument(true);
            DevExpress.Xpf.Core.ThemeManager.SetThemeName(preview, "Office2016Black");
            preview.ShowDialog();
        }

        private void columnsMenu_Click(object sender, RoutedEventArgs e)
        {
            // Each column menu item uses its GridColumn as DataContext, and each click flips that
            // column's visibility.
            MenuItem menuItem = e.OriginalSource as MenuItem;
            var column = menuItem.DataContext as GridColumn;
            column.Visible = !column.Visible;
        }

        private void PrintingSystem_AfterBuildPages(object sender, EventArgs e)
        {
            ProgressCircleShowing(false);
            Mouse.OverrideCursor = null;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The row comes from the main grid's focus, and the flag is true when the row's Type
            // equals the user-group type text.
            var item = contentMainGrid.GetFocusedRow() as TabularUserReportsConstruct;
            RaiseLoadDetailTableView(item.ID, item.Name, item.Type == R.ConstructTypeUserGroup);
        }

        private void PrintFitToPage_Click(object sender, ExecuteRoutedEventArgs e)
        {
            // Only the saved preference changes here; the new setting is applied on the next
            // print.
            OperationManager.SMCReportingPrefs.ReportFitToPage = true;
        }

        private void PrintActualSize_Click(object sender, ExecuteRoutedEventArgs e)
        {
            OperationManager.SMCReportingPrefs.ReportFitToPage = false;
        }

        /// <summary>
        /// Both menus are synced from the one shared preference so the checked item shows the
        /// current setting.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            btnMainFitToPage.IsChecked = OperationManager.SMCReportingPrefs.ReportFitToPage;
            btnMainActualSize.IsChecked = !OperationManager.SMCReportingPrefs.ReportFitToPage;
            btnDetailFitToPage.IsChecked = OperationManager.SMCReportingPrefs.ReportFitToPage;
            btnDetailActualSize.IsChecked = !OperationManager.SMCReportingPrefs.ReportFitToPage;
        }
    }
}
