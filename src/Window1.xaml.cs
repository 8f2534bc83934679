using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using BelveNex.SMC.GUI.Reports;
using BelveNex.Triggers.Stock.UI;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI
{
    /// <summary>
    /// The console's main window: creates the one OperationManager, connects and logs in, shows the
    /// repository tree and opens an object's property list.
    /// </summary>
    public partial class Window1 : Window
    {
        private readonly OperationManager m_OperationManager = new OperationManager();
        private readonly SearchOptionsViewModel m_SearchOptions = new SearchOptionsViewModel();

        public Window1()
        {
            // With Allow only one instance set, a second start brings the running console's main
            // window to the top and ends: the shutdown closes this one before it is drawn.
            int running = m_OperationManager.DesktopUserPrefs.AllowOnlyOneInstance ? m_OperationManager.FindWindowHandleByTitle(R.MainWindowTitle) : 0;
            if (running != 0)
            {
                m_OperationManager.BringToTop(new IntPtr(running));
                Application.Current.Shutdown();
                return;
            }

            InitializeComponent();
            TriggerUISingleton.Instance.Initialize();
            updateBanner.OperationManager = m_OperationManager;
            searchOptions.DataContext = m_SearchOptions;
            // SearchUC's Show all and Hide all expect a result list, empty before the first search.
            searchResults.ResultList = new ObservableCollection<ObjectSearchResultViewModel>();
            m_OperationManager.SearchResultsReceived += OperationManager_SearchResultsReceived;
            m_OperationManager.RestoreConflictResolver = AskRestoreConflict;
            m_OperationManager.DeleteRestoreActionFinished += OperationManager_DeleteRestoreActionFinished;
            m_OperationManager.SignalResponseReceived += OperationManager_SignalResponseReceived;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Connect();
        }

        /// <summary>
        /// Asks for the server, then for the user until the server accepts the log-in, and shows
        /// the repository. Cancelling the server dialog leaves the window as it was; once a server
        /// is reached the old session is gone, so the window shows none until the log-in succeeds.
        /// </summary>
        private void Connect()
        {
            ConnectionUC connection = new ConnectionUC { DefaultConnection = m_OperationManager.CurrentConnection?.HostName };
            connection.RememberedHosts.AddRange(m_OperationManager.RememberedHosts.Cast<string>().Union(m_OperationManager.DefaultConnections.Cast<string>()));
            if (!ShowDialog(connection, R.ConnectTitle))
            {
                return;
            }

            // Connect forgets the active user: the log-in name is read first.
            string username = m_OperationManager.ActiveUser?.Username;
            if (!m_OperationManager.Connect(connection.SelectedConnection))
            {
                MessageBox.Show(this, string.Format(R.ConnectFailedMessage, connection.SelectedConnection), R.ConnectTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            treeRepository.Items.Clear();
            searchResults.ResultList = new ObservableCollection<ObjectSearchResultViewModel>();
            EnableSessionMenus(false);

            // The old session's property lists close unsaved: none of them may save into the new connection.
            foreach (PresentationWindow window in OwnedWindows.OfType<PresentationWindow>().Where(window => window.pnlPresentation.Children.OfType<Frame>().Any()).ToList())
            {
                window.Close();
            }

            AuthenticationUC authentication = new AuthenticationUC { Username = username };
            while (true)
            {
                if (!ShowDialog(authentication, R.AuthenticationTitle))
                {
                    return;
                }

                authentication.UnbindData();
                if (m_OperationManager.Login(authentication.Username, authentication.Password, authentication.RememberConnection))
                {
                    break;
                }

                authentication.ShowErrorMessage(R.AuthenticationUCErrorLogin);
            }

            FillTree();
            ShowBanners();
            EnableSessionMenus(true);
        }

        private void EnableSessionMenus(bool enabled)
        {
            mnuServerProperties.IsEnabled = enabled;
            mnuDefaults.IsEnabled = enabled;
            mnuNewTrigger.IsEnabled = enabled;
            mnuDashboard.IsEnabled = enabled;
            mnuReports.IsEnabled = enabled;
            mnuRecycleBin.IsEnabled = enabled;
        }

        private bool ShowDialog(UCBase dialog, string title)
        {
            // A dialog shown again is taken out of the window it was shown in before.
            (dialog.Parent as Panel)?.Children.Remove(dialog);
            PresentationWindow window = new PresentationWindow(dialog) { Title = title, Owner = this, SizeToContent = SizeToContent.WidthAndHeight };
            return window.ShowDialog() == true;
        }

        /// <summary>
        /// Builds the tree from TreeContents: each object under the one its ParentID names, and
        /// those whose parent is not listed at the top.
        /// </summary>
        private void FillTree()
        {
            List<AutomationObjectInfoConstruct> contents = m_OperationManager.TreeContents.ToList();
            ILookup<string, AutomationObjectInfoConstruct> children = contents.ToLookup(info => info.ParentID ?? string.Empty);
            HashSet<string> ids = new HashSet<string>(contents.Select(info => info.ID));

            treeRepository.Items.Clear();
            foreach (AutomationObjectInfoConstruct info in contents.Where(info => !ids.Contains(info.ParentID ?? string.Empty)))
            {
                treeRepository.Items.Add(CreateNode(info, children));
            }
        }

        private static TreeViewItem CreateNode(AutomationObjectInfoConstruct info, ILookup<string, AutomationObjectInfoConstruct> children)
        {
            TreeViewItem node = new TreeViewItem { Header = info.Name, Tag = info };
            foreach (AutomationObjectInfoConstruct child in children[info.ID].OrderBy(child => child.Name))
            {
                node.Items.Add(CreateNode(child, children));
            }
            return node;
        }

        private void OpenSelectedNode()
        {
            TreeViewItem node = treeRepository.SelectedItem as TreeViewItem;
            if (node != null)
            {
                m_OperationManager.ShowPropertyListPanel((AutomationObjectInfoConstruct)node.Tag);
            }
        }

        /// <summary>
        /// A double-click or Enter in the tree does what the Behaviour preferences say: Edit on a
        /// task or condition does what its Edit entry does, Run on a task or process does what
        /// Actions > Run on Agents does; anything else opens the property list.
        /// </summary>
        private void DoubleClickSelectedNode()
        {
            AutomationObjectInfoConstruct info = SelectedNodeInfo();
            DoubleClickAction action = m_OperationManager.DesktopUserPrefs.DoubleClick;
            if (info != null && action == DoubleClickAction.Edit && (info.Type == ConstructType.Task || info.Type == ConstructType.Trigger || info.Type == ConstructType.Condition || info.Type == ConstructType.CustomCondition))
            {
                m_OperationManager.EditConstruct(info);
            }
            else if (info != null && action == DoubleClickAction.Run && (info.Type == ConstructType.Task || info.Type == ConstructType.Process))
            {
                RunOnAgents(info);
            }
            else
            {
                OpenSelectedNode();
            }
        }

        private void treeRepository_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click on the scroll bar or on empty space opens nothing.
            if (e.OriginalSource is DependencyObject source && ItemsControl.ContainerFromElement(treeRepository, source) != null)
            {
                DoubleClickSelectedNode();
                e.Handled = true;
            }
        }

        private void treeRepository_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                DoubleClickSelectedNode();
                e.Handled = true;
            }
            else if (e.Key == Key.Delete)
            {
                DeleteSelectedNode();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Lets the user choose the kind of condition to add to the selected folder of conditions
        /// (or to the conditions root), and shows the tree again with what was added.
        /// </summary>
        private void mnuNewTrigger_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem node = treeRepository.SelectedItem as TreeViewItem;
            AutomationObjectInfoConstruct folder = node == null ? null : (AutomationObjectInfoConstruct)node.Tag;
            string parentID = folder != null && folder.Type == ConstructType.Folder && m_OperationManager.GetItemTypeFromFolderID(folder.ID) == ConstructType.Trigger
                ? folder.ID
                : ConstructTypeString.Condition;

            Triggers triggers = new Triggers(parentID) { OperationManager = m_OperationManager };
            PresentationWindow window = new PresentationWindow(triggers) { Title = R.MainWindowNewTriggerTitle, Owner = this, Width = 480, Height = 480 };
            triggers.TriggerBackNavigationRequested += window.Close;
            window.ShowDialog();
            FillTree();
        }

        private void mnuConnect_Click(object sender, RoutedEventArgs e)
        {
            Connect();
        }

        /// <summary>
        /// Opens the report the item's Tag names in a window of its own. The agent and user
        /// reports' drill-down shows in it, with Back to their main table; closing it keeps the
        /// report's layout in the user's preferences.
        /// </summary>
        private void mnuReport_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            ReportManager reports = new ReportManager { OperationManager = m_OperationManager };
            UserControl view = reports.GetReport((ReportTypes)item.Tag);

            Button back = new Button { Content = R.MainWindowReportBack, Visibility = Visibility.Collapsed, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(4) };
            back.Click += (s, a) =>
            {
                reports.ShowMainReport();
                back.Visibility = Visibility.Collapsed;
            };
            reports.ShowDetailReportEvent += () =>
            {
                reports.ShowDetailReport();
                back.Visibility = Visibility.Visible;
            };
            DockPanel content = new DockPanel();
            DockPanel.SetDock(back, Dock.Top);
            content.Children.Add(back);
            content.Children.Add(view);

            Window window = new Window { Title = (string)item.Header, Content = content, Owner = this, Width = 1000, Height = 640 };
            window.Closed += (s, a) =>
            {
                reports.SaveCurrentViewLayout();
                m_OperationManager.SaveDesktopUserPrefs();
            };
            window.Show();
        }

        private void mnuExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// After a log-in: the licence warning when the server's licence lacks a feature, and the
        /// update offer when the user's preferences ask for version checks and the server offers
        /// a newer console.
        /// </summary>
        private void ShowBanners()
        {
            if (Enum.GetValues(typeof(LicensedFeature)).Cast<LicensedFeature>().Any(feature => !m_OperationManager.EnableFeature(feature)))
            {
                licenseBanner.Show(WarningMode.Moderate, R.MainWindowLicenseWarningMessage, ButtonMode.YesNo);
            }

            string consoleVersion = typeof(Window1).Assembly.GetName().Version.ToString();
            string newerVersion = m_OperationManager.GetNewerConsoleVersion(consoleVersion);
            if (newerVersion != null)
            {
                updateBanner.OldVersion = consoleVersion;
                updateBanner.NewVersion = newerVersion;
                updateBanner.Show();
            }
        }

        /// <summary>
        /// Yes on the licence warning lists the conditions the licence leaves unavailable.
        /// </summary>
        private void licenseBanner_YesClicked()
        {
            LicensingDetailUC details = new LicensingDetailUC();
            foreach (BelveNex.Triggers.Trigger trigger in TriggerUISingleton.Instance.GetLoadedTriggers())
            {
                if (!TriggerUISingleton.Instance.IsTriggerActive(trigger))
                {
                    details.triggersControl.Items.Add(new TriggerGUIConstruct(trigger));
                }
            }
            ShowDialog(details, R.MainWindowLicensingDetailsTitle);
        }

        private void mnuAbout_Click(object sender, RoutedEventArgs e)
        {
            // The About box sets its own title and hides the title bar; a click on it closes it.
            Connection connection = m_OperationManager.CurrentConnection;
            AboutUC about = new AboutUC(connection == null ? null : string.Format(R.MainWindowAboutServerFormat, connection.HostName));
            new PresentationWindow(about) { Owner = this, SizeToContent = SizeToContent.WidthAndHeight }.ShowDialog();
        }

        private void Help_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                HelpManager.OpenTopic(HelpTopics.TOC);
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            m_OperationManager.RequestSearch(txtSearch.Text, m_SearchOptions);
        }

        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                m_OperationManager.RequestSearch(txtSearch.Text, m_SearchOptions);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shows the objects the search found, each with the fields that matched.
        /// </summary>
        private void OperationManager_SearchResultsReceived(object sender, EventArgs e)
        {
            searchResults.ResultList = new ObservableCollection<ObjectSearchResultViewModel>(((SearchResultsEventArgs)e).List.Select(result => new ObjectSearchResultViewModel
            {
                ObjectInfo = result.ObjectInfo,
                FolderPath = result.FolderPath,
                Matches = new ObservableCollection<SearchResultViewModel>(result.Matches.Select(match => new SearchResultViewModel
                {
                    MatchingPropertyName = match.PropertyName,
                    MatchingPropertyValue = match.PropertyValue,
                    MatchingSearchTerm = match.SearchTerm,
                    MatchingCriteria = match.Criteria
                }))
            }));
        }

        /// <summary>
        /// Opens a search result: selects it in the tree and opens its property list (an object
        /// the tree does not show yet opens directly).
        /// </summary>
        private void searchResults_NavigationRequested(object sender, ObjectSearchResultViewModel requestedItem)
        {
            TreeViewItem node = FindNode(treeRepository.Items, requestedItem.ObjectInfo.ID);
            if (node == null)
            {
                m_OperationManager.ShowPropertyListPanel(requestedItem.ObjectInfo);
                return;
            }

            node.IsSelected = true;
            node.BringIntoView();
            OpenSelectedNode();
        }

        /// <summary>
        /// The node of the object with this ID, its parents expanded; null when the tree has none.
        /// </summary>
        private static TreeViewItem FindNode(ItemCollection nodes, string id)
        {
            foreach (TreeViewItem node in nodes)
            {
                if (((AutomationObjectInfoConstruct)node.Tag).ID == id)
                {
                    return node;
                }

                TreeViewItem found = FindNode(node.Items, id);
                if (found != null)
                {
                    node.IsExpanded = true;
                    return found;
                }
            }
            return null;
        }

        private void mnuServerProperties_Click(object sender, RoutedEventArgs e)
        {
            // The server's properties are one construct, whatever ID is asked for; its pages
            // fetch it again by the ID of the info the list is opened with.
            m_OperationManager.FetchConstruct(ConstructType.ServerProperties, null);
            m_OperationManager.ShowPropertyListPanel(new AutomationObjectInfoConstruct { ID = m_OperationManager.CurrentConstruct.ID, Type = ConstructType.ServerProperties, Name = R.MainWindowServerPropertiesTitle });
        }

        private void mnuDefaults_Click(object sender, RoutedEventArgs e)
        {
            m_OperationManager.ShowPropertyListPanel(new AutomationObjectInfoConstruct { ID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}", Type = ConstructType.Default, Name = R.MainWindowDefaultsTitle });
        }

        private void mnuPreferences_Click(object sender, RoutedEventArgs e)
        {
            m_OperationManager.ShowPreferencesPanel();
        }

        private void mnuDashboard_Click(object sender, RoutedEventArgs e)
        {
            new Dashboard.DashboardWindow(m_OperationManager) { Owner = this }.Show();
        }

        /// <summary>
        /// The object of the selected node; null when none is selected.
        /// </summary>
        private AutomationObjectInfoConstruct SelectedNodeInfo()
        {
            TreeViewItem node = treeRepository.SelectedItem as TreeViewItem;
            return node == null ? null : (AutomationObjectInfoConstruct)node.Tag;
        }

        /// <summary>
        /// Shows the page in a dialog of its own, which its Back (Apply, Run or Cancel) closes.
        /// </summary>
        private void ShowPanel(PropertyUCBase panel, string title)
        {
            // The window's constructor binds the page, which needs its OperationManager first.
            panel.OperationManager = m_OperationManager;
            PresentationWindow window = new PresentationWindow(panel) { Title = title, Owner = this, Width = 480, Height = 480 };
            panel.BackNavigationRequested += window.Close;
            window.ShowDialog();
        }

        /// <summary>
        /// Each action is offered for the node it works on: Run for a task or process, Add User
        /// for the users folder or a folder under it, Upgrade and Uninstall for an agent.
        /// </summary>
        private void mnuActions_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            AutomationObjectInfoConstruct info = SelectedNodeInfo();
            bool folder = info != null && (info.Type == ConstructType.Folder || info.Type == ConstructType.RootFolder);
            mnuRun.IsEnabled = info != null && (info.Type == ConstructType.Task || info.Type == ConstructType.Process);
            mnuAddUser.IsEnabled = folder && m_OperationManager.GetItemTypeFromFolderID(info.ID) == ConstructType.User;
            mnuDeployAgent.IsEnabled = m_OperationManager.ActiveUser != null;
            mnuUpgradeAgent.IsEnabled = info != null && (info.Type == ConstructType.Agent || info.Type == ConstructType.ProcessAgent);
            mnuUninstallAgent.IsEnabled = mnuUpgradeAgent.IsEnabled;
            mnuDelete.IsEnabled = IsRemovable(info);
        }

        private void mnuRun_Click(object sender, RoutedEventArgs e)
        {
            RunOnAgents(SelectedNodeInfo());
        }

        private void RunOnAgents(AutomationObjectInfoConstruct info)
        {
            ShowPanel(new SelectAgentsUC(new List<string> { info.ID }, info.Type), R.MainWindowRunTitle);
        }

        /// <summary>
        /// ModifyUsersUC adds the new user it is given as CurrentConstruct, in the selected folder.
        /// </summary>
        private void mnuAddUser_Click(object sender, RoutedEventArgs e)
        {
            AutomationObjectInfoConstruct folder = SelectedNodeInfo();
            m_OperationManager.CurrentConstructInfo = new AutomationObjectInfoConstruct { Type = ConstructType.User, ParentID = folder.ID };
            m_OperationManager.CurrentConstruct = new UserConstruct { ParentID = folder.ID, Enabled = true };
            ShowPanel(new ModifyUsersUC(ActionType.AddNew), R.MainWindowAddUserTitle);
            FillTree();
        }

        /// <summary>
        /// Deploys the agent to each computer named, each confirmed unless the user applied a
        /// confirmation to all.
        /// </summary>
        private void mnuDeployAgent_Click(object sender, RoutedEventArgs e)
        {
            string computers = Microsoft.VisualBasic.Interaction.InputBox(R.MainWindowDeployAgentPrompt, R.MainWindowDeployAgentTitle, string.Empty);
            bool applyToAll = false;
            foreach (string computer in computers.Split(',').Select(name => name.Trim()).Where(name => name.Length > 0))
            {
                if (!applyToAll)
                {
                    DeploymentConfirmationUC confirmation = new DeploymentConfirmationUC(computer, null, AgentInstall.Deploy);
                    if (!ShowDialog(confirmation, R.MainWindowDeployAgentTitle))
                    {
                        continue;
                    }
                    applyToAll = confirmation.ApplyToAll;
                }
                m_OperationManager.DeployAgent(computer);
            }
            FillTree();
        }

        private void mnuUpgradeAgent_Click(object sender, RoutedEventArgs e)
        {
            AutomationObjectInfoConstruct agent = SelectedNodeInfo();
            if (ShowDialog(new DeploymentConfirmationUC(agent.Name, null, AgentInstall.Upgrade), R.MainWindowUpgradeAgentTitle))
            {
                m_OperationManager.UpgradeAgent(agent.ID);
                FillTree();
            }
        }

        private void mnuUninstallAgent_Click(object sender, RoutedEventArgs e)
        {
            AutomationObjectInfoConstruct agent = SelectedNodeInfo();
            if (ShowDialog(new DeploymentConfirmationUC(agent.Name, null, AgentInstall.Uninstall), R.MainWindowUninstallAgentTitle))
            {
                m_OperationManager.UninstallAgent(agent.ID);
                FillTree();
            }
        }

        private void mnuDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteSelectedNode();
        }

        /// <summary>
        /// A workflow, task, condition or process, or a folder under one of their roots, goes to
        /// the recycle bin; the roots and the other kinds do not.
        /// </summary>
        private bool IsRemovable(AutomationObjectInfoConstruct info)
        {
            ConstructType[] kinds = { ConstructType.Workflow, ConstructType.Task, ConstructType.Trigger, ConstructType.Condition, ConstructType.CustomCondition, ConstructType.Process };
            return info != null && (kinds.Contains(info.Type) || (info.Type == ConstructType.Folder && kinds.Contains(m_OperationManager.GetItemTypeFromFolderID(info.ParentID))));
        }

        /// <summary>
        /// Moves the selected object (a folder with everything in it) to the recycle bin once the
        /// user confirms it (when the Behaviour preferences ask for that), and, when workflows
        /// still use any of it, agrees to that as well.
        /// </summary>
        private void DeleteSelectedNode()
        {
            AutomationObjectInfoConstruct info = SelectedNodeInfo();
            if (!IsRemovable(info))
            {
                return;
            }

            if (m_OperationManager.DesktopUserPrefs.ConfirmDelete)
            {
                ConflictConfirmationUC confirmation = new ConflictConfirmationUC(string.Format(R.MainWindowDeleteConfirmation, info.Name));
                if (!ShowDialog(confirmation, R.MainWindowDeleteTitle) || !confirmation.IsYes)
                {
                    return;
                }
            }

            List<AutomationConstruct> constructs = new List<AutomationConstruct> { info };
            List<string> inUse = m_OperationManager.GetWorkflowsUsing(constructs).Select(use => string.Format(R.MainWindowDeleteInUseFormat, use.Item1.Name, use.Item2.Name)).ToList();
            if (inUse.Count > 0 && !ShowDialog(new WarningListViewUC { ErrorMessageTitle = R.MainWindowDeleteInUseMessage, ErrorMessageList = inUse }, R.MainWindowDeleteTitle))
            {
                return;
            }

            m_OperationManager.RemoveConstructs(constructs);
            FillTree();
        }

        private void mnuRecycleBin_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            new RecycleBinWindow(m_OperationManager, (ConstructType)item.Tag, (string)item.Header) { Owner = this }.Show();
        }

        /// <summary>
        /// How to restore an item of the recycle bin that collides with a live object: the user's
        /// choice in ConflictUC, and whether it stands for the remaining ones.
        /// </summary>
        private Tuple<ConflictResolutionType, bool> AskRestoreConflict(ImportConflict conflict)
        {
            ConflictUC dialog = new ConflictUC { ImportConflict = conflict };
            ShowDialog(dialog, R.ConflictUCTitle);
            return Tuple.Create(dialog.ResolutionType, dialog.ApplyToRemaining);
        }

        /// <summary>
        /// After an Apply the nodes show their objects' names again: a Details page renames the
        /// object it edits, whose info may be older than the node's if the tree was rebuilt since.
        /// </summary>
        private void OperationManager_SignalResponseReceived(object sender, EventArgs e)
        {
            ShowNames(treeRepository.Items, m_OperationManager.CurrentConstructInfo);
        }

        private static void ShowNames(ItemCollection nodes, AutomationObjectInfoConstruct applied)
        {
            foreach (TreeViewItem node in nodes)
            {
                AutomationObjectInfoConstruct info = (AutomationObjectInfoConstruct)node.Tag;
                if (applied != null && info.ID == applied.ID)
                {
                    info.Name = applied.Name;
                }

                node.Header = info.Name;
                ShowNames(node.Items, applied);
            }
        }

        /// <summary>
        /// A restore (from the recycle bin or a revision) changes the repository: the tree shows
        /// it again. The reply comes from a worker thread.
        /// </summary>
        private void OperationManager_DeleteRestoreActionFinished(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(FillTree));
        }
    }
}
