/*
 * Tests how workflow, task, workflow item and process data travel through an OperationManager
 * logged in to localhost. It covers properties fetched with inheritance from the defaults object
 * and saved back, object reports returned as ArrayLists read by position, and the external task
 * editor and workflow designer started as programs. Property tests follow a fixed order: set
 * CurrentConstructInfo or clear CurrentConstruct, fetch, change the construct, then Apply accepts
 * and sends it. The editor tests write small shell scripts into the test folder and poll for up to
 * twenty seconds for the effect the script leaves. Dispose deletes the folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI;
using Xunit;

namespace BelveNex.SMC.Tests
{
    /// <summary>
    /// The workflow, task, workflow item and process pages' work through the OperationManager and
    /// the server stand-in: properties as the inheritable pages fetch and save them, the object
    /// reports the details pages read, a process's edit and a task's edit in the task editor.
    /// </summary>
    public class WorkflowTaskTests : IDisposable
    {
        /// <summary>
        /// DefaultsID is the object whose properties an object inherits when it has none of its
        /// own. The other IDs name objects the server already holds.
        /// </summary>
        private const string DefaultsID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";
        private const string WorkflowID = "{1B2C3D4E-0001-4A5B-8C9D-0E1F2A3B4C01}";
        private const string BackupItemID = "{1B2C3D4E-0001-4A5B-8C9D-0E1F2A3B4C11}";
        private const string BackupTaskID = "{2C3D4E5F-0002-4B6C-9D0E-1F2A3B4C5D01}";
        private const string CleanTaskID = "{2C3D4E5F-0002-4B6C-9D0E-1F2A3B4C5D02}";
        private const string ProcessID = "{4E5F6071-0004-4D8E-9F2A-3B4C5D6E7F01}";

        /// <summary>
        /// The folder is unique for each test instance and holds both the preferences and the
        /// scripts the editor tests write.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "smc-tests-" + Guid.NewGuid().ToString("N"));
        private readonly OperationManager m_Manager;

        public WorkflowTaskTests()
        {
            m_Manager = new OperationManager(m_Folder);
            Assert.True(m_Manager.Connect("localhost"));
            Assert.True(m_Manager.Login("Administrator", "admin", false));
        }

        public void Dispose()
        {
            if (Directory.Exists(m_Folder))
            {
                Directory.Delete(m_Folder, true);
            }
        }

        private AutomationObjectInfoConstruct Info(string id)
        {
            // Single fails the test unless the tree has exactly one object with this ID.
            return m_Manager.TreeContents.Single(c => c.ID == id);
        }

        private static List<string> Names(object list)
        {
            // Report parts are cast to List<AutomationObjectInfoConstruct>, so a part of any other
            // type throws, and a null part throws when projected.
            return ((List<AutomationObjectInfoConstruct>)list).Select(i => i.Name).ToList();
        }

        /// <summary>
        /// What an inheritable page's UnbindData does before Apply: the flag as shown, and a
        /// construct still owned by the defaults becomes the object's own.
        /// </summary>
        private void Apply(AutomationConstruct properties, string ownerID)
        {
            // A construct whose parent is still the defaults gets a fresh ID and the owning object
            // as its parent. What is sent is then the object's own copy, not the defaults' record.
            if (properties.ParentID == DefaultsID)
            {
                properties.ID = Guid.NewGuid().ToString();
                properties.ParentID = ownerID;
            }
            // The change is accepted first and then sent, the same order the pages follow.
            m_Manager.AcceptChangesToCurrentConstruct();
            m_Manager.SendCurrentConstructsChanges();
        }

        private TaskPropertiesConstruct FetchTask(string taskID, TaskPropertiesConstruct prototype)
        {
            // CurrentConstruct is cleared first so the cast reads only what this fetch set; if the
            // fetch sets nothing, the result is null.
            m_Manager.CurrentConstruct = null;
            // The empty strings leave the workflow and item IDs unset. As the inherit step shows,
            // a given prototype's cleared flags make those groups come from the defaults.
            m_Manager.FetchConstructProperties(ConstructType.Task_Properties, DefaultsID, string.Empty, string.Empty, taskID, prototype);
            return (TaskPropertiesConstruct)m_Manager.CurrentConstruct;
        }

        private WorkflowItemPropertiesConstruct FetchItem(string workflowID, string itemID)
        {
            m_Manager.CurrentConstruct = null;
            // Unlike FetchTask, this passes a workflow ID, so the item inherits from the workflow
            // before the defaults. An empty workflow ID falls straight through to the defaults.
            m_Manager.FetchConstructProperties(ConstructType.WorkflowItemPropertiesConstruct, DefaultsID, workflowID, string.Empty, string.Empty, itemID, null);
            return (WorkflowItemPropertiesConstruct)m_Manager.CurrentConstruct;
        }

        [Fact]
        public void ATaskPrioritySavedAsItsOwnThenSetBackToInheritedReadsTheDefaultsAgain()
        {
            m_Manager.CurrentConstructInfo = Info(CleanTaskID);
            // Before any change the task inherits: priority is not specified, the parent is the
            // defaults, and MaxTaskInstances is the defaults' value of 5.
            TaskPropertiesConstruct inherited = FetchTask(CleanTaskID, null);
            Assert.False(inherited.PriorityPropertiesSpecified);
            Assert.Equal(5, inherited.MaxTaskInstances);
            Assert.Equal(DefaultsID, inherited.ParentID);

            // Override, then Apply.
            inherited.PriorityPropertiesSpecified = true;
            inherited.MaxTaskInstances = 2;
            // The parent was DefaultsID, so Apply gives the construct a new ID and sets
            // CleanTaskID as its parent before sending it.
            Apply(inherited, CleanTaskID);
            TaskPropertiesConstruct own = FetchTask(CleanTaskID, null);
            Assert.True(own.PriorityPropertiesSpecified);
            Assert.Equal(2, own.MaxTaskInstances);
            Assert.Equal(CleanTaskID, own.ParentID);

            // Inherit: the page refetches with itself as the prototype, then Apply.
            own.PriorityPropertiesSpecified = false;
            // Passing own as the prototype, with its flag cleared, brings back the defaults'
            // values: MaxTaskInstances goes from 2 back to 5.
            TaskPropertiesConstruct shown = FetchTask(CleanTaskID, own);
            Assert.Equal(5, shown.MaxTaskInstances);
            Apply(shown, CleanTaskID);

            TaskPropertiesConstruct again = FetchTask(CleanTaskID, null);
            Assert.False(again.PriorityPropertiesSpecified);
            Assert.Equal(5, again.MaxTaskInstances);
            // The inheritance path names where the priority values came from, here the defaults
            // object.
            Assert.Equal(DefaultsID, again.PriorityPropertiesInheritancePath);
        }

        [Fact]
        public void AWorkflowAndATaskThatInheritReadAPriorityAndASpeedTheirPagesOffer()
        {
            // The workflow's Priority page offers Always, Total and PerWorkflow; the task's
            // Execution page's slider runs from 0 to 10.
            m_Manager.FetchConstructProperties(ConstructType.Workflow, DefaultsID, WorkflowID, string.Empty, string.Empty, null);
            CountLimitationType concurrency = ((WorkflowPropertiesConstruct)m_Manager.CurrentConstruct).ConcurrencyType;
            // These asserts check only that the values fall in the range the pages can show, not
            // which value it is.
            Assert.Contains(concurrency, new[] { CountLimitationType.Always, CountLimitationType.Total, CountLimitationType.PerWorkflow });
            Assert.InRange(FetchTask(CleanTaskID, null).TaskExecutionSpeed, 0, 10);
        }

        [Fact]
        public void AWorkflowItemInheritsTheTimeoutSavedUnderItsWorkflow()
        {
            // The workflow's own list opens the item pages with the workflow as both IDs.
            m_Manager.CurrentConstructInfo = Info(WorkflowID);
            // A timeout saved here sits at workflow level, between the defaults and each item.
            WorkflowItemPropertiesConstruct workflows = FetchItem(WorkflowID, WorkflowID);
            workflows.TimeoutPropertiesSpecified = true;
            workflows.TimeoutEnabled = true;
            // Five hours: the item below must read both the number and the unit back, not the
            // defaults' timeout of 30.
            workflows.Timeout = 5;
            workflows.TimeoutUnit = TimeMeasure.Hours;
            Apply(workflows, WorkflowID);

            WorkflowItemPropertiesConstruct item = FetchItem(WorkflowID, BackupItemID);
            Assert.False(item.TimeoutPropertiesSpecified);
            Assert.Equal(5, item.Timeout);
            Assert.Equal(TimeMeasure.Hours, item.TimeoutUnit);
            // The timeout came from the workflow, while the on-error settings, never set on the
            // workflow, still come from the defaults, so each group inherits on its own.
            Assert.Equal(WorkflowID, item.TimeoutPropertiesInheritancePath);
            Assert.Equal(DefaultsID, item.OnErrorPropertiesInheritancePath);

            // Without its workflow the item reads the defaults.
            Assert.Equal(30, FetchItem(string.Empty, BackupItemID).Timeout);
        }

        [Fact]
        public void AProcessEditedAndSentIsWhatTheNextFetchReturns()
        {
            // Passing the tree entry to FetchConstruct loads the process into CurrentConstruct.
            m_Manager.FetchConstruct(Info(ProcessID));
            ProcessConstruct process = (ProcessConstruct)m_Manager.CurrentConstruct;
            process.CommandLine = "logrotate.exe /all /compress";
            process.WorkingDirectory = "D:\\Logs";
            process.RunProcessAs = RunProcessAs.RunAsLoggedOnUser;
            m_Manager.AcceptChangesToCurrentConstruct();
            m_Manager.SendCurrentConstructsChanges();

            // Clearing CurrentConstruct means the next cast can only see what the fetch returned,
            // not the edited object still held.
            m_Manager.CurrentConstruct = null;
            m_Manager.FetchConstruct(Info(ProcessID));
            ProcessConstruct fetched = (ProcessConstruct)m_Manager.CurrentConstruct;
            Assert.Equal("logrotate.exe /all /compress", fetched.CommandLine);
            Assert.Equal("D:\\Logs", fetched.WorkingDirectory);
            Assert.Equal(RunProcessAs.RunAsLoggedOnUser, fetched.RunProcessAs);
        }

        [Fact]
        public void GetTaskReportListsTheWorkflowsThatUseTheTaskAndItsLastRun()
        {
            // Task report positions: 2 is the last run event, 3 an object info, 4 the workflows
            // using the task, 5 the agents and 6 the agent groups.
            ArrayList report = m_Manager.GetTaskReport(BackupTaskID);
            Assert.Equal(ConstructRunResultType.Success, ((ExecutionEventConstruct)report[2]).ResultCode);
            Assert.Equal("BUILD01", ((AutomationObjectInfoConstruct)report[3]).Name);
            Assert.Equal(new[] { "Nightly backup" }, Names(report[4]));
            Assert.Equal(new[] { "Servers" }, Names(report[5]));
            Assert.Empty(Names(report[6]));

            // A task no workflow uses still reports an object at index 3, but its workflow list is
            // empty.
            ArrayList unused = m_Manager.GetTaskReport(CleanTaskID);
            Assert.Equal("WEB01", ((AutomationObjectInfoConstruct)unused[3]).Name);
            Assert.Empty(Names(unused[4]));
        }

        [Fact]
        public void GetWorkflowAndProcessReportsGiveTheLastRunTheItemsAndTheAgents()
        {
            ArrayList workflow = m_Manager.GetWorkflowReport(WorkflowID);
            // The last run is identified by its event ID.
            Assert.Equal("{D7E8F90A-000D-46B7-8C1D-2E3F4A5B6C01}", ((ExecutionEventConstruct)workflow[2]).ID);
            // The item names are sorted here because the report's own order is not asserted.
            Assert.Equal(new[] { "Back up database", "Rotate logs" }, Names(workflow[3]).OrderBy(n => n));
            // The workflow item sits in the tree under its workflow, with the type WorkflowItem.
            Assert.Contains(m_Manager.TreeContents, c => c.ID == BackupItemID && c.Type == ConstructType.WorkflowItem && c.ParentID == WorkflowID);

            // A process never run: no run, no agent; [5] agents come before [6] agent groups.
            ArrayList process = m_Manager.GetProcessReport(ProcessID);
            // The run and the object at index 3 are null entries rather than absent ones, so the
            // later indexes keep their positions.
            Assert.Null(process[2]);
            Assert.Null(process[3]);
            Assert.Equal(new[] { "Nightly backup" }, Names(process[4]));
            Assert.Equal(new[] { "PROC01" }, Names(process[5]));
            Assert.Empty(Names(process[6]));
        }

        [Fact]
        public void ATasksStepsChangedInTheTaskEditorAreSentWhenItEnds()
        {
            // A task editor that adds a step to the file it is given.
            string editor = Path.Combine(m_Folder, "editor.sh");
            // This creates the folder if no earlier step did, and does nothing if it already
            // exists.
            Directory.CreateDirectory(m_Folder);
            // The script appends a fixed element to the file passed as its first argument. The
            // steps sent back must therefore equal the old steps with that text on the end.
            File.WriteAllText(editor, "#!/bin/sh\nprintf '<AMSHOWDIALOG />' >> \"$1\"\n");
            if (!OperatingSystem.IsWindows())
            {
                // The execute bit lets the script be started directly as a program.
                File.SetUnixFileMode(editor, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            }
            m_Manager.TaskEditorPath = editor;
            m_Manager.FetchConstruct(Info(BackupTaskID));
            // These are the steps as stored before the edit, kept for comparison afterwards.
            string steps = ((TaskConstruct)m_Manager.CurrentConstruct).AML;

            // The steps are sent only when the editor ends, so the test polls instead of reading
            // the result at once.
            m_Manager.OpenTaskBuilder(BackupTaskID);

            Stopwatch waited = Stopwatch.StartNew();
            string sent;
            do
            {
                // Every 50 ms the task is fetched again until its steps change or 20 seconds pass.
                // A timeout leaves sent equal to steps, and the assertion then fails.
                Thread.Sleep(50);
                m_Manager.FetchConstruct(Info(BackupTaskID));
                sent = ((TaskConstruct)m_Manager.CurrentConstruct).AML;
            }
            while (sent == steps && waited.Elapsed < TimeSpan.FromSeconds(20));
            Assert.Equal(steps + "<AMSHOWDIALOG />", sent);
        }

        [Fact]
        public void AWorkflowsEditStartsTheWorkflowDesignerOnIt()
        {
            // A workflow designer that records its arguments, one a line.
            string designer = Path.Combine(m_Folder, "designer.sh");
            string recorded = Path.Combine(m_Folder, "arguments.txt");
            Directory.CreateDirectory(m_Folder);
            // The arguments go to a .part file that is then renamed, so the final name appears
            // only once the file is complete and the poll never reads half of it.
            File.WriteAllText(designer, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"" + recorded + ".part\" && mv \"" + recorded + ".part\" \"" + recorded + "\"\n");
            if (!OperatingSystem.IsWindows())
            {
                File.SetUnixFileMode(designer, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            }
            m_Manager.WorkflowDesignerPath = designer;
            AutomationObjectInfoConstruct workflow = Info(WorkflowID);

            // Editing a workflow starts the designer with this workflow.
            m_Manager.EditConstruct(workflow);

            Stopwatch waited = Stopwatch.StartNew();
            while (!File.Exists(recorded) && waited.Elapsed < TimeSpan.FromSeconds(20))
            {
                Thread.Sleep(50);
            }
            // The designer gets three arguments, one per line: the workflow ID, its name and the
            // connected host, each after a slash-prefixed key.
            Assert.Equal(new[] { "/workflow:" + WorkflowID, "/name:" + workflow.Name, "/host:localhost" }, File.ReadAllLines(recorded));
        }
    }
}
