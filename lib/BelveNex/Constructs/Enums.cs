using System;

namespace BelveNex.Constructs.v11
{
    /// <summary>
    /// The kind of a repository object, of a construct, or of the properties a fetch asks for.
    /// Where the console spells one kind several ways, the other spellings are aliases of one
    /// member, so they have the same value (and Enum.ToString may give either name).
    /// </summary>
    public enum ConstructType
    {
        Undefined = 0,
        Folder,
        RootFolder,
        Repository,
        Workflow,
        WorkflowProperties,
        WorkflowItem,
        WorkflowItemProperties,
        Task,
        TaskProperties,
        Process,
        Trigger,
        Condition,
        CustomCondition,
        Agent,
        ProcessAgent,
        AgentGroup,
        User,
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName = "ConstructTypeUserGroup")]
        UserGroup,
        Group,
        Macro,
        Script,
        ServerProperties,
        Default,
        Global,
        ApiPermissions,
        ErrorProperties,
        ExecutionEvent,
        Execution_Manager_Event,
        Report_Agent,
        Report_User,
        TriggerOrganization,
        InclusionExclusionSet,
        LicenseFile,
        // Exclusion source kinds that only the exclusion panel's help-topic switch names.
        EAIO,
        ECO,
        ESO,
        EMO,
        EDS,
        ESD,
        ECB,
        EPS,
        ETO,

        None = Undefined,
        WorkFlow = Workflow,
        WorkflowItemPropertiesConstruct = WorkflowItemProperties,
        TaskPropertiesConstruct = TaskProperties,
        Task_Properties = TaskProperties,
        TaskObject = TaskProperties,
        ConditionScriptBased = CustomCondition,
        TaskAgent = Agent,
        AgentProperties = Agent,
        WorkflowEngine = Process,
        RoleGroup = UserGroup,
        ServerPropertiesConstruct = ServerProperties,
        ServerPropertiesConstructType = ServerProperties,
        SERVERPROPERTIES = ServerProperties,
        ServerProperty = ServerProperties
    }

    /// <summary>
    /// String forms of the types that have a root folder: each is the ID of that root folder.
    /// </summary>
    public static class ConstructTypeString
    {
        public const string Workflow = "{589D12C2-1282-4466-B7E3-FE547509AF31}";
        public const string Task = "{E893A7FD-2758-4315-9181-93F8728332E5}";
        public const string Process = "{8E19BEB0-9625-4810-AF6E-5EAD7069E83C}";
        public const string Condition = "{5B00CA35-3EFB-41ea-95C0-D8B50B9BFA9F}";
    }

    /// <summary>
    /// Life-cycle state of an object; the detail pages show it as a combo whose index is the
    /// value (0 to 3). The staging pages name the same four states in other words.
    /// </summary>
    public enum CompletionState
    {
        Completed = 0,
        CompletedWithFailure = 1,
        CompletedWithWarning = 2,
        Aborted = 3,

        Continue = Completed,
        Pause = CompletedWithFailure,
        Suspend = CompletedWithWarning,
        Terminate = Aborted
    }

    /// <summary>
    /// Result of a run; ExecutionEventConstruct.ResultCode is of this type.
    /// </summary>
    public enum ConstructRunResultType
    {
        Success = 0,
        Failure,
        Exception,
        Aborted,
        Stopped,
        TimedOut
    }

    public enum WorkFlowItemExecutionStatus
    {
        Success = 0,
        Failed,
        Error,
        TimedOut,
        Stopped
    }

    public enum LicensedFeature
    {
        Adapters,
        ChangeCompletionState,
        EnterpriseServerManagement,
        MultiUserLogin,
        MultipleVersioning,
        OpenAPI,
        PostBack,
        Process,
        ProcessAgent,
        ProcessAgentSecureOperation,
        RESTAPI,
        Reporting,
        RoleSecurity,
        Security,
        SecurityModel,
        SecurityPrivileges,
        SecurityProperties,
        Staging,
        StatusViewer,
        UserGrouping,
        Version,
        VersionControl,
        VersionHistory,
        VersionProperties,
        VersionSupport,
        WorkflowRetention
    }

    public enum TaskIsolationOverrideType
    {
        Undefined = 0,
        NoIsolation,
        MemoryIsolated
    }

    public enum TaskIsolationType
    {
        Low = 0,
        Medium,
        High
    }

    public enum RunAsUser
    {
        None = 0,
        LogonAccount,
        Interactive,
        System,
        Unlocked
    }

    public enum CountLimitationType
    {
        None = 0,
        Always,
        Total,
        PerWorkflow,
        TotalTasks,
        TaskInstances
    }

    public enum PriorityAction
    {
        Abort = 0,
        HoldTillReady,
        HoldAbort,
        HoldInstanceRun,
        HoldInterruptRun,
        InterruptInstances,
        InterruptTasks,
        InterruptWorkflows
    }

    public enum TaskFailureAction
    {
        MarkAsFailure = 0,
        MarkAsSuccess,
        ReturnResultFail
    }

    public enum WorkflowFailureAction
    {
        Fail = 0,
        Succeeded,
        ReturnResult
    }

    public enum AgentDistributionTypes
    {
        Unspecified = 0,
        All,
        Sequential,
        RoundRobin,
        RoundRobinIgnore,
        LoadBalancing,
        Metrics
    }

    public enum SubsetErrorCauses
    {
        Unknown = 0,
        All,
        ReportAnyErrorsAsGroupError,
        ReportNumberedErrorsAsGroupError,
        ReportPercentageErrorsAsGroupError
    }

    public enum OnErrorActions
    {
        Continue = 0,
        StopCurrent,
        StopOther,
        StopWorkflow,
        RetryTaskAfterDelay
    }

    public enum TimeMeasure
    {
        Seconds = 0,
        Minutes,
        Hours,
        Days
    }

    public enum TriggerType
    {
        Manual = 0,
        Schedule,
        EventLog,
        FileSystemMonitor,
        FileCreation,
        FileDelete,
        FileModified,
        FolderCount,
        FolderCreation,
        FolderDelete,
        FolderModified,
        Idle,
        Keyboard,
        Performance,
        Process,
        Service,
        SNMP,
        Startup,
        Window,
        WMI,
        Database,
        SharePoint,
        Email,
        Delay,
        Script,
        Matching,
        HostEvent,
        ActiveX,

        Event = EventLog,
        File = FileSystemMonitor,
        Key = Keyboard,
        SystemStart = Startup
    }

    /// <summary>
    /// Mail protocol. 0 is SMTP and 1 to 3 are the Exchange kinds (the agent page relies on it).
    /// </summary>
    public enum SendEmailProtocol
    {
        Smtp = 0,
        Exchange = 1,
        Exchange365 = 2,
        MicrosoftGraph = 3,

        SMTP = Smtp,
        ExchangeWebDav = Exchange,
        Exchange2013 = Exchange,
        Graph = MicrosoftGraph
    }

    /// <summary>
    /// SMTP security; the value is the index of the security combo.
    /// </summary>
    public enum Security
    {
        None = 0,
        SslTls_Explicit = 1,
        SslTls_Implicit = 2,

        STARTTLS = SslTls_Explicit,
        ImplicitSsl = SslTls_Implicit
    }

    public enum ExchangeVersion
    {
        Exchange2007_SP1 = 0
    }

    /// <summary>
    /// Mail proxy kind; the value is the index of the proxy combo.
    /// </summary>
    public enum ProxyType
    {
        None = 0,
        Http,
        SocksV4,
        SocksV5,
        UseIeProxy
    }

    public enum SocksType
    {
        Version4 = 0,
        Version4a,
        Version5,
        Wingate,
        HttpConnect
    }

    public enum NotificationType
    {
        Email = 0,
        SMTP = Email
    }

    public enum ItemPermissionType
    {
        View = 0,
        Modify,
        GroupChange,

        Read = View,
        Inspect = View
    }

    /// <summary>
    /// Each member names the bool property of SystemPermissionsConstruct that grants it.
    /// </summary>
    public enum SystemPermissionType
    {
        GeneralSettingsAccess = 0,
        AdministrateSecurity,
        VersionControlAccess,
        CredentialsSettingsAccess,
        ModifyServerCredentials,
        VaultConnectionsAccess
    }

    public enum ConnectionType
    {
        WorkflowControl = 0,
        AgentClient
    }

    public enum AgentType
    {
        [BelveNex.Utilities.Attributes.EnumMember(NameResourceName = "ConstructTypeAgentGroup")]
        None = 0,
        Task,
        Process,
        ManagementConsole,
        Fileless,

        Basic = Task,
        Production = Process
    }

    /// <summary>
    /// What a request asks the server to do with the construct it carries.
    /// </summary>
    public enum ActionType
    {
        None = 0,
        List,
        Select,
        Add,
        Modify,
        Delete,

        Retrieve = List,
        AMFetch = Select,
        AddNew = Add,
        Create = Add,
        Insert = Add,
        AMAdd = Add,
        Edit = Modify,
        Update = Modify,
        AMModify = Modify,
        Remove = Delete
    }

    public enum RunProcessAs
    {
        RunAsSystemAccount = 0,
        RunAsLoggedOnUser,
        RunAsMSAccount
    }

    public enum VaultType
    {
        CustomCredentialCyberArk = 0,
        Cyberark = CustomCredentialCyberArk
    }

    public enum ScheduleType
    {
        Secondly = 0,
        Daily,
        Weekly,
        Monthly,
        Specific,
        Holidays
    }

    public enum MonthlyScheduleDay
    {
        Day = 0,
        WeekDay,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Sunday
    }

    public enum ConstantUsageType
    {
        String = 0,
        AutomationObject,
        DefaultLogin,
        UseToEstablishConnectionToDatabase
    }

    public enum PrefsShowTrayIcon
    {
        Enable = 0,
        Disable,
        Override
    }

    public enum EventMonitorAutoStartModeType
    {
        Foreground = 0,
        Background,
        Service,
        StartAsUser
    }

    public enum MetricsSource
    {
        ExecutionServer = 0,
        ManagementServer
    }

    public enum VersioningBehavior
    {
        NoVersion = 0,
        NoTrim,
        TrimByCount,
        TrimByDay
    }

    /// <summary>
    /// Kind of the server's data store. The value is also the int that
    /// StringManager.GetFormedConnectionString takes.
    /// </summary>
    public enum DataStoreType
    {
        Xml = 0,
        VistaDB,
        ODBC,
        MSSQL,
        OracleODBC,
        SQLCe
    }

    public enum IPFilterType
    {
        Accepting = 0,
        Denying
    }

    public enum LogDatabaseTrimType
    {
        Disabled = 0,
        TrimCount,
        TrimToStorageSpace
    }

    public enum TableToTrim
    {
        InstanceExecution = 0,
        Instances,
        TaskSteps,
        AuditEvents
    }

    public enum EventSubscriptionTypes
    {
        None = 0,
        UserGeneratedOnly,
        All
    }

    public enum DoubleClickAction
    {
        Properties = 0,
        Edit,
        Run
    }

    public enum ViewMode
    {
        Grid = 0,
        List,
        Icon
    }

    public enum ImportConflictType
    {
        ID = 0,
        Name,
        IDAndName,
        RecycleBinID,
        RecycleBinName,
        RecycleBinIDAndName,
        RecycleBinIDNoReplace,
        RecycleBinIDAndNameNoReplace
    }

    public enum ConflictResolutionType
    {
        Close = 0,
        Replace,
        Create,
        Rename,
        CreateRename,
        Skip,
        Cancel
    }
}
