/*
 * Event arguments carrying one WorkFlowConstruct, set only in the constructor and read-only
 * afterward.
 */
using BelveNex.Constructs.v11;
using System;

namespace BelveNex.SMC.GUI
{
    public class WorkflowQueryEventArgs : EventArgs
    {
        public WorkFlowConstruct WorkFlowConstruct { get; private set; }

        public WorkflowQueryEventArgs(WorkFlowConstruct workFlowConstruct)
        {
            WorkFlowConstruct = workFlowConstruct;
        }
    }
}
