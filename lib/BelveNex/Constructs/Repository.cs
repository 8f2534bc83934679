using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace BelveNex.Constructs.v11
{
    public class WorkFlowConstruct : AutomationConstruct
    {
        public WorkFlowConstruct()
        {
            Type = ConstructType.Workflow;
        }

        public List<WorkFlowTriggerConstruct> Triggers { get; set; } = new List<WorkFlowTriggerConstruct>();
    }

    /// <summary>
    /// A condition as a workflow uses it.
    /// </summary>
    public class WorkFlowTriggerConstruct : ObjectConstruct
    {
        /// <summary>
        /// The ID of the condition.
        /// </summary>
        public string ConstructID { get; set; }
        public TriggerType TriggerType { get; set; }
    }

    public class TaskConstruct : AutomationConstruct
    {
        public TaskConstruct()
        {
            Type = ConstructType.Task;
        }

        /// <summary>
        /// The task's script.
        /// </summary>
        public string AML { get; set; }
    }

    public class ProcessConstruct : AutomationConstruct
    {
        public ProcessConstruct()
        {
            Type = ConstructType.Process;
        }

        public string CommandLine { get; set; }
        public string WorkingDirectory { get; set; }
        public string EnvironmentVariables { get; set; }
        public RunProcessAs RunProcessAs { get; set; }
    }

    /// <summary>
    /// A condition (trigger).
    /// </summary>
    public class TriggerConstruct : AutomationConstruct
    {
        public TriggerConstruct()
        {
            Type = ConstructType.Trigger;
        }

        public TriggerType TriggerType { get; set; }
        public bool Empty { get; set; }

        // The settings of the trigger types, one construct for all of them: each type uses the
        // ones BelveNex.Triggers.Stock.UI.TriggerSettings names for it (the revision history
        // lists the same names). The lists are ArrayLists of the item type their XmlArrayItem
        // names.

        // Waiting for an evaluated condition (every type but Manual, Schedule and Key).
        public bool Wait { get; set; }
        public int Timeout { get; set; }
        public TimeMeasure TimeoutUnit { get; set; }
        public bool IgnoreExistingCondition { get; set; }
        public int TriggerAfter { get; set; }

        // Event log.
        public string LogType { get; set; }
        public string EventSource { get; set; }
        public string EventType { get; set; }
        public string EventCategory { get; set; }
        public string EventDescription { get; set; }

        // File system (and the file and folder types).
        public string Include { get; set; }
        public string Exclude { get; set; }
        public string Folder { get; set; }
        public bool SubFolders { get; set; }
        public bool WaitForAccess { get; set; }
        public int PollingInterval { get; set; }
        public bool FileAdded { get; set; }
        public bool FileRemoved { get; set; }
        public bool FileModified { get; set; }
        public int FileCount { get; set; }
        public int FileSize { get; set; }
        public int FolderSize { get; set; }
        public bool UserMode { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }

        // Delay (Delay also for the window type; Measure also for the schedule).
        public int Delay { get; set; }
        public TimeMeasure Measure { get; set; }

        // Key.
        public string KeyType { get; set; }
        public string Keys { get; set; }
        public bool EraseText { get; set; }
        public bool PassThrough { get; set; }
        public string Process { get; set; }
        public bool Foreground { get; set; }

        // Performance (MachineName also for WMI).
        public string MachineName { get; set; }
        public string CategoryName { get; set; }
        public string CounterName { get; set; }
        public string InstanceName { get; set; }
        public double Amount { get; set; }
        public string Operator { get; set; }
        public int TimePeriod { get; set; }
        public TimeMeasure TimePeriodUnit { get; set; }

        // Process, service and window (Action, Started, TriggerOnce).
        public string Action { get; set; }
        public bool TriggerOnce { get; set; }
        public bool Started { get; set; }
        public string ProcessName { get; set; }
        public string ServiceName { get; set; }

        // SNMP trap.
        [XmlArrayItem(typeof(SNMPCredential))]
        [JsonConverter(typeof(ArrayListJsonConverter<SNMPCredential>))]
        public ArrayList Credentials { get; set; } = new ArrayList();
        public bool AcceptUnathenticatedTrap { get; set; }
        public bool OIDStringNotation { get; set; }
        public bool TimetickStringNotation { get; set; }
        public string IPStart { get; set; }
        public string IPEnd { get; set; }
        public string Community { get; set; }
        public string Enterprise { get; set; }
        public string GenericType { get; set; }
        public string SpecificType { get; set; }

        // Schedule: Day holds week days, or dates (yyyy-MM-dd) for a Specific or Holidays
        // schedule; a Holidays schedule launches on the holidays of the server's holiday
        // category HolidayCountry, whose dates it keeps in Day.
        public DateTime? End { get; set; }
        public ScheduleType ScheduleType { get; set; }
        public int Frequency { get; set; }
        public bool Possible { get; set; }
        public DateTime NextLaunchDate { get; set; }
        [XmlArrayItem(typeof(string))]
        [JsonConverter(typeof(ArrayListJsonConverter<string>))]
        public ArrayList Day { get; set; } = new ArrayList();
        [XmlArrayItem(typeof(string))]
        [JsonConverter(typeof(ArrayListJsonConverter<string>))]
        public ArrayList Month { get; set; } = new ArrayList();
        public string OnTaskLate { get; set; }
        public bool Reschedule { get; set; }
        public string HolidayCountry { get; set; }

        // System startup: the users whose log-on starts it.
        public bool ServiceStarts { get; set; }
        [XmlArrayItem(typeof(string))]
        [JsonConverter(typeof(ArrayListJsonConverter<string>))]
        public ArrayList User { get; set; } = new ArrayList();

        // WMI.
        public string WQLQuery { get; set; }
        public string Namespace { get; set; }
        public string Username { get; set; }
        public int IntervalInSeconds { get; set; }

        // Window.
        public bool ContainsControls { get; set; }
        [XmlArrayItem(typeof(WindowControl))]
        [JsonConverter(typeof(ArrayListJsonConverter<WindowControl>))]
        public ArrayList WindowControl { get; set; } = new ArrayList();
        public string Title { get; set; }
        public string Class { get; set; }
        public string Handle { get; set; }
        public bool ChildWindow { get; set; }
        public bool CheckTitle { get; set; }
        public bool CheckClass { get; set; }
        public bool CheckHandle { get; set; }
        public string WindowParams { get; set; }

        // Database (Server also for the mail type).
        public string Server { get; set; }
        public string Database { get; set; }
        public string Table { get; set; }
        public bool UseWindowsAuthentication { get; set; }
        public int NotificationPort { get; set; }
        public bool Insert { get; set; }
        public bool Update { get; set; }
        public bool Delete { get; set; }
        public bool Create { get; set; }
        public bool Alter { get; set; }
        public bool Drop { get; set; }

        // Mail.
        public ObservableCollection<EmailFilter> EmailFilters { get; set; } = new ObservableCollection<EmailFilter>();
        public string ProtocolType { get; set; }
        public int Port { get; set; }
        public Security Security { get; set; }
        public string EmailAddress { get; set; }
        public string DomainName { get; set; }
        public string CurrentFolder { get; set; }
        public string AuthenticationType { get; set; }
        public string AuthType { get; set; }
        public bool AutoDiscover { get; set; }
        public bool EWSUseDefault { get; set; }
        public string ExchangeVersion { get; set; }
        public string ExternalEWSUrl { get; set; }
        public bool HasMailBoxURL { get; set; }
        public string MailBoxURL { get; set; }
        public string HttpProtocol { get; set; }
        public string WebDavAuthentication { get; set; }
        public bool Impersonate { get; set; }
        public bool AllowRedirection { get; set; }
        public string Certificate { get; set; }
        public string CertificatePath { get; set; }
        public bool IgnoreCertificate { get; set; }
        public bool IgnoreServerCertificate { get; set; }
        public string ProxyType { get; set; }
        public string ProxyServer { get; set; }
        public int ProxyPort { get; set; }
        public string ProxyUserName { get; set; }

        // SharePoint: the site, and the changes that start it.
        public string SiteURL { get; set; }
        public string List { get; set; }
        public string Scope { get; set; }
        public bool ItemAdded { get; set; }
        public bool ItemUpdated { get; set; }
        public bool ItemDeleted { get; set; }
        public bool ItemCheckedIn { get; set; }
        public bool ItemCheckedOut { get; set; }
        public bool ItemUncheckedOut { get; set; }
        public bool ItemFileMoved { get; set; }
        public bool ItemAttachmentAdded { get; set; }
        public bool ItemAttachmentDeleted { get; set; }
        public bool FieldAdded { get; set; }
        public bool FieldUpdated { get; set; }
        public bool FieldDeleted { get; set; }
        public bool ListAdded { get; set; }
        public bool ListDeleted { get; set; }
        public bool GroupAdded { get; set; }
        public bool GroupUpdated { get; set; }
        public bool GroupDeleted { get; set; }
        public bool GroupUserAdded { get; set; }
        public bool GroupUserDeleted { get; set; }
        public bool RoleAssignmentAdded { get; set; }
        public bool RoleAssignmentDeleted { get; set; }
        public bool RoleDefinitionAdded { get; set; }
        public bool RoleDefinitionUpdated { get; set; }
        public bool RoleDefinitionDeleted { get; set; }
        public bool EmailReceived { get; set; }
        public bool WorkflowStarted { get; set; }
        public bool WorkflowPostponed { get; set; }
        public bool WorkflowCompleted { get; set; }
    }

    /// <summary>
    /// SNMP credential of an SNMP condition (an SNMPv3 user). Like the other items of a
    /// condition's lists, its text is never null: the revision history writes each field out.
    /// </summary>
    public class SNMPCredential
    {
        public string ID { get; set; } = string.Empty;
        public string User { get; set; } = string.Empty;
        public string AuthenticationPassword { get; set; } = string.Empty;
        public string EncryptionType { get; set; } = string.Empty;
        public string PrivacyPassword { get; set; } = string.Empty;
    }

    /// <summary>
    /// A control a window condition watches.
    /// </summary>
    public class WindowControl
    {
        public string ID { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        public string Class { get; set; } = string.Empty;
        public string Position { get; set; } = string.Empty;
    }

    /// <summary>
    /// A filter of a mail condition: the mail's Field (From, To, Subject, Body...) must contain
    /// Value.
    /// </summary>
    public class EmailFilter
    {
        public string ID { get; set; } = string.Empty;
        public string EmailTriggerID { get; set; } = string.Empty;
        public string Field { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
    }

    /// <summary>
    /// A set of repository objects as stored in a revision: its XML form is this class written by
    /// XmlSerializer.
    /// </summary>
    public class PackageConstruct1100
    {
        public List<TriggerConstruct> Triggers { get; set; } = new List<TriggerConstruct>();
        public List<ProcessConstruct> Processes { get; set; } = new List<ProcessConstruct>();
        public List<TaskConstruct> Tasks { get; set; } = new List<TaskConstruct>();
        public List<TaskPropertiesConstruct> TaskProperties { get; set; } = new List<TaskPropertiesConstruct>();
        public List<WorkFlowConstruct> WorkFlows { get; set; } = new List<WorkFlowConstruct>();
        public List<WorkflowPropertiesConstruct> WorkFlowProperties { get; set; } = new List<WorkflowPropertiesConstruct>();

        /// <summary>
        /// Reads a package from its XML form into this instance, replacing its contents.
        /// </summary>
        public void DeserializeFromXmlToThis(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(PackageConstruct1100));
            PackageConstruct1100 package;
            using (StringReader reader = new StringReader(xml))
            {
                package = (PackageConstruct1100)serializer.Deserialize(reader);
            }
            Triggers = package.Triggers;
            Processes = package.Processes;
            Tasks = package.Tasks;
            TaskProperties = package.TaskProperties;
            WorkFlows = package.WorkFlows;
            WorkFlowProperties = package.WorkFlowProperties;
        }
    }

    /// <summary>
    /// One stored revision of an object, or an object in the recycle bin.
    /// </summary>
    public class SnapshotConstruct : ObjectConstruct
    {
        /// <summary>
        /// The revision's content: the XML form of a PackageConstruct1100.
        /// </summary>
        public string Snapshot { get; set; }
    }

    /// <summary>
    /// What is known of a revision without its content.
    /// </summary>
    public class SnapshotInfoConstruct : ObjectConstruct
    {
        public string ConstructID { get; set; }
        public string ConstructName { get; set; }
        public string ConstructParentID { get; set; }
        public ConstructType ConstructType { get; set; }
        public int Version { get; set; }
        public string ArchivedBy { get; set; }
        public DateTime ArchivedOn { get; set; }
        public string Comments { get; set; }
        public string LockedBy { get; set; }
    }

    /// <summary>
    /// An object being imported that clashes with one already there.
    /// </summary>
    public class ImportConflict
    {
        public ImportConflictType ConflictType { get; set; }
        public AutomationObjectInfoConstruct ImportedObjectInfo { get; set; }
        public string NewName { get; set; }
    }
}
