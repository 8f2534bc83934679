// Stand-in for the automation server: conditions (triggers). A condition is stored whole, its
// settings with it; its report is computed from the workflows that use it and the execution
// events of its runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelveNex.Constructs.v11;

namespace BelveNex.ServerStandIn
{
    public partial class AutomationServer
    {
        /// <summary>
        /// Stores the condition, for the user; one the server does not have yet is added under the
        /// folder its ParentID names, with the user as its creator. Returns what the repository
        /// tree shows of it now.
        /// </summary>
        public AutomationObjectInfoConstruct SaveTrigger(TriggerConstruct trigger, string userID)
        {
            lock (m_Lock)
            {
                TriggerConstruct saved = Copy(trigger);
                saved.ConstructAction = ActionType.None;
                if (Find(saved.ID) == null)
                {
                    saved.CreatedBy = userID;
                    saved.CreatedOn = DateTime.UtcNow;
                }

                Save(saved);
                return ToInfo(Find(saved.ID));
            }
        }

        /// <summary>
        /// [0] the condition's ID, [1] its info, [2] its last run (an execution event) and [3] the
        /// agent it ran on, [4] the workflows that use it, [5] the agent groups and [6] the agents
        /// it ran on. A missing run or info is null.
        /// </summary>
        public ArrayList GetTriggerReport(string triggerID)
        {
            lock (m_Lock)
            {
                List<ExecutionEventConstruct> runs = m_Seed.ExecutionEvents.Where(e => SameID(e.ConstructID, triggerID)).OrderBy(e => e.EndDateTime).ToList();
                ExecutionEventConstruct lastRun = runs.LastOrDefault();
                AutomationConstruct trigger = Find(triggerID);
                AutomationConstruct agent = lastRun == null ? null : Find(lastRun.AgentID);

                return new ArrayList
                {
                    triggerID,
                    trigger == null ? null : ToInfo(trigger),
                    lastRun == null ? null : Copy(lastRun),
                    agent == null ? null : ToInfo(agent),
                    m_Objects.OfType<WorkFlowConstruct>().Where(w => w.Triggers.Any(t => SameID(t.ConstructID, triggerID))).Select(ToInfo).ToList(),
                    m_Objects.OfType<AgentGroupConstruct>().Where(g => runs.Any(e => SameID(e.ParentID, g.ID))).Select(ToInfo).ToList(),
                    m_Objects.OfType<AgentConstruct>().Where(a => runs.Any(e => SameID(e.AgentID, a.ID))).Select(ToInfo).ToList()
                };
            }
        }
    }
}
