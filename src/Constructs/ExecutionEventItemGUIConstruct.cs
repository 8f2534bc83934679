/*
 * Holds one execution event for display, with a derived flag that tells the view whether the event
 * ended badly.
 */
namespace BelveNex.SMC.GUI.Constructs
{
    using System;

    using BelveNex.Constructs.v11;

    public class ExecutionEventItemGUIConstruct
    {
        public ExecutionEventItemGUIConstruct(string name, ConstructType type, WorkFlowItemExecutionStatus status, DateTime eventTime, string message)
        {
            Type = type;
            Name = name;
            Status = status;
            EventTime = eventTime;
            Message = message;
        }

        public ConstructType Type { get; set; }

        public string Name { get; set; }

        public WorkFlowItemExecutionStatus Status { get; set; }

        public DateTime EventTime { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// True for exactly four statuses: Failed, Error, TimedOut and Stopped. Any status not
        /// listed here shows as not failed. The value is computed on each read, so it follows
        /// changes to Status.
        /// </summary>
        public bool ShowAsFailure
        {
            get
            {
                if (Status == WorkFlowItemExecutionStatus.Failed 
                    || Status == WorkFlowItemExecutionStatus.Error 
                    || Status == WorkFlowItemExecutionStatus.TimedOut 
                    || Status == WorkFlowItemExecutionStatus.Stopped)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
