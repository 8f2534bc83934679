/*
 * Shows the deleted items (snapshots) of one construct type in a sortable, filterable list and
 * lets the user restore or permanently delete them. Setting RecycleBinType or calling BindData
 * builds the list view once, then requests the bin contents from m_OperationManager. The
 * SnapshotsInfoReceived handler fills the bound collection on the UI thread, and
 * GenerateRepositoryItemPath builds each item's folder path from a parent-ID lookup that BindData
 * rebuilds first. Delete and restore share one finish handler, which counts completions,
 * unsubscribes itself and rebinds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using BelveNex.Resources.SMC.GUI;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;
using CoreConstructs = BelveNex.Constructs.v11;

namespace BelveNex.SMC.GUI
{
    /// <summary>
    /// Interaction logic for RecycleBinUC.xaml
    /// </summary>
    public partial class RecycleBinUC : PropertyListUCBase
    {
        /// <summary>
        /// Carries the list's live SelectedItems collection, not a copy, so subscribers read the
        /// current selection.
        /// </summary>
        public event RecycleBinSelectionChangedDelegate RecycleBinSelectionChanged;

        protected void RaiseRecycleBinSelectionChanged(IList selections)
        {
            if (RecycleBinSelectionChanged != null)
                RecycleBinSelectionChanged(selections);
        }

        /// <summary>
        /// Each set calls Initialize, but the column headers are chosen only on the first call, so
        /// the type set then decides which columns get filter headers.
        /// </summary>
        public CoreConstructs.ConstructType RecycleBinType
        {
            get { return m_RecycleBinType; }
            set
            {
                m_RecycleBinType = value;
                Initialize();
            }
        }

        /// <summary>
        /// Source of the list's CollectionViewSource; items are added only on the UI thread through
        /// the dispatcher.
        /// </summary>
        private readonly ObservableCollection<RecycleBinGUIConstruct> recyclebinCollection = new ObservableCollection<RecycleBinGUIConstruct>();
        /// <summary>
        /// Maps a tree item ID to its construct so parent chains can be walked by ID when building
        /// paths.
        /// </summary>
        private readonly Dictionary<string, CoreConstructs.AutomationObjectInfoConstruct> m_AncestoryDictionary = new Dictionary<string, CoreConstructs.AutomationObjectInfoConstruct>();
        private bool m_IsInitialized = false;
        private readonly List<string> m_ResponseMessages = new List<string>();
        /// <summary>
        /// Finish events still awaited for the current restore; set from the selection count.
        /// </summary>
        private int m_RestoreCounter;
        private CoreConstructs.ConstructType m_RecycleBinType = CoreConstructs.ConstructType.Undefined;
        /// <summary>
        /// True while a delete is pending, so the first finish event ends the operation whatever
        /// the counter says.
        /// </summary>
        private bool _isDeleteOperation = false;

        public RecycleBinUC()
        {
            InitializeComponent();
            // m_HelpTopic is inherited from the base class.
            m_HelpTopic = HelpTopics.ManagingJobs_RecycleBin;
        }

        /// <summary>
        /// Runs its setup once per control; m_IsInitialized guards repeated calls from the
        /// RecycleBinType setter and BindData.
        /// </summary>
        private void Initialize()
        {
            if (!m_IsInitialized)
            {
                Uri uri = new Uri(@"/BelveNex.SMC.GUI;component/Themes/FilterListView.xaml", UriKind.Relative);
                ResourceDictionary filterListDictionary = Application.LoadComponent(uri) as ResourceDictionary;

                // Set CollectionViewSource for ListView
                GridView gridView = (GridView)this.FindResource("GridViewTemplate");

                foreach (GridViewColumn column in gridView.Columns)
                {
                    // Except for Condition bins, the column whose header text equals the
                    // property-type caption gets a header without a filter; every other column
                    // gets the filter header.
                    if (RecycleBinType != CoreConstructs.ConstructType.Condition && column.Header.ToString().Equals(R.CodeCommonPropertyType))
                        column.HeaderTemplate = (DataTemplate)filterListDictionary["NoFilterGridHeaderTemplate"];
                    else
                        column.HeaderTemplate = (DataTemplate)filterListDictionary["FilterGridHeaderTemplate"];
                }

                // The classic-theme grid gets the same header setup, so switching theme later
                // needs no rework.
                GridView gridViewXP = (GridView)this.FindResource("GridViewTemplateXP");
                foreach (GridViewColumn column in gridViewXP.Columns)
                {
                    if (RecycleBinType != CoreConstructs.ConstructType.Condition && column.Header.ToString().Equals(R.CodeCommonPropertyType))
                        column.HeaderTemplate = (DataTemplate)filterListDictionary["NoFilterGridHeaderTemplate"];
                    else
                        column.HeaderTemplate = (DataTemplate)filterListDictionary["FilterGridHeaderTemplate"];
                }

                // Binding through a CollectionViewSource lets the default name sort apply without
                // reordering the underlying collection.
                CollectionViewSource resultsCollection = new CollectionViewSource();
                resultsCollection.Source = recyclebinCollection;

                Binding newBinding = new Binding();
                newBinding.Source = resultsCollection;

                BindingOperations.SetBinding(listRecycleBin, ListBox.ItemsSourceProperty, newBinding);

                // Set default sorting
                resultsCollection.SortDescriptions.Add(new SortDescription("ConstructName", ListSortDirection.Ascending));

                SetView(CoreConstructs.ViewMode.Grid);

                m_IsInitialized = true;
            }
        }

        /// <summary>
        /// Clears the rows before asking for new data, so the list is empty until the response
        /// handler fills it again.
        /// </summary>
        public override void BindData()
        {
            Initialize();

            recyclebinCollection.Clear();

            // The lookup must be rebuilt before the request, because the response handler uses it
            // to build paths.
            SetAncestoryDictionary();

            // The handler removes itself on the first response. A refresh before that response
            // replaces the waiting subscription, so the rows are added once.
            m_OperationManager.SnapshotsInfoReceived -= OperationManager_SnapshotsInfoReceived;
            m_OperationManager.SnapshotsInfoReceived += OperationManager_SnapshotsInfoReceived;
            m_OperationManager.RequestRecycleBinContent(RecycleBinType);
        }

        /// <summary>
        /// Holds the TreeContents lock while copying, so the tree cannot change during enumeration;
        /// a duplicate ID would make Dictionary.Add throw ArgumentException.
        /// </summary>
        private void SetAncestoryDictionary()
        {
            m_AncestoryDictionary.Clear();

            lock (m_OperationManager.TreeContents)
            {
                // Populate a dictionary used to lookup construct parentID to construct name
                foreach (CoreConstructs.AutomationObjectInfoConstruct construct in m_OperationManager.TreeContents)
                {
                    m_AncestoryDictionary.Add(construct.ID, construct);
                }
            }
        }

        /// <summary>
        /// Recursively builds a backslash-terminated folder path. A type-name ID ends the recursion
        /// with its root folder, and an ID missing from the lookup yields an empty string. Example:
        /// an item named "Reports" whose ParentID is the Task type string gives "Tasks\" plus
        /// "Reports\" = "Tasks\Reports\".
        /// </summary>
        private string GenerateRepositoryItemPath(string constructID)
        {
            string constructPath = string.Empty;

            switch (constructID)
            {
                case CoreConstructs.ConstructTypeString.Workflow:
                    constructPath = "WorkFlows\\";
                    break;
                case CoreConstructs.ConstructTypeString.Task:
                    constructPath = "Tasks\\";
                    break;
                case CoreConstructs.ConstructTypeString.Condition:
                    constructPath = "Conditions\\";
                    break;
                case CoreConstructs.ConstructTypeString.Process:
                    constructPath = "Processes\\";
                    break;
                default:
                    if (m_AncestoryDictionary.ContainsKey(constructID))
                    {
                        string currentConstructName = m_AncestoryDictionary[constructID].Name;
                        constructPath = string.Format("{0}{1}\\", this.GenerateRepositoryItemPath(m_AncestoryDictionary[constructID].ParentID), currentConstructName);
                    }
                    break;
            }

            return constructPath;
        }

        /// <summary>
        /// Replaces any earlier filter. Item names are lowercased but the filter is not, so the
        /// caller must pass lowercase text for a case-insensitive match. An empty filter shows
        /// every item with a name, and items with a null name are always hidden. Example: "rep"
        /// matches "Reports", since "reports".IndexOf("rep") is 0.
        /// </summary>
        public void ApplyListFilter(string filter)
        {
            listRecycleBin.Items.Filter = delegate(object item)
            {
                bool showDetails = true;

                string constructName = ((RecycleBinGUIConstruct)item).ConstructName;

                if (constructName != null)
                {
                    if (constructName.ToLower().IndexOf(filter) < 0)
                        showDetails = false;
                }
                else
                    showDetails = false;

                return showDetails;
            };
        }

        public void DeleteSelected()
        {
            // confirm with the user
            MessageBoxResult okToDelete = MessageBox.Show(R.RecycleBinDeletionConfirmationMessage, R.RecycleBinDeletionConfirmationTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);

            // The flag and subscription are set before the request, so a finish event raised right
            // away is still handled.
            if (okToDelete == MessageBoxResult.Yes)
            {
                _isDeleteOperation = true;
                SubscribeToEventHandler();

                List<string> idList = new List<string>();
                foreach (RecycleBinGUIConstruct construct in listRecycleBin.SelectedItems)
                {
                    idList.Add(construct.Snapshot.ID);
                }

                // All IDs go in one request, so one finish event completes the delete; an empty
                // selection still sends an empty list.
                m_OperationManager.DeleteSnapshots(idList);

            }
        }

        /// <summary>
        /// Sends one restore per selected item. The counter set in SubscribeToEventHandler equals
        /// that count, so the view refreshes only after the last one finishes.
        /// </summary>
        public void RestoreSelected()
        {
            SubscribeToEventHandler();

            foreach (RecycleBinGUIConstruct construct in listRecycleBin.SelectedItems)
            {
                m_OperationManager.RestoreSnapshot(construct.Snapshot);
            }
        }

        private void SubscribeToEventHandler()
        {
            m_ResponseMessages.Clear();
            // The count must be taken before any request is sent; restore relies on it, while
            // delete ignores it through _isDeleteOperation.
            m_RestoreCounter = listRecycleBin.SelectedItems.Count;
            m_OperationManager.DeleteRestoreActionFinished += new EventHandler(OperationManager_DeleteRestoreActionFinished);
        }

        /// <summary>
        /// Maps a view mode to item and panel template resource keys. Grid passes no panel because
        /// the grid branch of SetupViewBase does not use one.
        /// </summary>
        private void SetView(CoreConstructs.ViewMode newView)
        {
            switch (newView)
            {
                case CoreConstructs.ViewMode.Icon:
                    SetupViewBase("IconItemTemplate", "HorizontalWrapPanel");
                    break;
                case CoreConstructs.ViewMode.List:
                    SetupViewBase("ListItemTemplate", "VerticalWrapPanel");
                    break;
                case CoreConstructs.ViewMode.Grid:
                    SetupViewBase("GridItemTemplate", null);
                    break;
                default:
                    SetupViewBase("TileItemTemplate", "HorizontalWrapPanel");
                    break;
            }
        }

        private void SetupViewBase(string itemTemplateName, string panelTemplateName)
        {
            // The grid path picks styles by theme and by the alternating-rows preference; every
            // other key builds a new TileView from the named templates.
            if (itemTemplateName == "GridItemTemplate")
            {
                GridView gridView = null;
                Style newStyle = null;

                // With the classic theme the XP row styles and the XP grid, whose headers
                // Initialize also set up, are used.
                if (m_OperationManager.IsDefaultThemeWindowsClassic)
                {
                    if (m_OperationManager.DesktopUserPrefs.ShowAlternatingRows)
                        newStyle = (Style)this.FindResource("ListViewAlternatingItemStyleXP");
                    else
                        newStyle = (Style)this.FindResource("ListViewItemStyleXP");

                    if (m_OperationManager.IsDefaultThemeWindowsClassic)
                        gridView = (GridView)this.FindResource("GridViewTemplateXP");
                    else
                        gridView = (GridView)this.FindResource("GridViewTemplate");
                }
                else
                {
                    if (m_OperationManager.DesktopUserPrefs.ShowAlternatingRows)
                        newStyle = (Style)this.FindResource("ListViewAlternatingItemStyle");
                    else
                        newStyle = (Style)this.FindResource("ListViewItemStyle");

                    gridView = (GridView)this.FindResource("GridViewTemplate");
                }

                listRecycleBin.ItemContainerStyle = newStyle;
                listRecycleBin.View = gridView;
            }
            else
            {
                TileView tileView = new TileView();
                tileView.SelectedBackground = (SolidColorBrush)this.FindResource("SelectedBackground");
                tileView.SelectedBorderBrush = (SolidColorBrush)this.FindResource("SelectedBorderBrush");
                tileView.SelectedInactiveBackground = (SolidColorBrush)this.FindResource("SelectedInactiveBackground");
                tileView.SelectedInactiveBorderBrush = (SolidColorBrush)this.FindResource("SelectedInactiveBorderBrush");
                tileView.MouseOverBackground = (SolidColorBrush)this.FindResource("MouseOverBackground");
                tileView.MouseOverBorderBrush = (SolidColorBrush)this.FindResource("MouseOverBorderBrush");
                // FindResource throws if a key is missing, so panelTemplateName must name a panel
                // resource on this path.
                tileView.ItemsPanel = (ItemsPanelTemplate)this.FindResource(panelTemplateName);
                tileView.ItemTemplate = (DataTemplate)this.FindResource(itemTemplateName);
                listRecycleBin.View = tileView;
            }
        }

        #region Eventshandlers
        /// <summary>
        /// Removes itself first, so one request adds its rows once; BindData depends on this.
        /// </summary>
        private void OperationManager_SnapshotsInfoReceived(object sender, EventArgs e)
        {
            //unsubscribe from this event
            m_OperationManager.SnapshotsInfoReceived -= OperationManager_SnapshotsInfoReceived;

            var args = (SnapshotInfosEventArgs)e;

            // OrderBy is deferred and is evaluated inside the dispatcher delegate; the displayed
            // order still follows the view's name sort.
            var sortedSnaphsotInfos = args.List.OrderBy(s => s.ArchivedOn);

            // Add each work to the datagrid
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                new Action(
                    delegate()
                    {
                        foreach (CoreConstructs.SnapshotInfoConstruct construct in sortedSnaphsotInfos)
                        {
                            // Replaces the archiving user's ID with their name on the received
                            // snapshot; if no user matches, the ID is left as is.
                            foreach (CoreConstructs.UserConstruct tmpUser in m_OperationManager.Users)
                            {
                                if (tmpUser.ID == construct.ArchivedBy)
                                {
                                    construct.ArchivedBy = tmpUser.Name;
                                    break;
                                }
                            }

                            string lockImageName = string.Empty;

                            // Green lock means the current user holds the lock, red means another
                            // user does, and no image means the item is unlocked.
                            if (!string.IsNullOrEmpty(construct.LockedBy))
                            {
                                if (construct.LockedBy == m_OperationManager.ActiveUser.ID)
                                    lockImageName = "SecurityGreen";
                                else
                                    lockImageName = "SecurityRed";
                            }
                            
                            string constructUNCPath = GenerateRepositoryItemPath(construct.ConstructParentID);
                            // When the parent chain gives no path, the folder falls back to the
                            // bin type; both condition kinds share "Conditions\", and other types
                            // keep an empty path.
                            if (string.IsNullOrEmpty(constructUNCPath))
                            {
                                switch (m_RecycleBinType)
                                {
                                    case CoreConstructs.ConstructType.Task:
                                        constructUNCPath = "Tasks\\";
                                        break;
                                    case CoreConstructs.ConstructType.Workflow:
                                        constructUNCPath = "WorkFlows\\";
                                        break;
                                    case CoreConstructs.ConstructType.Condition:
                                    case CoreConstructs.ConstructType.ConditionScriptBased:
                                        constructUNCPath = "Conditions\\";
                                        break;
                                    case CoreConstructs.ConstructType.Process:
                                        constructUNCPath = "Processes\\";
                                        break;
                                }
                            }

                            recyclebinCollection.Add(new RecycleBinGUIConstruct(construct, constructUNCPath, lockImageName));
                        }
                    }
                ));
        }

        /// <summary>
        /// Handles both operations. Example: restoring three items counts 3, 2, 1, 0 and rebinds on
        /// the third event. A delete ends on the first event, and a count that started at zero ends
        /// at -1, which also passes the check.
        /// </summary>
        private void OperationManager_DeleteRestoreActionFinished(object sender, EventArgs e)
        {
            m_RestoreCounter--;
            if (m_RestoreCounter <= 0 || _isDeleteOperation)
            {

                //reset the delete operation variable first.
                if (_isDeleteOperation)
                    _isDeleteOperation = false;

                // Unsubscribing here keeps the next operation's subscription from adding a second
                // handler.
                m_OperationManager.DeleteRestoreActionFinished -= OperationManager_DeleteRestoreActionFinished;

                // BindData clears the bound collection, so it must run on the UI thread.
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                 new Action(
                        delegate()
                        {
                            BindData();
                        }
                        ));

            }
        }

        private void listRecycleBin_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Refresh is allowed only with nothing selected.
            btnRefresh.IsEnabled = (listRecycleBin.SelectedItems.Count == 0);

            RaiseRecycleBinSelectionChanged(listRecycleBin.SelectedItems);
        }

        private void listRecycleBin_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Finds the list row under the pointer, if any; a click on empty space gives null,
            // which disables Delete and Restore.
            ListViewItem itemRightClicked = (ListViewItem)Helpers.GetParentDependencyObjectFromVisualTree(e.MouseDevice.DirectlyOver, typeof(ListViewItem));

            btnDelete.IsEnabled = (itemRightClicked != null);
            btnRestore.IsEnabled = (itemRightClicked != null);

            if (itemRightClicked != null)
            {               
                // A right-click on an unselected row replaces the selection with that row, while a
                // click on a selected row keeps a multi-selection intact.
                if(!itemRightClicked.IsSelected)
                {
                    listRecycleBin.SelectedItems.Clear();
                    itemRightClicked.IsSelected = true;
                }

                listRecycleBin.Focus();

                // Marking the preview event handled stops further handling of this press, so the
                // selection set here stands.
                e.Handled = true;
            }
        }

        private void listRecycleBin_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete still asks for confirmation through DeleteSelected.
            if (e.Key == Key.Delete)
            {
                DeleteSelected();
            }

            //refresh
            if (e.Key == Key.F5)
            {
                BindData();
            }
        }

        private void listRecycleBin_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The back side button asks the host to navigate back; the forward button is
                // recognized but does nothing.
                switch (e.ChangedButton)
                {
                    case MouseButton.XButton1:
                        //Mouse 4 (com-back)
                        RaiseBackNavigationRequested();
                        break;

                    case MouseButton.XButton2:
                        //Mouse 5 (com-forward)
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the navigation request is passed to the shared exception
                // handler instead of reaching the input system.
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            RestoreSelected();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            listRecycleBin.SelectAll();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteSelected();
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            BindData();
        }
        #endregion

        #region Delegate Instantiation
        
        /// <summary>
        /// Signature of RecycleBinSelectionChanged; receives the list's SelectedItems.
        /// </summary>
        public delegate void RecycleBinSelectionChangedDelegate(IList selections);

        #endregion
    }
}
