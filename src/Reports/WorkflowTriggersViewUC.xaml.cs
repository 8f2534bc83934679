/*
 * Shows workflow trigger rows in a grid grouped by name, lets the user pick a repository object
 * from a tree inside a drop-down, and prints the grid through a preview window. Rows reach the
 * grid only through TableContent, its ItemsSource: LoadingChanged(true) clears it, BindData
 * appends sorted rows, and LoadingChanged(false) shows the no-items border if nothing arrived.
 * Confirming a tree item by Enter or by click copies it into the tree's Tag, and
 * HandleRepositoryTreeViewSelectedForReport reads that Tag to set the caption and call
 * RaiseReloadTableView. Printing is deferred by a short DispatcherTimer so the wait cursor and
 * progress circle appear first; AfterBuildPages hides them again.
 */
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Reports;
using C1.WPF;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Drawing.Printing;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using BelveNex.SMC.GUI.Utilities;
using Button = System.Windows.Controls.Button;
using Menu = System.Windows.Controls.Menu;
using MenuItem = System.Windows.Controls.MenuItem;
using DataGridColumnHeader = System.Windows.Controls.Primitives.DataGridColumnHeader;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;
using DevExpress.Xpf.Core;
using BelveNex.SMC.GUI.Properties;

namespace BelveNex.SMC.GUI.Reports
{
	/// <summary>
	/// Interaction logic for WorkflowTriggersViewUC.xaml
	/// </summary>
	public partial class WorkflowTriggersViewUC : TableBase
	{
        public TreeView RepositoryTreeView { get { return repositoryObjectsTreeView; } }

        /// <summary>
        /// Bound as the grid's ItemsSource in the constructor, so adding or clearing items updates
        /// the grid; the private setter keeps that binding on the same instance.
        /// </summary>
        public ObservableCollection<TabularWorkflowTriggerConstruct> TableContent { get; private set; }

        public GridControl ContentGrid { get { return contentGrid; } }

		public WorkflowTriggersViewUC()
		{
			this.InitializeComponent();
            m_HelpTopic = BelveNex.Utilities.v11.HelpTopics.UGA608_WorkflowTriggersReport;
            progressCircle.LoadAnimatedBitmap(Properties.Resources.circle);
            loadProgress.LoadAnimatedBitmap(Properties.Resources.circle);

            TableContent = new System.Collections.ObjectModel.ObservableCollection<TabularWorkflowTriggerConstruct>();
            ((DataControlBase)contentGrid).ItemsSource = this.TableContent;

            // The ID columns start hidden, but columnsMenu_Click can still make them visible.
            gridColumnID.Visible = false;

            gridColumnConditionID.Visible = false;

            // Grouping by name puts all conditions of one trigger under a single group row.
            contentGrid.GroupBy(gridColumnName);
		}

        /// <summary>
        /// binds the list that contains columns and rows (printable object)
        /// </summary>
        /// <param name="itemsList"></param>
		internal void BindData(List<TabularWorkflowTriggerConstruct> itemsList)
		{
            // Rows are ordered by Name, then ConditionName: (B,x), (A,y), (A,x) are added as
            // (A,x), (A,y), (B,x). Items are appended without clearing, because clearing is done
            // by LoadingChanged(true).
            var sortedList = itemsList.OrderBy(twtc => twtc.Name).ThenBy(twtc => twtc.ConditionName);

            foreach (var item in sortedList)
            {
                TableContent.Add(item);
            }
		}

