namespace BelveNex.SMC.GUI.Constructs
{
    using BelveNex.Constructs.v11;
    using System;

    /// <summary>
    /// One sample of server metrics from MetricsSource, taken at TimeStamp, with no change
    /// notification. Memory values are byte counts held as long: 3 GB is 3221225472 bytes, which is
    /// above int.MaxValue of 2147483647. Lifetime and queued counts are long as well. Current and
    /// peak counts are int.
    /// </summary>
    public class MetricsDataConstruct
    {
        public MetricsSource MetricsSource { get; set; }

        public DateTime TimeStamp { get; set; }

        public bool CommBridgeConnected { get; set; }

        /// <summary>
        /// Processor usage
        /// </summary>
        public int ProcessorPercentage { get; set; }

        /// <summary>
        /// Bytes in the working set.
        /// </summary>
        public long WorkingSet { get; set; }

        /// <summary>
        /// Private bytes.
        /// </summary>
        public long PrivateMemory { get; set; }

        /// <summary>
        /// Total count of handles on the server.
        /// </summary>
        public int HandleCount { get; set; }

        /// <summary>
        /// Current thread count on the server.
        /// </summary>
        public int ThreadCount { get; set; }

        /// <summary>
        /// Current Agent connections to the server.
        /// </summary>
        public int ConnectedAgentsCount { get; set; }

        /// <summary>
        /// Current number of workflow instances in flight on the server.
        /// </summary>
        public int WorkflowInstanceCount { get; set; }

        /// <summary>
        /// Peak count of workflow instances on the server.
        /// </summary>
        public int PeakWorkflowInstanceCount { get; set; }

        /// <summary>
        /// Lifetime total count of workflow instances served by the server. Or the value from start.
        /// </summary>
        public long LifetimeWorkflowInstanceCount { get; set; }

        /// <summary>
        /// Current number of Workflow instances queued at Agents.
        /// </summary>
        public long QueuedWorkflowInstanceCount { get; set; }

        /// <summary>
        /// Current number of triggered tasks processing on the server.
        /// </summary>
        public int TaskInstanceCount { get; set; }

        /// <summary>
        /// Peak number of triggered tasks processing by the server.
        /// </summary>
        public int PeakTaskInstanceCount { get; set; }

        /// <summary>
        /// Lifetime total count of triggered tasks processed by the server. Or the value since start.
        /// </summary>
        public long LifeTimeTaskInstanceCount { get; set; }

        /// <summary>
        /// Current number of Task instances queued on the server.
        /// </summary>
        public long QueuedTaskInstanceCount { get; set; }
    }
}
