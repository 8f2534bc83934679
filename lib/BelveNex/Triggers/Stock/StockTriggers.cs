/*
 * Builds the list of stock triggers, giving each trigger type a display name and a description
 * through Make. The entries keep the order written below.
 */
using System.Collections.Generic;
using BelveNex.Constructs.v11;

namespace BelveNex.Triggers.Stock.UI
{
    /// <summary>
    /// The triggers the library ships with, one for each trigger type.
    /// </summary>
    internal static class StockTriggers
    {
        /// <summary>
        /// Returns a new list on each call, so a caller may add, remove or reorder entries without
        /// affecting other callers. It has 28 entries and no type appears twice. Some display names
        /// differ from the enum names, such as Keyboard shown as "Key" and SNMP as "SNMP Trap".
        /// Idle, Script, Matching, HostEvent and ActiveX have no own settings in TriggerSettings,
        /// so their editors show only the waiting settings.
        /// </summary>
        public static List<Trigger> Create()
        {
            // The descriptions should agree with each type's settings in TriggerSettings; Delay,
            // for example, is edited through its Delay and Measure settings.
            return new List<Trigger>
            {
                Make(TriggerType.Manual, "Manual", "Starts the workflow only when a user or another workflow runs it."),
                Make(TriggerType.Schedule, "Schedule", "Starts the workflow at set times: once, or again and again by minutes, hours, days, weeks or months."),
                Make(TriggerType.EventLog, "Event Log", "Starts the workflow when a matching entry is written to a Windows event log."),
                Make(TriggerType.FileSystemMonitor, "File System", "Starts the workflow when files in a folder are added, removed or changed, or when their count or size passes a limit."),
                Make(TriggerType.FileCreation, "File Creation", "Starts the workflow when a file is created in a folder."),
                Make(TriggerType.FileDelete, "File Deletion", "Starts the workflow when a file is deleted from a folder."),
                Make(TriggerType.FileModified, "File Modification", "Starts the workflow when a file in a folder is changed."),
                Make(TriggerType.FolderCount, "Folder Count", "Starts the workflow when the number of files in a folder reaches a limit."),
                Make(TriggerType.FolderCreation, "Folder Creation", "Starts the workflow when a folder is created."),
                Make(TriggerType.FolderDelete, "Folder Deletion", "Starts the workflow when a folder is deleted."),
                Make(TriggerType.FolderModified, "Folder Modification", "Starts the workflow when a folder is changed."),
                Make(TriggerType.Idle, "Idle", "Starts the workflow when the computer has had no user input for a set time."),
                Make(TriggerType.Keyboard, "Key", "Starts the workflow when a key or key combination is pressed."),
                Make(TriggerType.Performance, "Performance", "Starts the workflow when a performance counter stays above or below a value for a set time."),
                Make(TriggerType.Process, "Process", "Starts the workflow when a process starts or stops."),
                Make(TriggerType.Service, "Service", "Starts the workflow when a Windows service starts or stops."),
                Make(TriggerType.SNMP, "SNMP Trap", "Starts the workflow when a matching SNMP trap is received."),
                Make(TriggerType.Startup, "System Startup", "Starts the workflow when the computer starts or a user logs on."),
                Make(TriggerType.Window, "Window", "Starts the workflow when a window opens, closes, gets the focus or changes."),
                Make(TriggerType.WMI, "WMI", "Starts the workflow when a WMI query returns results."),
                Make(TriggerType.Database, "Database", "Starts the workflow when rows of a database table are inserted, updated or deleted."),
                Make(TriggerType.SharePoint, "SharePoint", "Starts the workflow when items, fields or groups of a SharePoint site change."),
                Make(TriggerType.Email, "Email", "Starts the workflow when a matching email arrives in a mailbox."),
                Make(TriggerType.Delay, "Delay", "Starts the workflow after a set delay."),
                Make(TriggerType.Script, "Script", "Starts the workflow when a script's condition becomes true."),
                Make(TriggerType.Matching, "Matching Message", "Starts the workflow when a message matching the condition is received."),
                Make(TriggerType.HostEvent, "Host Event", "Starts the workflow when the host raises the named event."),
                Make(TriggerType.ActiveX, "ActiveX", "Starts the workflow when an ActiveX component signals its condition.")
            };
        }

        /// <summary>
        /// Only passes its arguments to the Trigger constructor, so each entry of the list fits on
        /// one line.
        /// </summary>
        private static Trigger Make(TriggerType type, string name, string description)
        {
            return new Trigger(type, name, description);
        }
    }
}
