using System;
using System.Text.Json;

namespace BelveNex.Constructs.v11
{
    /// <summary>
    /// Base of every construct: an identified, named thing of some ConstructType.
    /// </summary>
    public class ObjectConstruct
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public ConstructType Type { get; set; }
        public string ParentID { get; set; } = string.Empty;

        /// <summary>
        /// What a request carrying this construct asks the server to do with it.
        /// </summary>
        public ActionType ConstructAction { get; set; }

        /// <summary>
        /// A deep copy of this construct, of its runtime type: every public read/write property is
        /// copied, collections included.
        /// </summary>
        public ObjectConstruct Clone()
        {
            Type type = GetType();
            string json = JsonSerializer.Serialize(this, type);
            return (ObjectConstruct)JsonSerializer.Deserialize(json, type);
        }
    }

    /// <summary>
    /// A repository object (workflow, task, condition, process, agent, user, group, folder...)
    /// with its common state.
    /// </summary>
    public class AutomationConstruct : ObjectConstruct
    {
        public CompletionState CompletionState { get; set; }
        public bool Enabled { get; set; }
        public string Notes { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public DateTime VersionDate { get; set; }
        public string LockedBy { get; set; }
    }

    /// <summary>
    /// What the repository tree and the reports know of an object without fetching it whole.
    /// </summary>
    public class AutomationObjectInfoConstruct : AutomationConstruct
    {
        public AutomationObjectInfoConstruct()
        {
        }

        public AutomationObjectInfoConstruct(AgentConstruct agent)
        {
            CopyFrom(agent);
        }

        public AutomationObjectInfoConstruct(UserConstruct user)
        {
            CopyFrom(user);
        }

        /// <summary>
        /// The object's type; the same value as Type.
        /// </summary>
        public ConstructType AutomationObjectType
        {
            get { return Type; }
            set { Type = value; }
        }

        public TriggerType TriggerType { get; set; }

        /// <summary>
        /// True when the object (a folder, a workflow, a condition) holds nothing.
        /// </summary>
        public bool Empty { get; set; }

        private void CopyFrom(AutomationConstruct construct)
        {
            ID = construct.ID;
            Name = construct.Name;
            Type = construct.Type;
            ParentID = construct.ParentID;
            CompletionState = construct.CompletionState;
            Enabled = construct.Enabled;
            Notes = construct.Notes;
            CreatedBy = construct.CreatedBy;
            CreatedOn = construct.CreatedOn;
            ModifiedOn = construct.ModifiedOn;
            VersionDate = construct.VersionDate;
            LockedBy = construct.LockedBy;
        }
    }
}
