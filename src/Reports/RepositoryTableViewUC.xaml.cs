/*
 * A report page that lists repository content in a grouped, sortable DevExpress grid, picked
 * through a drop-down tree of repository objects, and prints it through a preview window. A choice
 * in the tree is committed by copying the tree's SelectedItem into its Tag;
 * HandleRepositoryTreeViewSelectedForReport then reads that Tag to label the drop-down and raise a
 * table reload. Loading is framed by LoadingChanged(true), which clears TableContent, then
 * BindData, which appends rows and ends the load. Printing is deferred to a one-shot
 * DispatcherTimer, and the wait cursor and progress layer stay up until the printing system
 * finishes building pages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.Utilities.v11;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Printing;
using C1.WPF;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;

namespace BelveNex.SMC.GUI.Reports
{
    
    /// <summary>
    /// Interaction logic for RepositoryTableViewUC.xaml
    /// </summary>
    public partial class RepositoryTableViewUC : TableBase
    {
        /// <summary>
        /// IDs of the tree's root nodes, compared with AutomationObjectInfoConstruct.ID to tell the
        /// whole-repository root and the four per-type roots apart from ordinary folders and
        /// objects.
        /// </summary>
        private const string RepositoryRootId = "{B1114A8C-6429-49ca-85AA-B09711BBCAB6}";
        private const string WorkFlowRootId = "{589D12C2-1282-4466-B7E3-FE547509AF31}";
        private const string TaskRootId = "{E893A7FD-2758-4315-9181-93F8728332E5}";
        private const string ProcessRootId = "{8E19BEB0-9625-4810-AF6E-5EAD7069E83C}";
        private const string ConditionRootId = "{5B00CA35-3EFB-41ea-95C0-D8B50B9BFA9F}";

        public TreeView RepositoryTreeView
        {
            get { return repositoryObjectsTreeView; }
        }

        public DevExpress.Xpf.Grid.GridControl ContentGrid
        {
            get { return this.contentGrid; }
        }

        /// <summary>
        /// The grid's ItemsSource, set once in the constructor; the instance is never replaced,
        /// only cleared and refilled, so the grid keeps its binding across loads.
        /// </summary>
        public ObservableCollection<TabularRepositoryContentConstruct> TableContent 
        { 
            get; 
            private set; 
        }

        public RepositoryTableViewUC()
        {
            InitializeComponent();
            this.m_HelpTopic = HelpTopics.ReportsMonocr_Process;
            progressCircle.LoadAnimatedBitmap(Properties.Resources.circle);
            loadProgress.LoadAnimatedBitmap(Properties.Resources.circle);

            TableContent = new ObservableCollection<TabularRepositoryContentConstruct>();
            this.contentGrid.ItemsSource = TableContent;
            // "G" is the general date/time format, short date followed by long time.
            this.gridColumnCreatedOn.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings { DisplayFormat = "G" };
            this.gridColumnModifiedOn.EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings { DisplayFormat = "G" };

            // We tried to change this in XAML -> it didn't work but does work here
            this.gridColumnID.Visible = false;

            // Rows start grouped by object type.
            this.contentGrid.GroupBy(this.gridColumnType);
        }

        /// <summary>
        /// Appends without clearing, so LoadingChanged(true) must run first or old rows stay; rows
        /// go in ordered by Name, then Path, and ending the load here shows the empty-table notice
        /// when nothing was added.
        /// </summary>
        internal void BindData(List<TabularRepositoryContentConstruct> itemsList)
        {
            foreach(var item in itemsList.OrderBy(trcc => trcc.Name).ThenBy(trcc => trcc.Path))
            {
                TableContent.Add(item);
            }
            LoadingChanged(false);

            // This has to be done AFTER adding data to the grid, otherwise it won't work
            this.gridColumnType.GroupIndex = 0;
            this.gridColumnName.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
        }

        #region Event Handlers

        /// <summary>
        /// Reads the committed choice from the tree's Tag, not from SelectedItem, so browsing the
        /// tree without committing changes nothing; only a TreeViewItem carrying a non-null Tag
        /// triggers a reload.
        /// </summary>
        private void HandleRepositoryTreeViewSelectedForReport()
        {
            if (repositoryObjectsTreeView.Tag != null)
            {
                TreeViewItem tvi = repositoryObjectsTreeView.Tag as TreeViewItem;
                if (tvi != null && tvi.Tag != null)
                {
                    AutomationObjectInfoConstruct oinfo = tvi.Tag as AutomationObjectInfoConstruct;
                    if (oinfo.ID == RepositoryRootId)
                        repositoryObjectSelection.Text = R.CommonAllRepositoryItems;
                    else if (oinfo.ID == WorkFlowRootId)
                        repositoryObjectSelection.Text = R.CommonAllWorkFlows;
                    else if (oinfo.ID == TaskRootId)
                        repositoryObjectSelection.Text = R.CommonAllTasks;
                    else if (oinfo.ID == ProcessRootId)
                        repositoryObjectSelection.Text = R.CommonAllProcesses;
                    else if (oinfo.ID == ConditionRootId)
                        repositoryObjectSelection.Text = R.CommonAllConditions;
                    else if (oinfo.AutomationObjectType == ConstructType.Folder)
                    {
                        // Example: a folder under the Tasks root resolves to Task, so the text
                        // becomes the folder-content format filled with R.CommonTasks and the
                        // folder name.
                        ConstructType parentrootconstructtype = this.GetFolderConstructType(tvi);
                        string rootstring = string.Empty;
                        // If no case matches, rootstring stays empty and the format still runs.
                        switch (parentrootconstructtype)
                        {
                            case ConstructType.Condition:
                            case ConstructType.Repository:
                                rootstring = R.CommonConditions;
                                break;
                            case ConstructType.Process:
                                rootstring = R.CommonProcesses;
                                break;
                            case ConstructType.Task:
                                rootstring = R.CommonTasks;
                                break;
                            case ConstructType.WorkFlow:
                                rootstring = R.CommonWorkFlows;
                                break;
                        }
                        repositoryObjectSelection.Text = string.Format(R.CommonRepositoryDropDownTextFormatFolderContent, rootstring, oinfo.Name);
                    }
                    else
                    {
                        string constructTypeString = LocalizedEnumConverter.GetLocalizedFieldName(oinfo.AutomationObjectType);
                        repositoryObjectSelection.Text = string.Format(R.CommonRepositoryDropDownTextFormatObject, constructTypeString, oinfo.Name);
                    }
                    // Reached for every valid choice, including the roots, after the drop-down
                    // text is set.
                    RaiseReloadTableView();   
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

        /// <summary>
        /// Walks up parent items recursively until one of the four per-type roots is met; the
        /// whole-repository root is not among them.
        /// </summary>
        private ConstructType GetFolderConstructType(TreeViewItem item)
        {
            AutomationObjectInfoConstruct oinfo = item.Tag as AutomationObjectInfoConstruct;
            if (oinfo.ID == WorkFlowRootId)
                return ConstructType.WorkFlow;
            if (oinfo.ID == TaskRootId)
                return ConstructType.Task;
            if (oinfo.ID == ProcessRootId)
                return ConstructType.Process;
            if (oinfo.ID == ConditionRootId)
                return ConstructType.Condition;
            return GetFolderConstructType(item.Parent as TreeViewItem);
        }

        /// <summary>
        /// Hidden rather than Collapsed, so the layer keeps its place in the layout.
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
        /// Wait cursor, refresh-button check state and a disabled drop-down all mirror the loading
        /// state, so the user cannot pick another object mid-load.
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
                // The empty-table notice appears only when a load ends with no rows; starting a
                // load always hides it.
                if(TableContent.Count == 0)
                {
                    noItemBorder.Visibility = Visibility.Visible;
                }
            }
            this.btnRefresh.IsChecked = IsStarting;
            this.repositoryObjectsDropDown.IsEnabled = !IsStarting;
        }

        #endregion

        #region UI Events Handlers

        /// <summary>
        /// Return toggles the drop-down, Down only opens it, Up only closes it.
        /// </summary>
        protected void repositoryObjectsDropDown_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                repositoryObjectsDropDown.IsDropDownOpen = !repositoryObjectsDropDown.IsDropDownOpen;
            }
            else if (e.Key == Key.Down)
            {
                if (!repositoryObjectsDropDown.IsDropDownOpen)
                    repositoryObjectsDropDown.IsDropDownOpen = true;
            }
            else if (e.Key == Key.Up)
            {
                if (repositoryObjectsDropDown.IsDropDownOpen)
                    repositoryObjectsDropDown.IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// Return commits the highlighted item the same way a mouse click does; Tab leaves the tree
        /// and closes the drop-down without committing.
        /// </summary>
        protected void repositoryObjectsTreeView_KeyDown(object sender, KeyEventArgs e)
        {
            if (repositoryObjectsTreeView.SelectedItem != null && e.Key == Key.Return)
            {
                this.repositoryObjectsDropDown.IsDropDownOpen = false;
                this.repositoryObjectsTreeView.Tag = this.repositoryObjectsTreeView.SelectedItem;
                this.HandleRepositoryTreeViewSelectedForReport();
            }
            else if (e.Key == Key.Tab)
            {
                this.repositoryObjectsTreeView.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                this.repositoryObjectsDropDown.IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// Commits only when the button is released over the selected item itself, so releases over
        /// other parts of the tree leave the committed choice alone.
        /// </summary>
        protected void repositoryObjectsTreeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (repositoryObjectsTreeView.SelectedItem != null)
            {
                UIElement element = e.MouseDevice.DirectlyOver as UIElement;
                TreeViewItem tvi = repositoryObjectsTreeView.SelectedItem as TreeViewItem;
                if (tvi != null && element.IsDescendantOf(tvi))
                {
                    this.repositoryObjectsDropDown.IsDropDownOpen = false;
                    this.repositoryObjectsTreeView.Tag = this.repositoryObjectsTreeView.SelectedItem;
                    this.HandleRepositoryTreeViewSelectedForReport();
                }
            }
        }

        /// <summary>
        /// Children are sorted by Name, then Header, on each expansion, except under the
        /// whole-repository root, which keeps its given order; clearing first stops the sort keys
        /// from piling up on repeated expansion.
        /// </summary>
        protected void repositoryObjectsTreeView_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem tvi = (TreeViewItem)e.OriginalSource;
            AutomationObjectInfoConstruct oinfo = tvi.Tag as AutomationObjectInfoConstruct;
            if (oinfo != null && oinfo.ID != RepositoryRootId)
            {
                tvi.Items.SortDescriptions.Clear();
                tvi.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                tvi.Items.SortDescriptions.Add(new SortDescription("Header", ListSortDirection.Ascending));
            }
        }

        /// <summary>
        /// On opening, the committed item is scrolled into view and the tree takes focus so its key
        /// handlers receive arrows and Return.
        /// </summary>
        protected void repositoryObjectsDropDown_IsDropDownOpenChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            if (e.NewValue == true)
            {
                if (this.repositoryObjectsTreeView.Tag is TreeViewItem tvi)
                    tvi.BringIntoView();
                this.repositoryObjectsTreeView.Focus();
            }
        }

        /// <summary>
        /// Runs only when the click leaves the button checked; a click that unchecks it does
        /// nothing, and a null state counts as unchecked. After reloading the tree the label resets
        /// to all repository items.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            if (btnRefresh.IsChecked.GetValueOrDefault())
            {
                this.RaiseReloadRepositoryTreeView();
                this.repositoryObjectSelection.Text = R.CommonAllRepositoryItems;
            }
        }

        /// <summary>
        /// 10000 ticks is one millisecond; the heavy work runs on the timer tick so the wait cursor
        /// and progress circle can render first. A new timer is made per click.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            ProgressCircleShowing(true);
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Interval = new TimeSpan(10000);
            
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Start();
        }

        /// <summary>
        /// Stopping the timer makes the tick run once. The cursor and progress layer are reset only
        /// from AfterBuildPages, not here.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer dt = sender as DispatcherTimer;
            dt.Stop();
            var preview = new DevExpress.Xpf.Printing.DocumentPreviewWindow();
            preview.Owner = Application.Current.MainWindow;
            var table = (DevExpress.Xpf.Grid.TableView)this.contentGrid.View;
            // Fit-to-page preference is read at print time, so the context menu choices take
            // effect on the next print.
            table.PrintAutoWidth = OperationManager.SMCReportingPrefs.ReportFitToPage;

            var printableControlLink = new PrintableControlLink(table);
            // Name combines the current drop-down text with today's short date.
            printableControlLink.DocumentName = string.Format("Repository Content ({0}) {1}", repositoryObjectSelection.Text, DateTime.Today.ToShortDateString());
            preview.PreviewControl.DocumentSource = printableControlLink;
            // Output is always Letter, landscape.
            printableControlLink.PaperKind = System.Drawing.Printing.PaperKind.Letter;
            printableControlLink.Landscape = true;
            printableControlLink.PrintingSystem.AfterBuildPages += PrintingSystem_AfterBuildPages;
            printableControlLink.CreateDocument(true);

            ThemeManager.SetThemeName(preview, Theme.Office2016BlackName);
            // Modal: returns only after the preview window is closed.
            preview.ShowDialog();
        }

        private void columnsMenu_Click(object sender, RoutedEventArgs e)
        {
            // Each column menu item's DataContext is a grid column; clicking flips that column's
            // visibility.
            var menuItem = e.OriginalSource as System.Windows.Controls.MenuItem;
            var menuDataColumn = menuItem.DataContext as DevExpress.Xpf.Grid.GridColumn;
            menuDataColumn.Visible = !menuDataColumn.Visible;
        }

        private void PrintingSystem_AfterBuildPages(object sender, EventArgs e)
        {
            ProgressCircleShowing(false);
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Only stores the preference; the next print reads it.
        /// </summary>
        private void PrintFitToPage_Click(object sender, ExecuteRoutedEventArgs e)
        {
            OperationManager.SMCReportingPrefs.ReportFitToPage = true;
        }

        private void PrintActualSize_Click(object sender, ExecuteRoutedEventArgs e)
        {
            OperationManager.SMCReportingPrefs.ReportFitToPage = false;
        }

        /// <summary>
        /// Syncs the two menu buttons from the stored preference so exactly one shows as checked.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            btnFitToPage.IsChecked = OperationManager.SMCReportingPrefs.ReportFitToPage;
            btnActualSize.IsChecked = !OperationManager.SMCReportingPrefs.ReportFitToPage;
        }

        #endregion
    }
}
