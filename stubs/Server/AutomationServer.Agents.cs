// Stand-in for the automation server: users, user groups, runs on agents, agent deployment and
// the agent, agent group and user reports. There are no agents to command: a run is recorded as
// one execution event of the item on each agent it reaches, and deploying, upgrading or
// uninstalling an agent adds, updates or removes the agent's record.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;

namespace BelveNex.ServerStandIn
{
    public partial class AutomationServer
    {
        private const string TaskAgentsRootID = "{A5B6AF52-5DAC-45a0-8B26-602E3E3BBC59}";
        private const string UsersRootID = "{CF0A8EFD-08A7-47b1-9A2A-335B743D284A}";

        public List<UserGroupConstruct> GetUserGroups()
        {
            lock (m_Lock)
            {
                return m_Objects.OfType<UserGroupConstruct>().Select(Copy).ToList();
            }
        }

        /// <summary>
        /// Adds the user (action Add) or replaces the stored one with its ID (Modify), on behalf
        /// of the user byUserID. A Password given is the new one in clear text, kept encrypted (or
        /// the directory marker, kept as it is); without one the CipherPassword sent is kept. A
        /// user name must be unique (not case-sensitive).
        /// </summary>
        public void SaveUser(ActionType action, UserConstruct user, string byUserID)
        {
            lock (m_Lock)
            {
                UserConstruct saved = Copy(user);
                if (m_Objects.OfType<UserConstruct>().Any(u => !SameID(u.ID, saved.ID) && string.Equals(u.Username, saved.Username, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new ArgumentException("There is a user named " + saved.Username + " already.");
                }

                if (saved.Password != null)
                {
                    saved.CipherPassword = saved.ShouldValidateByAD() ? saved.Password : StringManager.EncryptWithMostAdvanced(saved.Password);
                    saved.Password = null;
                }

                saved.ModifiedOn = DateTime.UtcNow;
                if (action == ActionType.Add)
                {
                    saved.ID = string.IsNullOrEmpty(saved.ID) ? NewID() : saved.ID;
                    saved.ParentID = string.IsNullOrEmpty(saved.ParentID) ? UsersRootID : saved.ParentID;
                    saved.CreatedBy = byUserID;
                    saved.CreatedOn = saved.ModifiedOn;
                    m_Objects.Add(saved);
                    RecordAuditEvent(saved, "saved");
                    return;
                }

                int index = m_Objects.FindIndex(o => o is UserConstruct && SameID(o.ID, saved.ID));
                if (index < 0)
                {
                    throw new ArgumentException("There is no user " + saved.ID + ".");
                }
                m_Objects[index] = saved;
                RecordAuditEvent(saved, "saved");
            }
        }

        /// <summary>
        /// Runs the tasks or processes on the agents and on the members of the agent groups, for
        /// the user: each item on each agent of its kind (a task on task agents, a process on
        /// process agents) gives one execution event; agents of the other kind are left out. A
        /// connected agent runs it; any other fails.
        /// </summary>
        public void RunOnAgents(List<string> itemIDs, List<string> agentIDs, List<string> agentGroupIDs, string userID)
        {
            lock (m_Lock)
            {
                List<string> targets = agentIDs.Concat(agentGroupIDs.Select(Find).OfType<AgentGroupConstruct>().SelectMany(g => g.AgentIDs)).ToList();

                DateTime now = DateTime.UtcNow;
                foreach (AutomationConstruct item in itemIDs.Select(Find).Where(item => item != null))
                {
                    AgentType kind = item is ProcessConstruct ? AgentType.Process : AgentType.Task;
                    foreach (string agentID in targets.Where(id => Find(id) is AgentConstruct agent && agent.AgentType == kind))
                    {
                        bool connected = m_Seed.Connections.Any(c => c.Type == ConnectionType.AgentClient && SameID(c.AgentID, agentID));
                        m_Seed.ExecutionEvents.Add(new ExecutionEventConstruct
                        {
                            ID = NewID(),
                            Name = item.Name,
                            Type = ConstructType.ExecutionEvent,
                            ConstructID = item.ID,
                            AgentID = agentID,
                            UserID = userID,
                            InstanceID = NewID(),
                            ResultCode = connected ? ConstructRunResultType.Success : ConstructRunResultType.Failure,
                            ResultText = connected ? "Completed" : "The agent is not connected.",
                            StartDateTime = now,
                            EndDateTime = now
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Records a task agent deployed to the computer, named after it, on behalf of the user.
        /// </summary>
        public AgentConstruct DeployAgent(string computerName, string byUserID)
        {
            lock (m_Lock)
            {
                DateTime now = DateTime.UtcNow;
                AgentConstruct agent = new AgentConstruct
                {
                    ID = NewID(),
                    Name = computerName,
                    AgentType = AgentType.Task,
                    ParentID = TaskAgentsRootID,
                    Enabled = true,
                    CreatedBy = byUserID,
                    CreatedOn = now,
                    ModifiedOn = now,
                    VersionDate = now
                };
                m_Objects.Add(agent);
                return Copy(agent);
            }
        }

        /// <summary>
        /// Records that the agent now runs the server's version.
        /// </summary>
        public void UpgradeAgent(string agentID)
        {
            lock (m_Lock)
            {
                AgentConstruct agent = (AgentConstruct)Find(agentID);
                agent.ModifiedOn = DateTime.UtcNow;
                agent.VersionDate = agent.ModifiedOn;
            }
        }

        /// <summary>
        /// Removes the agent's record, its properties, its connection and its place in the agent
        /// groups.
        /// </summary>
        public void UninstallAgent(string agentID)
        {
            lock (m_Lock)
            {
                m_Objects.RemoveAll(o => o is AgentConstruct && SameID(o.ID, agentID));
                m_Properties.RemoveAll(p => p is AgentPropertiesConstruct && SameID(p.ParentID, agentID));
                m_Seed.Connections.RemoveAll(c => SameID(c.AgentID, agentID));
                foreach (AgentGroupConstruct group in m_Objects.OfType<AgentGroupConstruct>())
                {
                    group.AgentIDs.RemoveAll(id => SameID(id, agentID));
                }
            }
        }

        /// <summary>
        /// [0] the agent's ID, [1] its info, [2] its last task run (an execution event) and [3]
        /// that task's info, [4] and [5] the same for its last condition, [6] the workflows that
        /// have it as default agent or have items on it, [7] the tasks and [8] the conditions
        /// those items run on it, [9] the agent groups it is in. A missing run or info is null.
        /// </summary>
        public ArrayList GetAgentReport(string agentID)
        {
            lock (m_Lock)
            {
                List<ExecutionEventConstruct> runs = m_Seed.ExecutionEvents.Where(e => SameID(e.AgentID, agentID)).OrderBy(e => e.EndDateTime).ToList();
                ExecutionEventConstruct lastTask = runs.LastOrDefault(e => Find(e.ConstructID) is TaskConstruct);
                ExecutionEventConstruct lastCondition = runs.LastOrDefault(e => Find(e.ConstructID) is TriggerConstruct);

                List<AutomationObjectInfoConstruct> workflows = m_Objects.OfType<WorkFlowConstruct>()
                    .Where(w => SameID(((WorkflowPropertiesConstruct)GetProperties(ConstructType.WorkflowProperties, DefaultsID, w.ID, null, null, null, null)).DefaultAgentID, agentID)
                        || ItemsOn(agentID).Any(i => SameID(i.ParentID, w.ID)))
                    .Select(ToInfo).ToList();

                return new ArrayList
                {
                    agentID,
                    InfoOf(agentID),
                    lastTask == null ? null : Copy(lastTask),
                    lastTask == null ? null : InfoOf(lastTask.ConstructID),
                    lastCondition == null ? null : Copy(lastCondition),
                    lastCondition == null ? null : InfoOf(lastCondition.ConstructID),
                    workflows,
                    RunBy<TaskConstruct>(ItemsOn(agentID)),
                    RunBy<TriggerConstruct>(ItemsOn(agentID)),
                    m_Objects.OfType<AgentGroupConstruct>().Where(g => g.AgentIDs.Any(id => SameID(id, agentID))).Select(ToInfo).ToList()
                };
            }
        }

        /// <summary>
        /// [0] the group's ID, [1] its info, [2] the workflows that have items on the group, [3]
        /// the tasks and [4] the conditions those items run on it.
        /// </summary>
        public ArrayList GetAgentGroupReport(string agentGroupID)
        {
            lock (m_Lock)
            {
                List<WorkflowItemConstruct> items = ItemsOn(agentGroupID).ToList();
                return new ArrayList
                {
                    agentGroupID,
                    InfoOf(agentGroupID),
                    m_Objects.OfType<WorkFlowConstruct>().Where(w => items.Any(i => SameID(i.ParentID, w.ID))).Select(ToInfo).ToList(),
                    RunBy<TaskConstruct>(items),
                    RunBy<TriggerConstruct>(items)
                };
            }
        }

        /// <summary>
        /// [0] the user's ID, [1] its info, [2] the user groups it is in.
        /// </summary>
        public ArrayList GetUserReport(string userID)
        {
            lock (m_Lock)
            {
                return new ArrayList
                {
                    userID,
                    InfoOf(userID),
                    m_Objects.OfType<UserGroupConstruct>().Where(g => g.UserIDs.Any(id => SameID(id, userID))).Select(ToInfo).ToList()
                };
            }
        }

        /// <summary>
        /// The workflow items that run on the agent or agent group.
        /// </summary>
        private IEnumerable<WorkflowItemConstruct> ItemsOn(string agentID)
        {
            return m_Objects.OfType<WorkflowItemConstruct>().Where(i => SameID(i.AgentID, agentID));
        }

        /// <summary>
        /// The objects of the kind the items run, each once.
        /// </summary>
        private List<AutomationObjectInfoConstruct> RunBy<T>(IEnumerable<WorkflowItemConstruct> items) where T : AutomationConstruct
        {
            return items.Select(i => Find(i.ConstructID)).OfType<T>().Distinct().Select(ToInfo).ToList();
        }

        private AutomationObjectInfoConstruct InfoOf(string id)
        {
            AutomationConstruct construct = Find(id);
            return construct == null ? null : ToInfo(construct);
        }

        private static string NewID()
        {
            return "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
        }
    }
}
