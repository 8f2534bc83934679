/*
 * Builds the report view for a chosen report type, fills it with data from the operation manager,
 * and saves or restores each view's grid or chart layout in the manager's reporting preferences.
 * CreateReport makes a new view, wires the view's reload, stop and detail events back into this
 * class, starts a load, and then applies any saved layout. Event-log reports send a request and
 * take rows page by page through operation manager events; these are subscribed per request,
 * removed on the finished event or the last reply, and their results are bound on the view's
 * dispatcher. Repository-based reports first fetch the whole repository synchronously, then build
 * a child-to-parent map, a folder path per item and a tree view whose Tag holds the node used to
 * filter rows. CurrentView, m_ReportTypes and the repository dictionaries are shared state that
 * later calls and event handlers read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Globalization;

using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.Utilities.v11;

using TreeView = System.Windows.Controls.TreeView;

using DevExpress.XtraPrinting;
using DevExpress.Xpf.Grid;

namespace BelveNex.SMC.GUI.Reports
{
    public class ReportManager
    {
        /// <summary>
        /// Signature of ShowDetailReportEvent, raised after a detail table of the agent or user
        /// report has been filled.
        /// </summary>
        public delegate void ShowDetailReportDelegate();

        /// <summary>
        /// Replaced by every CreateReport call. Asynchronous reply handlers read it when a reply
        /// arrives, not when the request was sent, so they see whichever view is current by then.
        /// </summary>
        internal UserControl CurrentView { get; private set; }
        /// <summary>
        /// Must be set before CreateReport for a real report; while it is null CreateReport only
        /// produces an empty placeholder control. SaveCurrentViewLayout and the restore step read
        /// its reporting preferences directly.
        /// </summary>
        public IOperationManager OperationManager { get; set; }

        // Request records in chunks of 50
        private const int Report_REQUEST_PAGESIZE = 50;

        // Repository root node identifiers
        private const string REPOSITORY_ROOTNODE_ID = "{B1114A8C-6429-49ca-85AA-B09711BBCAB6}";
        /// <summary>
        /// Fixed IDs of synthetic folder nodes. They never come from the repository; they are added
        /// as tree roots, seeded into the ancestry map, and recognised as path prefixes in
        /// GenerateRepositoryItemPath.
        /// </summary>
        private const string WORKFLOW_ROOTNODE_ID = "{589D12C2-1282-4466-B7E3-FE547509AF31}";
        private const string TASK_ROOTNODE_ID = "{E893A7FD-2758-4315-9181-93F8728332E5}";
        private const string PROCESS_ROOTNODE_ID = "{8E19BEB0-9625-4810-AF6E-5EAD7069E83C}";
        private const string CONDITION_ROOTNODE_ID = "{5B00CA35-3EFB-41ea-95C0-D8B50B9BFA9F}";
        /// <summary>
        /// The two agent roots and the agent group root are not added to any tree or to the
        /// ancestry map; GenerateRepositoryItemPath alone uses them, to start a path with a fixed
        /// prefix.
        /// </summary>
        private const string TASK_AGENT_ROOTNODE_ID = "{A5B6AF52-5DAC-45a0-8B26-602E3E3BBC59}";
        private const string PLAYBACK_AGENT_ROOTNODE_ID = "{84334DCF-3643-4988-83CA-79019097AA7D}";
        private const string AGENTGROUP_ROOTNODE_ID = "{65B26C46-C286-45d8-88AE-2E16774F0DAB}";

        // List of all objects in repository; temporarily stored before building a tree view
        private List<AutomationObjectInfoConstruct> m_RepositoryContent;
        // Calculate & store ancestory paths for all objects retrieved
        private Dictionary<string, string> m_RepositoryItemsPath;
        /// <summary>
        /// Maps each item ID to its parent ID, plus the four type roots mapped to the repository
        /// root and the repository root mapped to an empty string. It is rebuilt after every
        /// repository fetch and walked by IsInDescendantLookUp to test whether an item sits under a
        /// selected node.
        /// </summary>
        private Dictionary<string, string> m_AncestoryDictionary;
        // To get condition name, if required
        private Dictionary<string, string> m_ConditionsName;

        // Used for Workflow Request
        private int m_WorkFlowRequestCounter;
        /// <summary>
        /// Raised by the agent and user detail loaders once detail rows are bound, so a listener
        /// can switch the view to its detail part.
        /// </summary>
        public event ShowDetailReportDelegate ShowDetailReportEvent;
        /// <summary>
        /// Checks for no subscribers first, because invoking a null event field would throw.
        /// </summary>
        protected void RaiseShowDetailReport()
        {
            if (ShowDetailReportEvent != null)
                ShowDetailReportEvent();
        }

        /// <summary>
        /// Unknown until CreateReport runs with an operation manager. Every dispatch switch in this
        /// class (load, save, restore, tree reload) reads it, so it must match the type of
        /// CurrentView.
        /// </summary>
        private ReportTypes m_ReportTypes = ReportTypes.Unknown;
        /// <summary>
        /// Only the path and condition-name maps are created here. The repository list and the
        /// ancestry map stay null until the first GetNewRepositoryTreeData call, so the methods
        /// that read them need that fetch first.
        /// </summary>
        public ReportManager()
        {
            m_RepositoryItemsPath = new Dictionary<string, string>();
            m_ConditionsName = new Dictionary<string, string>();
        }

        /// <summary>
        /// Sequence for a connected manager: record the type, create the matching view, let the
        /// SetViewTo method wire events and start the first load, then restore the saved layout
        /// over the view. Each call builds a fresh view, so handlers attached to an earlier view
        /// stay on that view only.
        /// </summary>
        public void CreateReport(ReportTypes reportType)
        {
            // Dummy UI before getting connected
            if (OperationManager == null)
            {
                // m_ReportTypes is left unchanged here, so a later save or restore still acts on
                // the previous type.
                CurrentView = new UserControl();
                return;
            }
            m_ReportTypes = reportType;
            switch (m_ReportTypes)
            {
                case ReportTypes.AuditEventsTable:
                    CurrentView = new AuditEventsTableViewUC();
                    SetViewToAuditEventsTable();
                    break;
                case ReportTypes.ExecutionEventsTable:
                    CurrentView = new ExecutionEventsTableViewUC();
                    SetViewToExecutionEventsTable();
                    break;
                case ReportTypes.WorkFlowTriggersTable:
                    CurrentView = new WorkflowTriggersViewUC();
                    SetViewToWorkflowInfoTable();
                    break;
                case ReportTypes.RepositoryContentsTable:
                    CurrentView = new RepositoryTableViewUC();
                    SetViewToRepositoryContentTable();
                    break;
                case ReportTypes.AgentReportsTable:
                    CurrentView = new AgentReportsTableViewUC();
                    SetViewToAgentReportsTable();
                    break;
                case ReportTypes.UserReportsTable:
                    CurrentView = new UserReportsTableViewUC();
                    SetViewToUserReportsTable();
                    break;
                // The task chart types and the workflow duration chart share one setup; only the
                // view class and the repository root the tree is built from differ.
                case ReportTypes.TaskExecutionsResultChart:
                    CurrentView = new TaskExecutionsFrequencyChartViewUC();
                    SetViewToChart(ConstructType.Task);
                    break;
                case ReportTypes.TaskExecutionsDurationChart:
                    CurrentView = new TaskExecutionDurationChartViewUC();
                    SetViewToChart(ConstructType.Task);
                    break;
                case ReportTypes.WorkFlowExecutionsDurationChart:
                    CurrentView = new WorkflowExecutionsDurationChartViewUC();
                    SetViewToChart(ConstructType.Workflow);
                    break;
                // Every type not listed above, WorkFlowExecutionsResultChart included, gets the
                // workflow frequency chart view with a workflow tree. m_ReportTypes still holds
                // the requested type, which is what the later switches use.
                default:
                    CurrentView = new WorkflowExecutionsFrequencyChartViewUC();
                    SetViewToChart(ConstructType.Workflow);
                    break;
            }
            // Runs after the first load has been started, so the saved column or chart settings
            // are applied to the view in place of its defaults.
            RestoreCurrentViewLayout();
        }

        /// <summary>
        /// Convenience wrapper that builds the report and hands back the resulting view.
        /// </summary>
        public UserControl GetReport(ReportTypes reportType)
        {
            CreateReport(reportType);
            return CurrentView;
        }

        /// <summary>
        /// Serialises the layout of the current view into the byte-array slot for its report type.
        /// OperationManager must be set: the preferences are read before the try block, so a null
        /// manager throws out of this method. Any exception inside the switch is swallowed, so a
        /// view of an unexpected class leaves the preferences partly or wholly unchanged.
        /// </summary>
        public void SaveCurrentViewLayout()
        {
            var preferences = OperationManager.SMCReportingPrefs;
            MemoryStream stream = new MemoryStream();
            try
            {
                switch (m_ReportTypes)
                {
                    case ReportTypes.AuditEventsTable:
                        var auditsTable = CurrentView as AuditEventsTableViewUC;
                        auditsTable.ContentGrid.SaveLayoutToStream(stream);
                        preferences.AuditEventsReportLayout = stream.ToArray();
                        break;
                    case ReportTypes.ExecutionEventsTable:
                        var executionsTable = CurrentView as ExecutionEventsTableViewUC;
                        executionsTable.ContentGrid.SaveLayoutToStream(stream);
                        preferences.ExecutionEventsReportLayout = stream.ToArray();
                        break;
                    case ReportTypes.WorkFlowTriggersTable:
                        var workflowTable = CurrentView as WorkflowTriggersViewUC;
                        workflowTable.ContentGrid.SaveLayoutToStream(stream);
                        preferences.WorkFlowTriggersReportLayout = stream.ToArray();
                        break;
                    case ReportTypes.RepositoryContentsTable:
                        var repositoryTable = CurrentView as RepositoryTableViewUC;
                        repositoryTable.ContentGrid.SaveLayoutToStream(stream);
                        preferences.RepositoryContentReportLayout = stream.ToArray();
                        break;
                    case ReportTypes.AgentReportsTable:
                        var agentsReportUC = CurrentView as AgentReportsTableViewUC;
                        agentsReportUC.MainContentGrid.SaveLayoutToStream(stream);
                        preferences.AgentsReportMainLayout = stream.ToArray();
                        // The agent view holds two grids. Each needs its own stream, because
                        // ToArray returns everything written so far and reusing the first stream
                        // would prepend the main layout to the detail layout.
                        stream = new MemoryStream();
                        agentsReportUC.DetailContentGrid.SaveLayoutToStream(stream);
                        preferences.AgentsReportDetailLayout = stream.ToArray();
                        break;
                    case ReportTypes.UserReportsTable:
                        var usersReportUC = CurrentView as UserReportsTableViewUC;
                        usersReportUC.MainContentGrid.SaveLayoutToStream(stream);
                        preferences.UsersReportMainLayout = stream.ToArray();
                        stream = new MemoryStream();
                        usersReportUC.DetailContentGrid.SaveLayoutToStream(stream);
                        preferences.UsersReportDetailLayout = stream.ToArray();
                        break;
                    case ReportTypes.TaskExecutionsResultChart:
                    case ReportTypes.TaskExecutionsDurationChart:
                    case ReportTypes.WorkFlowExecutionsResultChart:
                    case ReportTypes.WorkFlowExecutionsDurationChart:
                        // Chart settings are not stored as a byte array but as one preference
                        // entry per chart type, keyed by the numeric value of the report type.
                        var chartBase = CurrentView as ChartBase;
                        var chartPreference = new SMCChartPrefsConstruct()
                        {
                            ChartType = (int)m_ReportTypes,
                        };
                        chartPreference.ChartModel = chartBase.ChartModel;
                        chartPreference.ShowMirror = chartBase.ShowMirror;
                        chartPreference.AlternateView = chartBase.AlternateView;
                        if (chartBase.ShowLabels)
                        {
                            chartPreference.LabelPosition = chartBase.LabelPosition;
                        }
                        else
                        {
                            // -1 stands for labels hidden. On restore any value outside 0 to 2
                            // turns labels off, so for example a chart saved with ShowLabels false
                            // comes back with ShowLabels false and LabelPosition 0.
                            chartPreference.LabelPosition = -1;
                        }
                        bool chartExists = false;
                        // Replaces the first entry with the same chart type, or appends one when
                        // none exists, so each chart type keeps one saved entry after its first
                        // save.
                        for (int i = 0; i < preferences.ChartPreferences.Count; i++)
                        {
                            if (preferences.ChartPreferences[i].ChartType == (int)m_ReportTypes)
                            {
                                preferences.ChartPreferences[i] = chartPreference;
                                chartExists = true;
                                break;
                            }
                        }
                        if (!chartExists)
                        {
                            preferences.ChartPreferences.Add(chartPreference);
                        }
                        break;
                    default:
                        break;
                }
            }
            catch
            { }// Most likely no layout information
            finally
            {
                stream.Close();
            }

        }

        /// <summary>
        /// Mirror of SaveCurrentViewLayout. A slot that is null is skipped and the view keeps its
        /// default layout. An exception, such as bytes the grid cannot read, is swallowed, leaving
        /// the view as far as it got.
        /// </summary>
        private void RestoreCurrentViewLayout()
        {
            var preferences = OperationManager.SMCReportingPrefs;
            MemoryStream stream = null;
            try
            {
                switch (m_ReportTypes)
                {
                    case ReportTypes.AuditEventsTable:
                        if (preferences.AuditEventsReportLayout != null)
                        {
                            var auditsTable = CurrentView as AuditEventsTableViewUC;
                            stream = new MemoryStream(preferences.AuditEventsReportLayout);
                            auditsTable.ContentGrid.RestoreLayoutFromStream(stream);
                        }
                        break;
                    case ReportTypes.ExecutionEventsTable:
                        if (preferences.ExecutionEventsReportLayout != null)
                        {
                            var executionsTable = CurrentView as ExecutionEventsTableViewUC;
                            stream = new MemoryStream(preferences.ExecutionEventsReportLayout);
                            executionsTable.ContentGrid.RestoreLayoutFromStream(stream);
                        }
                        break;
                    case ReportTypes.WorkFlowTriggersTable:
                        if (preferences.WorkFlowTriggersReportLayout != null)
                        {
                            var workflowTable = CurrentView as WorkflowTriggersViewUC;
                            stream = new MemoryStream(preferences.WorkFlowTriggersReportLayout);
                            workflowTable.ContentGrid.RestoreLayoutFromStream(stream);
                        }
                        break;
                    case ReportTypes.RepositoryContentsTable:
                        if (preferences.RepositoryContentReportLayout != null)
                        {
                            var repositoryTable = CurrentView as RepositoryTableViewUC;
                            stream = new MemoryStream(preferences.RepositoryContentReportLayout);
                            repositoryTable.ContentGrid.RestoreLayoutFromStream(stream);
                        }
                        break;
                    case ReportTypes.AgentReportsTable:
                        // Main and detail layouts are restored independently, so either may be
                        // missing. The view is cast again inside the second branch when the main
                        // layout was absent and the first branch never ran.
                        AgentReportsTableViewUC agentsReportUC = null;
                        if (preferences.AgentsReportMainLayout != null)
                        {
                            agentsReportUC = CurrentView as AgentReportsTableViewUC;
                            stream = new MemoryStream(preferences.AgentsReportMainLayout);
                            agentsReportUC.MainContentGrid.RestoreLayoutFromStream(stream);
                        }
                        if (preferences.AgentsReportDetailLayout != null)
                        {
                            if (agentsReportUC == null)
                            {
                                agentsReportUC = CurrentView as AgentReportsTableViewUC;
                            }
                            stream = new MemoryStream(preferences.AgentsReportDetailLayout);
                            agentsReportUC.DetailContentGrid.RestoreLayoutFromStream(stream);
                        }
                        break;
                    case ReportTypes.UserReportsTable:
                        UserReportsTableViewUC usersReportUC = null;
                        if (preferences.UsersReportMainLayout != null)
                        {
                            usersReportUC = CurrentView as UserReportsTableViewUC;
                            stream = new MemoryStream(preferences.UsersReportMainLayout);
                            usersReportUC.MainContentGrid.RestoreLayoutFromStream(stream);
                        }
                        if (preferences.UsersReportDetailLayout != null)
                        {
                            if (usersReportUC == null)
                            {
                                usersReportUC = CurrentView as UserReportsTableViewUC;
                            }
                            stream = new MemoryStream(preferences.UsersReportDetailLayout);
                            usersReportUC.DetailContentGrid.RestoreLayoutFromStream(stream);
                        }
                        break;
                    case ReportTypes.TaskExecutionsResultChart:
                    case ReportTypes.TaskExecutionsDurationChart:
                    case ReportTypes.WorkFlowExecutionsResultChart:
                    case ReportTypes.WorkFlowExecutionsDurationChart:
                        // Uses the first entry whose chart type matches. With no entry the chart
                        // keeps its defaults.
                        foreach (var chartPreference in preferences.ChartPreferences)
                        {
                            if (chartPreference.ChartType == (int)m_ReportTypes)
                            {
                                var chartBase = CurrentView as ChartBase;
                                chartBase.ChartModel = chartPreference.ChartModel;
                                chartBase.ShowMirror = chartPreference.ShowMirror;
                                chartBase.AlternateView = chartPreference.AlternateView;
                                // Valid label positions are 0, 1 and 2. Anything else, including
                                // the -1 written for hidden labels, hides labels and resets the
                                // position to 0.
                                if (chartPreference.LabelPosition >= 0 && chartPreference.LabelPosition < 3)
                                {
                                    chartBase.LabelPosition = chartPreference.LabelPosition;
                                    chartBase.ShowLabels = true;
                                }
                                else
                                {
                                    chartBase.LabelPosition = 0;
                                    chartBase.ShowLabels = false;
                                }
                                break;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch
            { }// Most probaby, no layout information
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }

        }

        #region Repository Table Methods
        /// <summary>
        /// Order matters. The repository must be fetched before the tree is built, and the tree
        /// must be built before LoadFreshReport, because that load reads the selected node from
        /// RepositoryTreeView.Tag, which tree generation sets.
        /// </summary>
        private void SetViewToRepositoryContentTable()
        {
             // Get repository content from Operation Manager
            GetNewRepositoryTreeData();

            var repositoryContentTableView = CurrentView as RepositoryTableViewUC;
            repositoryContentTableView.OperationManager = OperationManager;
            repositoryContentTableView.ReloadTableView += new TableBase.ReloadTableViewDelegate(Report_LoadView);
            repositoryContentTableView.ReloadRepositoryTreeView += new TableBase.ReloadRepositoryTreeViewDelegate(Report_ReloadRepositoryTreeView);

            // Generate & Bind Repository Tree View
            GenerateRepositoryTreeView(repositoryContentTableView.RepositoryTreeView);

            // Reload report
            LoadFreshReport();
        }

        /// <summary>
        /// Builds the repository table rows for items under the selected node. Only workflows,
        /// tasks, processes and conditions are listed. The creator ID is replaced by the matching
        /// user's name, compared case-insensitively, and kept as is when no user matches. The
        /// folder path comes from the path map, or "Unknown" when the item has none.
        /// </summary>
        internal List<TabularRepositoryContentConstruct>
            GetTabularRepositoryContent(string selectedObjectInfoConstructID)
        {
            // Take ConstructInfo list & build a tabular list for display
            List<TabularRepositoryContentConstruct> result = new List<TabularRepositoryContentConstruct>();
            foreach (var repositoryConstruct in m_RepositoryContent)
            {
                // Show only workflows, tasks, processes and conditions
                if ((repositoryConstruct.AutomationObjectType == ConstructType.Workflow) ||
                    (repositoryConstruct.AutomationObjectType == ConstructType.Task) ||
                    (repositoryConstruct.AutomationObjectType == ConstructType.Process) ||
                    (repositoryConstruct.AutomationObjectType == ConstructType.Condition))
                {
                    // Passes when the item is the selected node or has it as an ancestor. For
                    // example, selecting the Tasks root lists every task whose parent chain leads
                    // to that root, while workflows under the Workflows root are left out.
                    if (IsInDescendantLookUp(m_AncestoryDictionary, selectedObjectInfoConstructID, repositoryConstruct.ID))
                    {
                            string createdByUserName = repositoryConstruct.CreatedBy;
                            foreach (var userConstruct in OperationManager.Users)
                            {
                                if (repositoryConstruct.CreatedBy.ToLower() == userConstruct.ID.ToLower())
                                {
                                    createdByUserName = userConstruct.Name;
                                    break;
                                }
                            }
                            string path = "Unknown";
                            if (m_RepositoryItemsPath.ContainsKey(repositoryConstruct.ID))
                            {
                                path = m_RepositoryItemsPath[repositoryConstruct.ID];
                            }
                            TabularRepositoryContentConstruct tabularRepositoryConstruct = new TabularRepositoryContentConstruct(repositoryConstruct, createdByUserName, path);
                            result.Add(tabularRepositoryConstruct);
                    }
                }
            }
            return result;
        }

        #endregion

        # region ExecutionEvents Table Methods
        /// <summary>
        /// No tree is built for the events table; it requests events of all constructs in a time
        /// range. Fetching the repository still fills m_RepositoryContent, which
        /// SetRepositoryItemsPaths needs and which the reply handler uses to turn construct IDs
        /// into names.
        /// </summary>
        private void SetViewToExecutionEventsTable()
        {
            // Get repository content from Operation Manager
            GetNewRepositoryTreeData();

            var executionEventsTable = CurrentView as ExecutionEventsTableViewUC;
            executionEventsTable.OperationManager = OperationManager;
            executionEventsTable.ReloadTableView += new TableBase.ReloadTableViewDelegate(Report_LoadView);
            executionEventsTable.StopTableViewLoading += new TableBase.StopTableViewLoadingDelegate(Report_StopLoadingView);
            
            // Bind condition list
            SetRepositoryItemsPaths();

            // Reload report
            LoadFreshReport();
        }

        #endregion

        #region AuditEvents Table Methods

        /// <summary>
        /// The audit table does not use repository data, so no fetch is made before the load.
        /// </summary>
        private void SetViewToAuditEventsTable()
        {
            var auditEventsTable = CurrentView as AuditEventsTableViewUC;
            auditEventsTable.OperationManager = OperationManager;
            auditEventsTable.ReloadTableView += new TableBase.ReloadTableViewDelegate(Report_LoadView);
            auditEventsTable.StopTableViewLoading += new TableBase.StopTableViewLoadingDelegate(Report_StopLoadingView);

            // Reload report
            LoadFreshReport();
        }
        /// <summary>
        /// Both handlers are added for each request and removed again by the finished handler, so
        /// every request gets one pair. The where clause holds only the view's date range, and the
        /// rows come back in pages of the request size.
        /// </summary>
        private void RequestAuditEvents()
        {
            OperationManager.ReportsGeneralEventConstructsReceived += new EventHandler(OperationManager_ReportsGeneralEventConstructsReceived);
            OperationManager.ReportsGeneralEventConstructsFinished += new EventHandler(OperationManager_ReportsGeneralEventConstructsFinished);
            var auditEventsTable = CurrentView as AuditEventsTableViewUC;
            string whereClause = GetAuditsRequestWhereClause(auditEventsTable.StartDateTime, auditEventsTable.EndDateTime);
            OperationManager.ReportsGetLogEventsRequestMessage(whereClause, Report_REQUEST_PAGESIZE);
        }

        #endregion

        #region WorkflowInfo Table Methods
        /// <summary>
        /// The tree holds only the workflow branch. The selected node chooses which workflows'
        /// triggers are requested.
        /// </summary>
        private void SetViewToWorkflowInfoTable()
        {
            // Get repository content from Operation Manager
            GetNewRepositoryTreeData();

            var workflowInfoTableView = CurrentView as WorkflowTriggersViewUC;
            workflowInfoTableView.OperationManager = OperationManager;
            workflowInfoTableView.ReloadTableView += new TableBase.ReloadTableViewDelegate(Report_LoadView);
            workflowInfoTableView.ReloadRepositoryTreeView += new TableBase.ReloadRepositoryTreeViewDelegate(Report_ReloadRepositoryTreeView);

            // Generate & Bind Repository Tree View
            GenerateRepositoryItemTreeView(workflowInfoTableView.RepositoryTreeView, ConstructType.Workflow);

            // Reload report
            LoadFreshReport();
        }
        /// <summary>
        /// Sends one request carrying the IDs of every workflow under the selected node and expects
        /// one reply per workflow. The counter is set before sending so that replies, which may
        /// arrive on another thread, count down from the right number.
        /// </summary>
        private void RequestWorkflowTriggers()
        {
            var workflowInfoTableView = CurrentView as WorkflowTriggersViewUC;
            var workflowIdList = GetItemIds(workflowInfoTableView.RepositoryTreeView.Tag as TreeViewItem, new List<string>());
            // No workflow means no reply to end the load, so it ends here.
            if (workflowIdList.Count == 0)
            {
                workflowInfoTableView.LoadingChanged(false);
                return;
            }
            OperationManager.ReportsWorkflowConstructsReceived += new EventHandler(OperationManager_ReportsWorkflowConstructsReceived);
            m_WorkFlowRequestCounter = workflowIdList.Count;
            OperationManager.ReportsWorkflowTriggersRequestMessage(workflowIdList);
        }
        #endregion

        #region AgentReports Table Methods
        /// <summary>
        /// The fetch supplies m_RepositoryContent, which the agent load needs when it rebuilds the
        /// path map used by the detail table.
        /// </summary>
        private void SetViewToAgentReportsTable()
        {
            // Get repository content from Operation Manager
            GetNewRepositoryTreeData();

            var agentReportsTableViewUC = CurrentView as AgentReportsTableViewUC;
            agentReportsTableViewUC.OperationManager = OperationManager;
            agentReportsTableViewUC.ReloadTableView += new TableBase.ReloadTableViewDelegate(Report_LoadView);
            agentReportsTableViewUC.LoadDetailTableView += new TableBase.LoadDetailTableViewDelegate(AgentReports_LoadDetailTableView);

            // Reload data
            LoadFreshReport();
        }
        /// <summary>
        /// Lists every agent first, then every agent group. An agent counts as connected when its
        /// ID matches the agent ID of any connected agent entry, compared case-insensitively.
        /// Creator IDs become user names when a user matches.
        /// </summary>
        internal List<TabularAgentReportsConstruct>
            GetTabularAgentReportsContent()
        {
            // Take ConstructInfo list & build a tabular list for display
            List<TabularAgentReportsConstruct> result = new List<TabularAgentReportsConstruct>();
            foreach (var agentConstruct in OperationManager.Agents)
            {
                bool isAgentConnected = false;
                foreach (var agentConnection in OperationManager.ConnectedAgents)
                {
                    if (agentConstruct.ID.ToUpper() == agentConnection.AgentID.ToUpper())
                    {
                        isAgentConnected = true;
                        break;
                    }
                }
                // find createdByUserName
                string createdByUserName = agentConstruct.CreatedBy;
                foreach (var userConstruct in OperationManager.Users)
                {
                    if (agentConstruct.CreatedBy.ToLower() == userConstruct.ID.ToLower())
                    {
                        createdByUserName = userConstruct.Name;
                        break;
                    }
                }
                TabularAgentReportsConstruct tabularAgentReportsConstruct = new TabularAgentReportsConstruct(agentConstruct, isAgentConnected, agentConstruct.AgentType, createdByUserName);
                result.Add(tabularAgentReportsConstruct);
            }
            foreach (var agentGroupConstruct in OperationManager.AgentGroups)
            {
                string createdByUserName = agentGroupConstruct.CreatedBy;
                foreach (var userConstruct in OperationManager.Users)
                {
                    if (agentGroupConstruct.CreatedBy.ToLower() == userConstruct.ID.ToLower())
                    {
                        createdByUserName = userConstruct.Name;
                        break;
                    }
                }
                // Groups always show as connected and carry no agent type.
                TabularAgentReportsConstruct tabularAgentReportsConstruct = new TabularAgentReportsConstruct(agentGroupConstruct, true, AgentType.None, createdByUserName);
                result.Add(tabularAgentReportsConstruct);
            }
            return result;
        }
        /// <summary>
        /// Builds the detail rows for one agent or agent group from positional slots of the list
        /// the operation manager returns: slots 2 to 4 for a group, 6 to 9 for an agent. A group's
        /// rows also include its member agents, found by exact ID match. An item with a known
        /// folder path gets that path. Otherwise it gets an empty path: an agent then also needs a
        /// matching entry in the agent list to get its type, and is not listed when none matches.
        /// </summary>
        internal List<TabularRepositoryContentConstruct>
            GetTabularDetailAgentReportsContent(string agentID, bool isAgentGroup)
        {
            // Take ConstructInfo list & build a tabular list for display
            List<TabularRepositoryContentConstruct> result = new List<TabularRepositoryContentConstruct>();

            ArrayList agentReports;

            List<AutomationObjectInfoConstruct> constructFilterList = new List<AutomationObjectInfoConstruct>();

            if (isAgentGroup)
            {
                agentReports = OperationManager.GetAgentGroupReport(agentID);
                constructFilterList.AddRange(agentReports[2] as List<AutomationObjectInfoConstruct>);
                constructFilterList.AddRange(agentReports[3] as List<AutomationObjectInfoConstruct>);
                constructFilterList.AddRange(agentReports[4] as List<AutomationObjectInfoConstruct>);
                // Only the first group with the requested ID is used; member IDs with no matching
                // agent are skipped.
                foreach (AgentGroupConstruct agentGroup in OperationManager.AgentGroups)
                {
                    if (agentGroup.ID == agentID)
                    {
                        foreach (string AgentId in agentGroup.AgentIDs)
                        {
                            foreach (AgentConstruct agent in OperationManager.Agents)
                            {
                                if (agent.ID == AgentId)
                                {
                                    constructFilterList.Add(new AutomationObjectInfoConstruct(agent));
                                    break;
                                }
                            }
                        }
                        break;
                    }
                }
            }
            else
            {
                agentReports = OperationManager.GetAgentReport(agentID);
                constructFilterList.AddRange(agentReports[6] as List<AutomationObjectInfoConstruct>);
                constructFilterList.AddRange(agentReports[7] as List<AutomationObjectInfoConstruct>);
                constructFilterList.AddRange(agentReports[8] as List<AutomationObjectInfoConstruct>);
                constructFilterList.AddRange(agentReports[9] as List<AutomationObjectInfoConstruct>);
            }

            foreach (var repositoryInfoConstruct in constructFilterList)
            {
                string createdByUserName = repositoryInfoConstruct.CreatedBy;
                foreach (var userConstruct in OperationManager.Users)
                {
                    if (repositoryInfoConstruct.CreatedBy.ToLower() == userConstruct.ID.ToLower())
                    {
                        createdByUserName = userConstruct.Name;
                        break;
                    }
                }

                // The path map holds only workflows, tasks, processes, conditions and triggers, so
                // agents and other items fall to the else branch.
                if (m_RepositoryItemsPath.ContainsKey(repositoryInfoConstruct.ID))
                {
                    TabularRepositoryContentConstruct tabularRepositoryConstruct = new TabularRepositoryContentConstruct(repositoryInfoConstruct, createdByUserName, m_RepositoryItemsPath[repositoryInfoConstruct.ID]);
                    result.Add(tabularRepositoryConstruct);
                }
                else
                {
                    // Populate agent type if it is an agent
                    if (repositoryInfoConstruct.AutomationObjectType == ConstructType.Agent)
                    {
                        foreach (var agentConstruct in OperationManager.Agents)
                        {
                            if (agentConstruct.ID == repositoryInfoConstruct.ID)
                            {
                                TabularRepositoryContentConstruct tabularRepositoryConstruct = new TabularRepositoryContentConstruct(repositoryInfoConstruct, createdByUserName, string.Empty, agentConstruct.AgentType);
                                result.Add(tabularRepositoryConstruct);
                                break;
                            }
                        }
                    }
                    else
                    {
                        TabularRepositoryContentConstruct tabularRepositoryConstruct = new TabularRepositoryContentConstruct(repositoryInfoConstruct, createdByUserName, string.Empty, AgentType.None);
                        result.Add(tabularRepositoryConstruct);
                    }
                }
            }

            return result;
        }


        #endregion

        #region UserReports Table Methods
        /// <summary>
        /// Like the audit table, the user report needs no repository data and skips the fetch.
        /// </summary>
        private void SetViewToUserReportsTable()
        {
            var userReportsTableViewUC = CurrentView as UserReportsTableViewUC;
            userReportsTableViewUC.OperationManager = OperationManager;
            userReportsTableViewUC.ReloadTableView += new TableBase.ReloadTableViewDelegate(Report_LoadView);
            userReportsTableViewUC.LoadDetailTableView += new TableBase.LoadDetailTableViewDelegate(UserReports_LoadDetailTableView);

            // Reload report
            LoadFreshReport();
        }
        /// <summary>
        /// Lists every user, then every user group, but groups only when the multi-user login
        /// feature is enabled. A creator ID is replaced by the matching user's name, compared
        /// case-insensitively.
        /// </summary>
        internal List<TabularUserReportsConstruct>
            GetTabularUserReportsContent()
        {
            // Take ConstructInfo list & build a tabular list for display
            List<TabularUserReportsConstruct> result = new List<TabularUserReportsConstruct>();
            foreach (var userConstruct in OperationManager.Users)
            {
                // find createdByUserName
                string createdByUserName = userConstruct.CreatedBy;
                foreach (var user in OperationManager.Users)
                {
                    if (userConstruct.CreatedBy.ToLower() == user.ID.ToLower())
                    {
                        createdByUserName = user.Name;
                        break;
                    }
                }
                TabularUserReportsConstruct tabularUserReportsConstruct = new TabularUserReportsConstruct(userConstruct, createdByUserName);
                result.Add(tabularUserReportsConstruct);
            }

            if (OperationManager.EnableFeature(LicensedFeature.MultiUserLogin))
            {
                List<UserGroupConstruct> userGroups = OperationManager.FetchUserGroups();
                foreach (var userGroup in userGroups)
                {
                    // find createdByUserName
                    string createdByUserName = userGroup.CreatedBy;
                    foreach (var user in OperationManager.Users)
                    {
                        if (userGroup.CreatedBy.ToLower() == user.ID.ToLower())
                        {
                            createdByUserName = user.Name;
                            break;
                        }
                    }
                    TabularUserReportsConstruct tabularUserReportsConstruct = new TabularUserReportsConstruct(userGroup, createdByUserName);
                    result.Add(tabularUserReportsConstruct);
                }
            }
            return result;
        }

        /// <summary>
        /// For a group the detail rows are its member users, found by exact ID match, with unknown
        /// member IDs skipped and only the first group with the ID used. For a single user the rows
        /// come from slot 2 of the user report list. Each row's creator is resolved to a user name
        /// where possible.
        /// </summary>
        internal List<TabularUserDetailReportConstruct>
            GetTabularDetailUserReportsContent(string ID, bool isUserGroup )
        {
            // Take UserInfo list & build a tabular list for display
            List<TabularUserDetailReportConstruct> result = new List<TabularUserDetailReportConstruct>();

            List<AutomationObjectInfoConstruct> constructFilterList = new List<AutomationObjectInfoConstruct>();
            if (isUserGroup)
            {
                List<UserGroupConstruct> userGroups = OperationManager.FetchUserGroups();
                foreach (var userGroup in userGroups)
                {
                    if (ID == userGroup.ID)
                    {
                        foreach (var userID in userGroup.UserIDs)
                        {
                            foreach (var user in OperationManager.Users)
                            {
                                if (user.ID == userID)
                                {
                                    constructFilterList.Add(new AutomationObjectInfoConstruct(user));
                                    break;
                                }
                            }
                        }
                        break;
                    }
                }
            }
            else
            {
                ArrayList userReport = OperationManager.GetUserReport(ID);
                constructFilterList.AddRange(userReport[2] as List<AutomationObjectInfoConstruct>);
            }

            foreach (var userInfo  in constructFilterList)
            {

                // find createdByUserName
                string createdByUserName = userInfo.CreatedBy;
                foreach (var user in OperationManager.Users)
                {
                    if (userInfo.CreatedBy.ToLower() == user.ID.ToLower())
                    {
                        createdByUserName = user.Name;
                        break;
                    }
                }

                TabularUserDetailReportConstruct tabularUserReportsConstruct = new TabularUserDetailReportConstruct(userInfo, createdByUserName);
                result.Add(tabularUserReportsConstruct);
            }

            return result;
        }

        #endregion

        #region Chart Methods
        /// <summary>
        /// Shared by all chart types. constructType picks which branch of the repository becomes
        /// the chart's tree. The tree must be built before LoadFreshReport, which takes the
        /// construct IDs to chart from the tree's selected node.
        /// </summary>
        private void SetViewToChart(ConstructType constructType)
        {
            // Get repository content from Operation Manager
            GetNewRepositoryTreeData();
            var taskStatusChartView = CurrentView as ChartBase;
            taskStatusChartView.OperationManager = OperationManager;
            taskStatusChartView.ReloadChartView += new ChartBase.ReloadChartViewDelegate(Report_LoadView);
            taskStatusChartView.ReloadRepositoryTreeView += new ChartBase.ReloadRepositoryTreeViewDelegate(Report_ReloadRepositoryTreeView);
            taskStatusChartView.StopChartViewLoading += new ChartBase.StopChartViewLoadingDelegate(Report_StopLoadingView);

            // Generate & Bind Repository Tree View
            GenerateRepositoryItemTreeView(taskStatusChartView.RepositoryTreeView, constructType);
            LoadFreshReport();
        }
        #endregion


        # region NHistory Report Methods
        /// <summary>
        /// Only the agent and user reports have separate main and detail parts; any other view is
        /// left as it is.
        /// </summary>
        public void ShowMainReport()
        {
            if (CurrentView is AgentReportsTableViewUC)
            {
                ((AgentReportsTableViewUC)CurrentView).SetMainView();
            }
            else if (CurrentView is UserReportsTableViewUC)
            {
                ((UserReportsTableViewUC)CurrentView).SetMainView();
            }
        }


        /// <summary>
        /// Also a no-op for views other than the agent and user reports.
        /// </summary>
        public void ShowDetailReport()
        {
            if (CurrentView is AgentReportsTableViewUC)
            {
                ((AgentReportsTableViewUC)CurrentView).SetDetailView();
            }
            else if (CurrentView is UserReportsTableViewUC)
            {
                ((UserReportsTableViewUC)CurrentView).SetDetailView();
            }
        }
        #endregion

        #region Generic Methods
        /// <summary>
        /// Blocks the calling thread until the repository reply arrives. m_RepositoryContent is
        /// cleared first and serves as the signal: the one-shot handler stores the reply's list,
        /// which ends the 20 ms polling loop. This only works when the reply is delivered on a
        /// thread other than the caller's. The ancestry map is rebuilt from the new list before
        /// returning.
        /// </summary>
        internal void GetNewRepositoryTreeData()
        {
            // First, grab the repository content
            OperationManager.ReportsRepositoryQueryMessageReceived += new EventHandler(OperationManager_ReportsRepositoryQueryMessageReceived);
            m_RepositoryContent = null;
            OperationManager.ReportsGetAllRepositoryContentsRequestMessage();
            while (m_RepositoryContent == null)
            {
                System.Threading.Thread.Sleep(20);
            }
            SetAncestoryDictionary();
        }

        /// <summary>
        /// Rebuilds the full repository tree: five synthetic folders, with the four type roots
        /// under the repository root, plus one node per repository item keyed by ID. Each node is
        /// then attached under the node with its ParentID, and items whose parent is not in the map
        /// stay unattached and do not appear. Duplicate item IDs make Dictionary.Add throw. The
        /// repository root ends up selected, expanded and stored in the TreeView's Tag, where the
        /// loads read the selection.
        /// </summary>
        internal TreeView GenerateRepositoryTreeView(TreeView repositoryTreeView)
        {
            // Empty current items 
            repositoryTreeView.Items.Clear();
            // Create tree structure based on repository content
            Dictionary<string, TreeViewItem> treeNodeList = new Dictionary<string, TreeViewItem>();
            Dictionary<string, TreeViewItem> nodesInUse = new Dictionary<string, TreeViewItem>();

            // Add root task & workflow nodes & Build a node list to exist in the Repository tree
            var rootNode = new AutomationObjectInfoConstruct() { ID = REPOSITORY_ROOTNODE_ID, Name = StringManager.REPOSITORY_ROOTNODE_CAPTION, AutomationObjectType = ConstructType.Folder };
            var rootTreeNode = new TreeViewItem() { Header = rootNode.Name, Tag = rootNode };
            nodesInUse.Add(rootNode.ID, rootTreeNode);

            var workflowRootNode = new AutomationObjectInfoConstruct() { ID = WORKFLOW_ROOTNODE_ID, Name = StringManager.WORKFLOW_ROOTNODE_CAPTION, AutomationObjectType = ConstructType.Folder, ParentID = REPOSITORY_ROOTNODE_ID };
            var workflowRootTreeNode = new TreeViewItem() { Header = workflowRootNode.Name, Tag = workflowRootNode };
            nodesInUse.Add(workflowRootNode.ID, workflowRootTreeNode);

            var taskRootNode = new AutomationObjectInfoConstruct() { ID = TASK_ROOTNODE_ID, Name = StringManager.TASK_ROOTNODE_CAPTION, AutomationObjectType = ConstructType.Folder, ParentID = REPOSITORY_ROOTNODE_ID };
            var taskRootTreeNode = new TreeViewItem() { Header = taskRootNode.Name, Tag = taskRootNode };
            nodesInUse.Add(taskRootNode.ID, taskRootTreeNode);

            var processRootNode = new AutomationObjectInfoConstruct() { ID = PROCESS_ROOTNODE_ID, Name = StringManager.PROCESS_ROOTNODE_CAPTION, AutomationObjectType = ConstructType.Folder, ParentID = REPOSITORY_ROOTNODE_ID };
            var processRootTreeNode = new TreeViewItem() { Header = processRootNode.Name, Tag = processRootNode };
            nodesInUse.Add(processRootNode.ID, processRootTreeNode);

            var triggerRootNode = new AutomationObjectInfoConstruct() { ID = CONDITION_ROOTNODE_ID, Name = StringManager.TRIGGER_ROOTNODE_CAPTION, AutomationObjectType = ConstructType.Folder, ParentID = REPOSITORY_ROOTNODE_ID };
            var triggerRootTreeNode = new TreeViewItem() { Header = triggerRootNode.Name, Tag = triggerRootNode };
            nodesInUse.Add(triggerRootNode.ID, triggerRootTreeNode);

            TreeViewItem node;
            foreach (var repositoryConstruct in m_RepositoryContent)
            {
                TreeViewItem treeNode = null;
                if (treeNodeList.ContainsKey(repositoryConstruct.ID))
                {
                    treeNode = treeNodeList[repositoryConstruct.ID];
                    treeNodeList.Remove(repositoryConstruct.ID);
                }
                else
                {
                    treeNode = new TreeViewItem();
                }
                treeNode.Header = repositoryConstruct.Name;
                treeNode.Tag = repositoryConstruct;
                // Header shows the item's name, Tag keeps its construct for later filtering, and
                // Name marks the node as a folder or a leaf.
                if (repositoryConstruct.AutomationObjectType == ConstructType.Folder)
                {
                    treeNode.Name = "Folder";
                }
                else
                {
                    treeNode.Name = "Item";
                }
                nodesInUse.Add(repositoryConstruct.ID, treeNode);


            }
            // Remove orphan nodes
            foreach (var orphaningtreeNode in treeNodeList.Values)
            {
                if (orphaningtreeNode.Parent != null)
                {
                    if (orphaningtreeNode.Parent.GetType().Name.Equals("TreeView"))
                        (orphaningtreeNode.Parent as TreeView).Items.Remove(orphaningtreeNode);
                    else
                    {
                        (orphaningtreeNode.Parent as TreeViewItem).Items.Remove(orphaningtreeNode);
                    }
                }
            }
            treeNodeList.Clear();
            treeNodeList = nodesInUse;

            // Set Repository Item Path before defining the visual tree structure
            SetRepositoryItemsPaths();

            // Set TreeView parent-child structure, ignore orphan nodes
            foreach (var treeNodeListEntry in nodesInUse.Values)
            {
                var createObjectInfoConstruct = (AutomationObjectInfoConstruct)treeNodeListEntry.Tag;
                TreeViewItem parentNode = null;
                if (nodesInUse.ContainsKey(createObjectInfoConstruct.ParentID))
                {
                    parentNode = treeNodeList[createObjectInfoConstruct.ParentID];
                    // A node is moved only when it is not already under the right parent; when it
                    // has a parent, it is detached from that parent first.
                    if (parentNode != treeNodeListEntry.Parent)
                    {
                        if (treeNodeListEntry.Parent != null)
                        {
                            if (treeNodeListEntry.Parent.GetType().Name.Equals("TreeView"))
                                (treeNodeListEntry.Parent as TreeView).Items.Remove(treeNodeListEntry);
                            else
                            {
                                (treeNodeListEntry.Parent as TreeViewItem).Items.Remove(treeNodeListEntry);
                            }
                        }
                        parentNode.Items.Add(treeNodeListEntry);
                    }
                }
            }

            // Display nodes that are relevant - expand task & workflow nodes
            node = new TreeViewItem();
            node = treeNodeList[REPOSITORY_ROOTNODE_ID];
            repositoryTreeView.Items.Add(node);
            node.IsSelected = true;
            node.IsExpanded = true;
            // The Tag holds the selected node that LoadFreshReport and GetTabularRepositoryContent
            // filter by; here the selection starts at the repository root.
            repositoryTreeView.Tag = node;
            return repositoryTreeView;
        }

        /// <summary>
        /// Builds a tree holding only the branch under one type root. Conditions and triggers share
        /// the conditions root, and any type other than these four returns the tree untouched. All
        /// repository items become nodes, but only those whose parent chain reaches the chosen root
        /// get attached, so a task chart shows no workflows. The node held in the Tag is restored
        /// by ID after the rebuild when it still exists.
        /// </summary>
        internal TreeView GenerateRepositoryItemTreeView(TreeView repositoryItemTreeView, ConstructType itemType)
        {
            // Define Folder and root node names per item type
            string rootNodeId = string.Empty;
            string folderNodeLabel = string.Empty;
            string selectedNodeId = string.Empty;

            // Track previously selected item path
            if (repositoryItemTreeView.Tag != null && repositoryItemTreeView.Tag is TreeViewItem)
            {
                var selectedTreeNode = (TreeViewItem)repositoryItemTreeView.Tag;
                if (selectedTreeNode.Tag != null && selectedTreeNode.Tag is AutomationObjectInfoConstruct)
                {
                    selectedNodeId = ((AutomationObjectInfoConstruct)selectedTreeNode.Tag).ID;
                }
            }

            switch (itemType)
            {
                case ConstructType.Condition:
                case ConstructType.Trigger:
                    rootNodeId = CONDITION_ROOTNODE_ID;
                    folderNodeLabel = StringManager.TRIGGER_ROOTNODE_CAPTION;
                    break;
                case ConstructType.Process:
                    rootNodeId = PROCESS_ROOTNODE_ID;
                    folderNodeLabel = StringManager.PROCESS_ROOTNODE_CAPTION;
                    break;
                case ConstructType.Task:
                    rootNodeId = TASK_ROOTNODE_ID;
                    folderNodeLabel = StringManager.TASK_ROOTNODE_CAPTION;
                    break;
                case ConstructType.Workflow:
                    rootNodeId = WORKFLOW_ROOTNODE_ID;
                    folderNodeLabel = StringManager.WORKFLOW_ROOTNODE_CAPTION;
                    break;
                default:
                    return repositoryItemTreeView;
            }

            // Empty current items 
            repositoryItemTreeView.Items.Clear();
            // Create tree structure based on repository content
            Dictionary<string, TreeViewItem> treeNodeList = new Dictionary<string, TreeViewItem>();
            Dictionary<string, TreeViewItem> nodesInUse = new Dictionary<string, TreeViewItem>();

            // Add root task & workflow nodes & Build a node list to exist in the Repository tree
            var rootNode = new AutomationObjectInfoConstruct() { ID = rootNodeId, Name = folderNodeLabel, AutomationObjectType = ConstructType.Folder };
            var rootTreeNode = new TreeViewItem() { Header = rootNode.Name, Tag = rootNode };
            nodesInUse.Add(rootNode.ID, rootTreeNode);

            TreeViewItem node;
            foreach (var repositoryConstruct in m_RepositoryContent)
            {
                TreeViewItem treeNode = null;
                if (treeNodeList.ContainsKey(repositoryConstruct.ID))
                {
                    treeNode = treeNodeList[repositoryConstruct.ID];
                    treeNodeList.Remove(repositoryConstruct.ID);
                }
                else
                {
                    treeNode = new TreeViewItem();
                }
                treeNode.Header = repositoryConstruct.Name;
                treeNode.Tag = repositoryConstruct;
                if (repositoryConstruct.AutomationObjectType == ConstructType.Folder)
                {
                    treeNode.Name = "Folder";
                }
                else
                {
                    treeNode.Name = "Item";
                }
                nodesInUse.Add(repositoryConstruct.ID, treeNode);


            }
            // Remove orphan nodes
            foreach (var orphaningtreeNode in treeNodeList.Values)
            {
                if (orphaningtreeNode.Parent != null)
                {
                    if (orphaningtreeNode.Parent.GetType().Name.Equals("TreeView"))
                        (orphaningtreeNode.Parent as TreeView).Items.Remove(orphaningtreeNode);
                    else
                    {
                        (orphaningtreeNode.Parent as TreeViewItem).Items.Remove(orphaningtreeNode);
                    }
                }
            }
            treeNodeList.Clear();
            treeNodeList = nodesInUse;

            // Set Repository Item Path before defining the visual tree structure
            SetRepositoryItemsPaths();

            // Set TreeView parent-child structure, ignore orphan nodes
            foreach (var treeNodeListEntry in nodesInUse.Values)
            {
                var createObjectInfoConstruct = (AutomationObjectInfoConstruct)treeNodeListEntry.Tag;
                TreeViewItem parentNode = null;
                if (nodesInUse.ContainsKey(createObjectInfoConstruct.ParentID))
                {
                    parentNode = treeNodeList[createObjectInfoConstruct.ParentID];
                    if (parentNode != treeNodeListEntry.Parent)
                    {
                        if (treeNodeListEntry.Parent != null)
                        {
                            if (treeNodeListEntry.Parent.GetType().Name.Equals("TreeView"))
                                (treeNodeListEntry.Parent as TreeView).Items.Remove(treeNodeListEntry);
                            else
                            {
                                (treeNodeListEntry.Parent as TreeViewItem).Items.Remove(treeNodeListEntry);
                            }
                        }
                        parentNode.Items.Add(treeNodeListEntry);
                    }
                }
            }

            // Display nodes that are relevant - expand task & workflow nodes
            node = new TreeViewItem();
            node = treeNodeList[rootNodeId];
            repositoryItemTreeView.Items.Add(node);
            // The root is always the visibly selected item, even when the Tag below is restored to
            // another node; the loads use the Tag.
            node.IsSelected = true;
            node.IsExpanded = true;

            if (treeNodeList.ContainsKey(selectedNodeId))
            {
                repositoryItemTreeView.Tag = treeNodeList[selectedNodeId];
            }
            else
            {
                repositoryItemTreeView.Tag = node;
            }
            return repositoryItemTreeView;
        }

        /// <summary>
        /// Collects the IDs of the leaf items under a node. A folder, the synthetic roots included,
        /// contributes its children's IDs recursively; a leaf contributes its own. For example, a
        /// folder holding task A and a subfolder with task B yields A then B, and an empty folder
        /// yields an empty list. The list passed in is appended to and returned.
        /// </summary>
        private List<string> GetItemIds(TreeViewItem treeViewItem, List<string> idList)
        {
            var itemInfo = treeViewItem.Tag as AutomationObjectInfoConstruct;
            if (itemInfo.AutomationObjectType == ConstructType.Folder)
            {
                foreach (var childTreeViewItem in treeViewItem.Items)
                {
                    idList.AddRange(GetItemIds((TreeViewItem)childTreeViewItem, new List<string>()));
                }
            }
            else
            {
                idList.Add(itemInfo.ID);
            }
            return idList;
        }

        /// <summary>
        /// Seeds the synthetic roots so that ancestry walks from real items end at the repository
        /// root, which maps to an empty string. A repository item whose ID repeats one already
        /// added makes Add throw.
        /// </summary>
        private void SetAncestoryDictionary()
        {
            m_AncestoryDictionary = new Dictionary<string, string>();
            m_AncestoryDictionary.Add(REPOSITORY_ROOTNODE_ID, "");
            m_AncestoryDictionary.Add(WORKFLOW_ROOTNODE_ID, REPOSITORY_ROOTNODE_ID);
            m_AncestoryDictionary.Add(TASK_ROOTNODE_ID, REPOSITORY_ROOTNODE_ID);
            m_AncestoryDictionary.Add(PROCESS_ROOTNODE_ID, REPOSITORY_ROOTNODE_ID);
            m_AncestoryDictionary.Add(CONDITION_ROOTNODE_ID, REPOSITORY_ROOTNODE_ID);
            foreach (var repositoryConstruct in m_RepositoryContent)
            {
                m_AncestoryDictionary.Add(repositoryConstruct.ID, repositoryConstruct.ParentID);
            }
        }

        /// <summary>
        /// Rebuilds the folder path of every workflow, task, process, condition and trigger, and
        /// the names of conditions and triggers, which the workflow trigger handler uses to keep
        /// only known triggers. m_RepositoryContent must already be fetched, since locking a null
        /// reference throws ArgumentNullException. Both maps are filled under locks that the
        /// workflow reply handler also takes.
        /// </summary>
        private void SetRepositoryItemsPaths()
        {
            lock (m_RepositoryContent)
            {
                m_RepositoryItemsPath.Clear();

                Dictionary<string, AutomationObjectInfoConstruct> repositoryFolders = new Dictionary<string, AutomationObjectInfoConstruct>();
                // Folders are gathered first so that path generation can walk up any item's folder
                // chain by ID.
                foreach (var repositoryConstruct in m_RepositoryContent)
                {
                    // Build a list of all folders
                    if (repositoryConstruct.AutomationObjectType == ConstructType.Folder)
                    {
                        repositoryFolders.Add(repositoryConstruct.ID, repositoryConstruct);
                    }
                }

                // Clear condition name list
                lock (m_ConditionsName)
                {
                    m_ConditionsName.Clear();

                    foreach (var repositoryConstruct in m_RepositoryContent)
                    {
                        if ((repositoryConstruct.AutomationObjectType == ConstructType.Workflow) ||
                            (repositoryConstruct.AutomationObjectType == ConstructType.Task) ||
                            (repositoryConstruct.AutomationObjectType == ConstructType.Process))
                            {
                            m_RepositoryItemsPath.Add(repositoryConstruct.ID, GenerateRepositoryItemPath(repositoryConstruct.ParentID, repositoryFolders));
                            }
                        else if ((repositoryConstruct.AutomationObjectType == ConstructType.Condition) ||
                            (repositoryConstruct.AutomationObjectType == ConstructType.Trigger))
                        {
                            m_RepositoryItemsPath.Add(repositoryConstruct.ID, GenerateRepositoryItemPath(repositoryConstruct.ParentID, repositoryFolders));

                            m_ConditionsName.Add(repositoryConstruct.ID, repositoryConstruct.Name);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Builds a path from a parent ID by recursing up the folder chain until a synthetic root
        /// gives the prefix. For example, a task inside folder Daily, which sits under the tasks
        /// root, gets "Tasks\Daily\". An ID that is neither a root nor a known folder contributes
        /// an empty string, so a chain that ends early yields only the folder names found below
        /// that point. A non-empty result always ends with a backslash.
        /// </summary>
        private string GenerateRepositoryItemPath(string constructID, Dictionary<string, AutomationObjectInfoConstruct> dictionary)
        {
            string itemPath = string.Empty;
            if (constructID == WORKFLOW_ROOTNODE_ID)
            {
                itemPath = @"WorkFlows\";
            }
            else if (constructID == TASK_ROOTNODE_ID)
            {
                itemPath = @"Tasks\";
            }
            else if (constructID == CONDITION_ROOTNODE_ID)
            {
                itemPath = @"Conditions\";
            }
            else if (constructID == PROCESS_ROOTNODE_ID)
            {
                itemPath = @"Processes\";
            }
            else if (constructID == TASK_AGENT_ROOTNODE_ID)
            {
                itemPath = @"Task Agents\";
            }
            else if (constructID == PLAYBACK_AGENT_ROOTNODE_ID)
            {
                itemPath = @"Process Agents\";
            }
            else if (constructID == AGENTGROUP_ROOTNODE_ID)
            {
                itemPath = @"Agent Groups\";
            }
            else
            {
                if (dictionary.ContainsKey(constructID))
                {
                    itemPath = GenerateRepositoryItemPath(dictionary[constructID].ParentID, dictionary) + dictionary[constructID].Name + @"\";
                }
            }
            return itemPath;
        }
        #endregion

        #region Request Methods
        /// <summary>
        /// Chart types request events only for the leaf constructs under the tree's selected node;
        /// the events table leaves the ID list empty and so requests every construct in the date
        /// range. Other types return before any handler is subscribed.
        /// </summary>
        private void RequestExecutionEvents(ReportTypes reportType)
        {
            TreeViewItem selectedTreeViewItem = null;
            List<string> selectedConstructIDs = new List<string>();
            DateTime eventStartTimeFilter = DateTime.Now;
            DateTime eventEndTimeFilter = DateTime.Now;

            // Get selected object information
            switch (reportType)
            {
                case ReportTypes.TaskExecutionsResultChart:
                case ReportTypes.TaskExecutionsDurationChart:
                case ReportTypes.WorkFlowExecutionsResultChart:
                case ReportTypes.WorkFlowExecutionsDurationChart:
                    var taskStatusChartView = CurrentView as ChartBase;
                    selectedTreeViewItem = taskStatusChartView.RepositoryTreeView.Tag as TreeViewItem;
                    eventStartTimeFilter = taskStatusChartView.StartDateTime;
                    eventEndTimeFilter = taskStatusChartView.EndDateTime;
                    selectedConstructIDs = GetItemIds(selectedTreeViewItem, new List<string>());
                    break;
                    
                case ReportTypes.ExecutionEventsTable:
                    var executionEventsTable = CurrentView as ExecutionEventsTableViewUC;
                    eventStartTimeFilter = executionEventsTable.StartDateTime;
                    eventEndTimeFilter = executionEventsTable.EndDateTime;
                    break;
                default:
                    return;
            }

            OperationManager.ReportsExecutionEventConstructsReceived += new EventHandler(OperationManager_ReportsExecutionEventConstructsReceived);
            OperationManager.ReportsExecutionEventConstructsFinished += new EventHandler(OperationManager_ReportsExecutionEventConstructsFinished);
            string whereClause = GetExecutionsRequestWhereClause(selectedConstructIDs, eventStartTimeFilter, eventEndTimeFilter);
            OperationManager.ReportsGetExecutedConstructsEventsRequestMessage(whereClause, Report_REQUEST_PAGESIZE);
        }
        /// <summary>
        /// Builds a filter on the start time, with both bounds exclusive, and an OR group of
        /// construct IDs. Times are converted to UTC and formatted with the invariant-style US date
        /// format so that the text does not depend on the user's culture. For example, IDs a and
        /// b'c add " AND (ConstructID = 'a' OR ConstructID = 'b''c')"; an empty list adds nothing.
        /// </summary>
        private string GetExecutionsRequestWhereClause(List <string> idList, DateTime startTime, DateTime endTime)
        {
            var result = new StringBuilder();
            var dateFormatInfo = new CultureInfo("en-US", false).DateTimeFormat;
            result.Append(string.Format("StartDateTime > #{0}# AND StartDateTime < #{1}#",startTime.ToUniversalTime().ToString(dateFormatInfo) ,endTime.ToUniversalTime().ToString(dateFormatInfo)));

            if (idList.Count > 0)
            {
                result.Append(" AND (");
                // Assumes folder is already removed from the list
                if (idList.Count == 1)
                    result.Append(string.Format("ConstructID = '{0}')",EscapeQuotes(idList[0])));
                else
                {
                    for (int i=0;i< idList.Count;i++)
                    {
                        if (i == (idList.Count -1))
                        {
                            result.Append(string.Format("ConstructID = '{0}')", EscapeQuotes(idList[i])));
                        }
                        else
                        {
                            result.Append(string.Format("ConstructID = '{0}' OR ", EscapeQuotes(idList[i])));
                        }

                    }
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Doubles each single quote so an ID cannot end the quoted literal early. A null value is
        /// returned unchanged.
        /// </summary>
        private static string EscapeQuotes(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Same UTC, US-formatted, exclusive date range as the executions filter, applied to the
        /// audit event time.
        /// </summary>
        private string GetAuditsRequestWhereClause(DateTime startTime, DateTime endTime)
        {
            var result = new StringBuilder();
            var dateFormatInfo = new CultureInfo("en-US", false).DateTimeFormat;
            result.Append(string.Format("EventDateTime > #{0}# AND EventDateTime < #{1}#", startTime.ToUniversalTime().ToString(dateFormatInfo), endTime.ToUniversalTime().ToString(dateFormatInfo)));
            return result.ToString();
        }
        #endregion

        #region Generic & Helper Methods
        /// <summary>
        /// Walks up the parent chain from the current ID, returning true when it meets the ancestor
        /// ID. For example, with item A under folder F and F under the tasks root, asking for the
        /// tasks root checks A's parent F, then F's parent, which matches. IDs are compared
        /// case-sensitively, and an ID missing from the map ends the walk with false. With an empty
        /// ancestor ID, anything whose chain reaches the repository root matches, because that root
        /// maps to an empty string.
        /// </summary>
        internal bool IsInDescendantLookUp(Dictionary<string, string> ancestoryDictionary, string ancestorConstructID, string currentConstructID)
        {
            if (ancestorConstructID == currentConstructID)
            {
                return true;
            }
            else if (ancestoryDictionary.ContainsKey(currentConstructID))
            {
                if (ancestoryDictionary[currentConstructID] == ancestorConstructID)
                {
                    return true;
                }
                else
                {
                     return IsInDescendantLookUp(ancestoryDictionary, ancestorConstructID, ancestoryDictionary[currentConstructID]);
                }
            }
            return false;
        }

        /// <summary>
        /// Starts or performs the data load for the current report type. Event-log loads set the
        /// view's loading state and send a request, and their finished or last-reply handlers clear
        /// it. Repository, agent and user tables are built and bound synchronously. The repository
        /// case needs the tree built first, as it reads the selected node from the tree's Tag.
        /// </summary>
        private void LoadFreshReport()
        {
            switch (m_ReportTypes)
            {
                case ReportTypes.AuditEventsTable:
                    var auditsTableView = CurrentView as AuditEventsTableViewUC;
                    auditsTableView.LoadingChanged(true);
                    RequestAuditEvents();
                    break;
                case ReportTypes.ExecutionEventsTable:
                    var executionsTableView = CurrentView as ExecutionEventsTableViewUC;
                    executionsTableView.LoadingChanged(true);
                    RequestExecutionEvents(m_ReportTypes);
                    break;
                case ReportTypes.WorkFlowTriggersTable:
                    var workflowTableView = CurrentView as WorkflowTriggersViewUC;
                    workflowTableView.LoadingChanged(true);
                    RequestWorkflowTriggers();
                    break;
                case ReportTypes.RepositoryContentsTable:
                    var repositoryTableView = CurrentView as RepositoryTableViewUC;
                    var selectedTreeViewItemRepository = repositoryTableView.RepositoryTreeView.Tag as TreeViewItem;
                    var selectedObjectInfoConstructRepository = selectedTreeViewItemRepository.Tag as AutomationObjectInfoConstruct;
                    repositoryTableView.LoadingChanged(true);
                    repositoryTableView.BindData(GetTabularRepositoryContent(selectedObjectInfoConstructRepository.ID));
                    break;
                case ReportTypes.AgentReportsTable:
                    var agentReportsTable = CurrentView as AgentReportsTableViewUC;
                    agentReportsTable.ClearTable();
                    agentReportsTable.BindData(GetTabularAgentReportsContent());
                    agentReportsTable.SetMainView();
                    // Rebuilt after the main table so that detail rows, loaded later on request,
                    // can look up folder paths.
                    SetRepositoryItemsPaths();
                    break;
                case ReportTypes.UserReportsTable:
                    var userReportsTable = CurrentView as UserReportsTableViewUC;
                    userReportsTable.ClearTable();
                    userReportsTable.BindData(GetTabularUserReportsContent());
                    userReportsTable.SetMainView();
                    break;
                case ReportTypes.TaskExecutionsResultChart:
                case ReportTypes.TaskExecutionsDurationChart:
                case ReportTypes.WorkFlowExecutionsResultChart:
                case ReportTypes.WorkFlowExecutionsDurationChart:
                    var taskStatusChartView = CurrentView as ChartBase;
                    taskStatusChartView.LoadingChanged(true);
                    RequestExecutionEvents(m_ReportTypes);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Operation Manager Events
        /// <summary>
        /// Removes itself before storing the list, so the one-shot subscription is already gone
        /// when the waiting thread resumes and may subscribe again for a new fetch.
        /// </summary>
        private void OperationManager_ReportsRepositoryQueryMessageReceived(object sender, EventArgs e)
        {
            OperationManager.ReportsRepositoryQueryMessageReceived -= OperationManager_ReportsRepositoryQueryMessageReceived;
            m_RepositoryContent = ((RepositoryQueryEventArgs)e).List;
        }
        /// <summary>
        /// Called once per page of execution events, off the UI thread. Each row is filtered, its
        /// IDs turned into display names, and the whole page bound in one dispatcher call: the
        /// table sorts by start, type and path, and a chart by start only.
        /// </summary>
        private void OperationManager_ReportsExecutionEventConstructsReceived(object sender, EventArgs e)
        {
            var executionConstructInfoList = ((ExecutionQueryEventArgs)e).List;
            string selectedID = string.Empty;
            List<AutomationObjectInfoConstruct> repositoryContent = null;

            // The tree view belongs to the UI thread, so its selection is read through the
            // dispatcher. Invoke is synchronous, so selectedID is filled in before the filtering
            // loop below runs. Only chart views set it; the events table leaves it unchanged, and
            // so does a view of another report that replaced them. The repository list is taken
            // there too, as a tree reload on the UI thread sets it to null until its reply comes.
            CurrentView.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                repositoryContent = m_RepositoryContent;
                TreeViewItem selectedTreeViewItem = null;
                if (CurrentView is ExecutionEventsTableViewUC)
                {
                    var executionEventsView = CurrentView as ExecutionEventsTableViewUC;
                }
                else if (CurrentView is ChartBase)
                {
                    var chartView = CurrentView as ChartBase;
                    selectedTreeViewItem = chartView.RepositoryTreeView.Tag as TreeViewItem;
                    var selectedObjectInfoConstruct = selectedTreeViewItem.Tag as AutomationObjectInfoConstruct;
                    selectedID = selectedObjectInfoConstruct.ID;
                }
            }));
            
            var tableContent = new List<TabularExecutionEventsConstruct>();
            foreach (var executionConstructInfo in executionConstructInfoList)
            {
                bool validInfo = false;
                // Handle master switch

                if (!InfoManagerConstants.MASTER_SWITCH)
                {
                    // With the master switch off, a row is kept only when its end is not before
                    // its start and its construct lies under the selection. For the events table
                    // the selection is empty, which keeps items whose parent chain reaches the
                    // repository root.
                    if (executionConstructInfo.EndDateTime >= executionConstructInfo.StartDateTime && IsInDescendantLookUp(m_AncestoryDictionary, selectedID, executionConstructInfo.ConstructID))
                        validInfo = true;

                }
                else
                {
                    validInfo = true;
                }

                // Filter executions logged for items with incorrect execution log time
                if (validInfo)
                {
                    // "Unknown" marks a construct without a known path, and a blank construct ID
                    // gets an empty path.
                    string repositoryPath = "Unknown";
                    if (string.IsNullOrWhiteSpace(executionConstructInfo.ConstructID))
                        repositoryPath = string.Empty;
                    if (m_RepositoryItemsPath.ContainsKey(executionConstructInfo.ConstructID))
                    {
                        repositoryPath = m_RepositoryItemsPath[executionConstructInfo.ConstructID];
                    }

                    // The agent ID is shown as is when no agent matches, compared
                    // case-insensitively.
                    string agentName = executionConstructInfo.AgentID;
                    if (!string.IsNullOrWhiteSpace(agentName))
                    {
                        foreach (var agent in OperationManager.Agents)
                        {
                            if (agent.ID.ToLower() == executionConstructInfo.AgentID.ToLower())
                            {
                                agentName = agent.Name;
                                break;
                            }
                        }
                    }

                    // "Unknown" stays only when the row has no user ID and its construct is not
                    // found in the repository; a found construct overrides it with "Condition" or
                    // the localized name of its type.
                    string triggerType = "Unknown";
                    string userName = executionConstructInfo.UserID;
                    if (!string.IsNullOrWhiteSpace(userName))
                    {
                        triggerType = string.Empty;
                        foreach (var user in OperationManager.Users)
                        {
                            if (user.ID.ToLower() == executionConstructInfo.UserID.ToLower())
                            {
                                userName = user.Name;
                                break;
                            }
                        }
                    }

                    // Falls back to the raw construct ID when the construct is not in the
                    // repository list taken on the UI thread.
                    string constructName = executionConstructInfo.ConstructID;
                    for (int i = 0; i < repositoryContent.Count; i++)
                    {
                        if (executionConstructInfo.ConstructID.ToLower() == repositoryContent[i].ID.ToLower())
                        {
                            constructName = repositoryContent[i].Name;
                            if (repositoryContent[i].AutomationObjectType == ConstructType.Condition)
                            {
                                triggerType = "Condition";
                            }
                            else
                            {
                                triggerType = BelveNex.Resources.SMC.LocalizedEnumConverter.GetLocalizedFieldName(repositoryContent[i].AutomationObjectType);
                            }
                            break;
                        }
                    }

                    TabularExecutionEventsConstruct tabularExecutionEventsConstruct = new TabularExecutionEventsConstruct(executionConstructInfo,
                          constructName, triggerType, repositoryPath, agentName, userName);
                    tableContent.Add(tabularExecutionEventsConstruct);
                }
            }

            CurrentView.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                if (CurrentView is ExecutionEventsTableViewUC)
                {
                    var executionEventsView = CurrentView as ExecutionEventsTableViewUC;
                    executionEventsView.BindData(tableContent.OrderBy(gi => gi.Start).ThenBy(gi => gi.Type).ThenBy(gi => gi.Path));
                }
                else if (CurrentView is ChartBase)
                {
                    var chartView = CurrentView as ChartBase;
                    chartView.BindData(tableContent.OrderBy(gi => gi.Start));
                }
            }));

        }

        /// <summary>
        /// Removes both page handlers so that the next request subscribes a fresh pair, then clears
        /// the loading state on whichever table or chart is current.
        /// </summary>
        private void OperationManager_ReportsExecutionEventConstructsFinished(object sender, EventArgs e)
        {
            OperationManager.ReportsExecutionEventConstructsReceived -= OperationManager_ReportsExecutionEventConstructsReceived;
            OperationManager.ReportsExecutionEventConstructsFinished -= OperationManager_ReportsExecutionEventConstructsFinished;
            CurrentView.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                if (CurrentView is ExecutionEventsTableViewUC)
                {
                    var executionEventsView = CurrentView as ExecutionEventsTableViewUC;
                    executionEventsView.LoadingChanged(false);
                }
                else if (CurrentView is ChartBase)
                {
                    var chartView = CurrentView as ChartBase;
                    chartView.LoadingChanged(false);
                }
            }));
        }

        /// <summary>
        /// Called once per page of audit events. A row with no user ID shows an empty user name;
        /// otherwise the ID is replaced by the matching user's name, compared case-insensitively,
        /// or kept as is. The target view is read once before the loop, so every row of the page
        /// goes to the same view.
        /// </summary>
        private void OperationManager_ReportsGeneralEventConstructsReceived(object sender, EventArgs e)
        {
            var generalEventConstructInfoList = ((GeneralQueryEventArgs)e).List;
            var auditEventsView = CurrentView as AuditEventsTableViewUC;
            var tableContent = new List<TabularGeneralEventsConstruct>();
            foreach (var generalEventConstructInfo in generalEventConstructInfoList)
            {
                // Lookup user name from ID
                string userName = string.Empty;
                if (!string.IsNullOrEmpty(generalEventConstructInfo.UserID))
                {
                    userName = generalEventConstructInfo.UserID;
                    foreach (var user in OperationManager.Users)
                    {
                        if (generalEventConstructInfo.UserID.ToLower() == user.ID.ToLower())
                        {
                            userName = user.Name;
                            break;
                        }
                    }
                }
                var tabularGeneralEventsConstruct = new TabularGeneralEventsConstruct(generalEventConstructInfo, userName);
                tableContent.Add(tabularGeneralEventsConstruct);
            }
            // A view of another report that replaced the audit table while pages still arrive gets
            // none of them.
            if (auditEventsView != null)
                auditEventsView.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => auditEventsView.BindData(tableContent)));
        }

        /// <summary>
        /// Removes both audit handlers so that the next request subscribes a fresh pair, then
        /// clears the loading state when the current view is still the audit table.
        /// </summary>
        private void OperationManager_ReportsGeneralEventConstructsFinished(object sender, EventArgs e)
        {
            OperationManager.ReportsGeneralEventConstructsReceived -= OperationManager_ReportsGeneralEventConstructsReceived;
            OperationManager.ReportsGeneralEventConstructsFinished -= OperationManager_ReportsGeneralEventConstructsFinished;
            var auditEventsView = CurrentView as AuditEventsTableViewUC;
            if (auditEventsView != null)
                auditEventsView.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    auditEventsView.LoadingChanged(false);
                }));
        }

        /// <summary>
        /// Called once for each workflow requested. It emits one row per trigger whose construct is
        /// a known condition or trigger, for example two rows for a workflow with three triggers of
        /// which two are known. The workflow's ID must be in the path map, since the indexer throws
        /// KeyNotFoundException otherwise. Both maps are locked so that a concurrent path rebuild
        /// cannot change them mid-read.
        /// </summary>
        private void OperationManager_ReportsWorkflowConstructsReceived(object sender, EventArgs e)
        {
            var workFlowConstruct = ((WorkflowQueryEventArgs)e).WorkFlowConstruct;
            var tableContent = new List<TabularWorkflowTriggerConstruct>();

            lock (m_RepositoryItemsPath)
            {
                lock (m_ConditionsName)
                {
                    for (int j = 0; j < workFlowConstruct.Triggers.Count; j++)
                    {
                        var trigger = workFlowConstruct.Triggers[j] as WorkFlowTriggerConstruct;
                        if (m_ConditionsName.ContainsKey(trigger.ConstructID))
                        {
                            TabularWorkflowTriggerConstruct tabularWorkflowTriggerConstruct = new TabularWorkflowTriggerConstruct(workFlowConstruct.ID,
                                workFlowConstruct.Name, m_RepositoryItemsPath[workFlowConstruct.ID], trigger.ConstructID, m_ConditionsName[trigger.ConstructID], BelveNex.Resources.SMC.LocalizedEnumConverter.GetLocalizedFieldName(trigger.TriggerType));
                            tableContent.Add(tabularWorkflowTriggerConstruct);
                        }
                    }
                }
                // Fill in an empty row if the workflow has no known triggers
                if (tableContent.Count < 1)
                {
                    // Keeps every requested workflow visible: one with no known triggers still
                    // gets a row, with empty trigger columns.
                    TabularWorkflowTriggerConstruct tabularWorkflowTriggerConstruct = new TabularWorkflowTriggerConstruct(workFlowConstruct.ID,
                        workFlowConstruct.Name, m_RepositoryItemsPath[workFlowConstruct.ID], string.Empty, string.Empty, string.Empty);
                    tableContent.Add(tabularWorkflowTriggerConstruct);
                }
            }
            // A view of another report that replaced the table while replies still arrive gets none
            // of them.
            var workflowInfoTableView = CurrentView as WorkflowTriggersViewUC;
            if (workflowInfoTableView != null)
                workflowInfoTableView.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => workflowInfoTableView.BindData(tableContent)));

            // Remove OperationManager receiver when all requests are completed; the load ends
            // after the last reply's rows are bound, so "No items" shows only over none.
            m_WorkFlowRequestCounter--;
            if (m_WorkFlowRequestCounter < 1)
            {
                OperationManager.ReportsWorkflowConstructsReceived -= OperationManager_ReportsWorkflowConstructsReceived;
                CurrentView.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
                {
                    var workflowInfoView = CurrentView as WorkflowTriggersViewUC;
                    if (workflowInfoView != null)
                        workflowInfoView.LoadingChanged(false);
                }));
            }
        }

        /// <summary>
        /// Fills the agent detail table for the chosen agent or group and raises
        /// ShowDetailReportEvent so that a listener can switch the view to its detail part.
        /// </summary>
        private void AgentReports_LoadDetailTableView(string id, string name,bool isAgentGroup)
        {
            var agentReportsTableViewUC = CurrentView as AgentReportsTableViewUC; 
            agentReportsTableViewUC.ClearDetailTable();
            agentReportsTableViewUC.BindDetailData(GetTabularDetailAgentReportsContent(id, isAgentGroup), name);
            RaiseShowDetailReport();
        }

         /// <summary>
         /// Same as the agent detail loader, for a user or user group.
         /// </summary>
         private void UserReports_LoadDetailTableView(string id, string name, bool isUserGroup)
        {
            var userReportsTableViewUC = CurrentView as UserReportsTableViewUC;
            userReportsTableViewUC.ClearDetailTable();
            userReportsTableViewUC.BindDetailData(GetTabularDetailUserReportsContent(id, isUserGroup), name);
            RaiseShowDetailReport();
        }

        
        #endregion

        #region CurrentView Events
        /// <summary>
        /// Refetches the repository and rebuilds the tree for the current type before reloading.
        /// The workflow table and repository table clear the Tag first, so their selection returns
        /// to the root; the charts keep it, so a node that still exists stays selected. The agent
        /// and user reports only refetch.
        /// </summary>
        private void Report_ReloadRepositoryTreeView()
        {
            GetNewRepositoryTreeData();
            switch (m_ReportTypes)
            {
                case ReportTypes.WorkFlowTriggersTable:
                    var workflowInfoTableView = CurrentView as WorkflowTriggersViewUC;
                    workflowInfoTableView.RepositoryTreeView.Tag = null;
                    GenerateRepositoryItemTreeView(workflowInfoTableView.RepositoryTreeView, ConstructType.Workflow);
                    Report_LoadView();
                    break;
                case ReportTypes.RepositoryContentsTable:
                    var repositoryTableView = CurrentView as RepositoryTableViewUC;
                    repositoryTableView.RepositoryTreeView.Tag = null;
                    GenerateRepositoryTreeView(repositoryTableView.RepositoryTreeView);
                    Report_LoadView();
                    break;
                case ReportTypes.TaskExecutionsResultChart:
                case ReportTypes.TaskExecutionsDurationChart:
                    var taskStatusChartView = CurrentView as ChartBase;
                    GenerateRepositoryItemTreeView(taskStatusChartView.RepositoryTreeView, ConstructType.Task);
                    Report_LoadView();
                    break;
                case ReportTypes.WorkFlowExecutionsResultChart:
                case ReportTypes.WorkFlowExecutionsDurationChart:
                    var workflowExecutionsChartView = CurrentView as ChartBase;
                    GenerateRepositoryItemTreeView(workflowExecutionsChartView.RepositoryTreeView, ConstructType.Workflow);
                    Report_LoadView();
                    break;
                case ReportTypes.AgentReportsTable:
                    break;
                case ReportTypes.UserReportsTable:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Wired as the reload handler of every view, so that a view asking to reload runs the full
        /// type-specific load.
        /// </summary>
        private void Report_LoadView()
        {
            LoadFreshReport();
        }
        
        /// <summary>
        /// Asks the operation manager to stop fetching pages; the page handlers stay subscribed
        /// until their finished event arrives.
        /// </summary>
        private void Report_StopLoadingView()
        {
            OperationManager.StopReportRecordsFetch();
        }

        #endregion

    }
}
