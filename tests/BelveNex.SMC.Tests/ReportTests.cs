/*
 * Covers the reporting side: requests for execution, audit, forecast and workflow data whose
 * replies come through OperationManager events on worker threads, the where clauses built by
 * ReportManager's non-public methods, ReportManager's tree and table builders, the chart totals,
 * and saved report preferences. The constructor connects and logs in as the administrator, so each
 * test runs in its own session with a fresh preferences folder. Collect handles the paged replies:
 * it subscribes by event name, sends the request, waits for the finished event, and then checks
 * the threads used and that Finished came only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Reports;
using Xunit;
using GuiR = BelveNex.Resources.SMC.GUI.R;
using R = BelveNex.Resources.SMC.R;

namespace BelveNex.SMC.Tests
{
    /// <summary>
    /// The reports' requests through the OperationManager with the stand-in behind it, the where
    /// clauses written by ReportManager, and the report logic under the views.
    /// </summary>
    public class ReportTests : IDisposable
    {
        private const string RepositoryRootID = "{B1114A8C-6429-49ca-85AA-B09711BBCAB6}";
        private const string WorkflowRootID = "{589D12C2-1282-4466-B7E3-FE547509AF31}";
        private const string AdministratorID = "{6AD627E8-373B-4104-81B7-9670A9D2F430}";
        private const string CleanTaskID = "{2C3D4E5F-0002-4B6C-9D0E-1F2A3B4C5D02}";
        private const string MaintenanceFolderID = "{0A1F3C52-7E44-4B1D-9E2A-5C6D7E8F9A02}";
        private const string WorkflowID = "{1B2C3D4E-0001-4A5B-8C9D-0E1F2A3B4C01}";
        private const string ConditionID = "{3D4E5F60-0003-4C7D-8E1F-2A3B4C5D6E01}";
        private const string BackupTaskID = "{2C3D4E5F-0002-4B6C-9D0E-1F2A3B4C5D01}";

        private readonly string m_PrefsFolder = Path.Combine(Path.GetTempPath(), "smc-tests-" + Guid.NewGuid().ToString("N"));
        private readonly OperationManager m_Manager;

        public ReportTests()
        {
            m_Manager = new OperationManager(m_PrefsFolder);
            Assert.True(m_Manager.Connect("localhost"));
            Assert.True(m_Manager.Login("Administrator", "admin", false));
        }

        public void Dispose()
        {
            if (Directory.Exists(m_PrefsFolder))
            {
                Directory.Delete(m_PrefsFolder, true);
            }
        }

        /// <summary>
        /// The seed's events lie where the stand-in placed them when it loaded: the latest a few
        /// minutes ago, the workflow's run a day and a half before it, the audit events two days.
        /// </summary>
        private static DateTime DaysAgo(double days)
        {
            // Ranges built from it are relative to the current UTC time, so they line up with the
            // seed whenever the test runs; DaysAgo(1.5) is 36 hours back.
            return DateTime.UtcNow.AddDays(-days);
        }

        /// <summary>
        /// The where clause ReportManager writes for the report.
        /// </summary>
        private static string Clause(string method, params object[] arguments)
        {
            // GetMethod finds the non-public instance method by name and throws if several
            // overloads share that name; the arguments go in order and must match its parameter
            // types.
            return (string)typeof(ReportManager).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new ReportManager(), arguments);
        }

        /// <summary>
        /// Sends the request and collects the pages its received event brings until its finished
        /// event, checking that every reply comes from a worker thread and Finished comes once.
        /// </summary>
        private List<List<T>> Collect<T>(string received, string finished, Action request, Action<List<T>> onPage = null)
        {
            List<List<T>> pages = new List<List<T>>();
            int finishedCount = 0;
            // The caller's thread ID is taken before the request so each handler can tell whether
            // it runs elsewhere; offCaller starts true, and a single reply on the caller's thread
            // turns it false for good.
            int caller = Environment.CurrentManagedThreadId;
            bool offCaller = true;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                EventHandler page = (sender, e) =>
                {
                    // The event args differ from report to report, so the page is read through
                    // their List property; the cast throws if T is not the list's element type.
                    List<T> list = (List<T>)e.GetType().GetProperty("List").GetValue(e);
                    pages.Add(list);
                    offCaller &= Environment.CurrentManagedThreadId != caller;
                    onPage?.Invoke(list);
                };
                EventHandler end = (sender, e) =>
                {
                    offCaller &= Environment.CurrentManagedThreadId != caller;
                    // The count is raised atomically because the handlers run on worker threads.
                    Interlocked.Increment(ref finishedCount);
                    done.Set();
                };
                // Each event is found by name, so it must exist on OperationManager with a
                // delegate type that accepts an EventHandler, or the subscription throws.
                typeof(OperationManager).GetEvent(received).AddEventHandler(m_Manager, page);
                typeof(OperationManager).GetEvent(finished).AddEventHandler(m_Manager, end);
                request();
                // Wait returns false after five seconds without a Finished, which fails the test
                // instead of hanging it.
                Assert.True(done.Wait(5000));
                // The pause lets a late page or a second Finished arrive while the handlers are
                // still attached, so the count check below can catch a duplicate.
                Thread.Sleep(50);
                typeof(OperationManager).GetEvent(received).RemoveEventHandler(m_Manager, page);
                typeof(OperationManager).GetEvent(finished).RemoveEventHandler(m_Manager, end);
            }
            Assert.Equal(1, finishedCount);
            Assert.True(offCaller);
            return pages;
        }

        private List<List<ExecutionEventConstruct>> RequestExecutions(string where, long pageSize, Action<List<ExecutionEventConstruct>> onPage = null)
        {
            return Collect("ReportsExecutionEventConstructsReceived", "ReportsExecutionEventConstructsFinished",
                () => m_Manager.ReportsGetExecutedConstructsEventsRequestMessage(where, pageSize), onPage);
        }

        [Fact]
        public void ExecutionEventsOfADateRangeComeInPagesOfTheSizeAskedThenOneFinished()
        {
            // An empty object list filters by date alone; the window from two days back to one day
            // back holds two events, and a page size of 1 delivers them as two pages of one.
            string where = Clause("GetExecutionsRequestWhereClause", new List<string>(), DaysAgo(2), DaysAgo(1));

            List<List<ExecutionEventConstruct>> pages = RequestExecutions(where, 1);

            Assert.Equal(new[] { 1, 1 }, pages.Select(p => p.Count));
            Assert.Equal(new[] { "{D7E8F90A-000D-46B7-8C1D-2E3F4A5B6C01}", "{D7E8F90A-000D-46B7-8C1D-2E3F4A5B6C02}" }, pages.SelectMany(p => p).Select(e => e.ID));
        }

        [Fact]
        public void AChartsClauseKeepsItsObjectsOnlyAndNoRowsStillFinishOnce()
        {
            // Two object IDs limit the result to those objects; the second clause carries an ID
            // with an apostrophe that matches no object.
            string chosen = Clause("GetExecutionsRequestWhereClause", new List<string> { BackupTaskID, WorkflowID }, DaysAgo(30), DateTime.UtcNow);
            string quoted = Clause("GetExecutionsRequestWhereClause", new List<string> { "it's" }, DaysAgo(30), DateTime.UtcNow);

            Assert.Equal(new[] { WorkflowID, BackupTaskID }, RequestExecutions(chosen, 50).Single().Select(e => e.ConstructID));
            // With no rows, no page is raised at all, yet Collect still sees exactly one Finished.
            Assert.Empty(RequestExecutions(quoted, 50));
        }

        [Fact]
        public void AStopEndsTheRequestWithOneFinishedAndLeavesTheNextWhole()
        {
            string where = Clause("GetExecutionsRequestWhereClause", new List<string>(), DaysAgo(30), DateTime.UtcNow);

            // The stop is called inside the first page's handler, on the worker thread, so that
            // page is the only one collected and the request still ends with a single Finished.
            List<List<ExecutionEventConstruct>> stopped = RequestExecutions(where, 1, page => m_Manager.StopReportRecordsFetch());

            Assert.Single(stopped);
            // Running the same thirty-day request again delivers all three events, one per page,
            // so the stop did not carry over.
            Assert.Equal(3, RequestExecutions(where, 1).Count);
        }

        [Fact]
        public void AuditEventsOfADateRangeComeInPagesThenOneFinished()
        {
            // Three days back to one day back takes in the two audit events; with a page size of
            // 50 they arrive as one page, in the order asserted.
            string where = Clause("GetAuditsRequestWhereClause", DaysAgo(3), DaysAgo(1));

            List<List<GeneralEventConstruct>> pages = Collect<GeneralEventConstruct>("ReportsGeneralEventConstructsReceived", "ReportsGeneralEventConstructsFinished",
                () => m_Manager.ReportsGetLogEventsRequestMessage(where, 50));

            Assert.Equal(new[] { "User Administrator logged in.", "Workflow Nightly backup modified." }, pages.Single().Select(e => e.EventText));
        }

        [Fact]
        public void TheAuditReportShowsTheLogInsAndChangesOfTheSession()
        {
            List<AutomationConstruct> cleanTask = new List<AutomationConstruct> { new AutomationObjectInfoConstruct { ID = CleanTaskID } };
            // The failed attempt happens inside the constructor's session, and that session still
            // carries the save, both removals, the restore and the final delete that follow.
            Assert.False(m_Manager.Login("Administrator", "wrong", false));
            // Sending the fetched task without any edit still saves it and writes an audit event.
            m_Manager.FetchConstruct(ConstructType.Task, CleanTaskID);
            m_Manager.SendCurrentConstructsChanges();
            m_Manager.RemoveConstructs(cleanTask);
            m_Manager.RestoreSnapshot(RecycledTask());
            m_Manager.RemoveConstructs(cleanTask);
            // RecycledTask reads the bin again here, after the second removal, so the delete
            // targets the entry that removal made.
            m_Manager.DeleteSnapshots(new List<string> { RecycledTask().ID });

            // A window of one minute either side of now keeps out the seeded audit events, leaving
            // this session's seven; they are sorted because only the set is checked.
            string where = Clause("GetAuditsRequestWhereClause", DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));
            List<GeneralEventConstruct> events = Collect<GeneralEventConstruct>("ReportsGeneralEventConstructsReceived", "ReportsGeneralEventConstructsFinished",
                () => m_Manager.ReportsGetLogEventsRequestMessage(where, 50)).SelectMany(p => p).ToList();

            Assert.Equal(new[] { "Clean temp folder deleted for good.", "Clean temp folder moved to the recycle bin.", "Clean temp folder moved to the recycle bin.", "Clean temp folder restored from the recycle bin.",
                "Clean temp folder saved.", "User Administrator failed to log in.", "User Administrator logged in." }, events.Select(e => e.EventText).OrderBy(t => t));
            Assert.Equal(StatusType.Failure, events.Single(e => e.EventText.Contains("failed")).StatusType);
            Assert.All(events, e => Assert.Equal(AdministratorID, e.UserID));
            // Five events name the clean task: the save, both moves to the bin, the restore and
            // the delete; the two login events do not.
            Assert.Equal(5, events.Count(e => e.PrimaryConstructID == CleanTaskID));
        }

        /// <summary>
        /// The one task in the recycle bin.
        /// </summary>
        private SnapshotInfoConstruct RecycledTask()
        {
            SnapshotInfoConstruct entry = null;
            // Single throws inside the handler if the bin holds anything but one entry, which
            // leaves entry null so the wait below fails.
            EventHandler handler = (sender, e) => entry = ((SnapshotInfosEventArgs)e).List.Single();
            m_Manager.SnapshotsInfoReceived += handler;
            m_Manager.RequestRecycleBinContent(ConstructType.Task);
            // The reply comes on a worker thread, so the test polls for up to five seconds for the
            // handler to set entry.
            Assert.True(SpinWait.SpinUntil(() => entry != null, 5000));
            m_Manager.SnapshotsInfoReceived -= handler;
            return entry;
        }

        [Fact]
        public void TheForecastAnswersWithTheObjectsRunsInThePeriod()
        {
            // The forecast answers through the same execution events as the executions report, as
            // one page holding one event for the workflow.
            List<List<ExecutionEventConstruct>> pages = Collect<ExecutionEventConstruct>("ReportsExecutionEventConstructsReceived", "ReportsExecutionEventConstructsFinished",
                () => m_Manager.ReportsGetScheduleForecastEventsRequestMessage(new List<string> { WorkflowID }, DaysAgo(30), DateTime.UtcNow));

            Assert.Equal(WorkflowID, pages.Single().Single().ConstructID);
        }

        [Fact]
        public void TheWorkflowTriggersRequestAnswersOncePerWorkflowWithItsConditions()
        {
            List<WorkFlowConstruct> replies = new List<WorkFlowConstruct>();
            EventHandler handler = (sender, e) =>
            {
                // Replies can arrive on worker threads, so the list is locked while it grows.
                lock (replies)
                {
                    replies.Add(((WorkflowQueryEventArgs)e).WorkFlowConstruct);
                }
            };
            m_Manager.ReportsWorkflowConstructsReceived += handler;
            // Asking for the same workflow ID twice gets two replies, so the request is not
            // reduced to distinct IDs.
            m_Manager.ReportsWorkflowTriggersRequestMessage(new List<string> { WorkflowID, WorkflowID });
            Assert.True(SpinWait.SpinUntil(() => replies.Count >= 2, 5000));
            // Once two replies are in, the short sleep gives any third reply time to arrive, so
            // the check for exactly two also rules out an extra one.
            Thread.Sleep(50);
            m_Manager.ReportsWorkflowConstructsReceived -= handler;

            Assert.Equal(2, replies.Count);
            // The workflow's single trigger is a schedule trigger whose ConstructID is the seeded
            // condition.
            WorkFlowTriggerConstruct trigger = replies[0].Triggers.Single();
            Assert.Equal(ConditionID, trigger.ConstructID);
            Assert.Equal(TriggerType.Schedule, trigger.TriggerType);
        }

        /// <summary>
        /// The report trees, the distribution page's among them, make their roots without a
        /// ParentID and put each node under the one its ParentID names: a ParentID that starts as
        /// null throws there. The workflow tree offers its workflows, never their items.
        /// </summary>
        [Fact]
        public void TheReportTreesPlaceEachNodeByItsParentAndTheWorkflowTreeOffersWorkflowsOnly()
        {
            ReportManager reports = new ReportManager { OperationManager = m_Manager };
            reports.GetNewRepositoryTreeData();
            // The workflow root is added by hand so nodes directly under it find a parent in byID;
            // ToDictionary would throw if the repository content already held that ID.
            List<AutomationObjectInfoConstruct> nodes = new List<AutomationObjectInfoConstruct> { new AutomationObjectInfoConstruct { ID = WorkflowRootID, AutomationObjectType = ConstructType.Folder } };
            nodes.AddRange(Field<List<AutomationObjectInfoConstruct>>(reports, "m_RepositoryContent"));
            Dictionary<string, AutomationObjectInfoConstruct> byID = nodes.ToDictionary(n => n.ID);

            Assert.Contains(WorkflowID, nodes.Where(n => byID.ContainsKey(n.ParentID)).Select(n => n.ID));
            // Only non-folder nodes that the ancestry lookup places under the workflow root are
            // offered, and that turns out to be the workflow alone.
            List<string> offered = nodes.Where(n => n.AutomationObjectType != ConstructType.Folder
                && reports.IsInDescendantLookUp(Field<Dictionary<string, string>>(reports, "m_AncestoryDictionary"), WorkflowRootID, n.ID)).Select(n => n.ID).ToList();
            Assert.Equal(new[] { WorkflowID }, offered);
        }

        private static T Field<T>(ReportManager reports, string name)
        {
            // GetField returns null for an unknown name, and calling GetValue on that null then
            // throws.
            return (T)typeof(ReportManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(reports);
        }

        [Fact]
        public void TheRepositoryReportListsTheObjectsUnderTheChosenNode()
        {
            ReportManager reports = new ReportManager { OperationManager = m_Manager };
            reports.GetNewRepositoryTreeData();

            // From the repository root every seeded object is listed; names are sorted for the
            // comparison, and CreatedBy holds a display name.
            List<TabularRepositoryContentConstruct> all = reports.GetTabularRepositoryContent(RepositoryRootID);
            Assert.Equal(new[] { "Back up database", "Clean temp folder", "Every night at 2", "Nightly backup", "Rotate logs" }, all.Select(r => r.Name).OrderBy(n => n));
            Assert.Equal("John Smith", all.Single(r => r.Name == "Clean temp folder").CreatedBy);
            // From the maintenance folder, only the one task inside it is listed.
            Assert.Equal(new[] { "Back up database" }, reports.GetTabularRepositoryContent(MaintenanceFolderID).Select(r => r.Name));
        }

        [Fact]
        public void TheAgentTableMarksConnectionsAndGroupsAsTheDrillDownReadsThem()
        {
            List<TabularAgentReportsConstruct> rows = new ReportManager { OperationManager = m_Manager }.GetTabularAgentReportsContent();

            // Status and type are compared with resource strings, so the check follows whatever
            // culture the resources load.
            Assert.Equal(GuiR.CodeCommonStatusConnected, rows.Single(r => r.Name == "BUILD01").Status);
            Assert.Equal(GuiR.CodeCommonStatusOffline, rows.Single(r => r.Name == "WEB01").Status);
            Assert.Equal(R.ConstructTypeAgentGroup, rows.Single(r => r.Name == "Servers").Type);
        }

        [Fact]
        public void TheUserTableListsEveryUserWithItsCreator()
        {
            List<TabularUserReportsConstruct> rows = new ReportManager { OperationManager = m_Manager }.GetTabularUserReportsContent();

            Assert.Equal(new[] { "Administrator", "John Smith", "Mary Lee" }, rows.Select(r => r.Name).OrderBy(n => n));
            Assert.Equal("Administrator", rows.Single(r => r.Name == "Mary Lee").CreatedBy);
        }

        [Fact]
        public void ChartTotalsCountEachResultAndTimeTheRunsAcrossPages()
        {
            Dictionary<string, ChartViewExecutionsConstruct> totals = new Dictionary<string, ChartViewExecutionsConstruct>();
            Dictionary<string, ExecutionDuration> durations = new Dictionary<string, ExecutionDuration>();
            // run builds one table row: id "a" becomes Alpha and any other id becomes Beta, each
            // under the Tasks\ path and lasting the given number of seconds.
            Func<string, ConstructRunResultType, int, TabularExecutionEventsConstruct> run = (id, result, seconds) => new TabularExecutionEventsConstruct(
                new ExecutionEventConstruct { ID = Guid.NewGuid().ToString(), ConstructID = id, ResultCode = result, StartDateTime = DaysAgo(1), EndDateTime = DaysAgo(1).AddSeconds(seconds) },
                id == "a" ? "Alpha" : "Beta", "Task", @"Tasks\", "BUILD01", "Administrator");

            // The first page's result is enumerated and thrown away; the totals and durations
            // dictionaries carry it into the second call.
            ChartExecutions.Add(new[] { run("a", ConstructRunResultType.Success, 10), run("b", ConstructRunResultType.TimedOut, 1) }, totals, durations).ToList();
            List<ChartViewExecutionsConstruct> chart = ChartExecutions.Add(new[] { run("a", ConstructRunResultType.Exception, 4), run("a", ConstructRunResultType.Failure, 2) }, totals, durations).ToList();

            // The second call returns both objects, not only those on its own page, each named as
            // path plus name.
            Assert.Equal(new[] { @"Tasks\Alpha", @"Tasks\Beta" }, chart.Select(c => c.Name));
            ChartViewExecutionsConstruct alpha = chart[0];
            // Alpha's Exception run counts as a failure beside its Failure run: one success and
            // two failures make three runs.
            Assert.Equal(new[] { 1, 2, 0, 0, 0, 3 }, new[] { alpha.Success, alpha.Failure, alpha.Stopped, alpha.Aborted, alpha.TimedOut, alpha.Count });
            // Durations of 10, 4 and 2 seconds give a minimum of 2, a maximum of 10 and an average
            // of 16 / 3, held to three decimals as 5.333.
            Assert.Equal(new[] { 2.0, 10.0, 5.333 }, new[] { alpha.Minimum, alpha.Maximum, alpha.Average });
            // Beta's TimedOut run from the first page is still counted.
            Assert.Equal(1, chart[1].TimedOut);
        }

        [Fact]
        public void ReportLayoutsAndChartSettingsAreKeptAcrossStarts()
        {
            m_Manager.SMCReportingPrefs.AuditEventsReportLayout = new byte[] { 1, 2, 3 };
            m_Manager.SMCReportingPrefs.ChartPreferences.Add(new SMCChartPrefsConstruct { ChartType = (int)ReportTypes.TaskExecutionsResultChart, ChartModel = 2, LabelPosition = -1 });
            m_Manager.SaveDesktopUserPrefs();

            // A second manager on the same folder reads back what SaveDesktopUserPrefs wrote.
            SMCReportingPrefsConstruct kept = new OperationManager(m_PrefsFolder).SMCReportingPrefs;

            Assert.Equal(new byte[] { 1, 2, 3 }, kept.AuditEventsReportLayout);
            Assert.Equal(new[] { 2, -1 }, kept.ChartPreferences.Select(c => new[] { c.ChartModel, c.LabelPosition }).Single());
        }
    }
}
