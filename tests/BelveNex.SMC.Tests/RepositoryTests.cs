/*
 * Tests the removal path and the pages shared by every kind of object: item permissions, exclusion
 * periods, revisions and their difference reports, the recycle bin and restore conflicts. The
 * constructor connects and logs in as the administrator, so each test runs in its own session.
 * Info, Fetch and SaveNotes read and change the tree synchronously; the replies that come later go
 * through Await, which subscribes to the reply event, sends the request, waits up to five seconds
 * for the first reply and unsubscribes. Revisions and RecycleBin both listen on
 * SnapshotsInfoReceived, so only one such request is waited on at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI;
using BelveNex.SMC.GUI.Utilities;
using Xunit;

namespace BelveNex.SMC.Tests
{
    /// <summary>
    /// The pages every object shares (security, exclusions, versions), removal and the recycle bin,
    /// through the OperationManager with the server stand-in behind it. Revision and recycle bin
    /// replies come from a worker thread, so each is waited for.
    /// </summary>
    public class RepositoryTests : IDisposable
    {
        private const string DefaultsID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";
        private const string AdministratorID = "{6AD627E8-373B-4104-81B7-9670A9D2F430}";
        private const string JohnSmithID = "{718293A4-0007-40B1-8C5D-6E7F8A9B0C01}";
        private const string TasksRootID = "{E893A7FD-2758-4315-9181-93F8728332E5}";
        private const string MaintenanceFolderID = "{0A1F3C52-7E44-4B1D-9E2A-5C6D7E8F9A02}";
        private const string BackupTaskID = "{2C3D4E5F-0002-4B6C-9D0E-1F2A3B4C5D01}";
        private const string CleanTaskID = "{2C3D4E5F-0002-4B6C-9D0E-1F2A3B4C5D02}";
        private const string GlobalTaskExclusionID = "{E0C1D2E3-0011-4A5B-8C9D-0E1F2A3B4C01}";

        private readonly string m_PrefsFolder = Path.Combine(Path.GetTempPath(), "smc-tests-" + Guid.NewGuid().ToString("N"));
        private readonly OperationManager m_Manager;

        public RepositoryTests()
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

        [Fact]
        public void PermissionsSetOnAnObjectAreReadBackAndARemovedEntryIsGone()
        {
            // SecurityUC passes its lists unassigned on the first bind.
            List<ItemPermissionsConstruct> permissions = null;
            BindingList<UserConstruct> users = null;
            List<UserGroupConstruct> groups = null;
            // With the lists passed in as null, the call fills all three through ref: no entries
            // of the item's own, plus the users and groups that can be chosen.
            m_Manager.GetPermissionsForItem(BackupTaskID, ref permissions, ref users, ref groups);
            Assert.Empty(permissions);
            Assert.Contains(users, u => u.ID == JohnSmithID);
            Assert.Contains(groups, g => g.Name == "Operators");

            // GroupID takes a user's ID here, so an entry can name a single user; ActionType.Add
            // marks it as new for SetPermissionsForItem.
            permissions.Add(new ItemPermissionsConstruct { ConstructID = BackupTaskID, GroupID = JohnSmithID, View = true, Run = true, ConstructAction = ActionType.Add });
            m_Manager.SetPermissionsForItem(permissions);
            // Reading again replaces the edited lists through ref, so the check sees the stored
            // entry.
            m_Manager.GetPermissionsForItem(BackupTaskID, ref permissions, ref users, ref groups);
            ItemPermissionsConstruct read = Assert.Single(permissions);
            Assert.True(read.View && read.Run && !read.Modify && !read.Delete);
            // The item's own entry now decides for him, where his group's rights on the folder did.
            m_Manager.Login("jsmith", "Operator#1", false);
            Assert.False(m_Manager.ValidateItemOperation(BackupTaskID, ItemPermissionType.Modify));

            // Marking the stored entry Remove and sending the list deletes it; afterwards the user
            // may Modify again.
            read.ConstructAction = ActionType.Remove;
            m_Manager.SetPermissionsForItem(permissions);
            m_Manager.GetPermissionsForItem(BackupTaskID, ref permissions, ref users, ref groups);
            Assert.Empty(permissions);
            Assert.True(m_Manager.ValidateItemOperation(BackupTaskID, ItemPermissionType.Modify));
        }

        [Fact]
        public void AnExclusionAddedIsOwnAndAnInheritedOneSwitchedOffComesBackOn()
        {
            // Weeks = { ... } adds to the collection the object already holds instead of assigning
            // a new one.
            ExclusionPeriod own = new ExclusionPeriod { ConstructID = CleanTaskID, SourceType = ConstructType.Task, ScheduleType = ScheduleType.Weekly, Weeks = { "Monday" } };
            m_Manager.ModifyItemExclusions(new List<ExclusionPeriod> { own }, ActionType.Add);
            // Adding assigns the new period's ID on the very object passed in.
            Assert.False(string.IsNullOrEmpty(own.ID));

            List<ExclusionPeriod> listed = m_Manager.GetItemExclusions(null, CleanTaskID, ConstructType.Task);
            // The item's list holds the inherited global period beside its own; both sides are
            // sorted because only the set is checked.
            Assert.Equal(new[] { GlobalTaskExclusionID, own.ID }.OrderBy(id => id), listed.Select(e => e.ID).OrderBy(id => id));

            // What ExculsionsUC's move does: a marker of the item switches the inherited one off.
            ExclusionPeriod marker = new ExclusionPeriod { ConstructID = CleanTaskID, SourceType = ConstructType.Task, RemoveID = GlobalTaskExclusionID };
            m_Manager.ModifyItemExclusions(new List<ExclusionPeriod> { marker }, ActionType.Add);
            Assert.Contains(m_Manager.GetItemExclusions(null, CleanTaskID, ConstructType.Task), e => e.RemoveID == GlobalTaskExclusionID);

            // Removing the marker brings the inherited period back and leaves no marker behind.
            m_Manager.ModifyItemExclusions(new List<ExclusionPeriod> { marker }, ActionType.Remove);
            listed = m_Manager.GetItemExclusions(null, CleanTaskID, ConstructType.Task);
            Assert.DoesNotContain(listed, e => !string.IsNullOrEmpty(e.RemoveID));
            Assert.Contains(listed, e => e.ID == GlobalTaskExclusionID);

            // Neither another task, nor another kind, nor the defaults' own list sees the item's own.
            Assert.Equal(GlobalTaskExclusionID, Assert.Single(m_Manager.GetItemExclusions(null, BackupTaskID, ConstructType.Task)).ID);
            Assert.Empty(m_Manager.GetItemExclusions(null, CleanTaskID, ConstructType.Workflow));
            // Empty strings for both leading arguments ask for the defaults' list, which holds
            // only the global period.
            Assert.Equal(GlobalTaskExclusionID, Assert.Single(m_Manager.GetItemExclusions(string.Empty, string.Empty, ConstructType.Task)).ID);
        }

        [Fact]
        public void AnExclusionOnExpressionsIsKeptAndListedAsTyped()
        {
            // The day and the times are expressions kept as typed, not parsed into values.
            ExclusionPeriod period = new ExclusionPeriod { ConstructID = CleanTaskID, SourceType = ConstructType.Task, ScheduleType = ScheduleType.Specific,
                Day = "%DateSerial(2024,12,24)%", StartTime = "%TimeSerial(12,0,0)%", EndTime = "%TimeSerial(18,0,0)%" };
            m_Manager.ModifyItemExclusions(new List<ExclusionPeriod> { period }, ActionType.Add);

            ExclusionPeriod listed = m_Manager.GetItemExclusions(null, CleanTaskID, ConstructType.Task).Single(e => e.ID == period.ID);
            Assert.Equal("On %DateSerial(2024,12,24)% from %TimeSerial(12,0,0)% to %TimeSerial(18,0,0)%", Utility.GenerateDescriptionExcludeScheduleText(listed));
        }

        [Fact]
        public void TwoSavesGiveTwoVersionsAndRestoringTheFirstBringsItsValuesBack()
        {
            // The seed gives the task one revision and each save adds one, so two saves make
            // versions 1 to 3, and version 2 holds the first save.
            SaveNotes(CleanTaskID, "First");
            SaveNotes(CleanTaskID, "Second");

            List<SnapshotInfoConstruct> revisions = Revisions(CleanTaskID);
            Assert.Equal(new[] { 1, 2, 3 }, revisions.Select(r => r.Version).OrderBy(v => v));
            SnapshotInfoConstruct first = revisions.Single(r => r.Version == 2);
            Assert.Equal(AdministratorID, first.ArchivedBy);

            // The snapshot holds package XML, from which PackageConstruct1100 rebuilds the task.
            SnapshotConstruct snapshot = Snapshot(first.ID);
            PackageConstruct1100 package = new PackageConstruct1100();
            package.DeserializeFromXmlToThis(snapshot.Snapshot);
            Assert.Equal("First", package.Tasks[0].Notes);
            // The revision history reads every text field; none comes empty-handed.
            Assert.Equal(string.Empty, package.Tasks[0].LockedBy);

            // Restoring the revision sets the live task back to its values and itself adds version
            // 4.
            AwaitFinished(() => m_Manager.RestoreSnapshot(snapshot));
            Assert.Equal("First", ((TaskConstruct)Fetch(CleanTaskID)).Notes);
            Assert.Equal(4, Revisions(CleanTaskID).Max(r => r.Version));
        }

        [Fact]
        public void ADifferenceReportOfTwoVersionsNamesWhatChanged()
        {
            // The backup task starts with only the seeded revision, so the one that appears after
            // the save belongs to the save.
            string seeded = Revisions(BackupTaskID).Single().ID;
            SaveNotes(BackupTaskID, "Dumps every database.");
            string saved = Revisions(BackupTaskID).Single(r => r.ID != seeded).ID;

            // Newer first as the list shows them; the report still reads from the older.
            string report = DifferenceReport(saved, seeded);
            // Each changed field is written as Name: 'old' -> 'new'.
            Assert.Contains("Notes: 'Dumps the orders database to the output folder.' -> 'Dumps every database.'", report);
            Assert.DoesNotContain("AML", report);

            // The same revision twice gives an empty report; an ID that matches no revision raises
            // the event without args, and DifferenceReport turns that into null.
            Assert.Equal(string.Empty, DifferenceReport(saved, saved));
            Assert.Null(DifferenceReport(saved, "{00000000-0000-0000-0000-000000000000}"));
        }

        [Fact]
        public void CommentsAreStoredAndOnlyOlderRevisionsCanBeDeleted()
        {
            SaveNotes(CleanTaskID, "Edited");
            List<SnapshotInfoConstruct> revisions = Revisions(CleanTaskID);
            // After one save the seeded revision is version 1 and the live one is version 2.
            SnapshotInfoConstruct older = revisions.Single(r => r.Version == 1);
            SnapshotInfoConstruct live = revisions.Single(r => r.Version == 2);

            m_Manager.UpdateRevision(older.ID, "Before the edit", CleanTaskID);
            Assert.Equal("Before the edit", Revisions(CleanTaskID).Single(r => r.ID == older.ID).Comments);

            // Both IDs are sent, yet only the older revision goes, and the live one remains the
            // only revision.
            AwaitFinished(() => m_Manager.DeleteSnapshot(new List<string> { older.ID, live.ID }, CleanTaskID));
            Assert.Equal(live.ID, Revisions(CleanTaskID).Single().ID);
        }

        [Fact]
        public void ADeletedTaskIsInTheRecycleBinAndOutOfTheTreeAndRestoredIsBack()
        {
            // Removal takes the task out of TreeContents at once, and DoesObjectExist reports it
            // gone.
            m_Manager.RemoveConstructs(new List<AutomationConstruct> { Info(CleanTaskID) });
            Assert.DoesNotContain(m_Manager.TreeContents, c => c.ID == CleanTaskID);
            Assert.False(m_Manager.DoesObjectExist(new AutomationObjectInfoConstruct { ID = CleanTaskID }));

            // The bin entry keeps the task's ID, name, former parent and the user who removed it;
            // the bin is read per kind, so the condition bin stays empty.
            SnapshotInfoConstruct entry = Assert.Single(RecycleBin(ConstructType.Task));
            Assert.Equal(CleanTaskID, entry.ConstructID);
            Assert.Equal("Clean temp folder", entry.ConstructName);
            Assert.Equal(TasksRootID, entry.ConstructParentID);
            Assert.Equal(AdministratorID, entry.ArchivedBy);
            Assert.Empty(RecycleBin(ConstructType.Condition));

            // Restoring puts the task back under its former parent and empties the bin.
            AwaitFinished(() => m_Manager.RestoreSnapshot(entry));
            AutomationObjectInfoConstruct restored = Info(CleanTaskID);
            Assert.Equal(TasksRootID, restored.ParentID);
            Assert.Equal("Clean temp folder", restored.Name);
            Assert.Empty(RecycleBin(ConstructType.Task));
            // Its history goes on: the seeded revision, then the restore.
            Assert.Equal(2, Revisions(CleanTaskID).Count);
        }

        [Fact]
        public void AFolderGoesWithWhatIsInItWhichWarnsOfItsWorkflowsAndComesBackToTheRoot()
        {
            List<AutomationConstruct> folder = new List<AutomationConstruct> { Info(MaintenanceFolderID) };
            // Each pair holds an item from the folder that a workflow uses and the workflow that
            // uses it; here one task in one workflow.
            Tuple<AutomationObjectInfoConstruct, AutomationObjectInfoConstruct> use = Assert.Single(m_Manager.GetWorkflowsUsing(folder));
            Assert.Equal("Back up database", use.Item1.Name);
            Assert.Equal("Nightly backup", use.Item2.Name);

            // Removing the folder takes the task inside it out of the tree as well.
            m_Manager.RemoveConstructs(folder);
            Assert.DoesNotContain(m_Manager.TreeContents, c => c.ID == MaintenanceFolderID || c.ID == BackupTaskID);

            // The task comes back on its own as the single task entry and lands in the tasks root,
            // not in the removed folder.
            SnapshotInfoConstruct entry = Assert.Single(RecycleBin(ConstructType.Task));
            AwaitFinished(() => m_Manager.RestoreSnapshot(entry));
            Assert.Equal(TasksRootID, Info(BackupTaskID).ParentID);
        }

        [Fact]
        public void ARestoreThatCollidesReportsTheConflictAndAppliesTheChoice()
        {
            m_Manager.RemoveConstructs(new List<AutomationConstruct> { Info(CleanTaskID) });
            SnapshotInfoConstruct entry = Assert.Single(RecycleBin(ConstructType.Task));

            // Another task takes its name in its folder.
            m_Manager.FetchConstruct(Info(BackupTaskID));
            // Renaming the backup task and moving it into the tasks root gives it the removed
            // task's name in the same parent.
            m_Manager.CurrentConstruct.Name = "Clean temp folder";
            m_Manager.CurrentConstruct.ParentID = TasksRootID;
            m_Manager.SendCurrentConstructsChanges();

            // Nobody to ask: it stays in the bin.
            AwaitFinished(() => m_Manager.RestoreSnapshot(entry));
            // With no RestoreConflictResolver set, the restore still finishes and the entry stays
            // in the bin.
            Assert.Single(RecycleBin(ConstructType.Task));

            ImportConflict asked = null;
            // The resolver receives the conflict and answers with a resolution and a flag; Rename
            // keeps both objects.
            m_Manager.RestoreConflictResolver = conflict =>
            {
                asked = conflict;
                return Tuple.Create(ConflictResolutionType.Rename, false);
            };
            AwaitFinished(() => m_Manager.RestoreSnapshot(entry));

            Assert.Equal(ImportConflictType.RecycleBinName, asked.ConflictType);
            Assert.Equal(CleanTaskID, asked.ImportedObjectInfo.ID);
            // The proposed name appends " (2)" to the old one; the restored task takes it and the
            // backup task keeps the plain name.
            Assert.Equal("Clean temp folder (2)", asked.NewName);
            Assert.Equal("Clean temp folder (2)", Info(CleanTaskID).Name);
            Assert.Equal("Clean temp folder", Info(BackupTaskID).Name);
        }

        [Fact]
        public void ARestoreThatCollidesByIDCreatesANewObjectWhenAskedTo()
        {
            // The seeded revision is read before the removal; it is the task's only revision.
            string revision = Revisions(CleanTaskID).Single().ID;
            m_Manager.RemoveConstructs(new List<AutomationConstruct> { Info(CleanTaskID) });
            SnapshotInfoConstruct entry = Assert.Single(RecycleBin(ConstructType.Task));
            // Its revision brings it back while it is still in the bin.
            AwaitFinished(() => m_Manager.RestoreSnapshot(Snapshot(revision)));

            ImportConflict asked = null;
            m_Manager.RestoreConflictResolver = conflict =>
            {
                asked = conflict;
                return Tuple.Create(ConflictResolutionType.Create, false);
            };
            // The bin entry now collides by ID with the live task, and Create restores it as a new
            // object, so two tasks of that name share the tasks root.
            AwaitFinished(() => m_Manager.RestoreSnapshot(entry));

            Assert.Equal(ImportConflictType.RecycleBinID, asked.ConflictType);
            Assert.Equal(2, m_Manager.TreeContents.Count(c => c.Name == "Clean temp folder" && c.ParentID == TasksRootID));
            Assert.Empty(RecycleBin(ConstructType.Task));
        }

        [Fact]
        public void AfterCancelOnAConflictNoFurtherEntryOfTheRestoreIsRestored()
        {
            string revision = Revisions(CleanTaskID).Single().ID;
            m_Manager.RemoveConstructs(new List<AutomationConstruct> { Info(CleanTaskID), Info(BackupTaskID) });
            // Its revision brings the clean-up task back, so its entry collides; the backup's does not.
            AwaitFinished(() => m_Manager.RestoreSnapshot(Snapshot(revision)));
            // Sorting on ConstructID != CleanTaskID puts false first, so the colliding entry is
            // tried before the backup task's.
            List<SnapshotInfoConstruct> entries = RecycleBin(ConstructType.Task).OrderBy(e => e.ConstructID != CleanTaskID).ToList();

            // Every conflict is cancelled, and the backup task's entry is not restored either,
            // even though it is sent in a separate later call.
            m_Manager.RestoreConflictResolver = conflict => Tuple.Create(ConflictResolutionType.Cancel, false);
            entries.ForEach(entry => AwaitFinished(() => m_Manager.RestoreSnapshot(entry)));

            Assert.Equal(2, RecycleBin(ConstructType.Task).Count);
            Assert.DoesNotContain(m_Manager.TreeContents, c => c.ID == BackupTaskID);
        }

        [Fact]
        public void EntriesDeletedForGoodLeaveTheRecycleBin()
        {
            m_Manager.RemoveConstructs(new List<AutomationConstruct> { Info(CleanTaskID) });
            SnapshotInfoConstruct entry = Assert.Single(RecycleBin(ConstructType.Task));

            // Deleting the entry for good also removes the task's revisions.
            AwaitFinished(() => m_Manager.DeleteSnapshots(new List<string> { entry.ID }));

            Assert.Empty(RecycleBin(ConstructType.Task));
            Assert.Empty(Revisions(CleanTaskID));
        }

        private AutomationObjectInfoConstruct Info(string id)
        {
            // Single throws if the ID is missing from the tree or appears twice.
            return m_Manager.TreeContents.Single(c => c.ID == id);
        }

        private ObjectConstruct Fetch(string id)
        {
            m_Manager.FetchConstruct(Info(id));
            return m_Manager.CurrentConstruct;
        }

        /// <summary>
        /// What the Notes page's Apply does.
        /// </summary>
        private void SaveNotes(string id, string notes)
        {
            ((AutomationConstruct)Fetch(id)).Notes = notes;
            m_Manager.AcceptChangesToCurrentConstruct();
            m_Manager.SendCurrentConstructsChanges();
        }

        private List<SnapshotInfoConstruct> Revisions(string id)
        {
            // Revisions and RecycleBin wait on the same event and are told apart only by the
            // request sent.
            return ((SnapshotInfosEventArgs)Await(h => m_Manager.SnapshotsInfoReceived += h, h => m_Manager.SnapshotsInfoReceived -= h, () => m_Manager.RequestSnapshotInfos(id))).List;
        }

        private List<SnapshotInfoConstruct> RecycleBin(ConstructType type)
        {
            return ((SnapshotInfosEventArgs)Await(h => m_Manager.SnapshotsInfoReceived += h, h => m_Manager.SnapshotsInfoReceived -= h, () => m_Manager.RequestRecycleBinContent(type))).List;
        }

        private SnapshotConstruct Snapshot(string id)
        {
            return ((SnapshotEventArgs)Await(h => m_Manager.SnapshotReceived += h, h => m_Manager.SnapshotReceived -= h, () => m_Manager.RequestSnapshot(id))).Snapshot;
        }

        private string DifferenceReport(params string[] ids)
        {
            DiffReportEventArgs reply = (DiffReportEventArgs)Await(h => m_Manager.DiffReportReceived += h, h => m_Manager.DiffReportReceived -= h, () => m_Manager.GetDifferenceReport(ids.ToList()));
            // Await hands back null when the event is raised without args, and that null is passed
            // on.
            return reply == null ? null : reply.DifferenceReport;
        }

        private void AwaitFinished(Action request)
        {
            Await(h => m_Manager.DeleteRestoreActionFinished += h, h => m_Manager.DeleteRestoreActionFinished -= h, request);
        }

        private static EventArgs Await(Action<EventHandler> subscribe, Action<EventHandler> unsubscribe, Action request)
        {
            TaskCompletionSource<EventArgs> reply = new TaskCompletionSource<EventArgs>();
            // TrySetResult keeps the first reply and ignores any later ones.
            EventHandler handler = (sender, e) => reply.TrySetResult(e);
            // Subscribing before the request ensures that a reply raised quickly on a worker
            // thread is not missed.
            subscribe(handler);
            try
            {
                request();
                // Wait returns false after five seconds and fails the assertion; otherwise Result
                // is read from a completed task.
                Assert.True(reply.Task.Wait(5000));
                return reply.Task.Result;
            }
            finally
            {
                // Unsubscribing in finally detaches the handler even when the wait fails, so it
                // cannot catch the reply to a later step.
                unsubscribe(handler);
            }
        }
    }
}
