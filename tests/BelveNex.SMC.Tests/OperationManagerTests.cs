/*
 * Checks OperationManager's session work against the local server: logging in, fetching a tree
 * entry into CurrentConstruct, rejecting or accepting and sending its edits, keeping one window's
 * object aside while another is fetched, reading task properties inherited from the defaults,
 * permission checks and the licence. xUnit builds a new instance for each test, so each test gets
 * its own manager and preferences folder, and Dispose removes that folder. The tests always
 * connect before logging in, and they save an edit by calling AcceptChangesToCurrentConstruct and
 * then SendCurrentConstructsChanges, in that order.
 */
using System;
using System.IO;
using System.Linq;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI;
using Xunit;

namespace BelveNex.SMC.Tests
{
    /// <summary>
    /// The OperationManager with the server stand-in behind it, connected to this machine as the
    /// console does; the stand-in loads its seed afresh on each connect.
    /// </summary>
    public class OperationManagerTests : IDisposable
    {
        private const string DefaultsID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";
        private const string AdministratorID = "{6AD627E8-373B-4104-81B7-9670A9D2F430}";
        private const string BackupTaskID = "{2C3D4E5F-0002-4B6C-9D0E-1F2A3B4C5D01}";
        private const string CleanTaskID = "{2C3D4E5F-0002-4B6C-9D0E-1F2A3B4C5D02}";

        /// <summary>
        /// The GUID in "N" form (32 hex digits, no hyphens) gives each instance its own folder
        /// name, so tests never share preference files.
        /// </summary>
        private readonly string m_PrefsFolder = Path.Combine(Path.GetTempPath(), "smc-tests-" + Guid.NewGuid().ToString("N"));
        private readonly OperationManager m_Manager;

        public OperationManagerTests()
        {
            m_Manager = new OperationManager(m_PrefsFolder);
        }

        public void Dispose()
        {
            // The folder is checked first because Directory.Delete throws on a missing path; true
            // removes any files written inside it.
            if (Directory.Exists(m_PrefsFolder))
            {
                Directory.Delete(m_PrefsFolder, true);
            }
        }

        /// <summary>
        /// Both steps are asserted, so a refused connect or login fails the test here rather than
        /// later at an empty session; a second call reconnects before logging in again.
        /// </summary>
        private void LogIn(string username, string password)
        {
            Assert.True(m_Manager.Connect("localhost"));
            Assert.True(m_Manager.Login(username, password, false));
        }

        [Fact]
        public void LoginIsRefusedOnAWrongPasswordAndFillsTheSessionOnTheRightOne()
        {
            Assert.True(m_Manager.Connect("localhost"));

            // A password that differs only in case is refused, yet the lower-case user name below
            // is accepted; the refusal leaves ActiveUser null and TreeContents empty, not null.
            Assert.False(m_Manager.Login("Administrator", "Admin", false));
            Assert.Null(m_Manager.ActiveUser);
            Assert.Empty(m_Manager.TreeContents);

            Assert.True(m_Manager.Login("administrator", "admin", false));
            Assert.Equal(AdministratorID, m_Manager.ActiveUser.ID);
            Assert.Contains(m_Manager.TreeContents, c => c.ID == BackupTaskID && c.Name == "Back up database");
            Assert.Contains(m_Manager.Users, u => u.Username == "jsmith");
            Assert.Contains(m_Manager.Agents, a => a.Name == "BUILD01");
        }

        [Fact]
        public void AFetchedConstructEditedAndRejectedIsAsFetched()
        {
            LogIn("Administrator", "admin");
            m_Manager.FetchConstruct(m_Manager.TreeContents.Single(c => c.ID == BackupTaskID));
            // The string is taken before the edit, so the check after the reject compares against
            // what the fetch delivered.
            string fetchedNotes = ((TaskConstruct)m_Manager.CurrentConstruct).Notes;

            ((TaskConstruct)m_Manager.CurrentConstruct).Notes = "Edited";
            m_Manager.RejectChangesToCurrentConstruct();

            Assert.Equal(fetchedNotes, ((TaskConstruct)m_Manager.CurrentConstruct).Notes);
        }

        [Fact]
        public void AFetchedConstructEditedAndSentIsWhatTheNextFetchReturns()
        {
            LogIn("Administrator", "admin");
            AutomationObjectInfoConstruct info = m_Manager.TreeContents.Single(c => c.ID == BackupTaskID);
            m_Manager.FetchConstruct(info);

            ((TaskConstruct)m_Manager.CurrentConstruct).Notes = "Edited";
            m_Manager.AcceptChangesToCurrentConstruct();
            m_Manager.SendCurrentConstructsChanges();
            // Clearing CurrentConstruct first means the check reads the object the second fetch
            // brings back, not the edited one.
            m_Manager.CurrentConstruct = null;
            m_Manager.FetchConstruct(info);

            Assert.Equal("Edited", ((TaskConstruct)m_Manager.CurrentConstruct).Notes);
        }