        private void HandleRepositoryTreeViewSelectedForReport()
        {
            // Tag holds the last confirmed selection, set by the Enter and click handlers. It is
            // separate from SelectedItem, which changes while the user browses the tree.
            if (repositoryObjectsTreeView.Tag == null)
            {
                repositoryObjectSelection.Text = R.CommonRepositoryDropDownSelectItem;
                return;
            }

            TreeViewItem tvi = repositoryObjectsTreeView.Tag as TreeViewItem;
            if (tvi != null && tvi.Tag != null)
            {
                AutomationObjectInfoConstruct obj = tvi.Tag as AutomationObjectInfoConstruct;
                // One fixed ID gets the all-workflows caption instead of a caption built from the
                // object's own type and name.
                if (obj.ID == "{589D12C2-1282-4466-B7E3-FE547509AF31}")
                {
                    repositoryObjectSelection.Text = R.CommonAllWorkFlows;
                }
                else
                {
                    // Folders are captioned with the workflows label and the folder name. Other
                    // types use their localized enum name, for example the type's display text
                    // followed by the object name.
                    if (obj.AutomationObjectType == ConstructType.Folder)
                    {
                        repositoryObjectSelection.Text = String.Format(R.CommonRepositoryDropDownTextFormatFolderContent,
                        R.CommonWorkFlows, obj.Name);
                    }
                    else
                    {
                        String type = BelveNex.Resources.SMC.LocalizedEnumConverter.GetLocalizedFieldName(obj.AutomationObjectType);

                        repositoryObjectSelection.Text = String.Format(R.CommonRepositoryDropDownTextFormatObject,
                        type, obj.Name);
                    }
                }

                // Only a confirmed item with a non-null Tag gets here. The null and invalid cases
                // change the caption text only and do not call RaiseReloadTableView.
                RaiseReloadTableView();
            }
            else
            {
                repositoryObjectSelection.Text = R.CommonRepositoryDropDownInvalidItem;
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
                progressLayer.Visibility = Visibility.Hidden;
                progressCircle.StopAnimate();
            }
        }

        /// <summary>
        /// Expected as a pair: true when a load starts and false when it ends. A start clears the
        /// old rows and hides the empty-state border. The end shows that border only if BindData
        /// added nothing.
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

            // The refresh toggle stays pressed while loading. The drop-down is disabled so the
            // selection cannot change in the middle of a load.
            btnRefresh.IsChecked = IsStarting;
            repositoryObjectsDropDown.IsEnabled = !IsStarting;
        }


        #region EventHandlers
        /// <summary>
        /// Return toggles the drop-down. Down only opens it and Up only closes it, so each key does
        /// nothing when the drop-down is already in that state.
        /// </summary>
        protected void repositoryObjectsDropDown_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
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

