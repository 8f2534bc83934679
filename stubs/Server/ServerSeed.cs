// Stand-in for the automation server: the layout of Seed.json, the state the stand-in loads on
// connect. Each list holds one kind of record; properties constructs belong to the object named by
// their ParentID (the defaults object {F910794D-0969-409d-9096-BB9A5BF3D5FE} for the defaults).
using System.Collections.Generic;
using BelveNex.Constructs.v11;

namespace BelveNex.ServerStandIn
{
    internal class ServerSeed
    {
        public ServerPropertiesConstruct ServerProperties { get; set; }

        /// <summary>
        /// The defaults object whose properties every object inherits.
        /// </summary>
        public AutomationConstruct Defaults { get; set; }

        /// <summary>
        /// The fixed roots and the folders under them.
        /// </summary>
        public List<AutomationConstruct> Folders { get; set; } = new List<AutomationConstruct>();
        public List<WorkFlowConstruct> Workflows { get; set; } = new List<WorkFlowConstruct>();

        /// <summary>
        /// The items of the workflows, each under its workflow.
        /// </summary>
        public List<WorkflowItemConstruct> WorkflowItems { get; set; } = new List<WorkflowItemConstruct>();
        public List<TaskConstruct> Tasks { get; set; } = new List<TaskConstruct>();
        public List<TriggerConstruct> Conditions { get; set; } = new List<TriggerConstruct>();
        public List<ProcessConstruct> Processes { get; set; } = new List<ProcessConstruct>();
        public List<AgentConstruct> Agents { get; set; } = new List<AgentConstruct>();
        public List<AgentGroupConstruct> AgentGroups { get; set; } = new List<AgentGroupConstruct>();

        /// <summary>
        /// Users with their passwords in clear text (Password); the stand-in keeps them encrypted.
        /// </summary>
        public List<UserConstruct> Users { get; set; } = new List<UserConstruct>();
        public List<UserGroupConstruct> UserGroups { get; set; } = new List<UserGroupConstruct>();

        public List<TaskPropertiesConstruct> TaskProperties { get; set; } = new List<TaskPropertiesConstruct>();
        public List<WorkflowPropertiesConstruct> WorkflowProperties { get; set; } = new List<WorkflowPropertiesConstruct>();
        public List<WorkflowItemPropertiesConstruct> WorkflowItemProperties { get; set; } = new List<WorkflowItemPropertiesConstruct>();
        public List<AgentPropertiesConstruct> AgentProperties { get; set; } = new List<AgentPropertiesConstruct>();

        public List<ItemPermissionsConstruct> ItemPermissions { get; set; } = new List<ItemPermissionsConstruct>();

        /// <summary>
        /// Exclusion periods, each of the object its ConstructID names (the defaults object for
        /// the global ones).
        /// </summary>
        public List<ExclusionPeriod> Exclusions { get; set; } = new List<ExclusionPeriod>();
        public List<SystemPermissionsConstruct> SystemPermissions { get; set; } = new List<SystemPermissionsConstruct>();

        /// <summary>
        /// The agents connected to the server.
        /// </summary>
        public List<ConnectionInformation> Connections { get; set; } = new List<ConnectionInformation>();

        public List<ExecutionEventConstruct> ExecutionEvents { get; set; } = new List<ExecutionEventConstruct>();
        public List<GeneralEventConstruct> GeneralEvents { get; set; } = new List<GeneralEventConstruct>();

        /// <summary>
        /// The newest version of the management console the server offers its users.
        /// </summary>
        public string NewestConsoleVersion { get; set; }
    }
}
