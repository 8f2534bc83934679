/*
 * Event argument types that carry query results as lists: automation object infos for repository
 * queries, general events, or execution events. Each list is set once in its constructor and
 * exposed through a read-only property.
 */
using BelveNex.Constructs.v11;
using System;
using System.Collections.Generic;

namespace BelveNex.SMC.GUI
{
    public class RepositoryQueryEventArgs : EventArgs
    {
        public List<AutomationObjectInfoConstruct> List { get; private set; }
        /// <summary>
        /// Stores the reference, not a copy.
        /// </summary>
        public RepositoryQueryEventArgs(List<AutomationObjectInfoConstruct> list)
        {
            List = list;
        }
    }

    public class GeneralQueryEventArgs : EventArgs
    {
        public List<GeneralEventConstruct> List { get; private set; }
        public GeneralQueryEventArgs(List<GeneralEventConstruct> list)
        {
            List = list;
        }
    }

    public class ExecutionQueryEventArgs : EventArgs
    {
        public List<ExecutionEventConstruct> List { get; private set; }
        public ExecutionQueryEventArgs(List<ExecutionEventConstruct> list)
        {
            List = list;
        }
    }

}