        [Fact]
        public void AListWindowsObjectComesBackWithItsEditsWhateverWasOpenedBetween()
        {
            LogIn("Administrator", "admin");
            AutomationObjectInfoConstruct taskA = m_Manager.TreeContents.Single(c => c.ID == BackupTaskID);
            AutomationObjectInfoConstruct taskB = m_Manager.TreeContents.Single(c => c.ID == CleanTaskID);
            m_Manager.FetchConstruct(taskA);
            string fetchedNotes = ((TaskConstruct)m_Manager.CurrentConstruct).Notes;
            ((TaskConstruct)m_Manager.CurrentConstruct).Notes = "Edited";
            // The returned handle holds A together with its unaccepted edit, so fetching B next
            // does not lose it.
            var windowA = m_Manager.KeepCurrentConstruct();

            // Task B opens in a window of its own; then the user turns back to A's window.
            m_Manager.FetchConstruct(taskB);
            string notesB = ((TaskConstruct)m_Manager.CurrentConstruct).Notes;
            m_Manager.RestoreCurrentConstruct(windowA);

            // Same, not Equal: the restore brings back the very info object taken from
            // TreeContents, along with A's edited construct.
            Assert.Same(taskA, m_Manager.CurrentConstructInfo);
            Assert.Equal("Edited", ((TaskConstruct)m_Manager.CurrentConstruct).Notes);
            // Rejecting after the restore falls back to A's fetched notes, so the kept window
            // carries A's own baseline and not B's.
            m_Manager.RejectChangesToCurrentConstruct();
            Assert.Equal(fetchedNotes, ((TaskConstruct)m_Manager.CurrentConstruct).Notes);

            // A's Apply saves A, and B stays as it was.
            ((TaskConstruct)m_Manager.CurrentConstruct).Notes = "Applied to A";
            m_Manager.AcceptChangesToCurrentConstruct();
            m_Manager.SendCurrentConstructsChanges();
            m_Manager.FetchConstruct(taskA);
            Assert.Equal("Applied to A", ((TaskConstruct)m_Manager.CurrentConstruct).Notes);
            m_Manager.FetchConstruct(taskB);
            Assert.Equal(notesB, ((TaskConstruct)m_Manager.CurrentConstruct).Notes);
        }

        [Fact]
        public void ATaskWithoutPropertiesOfItsOwnReadsTheDefaultsUntilItSavesItsOwn()
        {
            LogIn("Administrator", "admin");
            // The clean task has no task properties of its own, so the reply is the defaults'
            // group: not specified, five instances, and the defaults' ID as both inheritance path
            // and parent.
            m_Manager.FetchConstructProperties(ConstructType.TaskProperties, DefaultsID, "", "", CleanTaskID, null);
            TaskPropertiesConstruct inherited = (TaskPropertiesConstruct)m_Manager.CurrentConstruct;

            Assert.False(inherited.PriorityPropertiesSpecified);
            Assert.Equal(5, inherited.MaxTaskInstances);
            Assert.Equal(DefaultsID, inherited.PriorityPropertiesInheritancePath);
            Assert.Equal(DefaultsID, inherited.ParentID);

            // What a page's Apply does: the group becomes the task's own, under the task.
            inherited.PriorityPropertiesSpecified = true;
            inherited.MaxTaskInstances = 2;
            inherited.ID = Guid.NewGuid().ToString();
            inherited.ParentID = CleanTaskID;
            m_Manager.AcceptChangesToCurrentConstruct();
            m_Manager.SendCurrentConstructsChanges();

            m_Manager.FetchConstructProperties(ConstructType.TaskProperties, DefaultsID, "", "", CleanTaskID, null);
            TaskPropertiesConstruct own = (TaskPropertiesConstruct)m_Manager.CurrentConstruct;
            Assert.True(own.PriorityPropertiesSpecified);
            Assert.Equal(2, own.MaxTaskInstances);
            Assert.Equal(CleanTaskID, own.ParentID);
            // Only the priority group became the task's own; the logon group is still unspecified.
            Assert.False(own.LogonPropertiesSpecified);
        }

        [Fact]
        public void AUserWithoutThePermissionIsRefusedWhatTheAdministratorIsAllowed()
        {
            LogIn("mlee", "Viewer#1");
            // The viewer account may look at the backup task but can neither change it nor
            // administer security.
            Assert.True(m_Manager.ValidateItemOperation(BackupTaskID, ItemPermissionType.View));
            Assert.False(m_Manager.ValidateItemOperation(BackupTaskID, ItemPermissionType.Modify));
            Assert.False(m_Manager.ValidateSystemOperation(SystemPermissionType.AdministrateSecurity));

            // LogIn reconnects the same manager, so the administrator's rights are checked in a
            // new session.
            LogIn("Administrator", "admin");
            Assert.True(m_Manager.ValidateItemOperation(BackupTaskID, ItemPermissionType.Modify));
            Assert.True(m_Manager.ValidateSystemOperation(SystemPermissionType.AdministrateSecurity));
        }

        [Fact]
        public void TheLicenceRefusesEveryFeature()
        {
            LogIn("Administrator", "admin");

            // Enum.GetValues yields every LicensedFeature member, and the seeded licence refuses
            // each one.
            foreach (LicensedFeature feature in Enum.GetValues(typeof(LicensedFeature)))
            {
                Assert.False(m_Manager.EnableFeature(feature));
            }
        }
    }
}
