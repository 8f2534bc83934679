/*
 * Maps a trigger type to the names of the TriggerConstruct properties its editor shows. For
 * returns the type's own names from Own, followed by the shared Waiting names, except for Manual,
 * Schedule and Keyboard, which get only their own. TriggerBinder.From and Save look each name up
 * by reflection, so every name must be a public TriggerConstruct property; From fails on a name
 * without one.
 */
using System.Collections.Generic;
using System.Linq;
using BelveNex.Constructs.v11;

namespace BelveNex.Triggers.Stock.UI
{
    /// <summary>
    /// The settings (TriggerConstruct members) each trigger type has, in the order its editor
    /// shows them: the same names the revision history lists for the type.
    /// </summary>
    public static class TriggerSettings
    {
        /// <summary>
        /// Waiting for an evaluated condition: every type but Manual, Schedule and Key.
        /// </summary>
        private static readonly string[] Waiting = { "Wait", "Timeout", "TimeoutUnit", "IgnoreExistingCondition", "TriggerAfter" };

        /// <summary>
        /// One array serves all eight file and folder types, so they show the same settings, and a
        /// change here changes all of them.
        /// </summary>
        private static readonly string[] File = { "Folder", "Include", "Exclude", "SubFolders", "WaitForAccess", "PollingInterval", "FileAdded", "FileRemoved", "FileModified", "FileCount", "FileSize", "FolderSize", "UserMode", "UserName", "Password", "Domain" };

        /// <summary>
        /// A name may appear under several types, such as "Action" for Process, Service and Window,
        /// because it is the same construct property. Types missing here get no own settings.
        /// </summary>
        private static readonly Dictionary<TriggerType, string[]> Own = new Dictionary<TriggerType, string[]>
        {
            { TriggerType.Manual, new string[0] },
            { TriggerType.Schedule, new[] { "ScheduleType", "NextLaunchDate", "Frequency", "Measure", "Day", "Month", "HolidayCountry", "End", "Possible", "OnTaskLate", "Reschedule" } },
            { TriggerType.EventLog, new[] { "LogType", "EventSource", "EventType", "EventCategory", "EventDescription" } },
            { TriggerType.FileSystemMonitor, File },
            { TriggerType.FileCreation, File },
            { TriggerType.FileDelete, File },
            { TriggerType.FileModified, File },
            { TriggerType.FolderCount, File },
            { TriggerType.FolderCreation, File },
            { TriggerType.FolderDelete, File },
            { TriggerType.FolderModified, File },
            { TriggerType.Keyboard, new[] { "KeyType", "Keys", "EraseText", "PassThrough", "Process", "Foreground" } },
            { TriggerType.Performance, new[] { "MachineName", "CategoryName", "CounterName", "InstanceName", "Operator", "Amount", "TimePeriod", "TimePeriodUnit" } },
            { TriggerType.Process, new[] { "ProcessName", "Action", "Started", "TriggerOnce" } },
            { TriggerType.Service, new[] { "ServiceName", "Action", "Started" } },
            { TriggerType.SNMP, new[] { "IPStart", "IPEnd", "Community", "Enterprise", "GenericType", "SpecificType", "OIDStringNotation", "TimetickStringNotation", "AcceptUnathenticatedTrap", "Credentials" } },
            { TriggerType.Startup, new[] { "ServiceStarts", "User" } },
            { TriggerType.Window, new[] { "Action", "Title", "CheckTitle", "Class", "CheckClass", "Handle", "CheckHandle", "ChildWindow", "WindowParams", "ContainsControls", "WindowControl", "TriggerOnce", "Delay" } },
            { TriggerType.WMI, new[] { "MachineName", "Namespace", "WQLQuery", "Username", "Password", "IntervalInSeconds" } },
            { TriggerType.Database, new[] { "Server", "Database", "Table", "UseWindowsAuthentication", "Username", "NotificationPort", "Insert", "Update", "Delete", "Create", "Alter", "Drop" } },
            { TriggerType.SharePoint, new[] { "SiteURL", "List", "Scope", "UserMode", "UserName", "Domain", "ItemAdded", "ItemUpdated", "ItemDeleted", "ItemCheckedIn", "ItemCheckedOut", "ItemUncheckedOut", "ItemFileMoved", "ItemAttachmentAdded", "ItemAttachmentDeleted", "FieldAdded", "FieldUpdated", "FieldDeleted", "ListAdded", "ListDeleted", "GroupAdded", "GroupUpdated", "GroupDeleted", "GroupUserAdded", "GroupUserDeleted", "RoleAssignmentAdded", "RoleAssignmentDeleted", "RoleDefinitionAdded", "RoleDefinitionUpdated", "RoleDefinitionDeleted", "EmailReceived", "WorkflowStarted", "WorkflowPostponed", "WorkflowCompleted" } },
            { TriggerType.Email, new[] { "ProtocolType", "Server", "Port", "Security", "EmailAddress", "UserName", "DomainName", "CurrentFolder", "AuthenticationType", "AuthType", "AutoDiscover", "EWSUseDefault", "ExchangeVersion", "ExternalEWSUrl", "HasMailBoxURL", "MailBoxURL", "HttpProtocol", "WebDavAuthentication", "Impersonate", "AllowRedirection", "Certificate", "CertificatePath", "IgnoreCertificate", "IgnoreServerCertificate", "ProxyType", "ProxyServer", "ProxyPort", "ProxyUserName", "EmailFilters" } },
            { TriggerType.Delay, new[] { "Delay", "Measure" } }
        };

        /// <summary>
        /// The names of the type's settings. A type with no settings of its own (Idle, Script...)
        /// has only the waiting ones.
        /// </summary>
        public static IList<string> For(TriggerType triggerType)
        {
            string[] own;
            // A type missing from Own, such as Idle, is treated as having no own settings.
            if (!Own.TryGetValue(triggerType, out own))
            {
                own = new string[0];
            }

            // For these three types the static array itself is returned, not a copy, so callers
            // must treat the list as read-only.
            if (triggerType == TriggerType.Manual || triggerType == TriggerType.Schedule || triggerType == TriggerType.Keyboard)
            {
                return own;
            }

            // The own names come first and then the waiting ones, and Distinct keeps a name only
            // once if both contain it. Delay gives Delay, Measure, Wait, Timeout, TimeoutUnit,
            // IgnoreExistingCondition and TriggerAfter, while Idle gives just the five waiting
            // names.
            return own.Concat(Waiting).Distinct().ToList();
        }
    }
}
