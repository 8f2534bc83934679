/*
 * Holds the settings of tasks, workflows, workflow items, agents and the server, plus the mail,
 * constant, IP filter and exclusion records those settings contain. Each settings class is flat:
 * its fields come in groups, each opening with a ...Specified flag and an ...InheritancePath
 * string, followed by that group's values. The agent and server classes nest a
 * ConfigurationConstruct, which nests an EmailServerConstruct, and both keep two lists of
 * ConstantConstruct. Nested objects and lists start as new empty instances, so a fresh construct
 * can be filled in without null checks, and the JSON round trip in ObjectConstruct.Clone copies
 * them as separate objects. No class here checks ranges or keeps fields in step, and every
 * enum-typed setting starts at its 0 member.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace BelveNex.Constructs.v11
{
    // Properties constructs hold settings that an object inherits from the defaults object
    // {F910794D-0969-409d-9096-BB9A5BF3D5FE} (or the server) unless it specifies its own. For each
    // group of settings, <Group>PropertiesSpecified tells whether the object specifies them, and
    // <Group>PropertiesInheritancePath names where inherited values come from. ParentID is the ID
    // of the object whose values these are.

    public class TaskPropertiesConstruct : AutomationConstruct
    {
        /// <summary>
        /// The execution group runs from this flag to the next ...Specified flag; the same layout
        /// repeats for each group below.
        /// </summary>
        public bool ExecutionPropertiesSpecified { get; set; }
        public string ExecutionPropertiesInheritancePath { get; set; }
        public int TaskExecutionSpeed { get; set; }
        public bool CanStopTask { get; set; }

        public bool LogonPropertiesSpecified { get; set; }
        public string LogonPropertiesInheritancePath { get; set; }
        public bool UseLogonDefault { get; set; }
        public string LogonUsername { get; set; }
        public string LogonPassword { get; set; }
        public string LogonDomain { get; set; }
        public bool RunAsElevated { get; set; }
        /// <summary>
        /// RunAsUser is chosen separately for the logged-on, logged-off and locked session states,
        /// and each starts at None (0).
        /// </summary>
        public RunAsUser OnLogged { get; set; }
        public RunAsUser OnLogoff { get; set; }
        public RunAsUser OnLocked { get; set; }

        public bool PriorityPropertiesSpecified { get; set; }
        public string PriorityPropertiesInheritancePath { get; set; }
        /// <summary>
        /// Starts at None (0); MaxTaskInstances is a separate plain int that nothing here ties to
        /// the chosen limitation type.
        /// </summary>
        public CountLimitationType ConcurrencyType { get; set; }
        public int MaxTaskInstances { get; set; }
        /// <summary>
        /// Starts at Abort (0), and PriorityWaitTimeOut is a plain int whose unit this class does
        /// not fix.
        /// </summary>
        public PriorityAction PriorityAction { get; set; }
        public int PriorityWaitTimeOut { get; set; }
        /// <summary>
        /// Starts at MarkAsFailure (0).
        /// </summary>
        public TaskFailureAction TaskFailureAction { get; set; }

        public bool IsolationPropertiesSpecified { get; set; }
        public string IsolationPropertiesInheritancePath { get; set; }
        /// <summary>
        /// Starts at Undefined (0), the member that precedes NoIsolation and MemoryIsolated.
        /// </summary>
        public TaskIsolationOverrideType IsolationOverride { get; set; }

        public bool ErrorNotificationPropertiesSpecified { get; set; }
        public string ErrorNotificationPropertiesInheritancePath { get; set; }
        public string ErrorNotifyEmailToAddress { get; set; }
        public string ErrorNotifyEmailFromAddress { get; set; }
    }

    public class WorkflowPropertiesConstruct : AutomationConstruct
    {
        public bool DefaultAgentPropertiesSpecified { get; set; }
        public string DefaultAgentPropertiesInheritancePath { get; set; }
        /// <summary>
        /// The agent is referred to by its ID string, not by an AgentConstruct.
        /// </summary>
        public string DefaultAgentID { get; set; }

        public bool PriorityPropertiesSpecified { get; set; }
        public string PriorityPropertiesInheritancePath { get; set; }
        public CountLimitationType ConcurrencyType { get; set; }
        public int MaxWorkflowInstances { get; set; }
        public PriorityAction PriorityAction { get; set; }
        public int PriorityWaitTimeOut { get; set; }
        /// <summary>
        /// Starts at Fail (0); Succeeded and ReturnResult are the other choices.
        /// </summary>
        public WorkflowFailureAction WorkflowFailureAction { get; set; }

        public bool ErrorNotificationPropertiesSpecified { get; set; }
        public string ErrorNotificationPropertiesInheritancePath { get; set; }
        public string ErrorNotifyEmailToAddress { get; set; }
        public string ErrorNotifyEmailFromAddress { get; set; }
        /// <summary>
        /// The retry fields are independent values: RetryCount and RetryDelay keep whatever is set,
        /// even when RetryOnFailure is false.
        /// </summary>
        public bool RetryOnFailure { get; set; }
        public int RetryCount { get; set; }
        public int RetryDelay { get; set; }
        public bool ResumeFromFailure { get; set; }
        public bool DisableOnFailure { get; set; }

        public bool TimeoutPropertiesSpecified { get; set; }
        public string TimeoutPropertiesInheritancePath { get; set; }
        public bool TimeoutEnabled { get; set; }
        /// <summary>
        /// Timeout is a number read against TimeoutUnit; for example, Timeout 90 with TimeoutUnit
        /// Minutes is ninety minutes, and a new construct has unit Seconds (0).
        /// </summary>
        public int Timeout { get; set; }
        public TimeMeasure TimeoutUnit { get; set; }
    }

    public class WorkflowItemPropertiesConstruct : AutomationConstruct
    {
        public bool DistributionPropertiesSpecified { get; set; }
        public string DistributionPropertiesInheritancePath { get; set; }
        /// <summary>
        /// Starts at Unspecified (0); ConditionID names a condition by ID.
        /// </summary>
        public AgentDistributionTypes DistributionType { get; set; }
        public string ConditionID { get; set; }

        public bool ErrorCausesPropertiesSpecified { get; set; }
        public string ErrorCausesPropertiesInheritancePath { get; set; }
        /// <summary>
        /// Each bool in this group marks one failure cause of a task, agent, agent group, agent
        /// subset or trigger; they are stored independently, with no exclusivity between them.
        /// </summary>
        public bool TaskDisabled { get; set; }
        public bool TaskUnbuilt { get; set; }
        public bool TaskRuntimeFailure { get; set; }
        public bool TaskStopped { get; set; }
        public bool TaskExcluded { get; set; }
        public bool AgentDisabled { get; set; }
        public bool AgentUnavailable { get; set; }
        public bool AgentStaging { get; set; }
        public bool AgentIncompatible { get; set; }
        public bool AgentExcluded { get; set; }
        public bool AgentGroupDisabled { get; set; }
        public bool AgentGroupEmpty { get; set; }
        /// <summary>
        /// Starts at Unknown (0); the two ints that follow are stored as given, with no range
        /// enforced here, so a percentage above 100 is kept as is.
        /// </summary>
        public SubsetErrorCauses AgentGroupSubsetErrors { get; set; }
        public int ErrorsCount { get; set; }
        public int ErrorsPercentage { get; set; }
        public bool SubsetAgentDisabled { get; set; }
        public bool SubsetAgentUnavailable { get; set; }
        public bool SubsetAgentStaging { get; set; }
        public bool SubsetAgentIncompatible { get; set; }
        public bool SubsetAgentExcluded { get; set; }
        public bool TriggerDisabled { get; set; }
        public bool TriggerUnbuilt { get; set; }
        public bool TriggerTimedOut { get; set; }
        public bool TriggerEvaluationFailure { get; set; }
        public bool TriggerStopped { get; set; }
        public bool TriggerExcluded { get; set; }

        public bool OnErrorPropertiesSpecified { get; set; }
        public string OnErrorPropertiesInheritancePath { get; set; }
        /// <summary>
        /// Two OnErrorActions settings sit in this group, one before and one with BeforeRetryDelay
        /// and BeforeRetryCount, and both start at Continue (0).
        /// </summary>
        public OnErrorActions OnBeforeErrorAction { get; set; }
        public int BeforeRetryDelay { get; set; }
        public int BeforeRetryCount { get; set; }
        public OnErrorActions OnErrorAction { get; set; }
        public bool FailWorkflow { get; set; }
        public bool ErrorOnUnhandledFailure { get; set; }

        public bool TimeoutPropertiesSpecified { get; set; }
        public string TimeoutPropertiesInheritancePath { get; set; }
        /// <summary>
        /// Same timeout shape as in WorkflowPropertiesConstruct: an on flag, a number and a
        /// TimeMeasure unit.
        /// </summary>
        public bool TimeoutEnabled { get; set; }
        public int Timeout { get; set; }
        public TimeMeasure TimeoutUnit { get; set; }
    }

    public class AgentPropertiesConstruct : AutomationConstruct
    {
        public bool DefaultUserPropertiesSpecified { get; set; }
        public string DefaultUserPropertiesInheritancePath { get; set; }
        public string DefaultRunAsUserName { get; set; }
        public string DefaultRunAsPassword { get; set; }
        public string DefaultRunAsDomain { get; set; }
        public string LogonScript { get; set; }
        public string UnlockScript { get; set; }
        public int LogonScriptKeystrokeDelay { get; set; }
        /// <summary>
        /// Agent run-as credentials and scripts are plain strings, kept as set.
        /// </summary>
        public bool EnableSAS { get; set; }

        public bool IndicatorsPropertiesSpecified { get; set; }
        public string IndicatorsPropertiesInheritancePath { get; set; }
        /// <summary>
        /// Starts at Enable (0).
        /// </summary>
        public PrefsShowTrayIcon ShowTrayIcon { get; set; }
        public bool ShowTrayIconMenu { get; set; }
        public bool ShowRunningTaskWindow { get; set; }
        public bool RunningTaskWindowWithTitleBar { get; set; }
        public bool RunningTaskOnTop { get; set; }
        public bool RunningTaskWindowTransparent { get; set; }
        public bool UseInterruptHotkey { get; set; }
        public string InterruptHotkey { get; set; }

        public bool SNMPPropertiesSpecified { get; set; }
        public string SNMPPropertiesInheritancePath { get; set; }
        public string MIBLocation { get; set; }
        public int SNMPTrapPort { get; set; }

        public bool SMTPPropertiesSpecified { get; set; }
        public string SMTPPropertiesInheritancePath { get; set; }
        /// <summary>
        /// Created with its own new EmailServerConstruct inside, so SMTP settings can be written at
        /// once; a deserialized payload that carries null for it replaces it with null.
        /// </summary>
        public ConfigurationConstruct ConfigurationConstruct { get; set; } = new ConfigurationConstruct();

        public bool ProxyPropertiesSpecified { get; set; }
        public string ProxyPropertiesInheritancePath { get; set; }
        public SocksType SocksType { get; set; }
        public string ProxyHost { get; set; }
        public int ProxyPort { get; set; }
        /// <summary>
        /// Starts as an empty string, while ProxyPassword starts as null.
        /// </summary>
        public string ProxyUserID { get; set; } = string.Empty;
        public string ProxyPassword { get; set; }

        public bool StagingPropertiesSpecified { get; set; }
        public string StagingPropertiesInheritancePath { get; set; }
        public bool UseLowestCompletionState { get; set; }
        /// <summary>
        /// CompletionState has aliases (Completed is also Continue), so the name ToString gives may
        /// be either spelling; the value starts at 0.
        /// </summary>
        public CompletionState LowestCompletionState { get; set; }

        public bool TaskIsolationPropertiesSpecified { get; set; }
        public string TaskIsolationPropertiesInheritancePath { get; set; }
        /// <summary>
        /// Starts at Low (0).
        /// </summary>
        public TaskIsolationType TaskIsolation { get; set; }

        public bool LoadManagementPropertiesSpecified { get; set; }
        public string LoadManagementPropertiesInheritancePath { get; set; }
        public int MaxRunningTasks { get; set; }

        public bool SystemPropertiesSpecified { get; set; }
        public string SystemPropertiesInheritancePath { get; set; }
        public int AgentPort { get; set; }
        public string TaskCacheFilePath { get; set; }
        /// <summary>
        /// Starts at Foreground (0).
        /// </summary>
        public EventMonitorAutoStartModeType EventMonitorBelveNexStartMode { get; set; }
        public string TerminalServicesUser { get; set; }
        public bool DisableForegroundTimeout { get; set; }
        public bool MonitorAgentConnection { get; set; }

        /// <summary>
        /// Two separate lists of the same type; which list a ConstantConstruct sits in is what
        /// places it among the constants or the SQL connection constants.
        /// </summary>
        public List<ConstantConstruct> Constants { get; set; } = new List<ConstantConstruct>();
        public List<ConstantConstruct> SqlConnectionConstants { get; set; } = new List<ConstantConstruct>();
    }

    /// <summary>
    /// The server's own settings.
    /// </summary>
    public class ServerPropertiesConstruct : AutomationConstruct
    {
        /// <summary>
        /// Starts at Xml (0); ConnectionString is a free string kept beside it.
        /// </summary>
        public DataStoreType DataStore { get; set; }
        public string ConnectionString { get; set; }

        public bool UseSSL { get; set; }
        /// <summary>
        /// The certificate is found by store name, find type and search value; unlike
        /// CyberArkConnectionConstruct, no StoreLocation is kept here.
        /// </summary>
        public StoreName CertStoreName { get; set; }
        public X509FindType CertSearchType { get; set; }
        public string CertSearchValue { get; set; }

        public ConfigurationConstruct ConfigurationConstruct { get; set; } = new ConfigurationConstruct();

        /// <summary>
        /// Four pairs, each a LogDatabaseTrimType and a count; the prefixed pairs carry the names
        /// of TableToTrim members, and each type starts at Disabled (0).
        /// </summary>
        public LogDatabaseTrimType TrimTimeFrame { get; set; }
        public int TrimCount { get; set; }
        public LogDatabaseTrimType InstancesTrimTimeFrame { get; set; }
        public int InstancesTrimCount { get; set; }
        public LogDatabaseTrimType TaskStepsTrimTimeFrame { get; set; }
        public int TaskStepsTrimCount { get; set; }
        public LogDatabaseTrimType AuditEventsTrimTimeFrame { get; set; }
        public int AuditEventsTrimCount { get; set; }

        /// <summary>
        /// DefaultStaging and LowestCompletionState both start at Completed (0).
        /// </summary>
        public CompletionState DefaultStaging { get; set; }
        public bool UseLowestCompletionState { get; set; }
        public CompletionState LowestCompletionState { get; set; }

        public List<ConstantConstruct> Constants { get; set; } = new List<ConstantConstruct>();
        public List<ConstantConstruct> SqlConnectionConstants { get; set; } = new List<ConstantConstruct>();

        /// <summary>
        /// 0 means no limit.
        /// </summary>
        public int MaximumRunningWorkflows { get; set; }

        /// <summary>
        /// 0 means no delay.
        /// </summary>
        public int WorkflowDelayAfterStartup { get; set; }

        /// <summary>
        /// Holiday categories in the form Utility.GenerateHolidayCollections reads.
        /// </summary>
        public string DefaultHolidays { get; set; }

        /// <summary>
        /// Lockout values are plain ints with no unit fixed by this class; AttemptCount and the two
        /// periods keep their values while EnableLockout is false.
        /// </summary>
        public bool EnableLockout { get; set; }
        public int AttemptCount { get; set; }
        public int AttemptPeriod { get; set; }
        public int LockoutPeriod { get; set; }
        public bool EnableTimeout { get; set; }
        public int TimeoutPeriod { get; set; }
        /// <summary>
        /// Starts empty and holds user ID strings, not user constructs.
        /// </summary>
        public List<string> TimeoutUserIDs { get; set; } = new List<string>();
        public bool DisableConcurrentLogin { get; set; }

        public bool EnableAPI { get; set; }

        /// <summary>
        /// Starts at NoVersion (0), and VersionTrimValue is the single number that sits beside both
        /// TrimByCount and TrimByDay.
        /// </summary>
        public VersioningBehavior VersionBehavior { get; set; }
        public int VersionTrimValue { get; set; }

        public bool UseIPFilters { get; set; }
        /// <summary>
        /// Starts at Accepting (0), the first of the two IPFilterType members.
        /// </summary>
        public IPFilterType BlockListType { get; set; }
        public bool DefaultIPFiltersAllow { get; set; }
        /// <summary>
        /// Starts as an empty list of address and subnet string pairs.
        /// </summary>
        public List<IPBlockEntry> BlockedIPList { get; set; } = new List<IPBlockEntry>();
    }

    /// <summary>
    /// How notifications are sent.
    /// </summary>
    public class ConfigurationConstruct
    {
        /// <summary>
        /// Email is the only NotificationType value, with SMTP as an alias, so every construct has
        /// Email (0).
        /// </summary>
        public NotificationType NotificationType { get; set; }
        /// <summary>
        /// Created new, so ConfigurationConstruct.EmailServer is set on any construct built in
        /// code.
        /// </summary>
        public EmailServerConstruct EmailServer { get; set; } = new EmailServerConstruct();
    }

    /// <summary>
    /// A mail server (SMTP or Exchange) and how to reach it.
    /// </summary>
    public class EmailServerConstruct
    {
        /// <summary>
        /// Starts at Smtp (0); the later fields serve the Exchange and Graph kinds.
        /// </summary>
        public SendEmailProtocol EmailProtocol { get; set; }
        public string Server { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string AuthenticationType { get; set; }
        /// <summary>
        /// Starts at None (0); STARTTLS and ImplicitSsl are aliases of the two SSL/TLS values.
        /// </summary>
        public Security Security { get; set; }
        public string Certificate { get; set; }
        public string Passphrase { get; set; }
        public bool DisableChunkingandPipelining { get; set; }

        /// <summary>
        /// Starts as an empty string, while the other strings here start as null.
        /// </summary>
        public string EmailAddress { get; set; } = string.Empty;
        public string DomainName { get; set; }
        public string Url { get; set; }
        public string Protocol { get; set; }
        /// <summary>
        /// ExchangeVersion has the single member Exchange2007_SP1, so this is always 0 unless
        /// another number is cast in.
        /// </summary>
        public ExchangeVersion Version { get; set; }
        public bool UseAutoDiscovery { get; set; }
        public bool IgnoreServerCertificate { get; set; }
        public string TenantID { get; set; }
        public string ClientID { get; set; }
        public string ClientSecret { get; set; }

        /// <summary>
        /// Starts at None (0); the proxy fields below keep their values whichever ProxyType is set.
        /// </summary>
        public ProxyType ProxyType { get; set; }
        public string ProxyServer { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyUsername { get; set; }
        public string ProxyPassword { get; set; }
    }

    /// <summary>
    /// A named value (a constant, or a SQL connection string) kept by the server or an agent.
    /// </summary>
    public class ConstantConstruct : ObjectConstruct
    {
        public string Value { get; set; }
        /// <summary>
        /// Value and ClearTextValue are separate strings, and nothing here derives one from the
        /// other when Encrypted changes.
        /// </summary>
        public string ClearTextValue { get; set; }
        public string Comment { get; set; }
        public bool Enabled { get; set; }
        public bool Hidden { get; set; }
        public bool Encrypted { get; set; }
        /// <summary>
        /// Starts at String (0).
        /// </summary>
        public ConstantUsageType ConstantUsage { get; set; }
    }

    public class IPBlockEntry
    {
        /// <summary>
        /// Both are kept as strings and are not parsed or checked here.
        /// </summary>
        public string IPAddressString { get; set; }
        public string IPSubnetString { get; set; }
    }

    /// <summary>
    /// A period in which an object does not run. An entry whose RemoveID is set is a marker that
    /// switches off the exclusion with that ID for ConstructID.
    /// </summary>
    public class ExclusionPeriod : ObjectConstruct
    {
        /// <summary>
        /// The object the exclusion belongs to.
        /// </summary>
        public string ConstructID { get; set; }
        /// <summary>
        /// SourceType is a ConstructType, so it can take the exclusion source kinds listed there;
        /// it starts at Undefined (0).
        /// </summary>
        public ConstructType SourceType { get; set; }
        public string RemoveID { get; set; }

        /// <summary>
        /// Starts at Secondly (0).
        /// </summary>
        public ScheduleType ScheduleType { get; set; }
        /// <summary>
        /// Day and the two times are strings and are not parsed here.
        /// </summary>
        public string Day { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        /// <summary>
        /// Both start as empty lists of strings.
        /// </summary>
        public List<string> Weeks { get; set; } = new List<string>();
        public List<string> Months { get; set; } = new List<string>();
        /// <summary>
        /// Scalar picks a plain day, a weekday, or one named weekday from MonthlyScheduleDay, and
        /// it starts at Day (0).
        /// </summary>
        public MonthlyScheduleDay Scalar { get; set; }
        /// <summary>
        /// Frequency and HolidayCountry are free strings.
        /// </summary>
        public string Frequency { get; set; }
        public string HolidayCountry { get; set; }
    }
}
