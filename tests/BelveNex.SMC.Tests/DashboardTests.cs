/*
 * Covers dashboard views saved as a file in the preferences folder, and the metrics and execution
 * events the manager fetches for the dashboard. Views are read and saved without a connection,
 * while metrics and events need LogIn first. Persistence is checked by reading with a second
 * OperationManager on the same folder, so the results come from the file and not from memory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI;
using BelveNex.SMC.GUI.Constructs;
using Xunit;

namespace BelveNex.SMC.Tests
{
    /// <summary>
    /// The dashboard's views kept in the user's folder, and the samples and events the
    /// OperationManager fetches from the server stand-in for the dashboard's timer.
    /// </summary>
    public class DashboardTests : IDisposable
    {
        private readonly string m_PrefsFolder = Path.Combine(Path.GetTempPath(), "smc-tests-" + Guid.NewGuid().ToString("N"));
        private readonly OperationManager m_Manager;

        public DashboardTests()
        {
            // The constructor does not connect, because the view tests work offline and the metric
            // test checks the result before login.
            m_Manager = new OperationManager(m_PrefsFolder);
        }

        public void Dispose()
        {
            if (Directory.Exists(m_PrefsFolder))
            {
                Directory.Delete(m_PrefsFolder, true);
            }
        }

        private void LogIn()
        {
            Assert.True(m_Manager.Connect("localhost"));
            Assert.True(m_Manager.Login("Administrator", "admin", false));
        }

        [Fact]
        public void SavedViewsComeBackWithTheirWidgetsPositionsAndSettings()
        {
            DashboardCollectionConstruct views = m_Manager.FetchDashboardViews();
            // A folder with no saved views gives exactly one view, and it is the preset.
            Assert.True(Assert.Single(views).IsPresetView);
            // A fifth widget is added to the four preset widgets, with a position and every
            // setting given explicitly.
            views[0].DashboardViewItems.Add(new DashboardItemConstruct(DashboardItemType.Server_Handles)
            {
                Left = 485, Top = 575, Width = 200, Height = 190, ZIndex = 3,
                Settings = new DashboardItemSettings
                {
                    DashboardItemServerType = ServerType.Management,
                    CounterControlType = CounterControlType.Timeline,
                    DashboardThemesColor = DashboardThemesColor.Red,
                    DashboardThemesType = DashboardThemesType.Rounded_Rectangle,
                    DashboardGaugeMax = 2,
                    LinearGaugeOrientation = "Vertical",
                    TimelineInterval = 1
                }
            });
            m_Manager.SaveDashboardViews(views);

            // A new manager has nothing in memory, so this view can only come from what
            // SaveDashboardViews wrote.
            DashboardViewConstruct view = Assert.Single(new OperationManager(m_PrefsFolder).FetchDashboardViews());
            Assert.Equal(views[0].ViewLabel, view.ViewLabel);
            Assert.Equal(new[] { DashboardItemType.Running_Workflows, DashboardItemType.Queued_Workflows, DashboardItemType.Recent_Workflows, DashboardItemType.Connected_Agents, DashboardItemType.Server_Handles },
                view.DashboardViewItems.Select(i => i.Type));
            // The third preset widget has no settings object, and it stays null after the round
            // trip.
            Assert.Null(view.DashboardViewItems[2].Settings);
            DashboardItemConstruct handles = view.DashboardViewItems[4];
            Assert.Equal(new[] { 485d, 575d, 200d, 190d }, new[] { handles.Left, handles.Top, handles.Width, handles.Height });
            // Only Top was set, so Bottom reads back as NaN.
            Assert.True(double.IsNaN(handles.Bottom));
            Assert.Equal(3, handles.ZIndex);
            Assert.Equal(ServerType.Management, handles.Settings.DashboardItemServerType);
            Assert.Equal(CounterControlType.Timeline, handles.Settings.CounterControlType);
            Assert.Equal(DashboardThemesColor.Red, handles.Settings.DashboardThemesColor);
            Assert.Equal(DashboardThemesType.Rounded_Rectangle, handles.Settings.DashboardThemesType);
            Assert.Equal(2, handles.Settings.DashboardGaugeMax);
            Assert.Equal("Vertical", handles.Settings.LinearGaugeOrientation);
            Assert.Equal(1, handles.Settings.TimelineInterval);
        }

        [Fact]
        public void AnUnreadableViewsFileGivesThePresetViews()
        {
            Directory.CreateDirectory(m_PrefsFolder);
            // Text that the loader cannot parse is written where the views file lives.
            File.WriteAllText(Path.Combine(m_PrefsFolder, "DashboardViews.xml"), "not a dashboard");

            DashboardViewConstruct view = Assert.Single(m_Manager.FetchDashboardViews());

            // A file that cannot be read gives the one preset view with its four widgets, and no
            // exception.
            Assert.True(view.IsPresetView);
            Assert.Equal(4, view.DashboardViewItems.Count);
            // The counters open with the orientation the widgets start with.
            Assert.Equal(new[] { "Horizontal", "Horizontal", "Horizontal" },
                view.DashboardViewItems.Where(i => i.Settings != null).Select(i => i.Settings.LinearGaugeOrientation));
        }

        [Fact]
        public void EachServerSampleCarriesThisProcessCountersAndTheServerWorkflowCounts()
        {
            // Before login the metrics list is empty.
            Assert.Empty(m_Manager.FetchDashboardMetrics());
            LogIn();

            var samples = m_Manager.FetchDashboardMetrics();

            // One sample per server is expected, with the execution server first.
            Assert.Equal(new[] { MetricsSource.ExecutionServer, MetricsSource.ManagementServer }, samples.Select(s => s.MetricsSource));
            using (Process process = Process.GetCurrentProcess())
            {
                foreach (MetricsDataConstruct sample in samples)
                {
                    // The bounds are this process's own counters, within a factor of two. That
                    // only holds if the samples report the test process.
                    Assert.InRange(sample.ThreadCount, 1, process.Threads.Count * 2);
                    Assert.InRange(sample.WorkingSet, process.WorkingSet64 / 2, process.WorkingSet64 * 2);
                    Assert.InRange(sample.PrivateMemory, process.PrivateMemorySize64 / 2, process.PrivateMemorySize64 * 2);
                    Assert.InRange(sample.HandleCount, 1, process.HandleCount * 2);
                    Assert.InRange(sample.ProcessorPercentage, 0, 100);
                    // The seed: two agents connected, one workflow run, finished.
                    Assert.Equal(2, sample.ConnectedAgentsCount);
                    Assert.Equal(1, sample.LifetimeWorkflowInstanceCount);
                    Assert.Equal(1, sample.PeakWorkflowInstanceCount);
                    Assert.Equal(0, sample.WorkflowInstanceCount);
                    Assert.Equal(0, sample.QueuedWorkflowInstanceCount);
                }
            }
        }

        [Fact]
        public void ExecutionEventsComeOncePerCallerTypedAsTheCanvasRoutesThem()
        {
            LogIn();

            // The call with no arguments returns every event, not only the ones since the last
            // fetch.
            var events = m_Manager.FetchNewExecutionEvents();

            Assert.Equal(new[] { "Back up database", "Nightly backup", "Clean temp folder" }, events.Select(e => e.Name));
            Assert.Equal(new[] { ConstructType.Task, ConstructType.Workflow, ConstructType.Task }, events.Select(e => e.Type));
            Assert.Equal(new[] { false, false, true }, events.Select(e => e.ShowAsFailure));
            // The failed event's time falls within the last ten minutes.
            Assert.InRange(events[2].EventTime, DateTime.Now.AddMinutes(-10), DateTime.Now);
            Assert.Equal("Access is denied.", events[2].Message);
            // Fetching after the latest event's time gives nothing, so the lower bound is
            // exclusive.
            Assert.Empty(m_Manager.FetchNewExecutionEvents(events[2].EventTime));
            // A second dashboard window gets them all as well.
            Assert.Equal(events.Select(e => e.Name), m_Manager.FetchNewExecutionEvents().Select(e => e.Name));

            // A task run on the connected agent is a new event, ended now.
            m_Manager.RunTasksByIDsOnAgents(new List<string> { "{2C3D4E5F-0002-4B6C-9D0E-1F2A3B4C5D02}" }, new List<string> { "{5F607182-0005-4E9F-8A3B-4C5D6E7F8A01}" }, new List<string>());
            ExecutionEventItemGUIConstruct run = Assert.Single(m_Manager.FetchNewExecutionEvents(events[2].EventTime));
            Assert.Equal(ConstructType.Task, run.Type);
            Assert.Equal(WorkFlowItemExecutionStatus.Success, run.Status);
            Assert.InRange(run.EventTime, DateTime.Now.AddMinutes(-1), DateTime.Now);
            // Fetching after the new event's own time gives nothing.
            Assert.Empty(m_Manager.FetchNewExecutionEvents(run.EventTime));
        }
    }
}
