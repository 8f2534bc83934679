// Stand-in for the automation server: the items of the workflows, the object reports the details
// pages read (workflow, task, process) and a task's steps as the task editor saves them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelveNex.Constructs.v11;

namespace BelveNex.ServerStandIn
{
    /// <summary>
    /// An item of a workflow (its ParentID): the task, process or condition it runs and the agent
    /// or agent group it runs on.
    /// </summary>
    public class WorkflowItemConstruct : AutomationConstruct
    {
        public WorkflowItemConstruct()
        {
            Type = ConstructType.WorkflowItem;
        }

        public string ConstructID { get; set; }
        public string AgentID { get; set; }
    }

    public partial class AutomationServer
    {
        /// <summary>
        /// [0] the workflow, [1] its runs (the latest first), [2] the latest run or null, [3] its
        /// items.
        /// </summary>
        public ArrayList GetWorkflowReport(string workflowID)
        {
            lock (m_Lock)
            {
                ArrayList report = RunReport(workflowID);
                report.Add(m_Objects.OfType<WorkflowItemConstruct>().Where(i => SameID(i.ParentID, workflowID)).Select(ToInfo).ToList());
                return report;
            }
        }

        /// <summary>
        /// [0] the task, [1] its runs (the latest first), [2] the latest run or null, [3] the agent
        /// it ran on or null, [4] the workflows that use it, [5] the agent groups and [6] the agents
        /// they run it on.
        /// </summary>
        public ArrayList GetTaskReport(string taskID)
        {
            lock (m_Lock)
            {
                ArrayList report = ItemReport(taskID);
                report.Add(RunsOn<AgentGroupConstruct>(taskID));
                report.Add(RunsOn<AgentConstruct>(taskID));
                return report;
            }
        }

        /// <summary>
        /// As GetTaskReport, with [5] the agents before [6] the agent groups.
        /// </summary>
        public ArrayList GetProcessReport(string processID)
        {
            lock (m_Lock)
            {
                ArrayList report = ItemReport(processID);
                report.Add(RunsOn<AgentConstruct>(processID));
                report.Add(RunsOn<AgentGroupConstruct>(processID));
                return report;
            }
        }

        /// <summary>
        /// Replaces the task's steps with those the task editor saved.
        /// </summary>
        public void UpdateTaskSteps(string taskID, string aml)
        {
            lock (m_Lock)
            {
                TaskConstruct task = (TaskConstruct)Find(taskID);
                task.AML = aml;
                task.ModifiedOn = DateTime.UtcNow;
                TakeSnapshot(taskID);
                RecordAuditEvent(task, "saved");
            }
        }

        /// <summary>
        /// What a workflow item inherits: what its workflow sets for its items, and the rest from
        /// the defaults. Anything else inherits from the defaults alone.
        /// </summary>
        private AutomationConstruct InheritedFrom(ConstructType type, string ownerID, string workflowID, AutomationConstruct defaults)
        {
            AutomationConstruct workflows = type == ConstructType.WorkflowItemProperties && !string.IsNullOrEmpty(workflowID) && !SameID(workflowID, ownerID)
                ? FindProperties(typeof(WorkflowItemPropertiesConstruct), workflowID)
                : null;
            if (workflows == null)
            {
                return defaults;
            }

            AutomationConstruct parent = Copy(workflows);
            Inherit(parent, defaults);
            return parent;
        }

        private ArrayList RunReport(string id)
        {
            List<ExecutionEventConstruct> runs = m_Seed.ExecutionEvents.Where(e => SameID(e.ConstructID, id)).OrderByDescending(e => e.EndDateTime).Select(Copy).ToList();
            return new ArrayList { ToInfo(Find(id)), runs, runs.FirstOrDefault() };
        }

        private ArrayList ItemReport(string id)
        {
            ArrayList report = RunReport(id);
            ExecutionEventConstruct last = (ExecutionEventConstruct)report[2];
            AutomationConstruct agent = last == null ? null : Find(last.AgentID);
            report.Add(agent == null ? null : ToInfo(agent));
            report.Add(m_Objects.OfType<WorkFlowConstruct>().Where(w => ItemsRunning(id).Any(i => SameID(i.ParentID, w.ID))).Select(ToInfo).ToList());
            return report;
        }

        /// <summary>
        /// The agents (or agent groups) the workflow items that run this object run it on.
        /// </summary>
        private List<AutomationObjectInfoConstruct> RunsOn<T>(string id) where T : AutomationConstruct
        {
            return m_Objects.OfType<T>().Where(a => ItemsRunning(id).Any(i => SameID(i.AgentID, a.ID))).Select(ToInfo).ToList();
        }

        private IEnumerable<WorkflowItemConstruct> ItemsRunning(string id)
        {
            return m_Objects.OfType<WorkflowItemConstruct>().Where(i => SameID(i.ConstructID, id));
        }
    }
}
