// Stand-in for the automation server: the dashboard's answers. The execution server and the
// management server are both this process, so each sample carries this process's own counters;
// the workflow counts are computed from the recorded execution events and the connected agents
// from the agents' connections.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BelveNex.Constructs.v11;

namespace BelveNex.ServerStandIn
{
    /// <summary>
    /// One sample of a server's counters. Memory is in bytes.
    /// </summary>
    public class ServerMetrics
    {
        public MetricsSource Source { get; set; }
        public DateTime TimeStamp { get; set; }
        public int ProcessorPercentage { get; set; }
        public int HandleCount { get; set; }
        public int ThreadCount { get; set; }
        public long PrivateMemory { get; set; }
        public long WorkingSet { get; set; }
        public int ConnectedAgentsCount { get; set; }
        public int WorkflowInstanceCount { get; set; }
        public int PeakWorkflowInstanceCount { get; set; }
        public long LifetimeWorkflowInstanceCount { get; set; }
        public long QueuedWorkflowInstanceCount { get; set; }
    }

    public partial class AutomationServer
    {
        /// <summary>
        /// For each server, when its last sample was taken and the processor time used by then.
        /// </summary>
        private readonly Dictionary<MetricsSource, Tuple<DateTime, TimeSpan>> m_ProcessorSamples = new Dictionary<MetricsSource, Tuple<DateTime, TimeSpan>>();

        /// <summary>
        /// A sample of the given server's counters. The processor use is the share of all
        /// processors used since that server's last sample (the first time, since the process
        /// started). A workflow run is an execution event of a workflow: in flight until it has
        /// an end, queued while it has no start either; the peak is the most runs in flight at
        /// once.
        /// </summary>
        public ServerMetrics GetMetrics(MetricsSource source)
        {
            using (Process process = Process.GetCurrentProcess())
            {
                DateTime now = DateTime.Now;
                TimeSpan processorTime = process.TotalProcessorTime;
                lock (m_Lock)
                {
                    Tuple<DateTime, TimeSpan> last;
                    if (!m_ProcessorSamples.TryGetValue(source, out last))
                    {
                        last = Tuple.Create(process.StartTime, TimeSpan.Zero);
                    }
                    m_ProcessorSamples[source] = Tuple.Create(now, processorTime);
                    double available = (now - last.Item1).TotalMilliseconds * Environment.ProcessorCount;
                    double used = (processorTime - last.Item2).TotalMilliseconds;

                    List<ExecutionEventConstruct> runs = m_Seed.ExecutionEvents.Where(e => Find(e.ConstructID) is WorkFlowConstruct).ToList();
                    List<ExecutionEventConstruct> started = runs.Where(e => e.StartDateTime != default(DateTime)).ToList();

                    return new ServerMetrics
                    {
                        Source = source,
                        TimeStamp = now,
                        ProcessorPercentage = available > 0 ? (int)Math.Round(Math.Min(100, 100 * used / available)) : 0,
                        HandleCount = process.HandleCount,
                        ThreadCount = process.Threads.Count,
                        PrivateMemory = process.PrivateMemorySize64,
                        WorkingSet = process.WorkingSet64,
                        ConnectedAgentsCount = m_Seed.Connections.Count(c => c.Type == ConnectionType.AgentClient),
                        WorkflowInstanceCount = started.Count(e => e.EndDateTime == default(DateTime)),
                        PeakWorkflowInstanceCount = PeakInFlight(started),
                        LifetimeWorkflowInstanceCount = started.Count,
                        QueuedWorkflowInstanceCount = runs.Count(e => e.StartDateTime == default(DateTime) && e.EndDateTime == default(DateTime))
                    };
                }
            }
        }

        /// <summary>
        /// The execution events that ended after the given time, oldest first.
        /// </summary>
        public List<ExecutionEventConstruct> GetExecutionEventsEndedAfter(DateTime after)
        {
            lock (m_Lock)
            {
                return m_Seed.ExecutionEvents.Where(e => e.EndDateTime != default(DateTime) && e.EndDateTime.ToUniversalTime() > after.ToUniversalTime())
                    .OrderBy(e => e.EndDateTime.ToUniversalTime()).Select(Copy).ToList();
            }
        }

        /// <summary>
        /// The most runs in flight at one time, each from its start to its end (or still, without
        /// an end); runs that start when others end are counted with them.
        /// </summary>
        private static int PeakInFlight(List<ExecutionEventConstruct> runs)
        {
            int inFlight = 0;
            int peak = 0;
            foreach (Tuple<DateTime, int> change in runs.Select(e => Tuple.Create(e.StartDateTime.ToUniversalTime(), 1))
                .Concat(runs.Where(e => e.EndDateTime != default(DateTime)).Select(e => Tuple.Create(e.EndDateTime.ToUniversalTime(), -1)))
                .OrderBy(c => c.Item1).ThenByDescending(c => c.Item2))
            {
                inFlight += change.Item2;
                peak = Math.Max(peak, inFlight);
            }
            return peak;
        }
    }
}