        protected void repositoryObjectsTreeView_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter confirms the highlighted item the same way a click does: it closes the
            // drop-down, stores the item in Tag and updates the caption.
            if (repositoryObjectsTreeView.SelectedItem != null && e.Key == Key.Return)
            {
                repositoryObjectsDropDown.IsDropDownOpen = false;
                repositoryObjectsTreeView.Tag = repositoryObjectsTreeView.SelectedItem;

                HandleRepositoryTreeViewSelectedForReport();
            }
            else if (e.Key == Key.Tab)
            {
                // Focus moves to the next control before the drop-down closes, so Tab leaves the
                // tree instead of staying inside the closed popup.
                repositoryObjectsTreeView.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                repositoryObjectsDropDown.IsDropDownOpen = false;
            }
        }

        protected void repositoryObjectsTreeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (repositoryObjectsTreeView.SelectedItem != null)
            {
                DependencyObject source = (DependencyObject)e.MouseDevice.DirectlyOver;
                TreeViewItem selectItem = repositoryObjectsTreeView.SelectedItem as TreeViewItem;

                // The release counts only when the element under the pointer is inside the
                // selected item. Releasing on blank tree space does not confirm the current
                // selection.
                if (selectItem != null && ((UIElement)source).IsDescendantOf(selectItem))
                {
                    repositoryObjectsDropDown.IsDropDownOpen = false;
                    repositoryObjectsTreeView.Tag = repositoryObjectsTreeView.SelectedItem;

                    HandleRepositoryTreeViewSelectedForReport();
                }
            }
        }

        protected void repositoryObjectsTreeView_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)e.OriginalSource;
            AutomationObjectInfoConstruct treeData = item.Tag as AutomationObjectInfoConstruct;
            // Children of an expanded item are sorted by Name, then Header, except under one fixed
            // ID. Clearing first stops repeated expansions from stacking duplicate sort
            // descriptions.
            if (treeData != null && treeData.ID != "{B1114A8C-6429-49ca-85AA-B09711BBCAB6}")
            {
                item.Items.SortDescriptions.Clear();
                item.Items.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                item.Items.SortDescriptions.Add(new SortDescription("Header", ListSortDirection.Ascending));
            }
        }

        protected void repositoryObjectsDropDown_IsDropDownOpenChanged(object sender, C1.WPF.PropertyChangedEventArgs<bool> e)
        {
            // When the drop-down opens, the confirmed item is scrolled into view and the tree
            // takes focus so its key handlers receive keystrokes.
            if (e.NewValue)
            {
                TreeViewItem item = repositoryObjectsTreeView.Tag as TreeViewItem;
                if (item != null)
                {
                    item.BringIntoView();
                }
                repositoryObjectsTreeView.Focus();
            }
        }
        #endregion

        #region Events

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Click fires after the toggle has changed, so only a click that checks the button
            // starts a reload. LoadingChanged later sets IsChecked to match the load state.
            if (btnRefresh.IsChecked.Value == true)
            {
                RaiseReloadRepositoryTreeView();
            }
        }


        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            ProgressCircleShowing(true);
            // The miliseconds before dispatcherTimer_Tick get called.
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            // The 1 ms interval pushes the heavy preview build to a later dispatcher pass, letting
            // the wait cursor and progress layer render first.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 1);
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Start();
            
        }

        private void dispatcherTimer_Tick(object sender, System.EventArgs e)
        {
            DispatcherTimer dispatcherTimer = sender as DispatcherTimer;
            // The timer is stopped on its first tick so each click builds the preview only once.
            dispatcherTimer.Stop();
            DocumentPreviewWindow documentPreviewWindow = new DocumentPreviewWindow();
            documentPreviewWindow.Owner = System.Windows.Application.Current.MainWindow;

            TableView tableView = (TableView)this.contentGrid.View;
            // The fit-to-page choice comes from the shared preference that the ribbon handlers
            // below set.
            tableView.PrintAutoWidth = OperationManager.SMCReportingPrefs.ReportFitToPage;

            PrintableControlLink printableControlLink = new PrintableControlLink((IPrintableControl)tableView);
            // The document name combines the current selection caption with today's short date.
            printableControlLink.DocumentName = String.Format("WorkFlow Triggers ({0}) {1}", repositoryObjectSelection.Text, DateTime.Today.ToShortDateString());
            PrintableControlLink link = printableControlLink;
            documentPreviewWindow.PreviewControl.DocumentSource = link;
            link.PaperKind = PaperKind.Letter;
            link.Landscape = true;
            // Subscribed before CreateDocument so the handler reliably undoes the cursor and
            // progress state set in btnPrint_Click.
            link.PrintingSystem.AfterBuildPages += PrintingSystem_AfterBuildPages;
            link.CreateDocument(true);            

            ThemeManager.SetThemeName(documentPreviewWindow, "Office2016Black");
            // ShowDialog blocks until the preview window is closed.
            documentPreviewWindow.ShowDialog();
        }

        private void columnsMenu_Click(object sender, RoutedEventArgs e)
        {
            // Each menu item's DataContext is a grid column, so a click flips that column's
            // visibility.
            var item = e.OriginalSource as MenuItem;
            var column = item.DataContext as GridColumn;
            column.Visible = !column.Visible;
        }

        void PrintingSystem_AfterBuildPages(object sender, EventArgs e)
        {
            ProgressCircleShowing(false);
            Mouse.OverrideCursor = null;
        }
        #endregion
        #region ribbon menu events

        private void PrintFitToPage_Click(object sender, ExecuteRoutedEventArgs e)
        {
            OperationManager.SMCReportingPrefs.ReportFitToPage = true;
        }

        private void PrintActualSize_Click(object sender, ExecuteRoutedEventArgs e)
        {
            OperationManager.SMCReportingPrefs.ReportFitToPage = false;
        }

        /// <summary>
        /// The two check states are refreshed from the stored preference each time the menu opens
        /// and are always opposite to each other.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            btnFitToPage.IsChecked = OperationManager.SMCReportingPrefs.ReportFitToPage;
            btnActualSize.IsChecked = !OperationManager.SMCReportingPrefs.ReportFitToPage;
        }

        #endregion
    }
}
