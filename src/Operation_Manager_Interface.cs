/*
 * Declares the contract for the GUI's operation manager, plus enums shared across the GUI. The
 * interface exposes shared state through properties: connections, the construct and trigger being
 * edited, agents, users and preferences. Its methods fetch, save, run, report on, secure and
 * version items. Many request methods return void, so their results have to reach callers through
 * the manager's events or properties. The parameterless methods that act on the current construct
 * rely on state set beforehand.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using BelveNex.Constructs.v11;
using System.Drawing;
using BelveNex.SMC.GUI.Constructs;

namespace BelveNex.SMC.GUI
{
    public interface IOperationManager
    {
        /// <summary>
        /// Every event is a plain EventHandler, so a handler receives only a sender and EventArgs;
        /// any data has to come from casting the args or from reading the manager's members.
        /// </summary>
        event EventHandler ReportsRepositoryQueryMessageReceived;
        event EventHandler ReportsGeneralEventConstructsReceived;
        event EventHandler ReportsGeneralEventConstructsFinished;
        event EventHandler ReportsExecutionEventConstructsReceived;
        event EventHandler ReportsExecutionEventConstructsFinished;
        event EventHandler ReportsWorkflowConstructsReceived;
        event EventHandler SnapshotsInfoReceived;
        event EventHandler SnapshotReceived;
        event EventHandler SignalResponseReceived;
        event EventHandler DiffReportReceived;
        event EventHandler DeleteRestoreActionFinished;
        event EventHandler SnapshotUpdateReceived;
        event EventHandler CredentialsReceived;
        event EventHandler VaultConnectionsReceived;

        Connection CurrentConnection { get; set; }
        Dictionary<string, Connection> Connections { get; }
        /// <summary>
        /// DefaultConnections and RememberedHosts are untyped ArrayLists, so callers must cast each
        /// element.
        /// </summary>
        ArrayList DefaultConnections { get; }
        ArrayList RememberedHosts { get; }

        /// <summary>
        /// These settable properties are shared state. AcceptChangesToCurrentConstruct,
        /// RejectChangesToCurrentConstruct and SendCurrentConstructsChanges take no arguments, so
        /// whatever these properties hold when one of those is called is what it has to work from.
        /// </summary>
        ObjectConstruct CurrentConstruct { get; set; }
        AutomationObjectInfoConstruct CurrentConstructInfo { get; set; }
        ArrayList CurrentTriggers { get; set; }
        TriggerConstruct CurrentTrigger { get; set; }

        /// <summary>
        /// BindingList raises ListChanged when items are added or removed, so controls bound to
        /// these lists refresh without extra calls.
        /// </summary>
        BindingList<BelveNex.Constructs.v11.AgentConstruct> Agents { get; }
        BindingList<BelveNex.Constructs.v11.AgentGroupConstruct> AgentGroups { get; }
        List<ConnectionInformation> ConnectedAgents { get; }

        AMADesktopUserPrefsConstruct DesktopUserPrefs { get; set; }
        SMCReportingPrefsConstruct SMCReportingPrefs { get; set; }
        UserConstruct ActiveUser { get; }
        BindingList<UserConstruct> Users { get; }

        Font SystemFont { get; }
        bool IsDefaultThemeWindowsClassic { get; }

        List<AutomationObjectInfoConstruct> TreeContents { get; }

        void OpenTaskBuilder(String TaskID);
		void AddCredentials(AgentPropertiesConstruct AgentPropertiesConstruct);
		int OpenTaskBuilderPart2(String AML, String TaskID, string TaskName, string TaskFileName, string TempFolderPath, String Handle, String RemoteHostName, string AgentPropertiesFilename, string SharedVariablesFilename, bool IsNew);
        List<String> AllProcessPathes();
        List<String> AllWindowTitles();
        List<String> AllWindowClassNames();

        void RaiseHideAppRequested();
        ConstructType GetItemTypeFromFolderID(string ID);
        void RaiseShowAppRequested();
        /// <summary>
        /// BringToTop takes an IntPtr, but FindWindowHandleByTitle returns an int, so chaining them
        /// needs a conversion such as new IntPtr(handle).
        /// </summary>
        void BringToTop(IntPtr hWnd);
        int FindWindowHandleByTitle(string Title);

        String GetUsernameFromID(String ID);

        string IPToLocalhost(string IP);
        string LocalhostToIP(string Hostname);

        void ShowPropertyPanel(PropertyUCBase thePropertyPanel);
        
        void SaveModifiedUsersInfo(ActionType action, UserConstruct user);

        /// <summary>
        /// Targets are given by three lists at once; agents and agent groups are passed separately,
        /// so a caller can name individual agents, whole groups, or both.
        /// </summary>
        void RunTasksByIDsOnAgents(List<string> taskIDs, List<string> agentIDs, List<string> AgentGroupIDs);
        void RunProcessesOnAgents(List<string> processIDs, List<string> agentIDs, List<string> AgentGroupIDs);

        void AddNewTrigger(string ParentFolderID);
        void SyncTriggerFetch(string triggerID);
        void SaveTriggerModifications();

        bool SyncUserGroup();
        List<UserGroupConstruct> FetchUserGroups();
        bool SyncAgentGroup();

        void FetchConstruct(AutomationObjectInfoConstruct theConstructInfo);
        void FetchConstruct(ConstructType theType, string theID);
        /// <summary>
        /// The two overloads differ only in the extra WorkflowItemID argument before the prototype.
        /// </summary>
        void FetchConstructProperties(ConstructType theType, String ServerID, String WorkflowID, String AgentID, String TaskID, AutomationConstruct thePrototype);
        void FetchConstructProperties(ConstructType theType, String ServerID, String WorkflowID, String AgentID, String TaskID, String WorkflowItemID, AutomationConstruct thePrototype);

        void AcceptChangesToCurrentConstruct();
        void RejectChangesToCurrentConstruct();
        void SendCurrentConstructsChanges();

        OSVersion DetermineOSVersion();

        void SaveDesktopUserPrefs();
        void UpdateLoggingSubscriptions();
        void UpdateTaskSteps(String InstanceID);

        bool DoesProcessHaveElevatedRights();

        bool TrimLoggingTable(TableToTrim tableToTrim);
        bool TrimRevision(VersioningBehavior versioningBehavior, int versionTrimValue);
        bool ChangeDataStore(string ConnectionString, DataStoreType theDataStoreType, string PreviousConnectionString, DataStoreType thePreviousDataStoreType);
        
        /// <summary>
        /// Results come back through ref parameters, so C# requires each argument variable to be
        /// definitely assigned before the call, and the method may replace it.
        /// </summary>
        void GetPermissionsForItem(String ConstructID, ref List<ItemPermissionsConstruct> ItemPermissions, ref BindingList<UserConstruct> Users, ref List<UserGroupConstruct> Groups);
        void SetPermissionsForItem(List<ItemPermissionsConstruct> ItemPermissions);
        void GetSystemPermissions(ref List<SystemPermissionsConstruct> ItemPermissions, ref BindingList<UserConstruct> Users, ref List<UserGroupConstruct> Groups);
        void GetSystemApiPermissions(ref List<ApiPermissionsConstruct> ApiPermissions, ref BindingList<UserConstruct> Users, ref List<UserGroupConstruct> Groups);
        void SetSystemPermissions(List<SystemPermissionsConstruct> SystemPermissions);
        void SetSystemApiPermissions(List<ApiPermissionsConstruct> SystemApiPermissions);
        bool ValidateSystemOperation(SystemPermissionType Operation);
        
        /// <summary>
        /// Returns a bool rather than throwing, so callers have to check the result.
        /// </summary>
        bool EnableFeature(LicensedFeature feature);

	    bool TestConnectionFromServer(DataStoreType theDataStoreType, string ConnectionString);

	    /// <summary>
	    /// Each report comes back as an untyped ArrayList, so the element type is not fixed by this
	    /// contract.
	    /// </summary>
	    ArrayList GetWorkflowReport(string WorkflowID);
        ArrayList GetTaskReport(string TaskID);
        ArrayList GetProcessReport(string ProcessID);
        ArrayList GetTriggerReport(string TriggerID);
        ArrayList GetAgentReport(string AgentID);
        ArrayList GetAgentGroupReport(string AgentGroupID);
        ArrayList GetUserReport(string UserID);

        bool ValidateItemOperation(string CurrentConstructInfoID, ItemPermissionType ItemPermissionType);

        void ShowPropertyListPanel(AutomationObjectInfoConstruct automationObjectInfoConstruct);
        void RemoveConstructs(List<AutomationConstruct> InfosOfConstructsToRemove);

    #region Reports
        /// <summary>
        /// Every request here returns void, so the records can only reach callers some other way;
        /// StopReportRecordsFetch gives callers a way to cancel a fetch before it completes.
        /// </summary>
        void ReportsGetAllRepositoryContentsRequestMessage();
        void ReportsGetExecutedConstructsEventsRequestMessage(String executedEventsWhereClause, long executedEventsPageSize);
        /// <summary>
        /// The forecast range is given by two DateTime bounds together with the IDs of the
        /// constructs to forecast.
        /// </summary>
        void ReportsGetScheduleForecastEventsRequestMessage(List<String> constructIDs, DateTime forcasetedEventsBeginPeriod, DateTime forcasetedEventsEndPeriod);
        void ReportsGetLogEventsRequestMessage(string logEventsWhereClause, long logEventsPageSize);
        void ReportsWorkflowTriggersRequestMessage(List<string> ids);
        void StopReportRecordsFetch();
    #endregion

        /// <summary>
        /// SourceType says what kind of item constructID refers to within the given workflow.
        /// </summary>
        List<ExclusionPeriod> GetItemExclusions(string workflowID, string constructID, ConstructType SourceType);
        void ModifyItemExclusions(List<ExclusionPeriod> excludeList, ActionType action);

    #region Recycle Bin

        void RequestRecycleBinContent(ConstructType contructType);   
 
    #endregion

    #region Revision History

        void RequestSnapshotInfos(string constructID);
        void RequestSnapshot(string snapshotID);
        /// <summary>
        /// RestoreSnapshot has two overloads: one takes the full SnapshotConstruct and the other
        /// only a SnapshotInfoConstruct.
        /// </summary>
        void RestoreSnapshot(SnapshotConstruct snapshot);
        void RestoreSnapshot(SnapshotInfoConstruct snapshot);
        /// <summary>
        /// DeleteSnapshot also takes the owning ConstructID, while DeleteSnapshots takes only the
        /// snapshot IDs.
        /// </summary>
        void DeleteSnapshot(List<string> snapshotIDs, string ConstructID);
        void DeleteSnapshots(List<string> snapshotIDs);
        void UpdateRevision(string snapshotID, string comments, string ConstructID);
        void GetDifferenceReport(List<string> snapshotIDs);

    #endregion

        bool DoesObjectExist(AutomationObjectInfoConstruct ConstructInfo);

        /// <summary>
        /// A single ActionType argument chooses the operation, so one method handles each kind of
        /// change for credentials and likewise for vault connections.
        /// </summary>
        void ModifyCredentials(CredentialConstruct credentialConstruct, ActionType action);
        void ModifyVaultConnections(VaultConnectionConstruct vaultConnectionConstruct, ActionType action);
    }

    /// <summary>
    ///   Used to determine which permission userRights
    ///   should be affected.
    /// </summary>
    public enum ProtectionType
    {
        /// <summary>
        /// Unkown is the first member and so equals 0, which is also the value of
        /// default(ProtectionType) and of any unassigned field.
        /// </summary>
        Unkown,
        Run,
        Modify,
        View
    }

    public enum ConditionCheck
    {
        /// <summary>
        /// Unkown is 0 and therefore the default; Passed, Failed and Aborted are 1 to 3.
        /// </summary>
        Unkown,
        Passed,
        Failed,
        Aborted
    }

    public enum CalendarItemsRequestType
    {
        RepositoryContent,
        ItemExecutedEvents,
        ItemForecastedEvents
    }

    /// <summary>
    /// Unknown is the last member, so default(ReportTypes) is TaskExecutionsResultChart (0), not
    /// Unknown.
    /// </summary>
    public enum ReportTypes
    {
        TaskExecutionsResultChart,
        TaskExecutionsDurationChart,
        WorkFlowExecutionsResultChart,
        WorkFlowExecutionsDurationChart,
        AuditEventsTable,
        ExecutionEventsTable,
        WorkFlowTriggersTable,
        RepositoryContentsTable,
        AgentReportsTable,
        UserReportsTable,
        Unknown
    }

    /// <summary>
    /// Values are implicit, so Unknown, sitting in the middle, is 10, Running_Workflows is 11 and
    /// Server_Workingset_Memory is 12. Adding a member above any of them shifts their numbers.
    /// </summary>
    [Serializable()]
    public enum DashboardItemType
    {
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="ServerCPUUsage")]
        Server_CPU_Usage,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="ConnectedAgents")]
        Connected_Agents,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="ServerHandles")]
        Server_Handles,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="LifetimeWorkflows")]
        Lifetime_Workflows,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="PeakWorkflows")]
        Peak_Workflows,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="ServerPrivateMemory")]
        Server_Private_Memory,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="QueuedWorkflows")]
        Queued_Workflows,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="RecentTasks")]
        Recent_Tasks,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="RecentWorkflows")]
        Recent_Workflows,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="ServerThreads")]
        Server_Threads,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="CodeUnknown")]
        Unknown,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="RunningWorkflows")]
        Running_Workflows,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName="ServerWorkingsetMemory")]
        Server_Workingset_Memory
    }

    /// <summary>
    /// Values are implicit and count up from TaskAgentExclusions = 0 to WorkflowPriorities = 48, so
    /// a new member placed anywhere but the end renumbers every member after it.
    /// </summary>
    public enum BelvenexDetailProperties
    {
        TaskAgentExclusions,
        ProcessAgentExclusions,
        Behavior,
        Constants,
        DataStore,
        DefaultAgent,
        DefaultUser,
        Details,
        Distribution,
        ErrorCause,
        Execution,
        Indicator,
        IPBlocking,
        Isolation,
        LaunchEdit,
        LoadManagement,
        LoggingOutput,
        LogManagement,
        Logon,
        Miscellaneous,
        Notes,
        OnTaskError,
        OnWorkflowError,
        OnWorkflowItemError,
        TaskPriorities,
        ProcessExclusions,
        Proxy,
        Security,
        SMTP,
        SNMP,
        SQLConnections,
        SSL,
        Staging,
        TaskExclusions,
        TaskIsolation,
        TriggerExclusions,
        VersionCheck,
        WorkflowExclusions,
        WorkflowItemExclusions,
        WorkflowItemTimeout,
        WorkflowTimeout,
        Holidays,
        Versions,
        Notification,
        Sessions,
        ApiSecurity,
        Credentials,
        VaultConnections,
        WorkflowPriorities
    }

    /// <summary>
    /// No member is 0, so default(OptionsPanels) is not a named panel; ASMCGeneralPanel and
    /// ServerPanel take the only negative values.
    /// </summary>
    public enum OptionsPanels
    {
        ASMCGeneralPanel = -2,
        ServerPanel = -1,
        AMCGeneralPanel = 1,
        System = 2,
        Indicators = 3,
        Logging = 4,
        TaskErrors = 5,
        RemoteAccess = 6,
        Email = 7,
        Proxy = 8,
        Constants = 9,
        Priorities = 10,
        ServiceUser = 11,
        DefaultUser = 12,
        LogonKeystrokes = 13,
        SNMP = 14
    }

    public enum ServerType
    {
        Execution,
        Management
    }

    public enum AgentInstall
    {
        Deploy,
        Uninstall,
        Upgrade
    }

    public enum SearchSortType
    {
        Name,
        Date,
        Type
    }

    /// <summary>
    /// None is not first, so default(WarningMode) is Moderate (0), not None.
    /// </summary>
    public enum WarningMode
    {
        Moderate,
        Severe,
        None,
        Success
    }

    public enum ButtonMode
    {
        YesNo,
        OK
    }

    /// <summary>
    /// SystemDefault is first and so is the default value 0; the named languages follow from 1 to
    /// 7.
    /// </summary>
    public enum LanguageType
    {
        SystemDefault,
        English,
        French,
        SpanishSpain,
        ChineseSimplified,
        ChineseTraditional,
        Japanese,
        Portuguese
    }
}
