using System;
using System.Collections.Generic;
using System.IO;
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
    }

    /// <summary>
    /// SNMP credential of an SNMP condition.
    /// </summary>
    public class SNMPCredential
    {
    }

    /// <summary>
    /// A control a window condition watches.
    /// </summary>
    public class WindowControl
    {
    }

    /// <summary>
    /// A filter of a mail condition.
    /// </summary>
    public class EmailFilter
    {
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
