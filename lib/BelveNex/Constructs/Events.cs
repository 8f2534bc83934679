/*
 * Defines the records for two kinds of event: one run of an object, with its IDs, result and start
 * and end times, and one audit entry, with its user, time, text, type and status. Both inherit ID,
 * Name and Type from ObjectConstruct.
 */
using System;

namespace BelveNex.Constructs.v11
{
    /// <summary>
    /// One run of a task, workflow or process on an agent.
    /// </summary>
    public class ExecutionEventConstruct : ObjectConstruct
    {
        public string ConstructID { get; set; }
        public string AgentID { get; set; }
        public string UserID { get; set; }
        public string InstanceID { get; set; }
        public string TransactionID { get; set; }
        public string WorkflowInstanceID { get; set; }

        /// <summary>
        /// An event that is never set reads as Success, because that member is 0.
        /// </summary>
        public ConstructRunResultType ResultCode { get; set; }
        public string ResultText { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
    }

    public enum EventType
    {
        /// <summary>
        /// Information is 0, so a new GeneralEventConstruct counts as an information event until
        /// EventType is set.
        /// </summary>
        Information = 0,
        Warning,
        Error
    }

    public enum StatusType
    {
        /// <summary>
        /// Likewise, StatusType starts at Success, its 0 member.
        /// </summary>
        Success = 0,
        Failure
    }

    /// <summary>
    /// One audit (general) event.
    /// </summary>
    public class GeneralEventConstruct : ObjectConstruct
    {
        public string PrimaryConstructID { get; set; }
        public string UserID { get; set; }
        public DateTime EventDateTime { get; set; }
        public string EventText { get; set; }
        public EventType EventType { get; set; }
        public StatusType StatusType { get; set; }
        public string Data { get; set; }
    }
}
