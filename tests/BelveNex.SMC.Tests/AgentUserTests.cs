/*
 * These tests drive the OperationManager through the same calls the console's agent and user pages
 * make, and then read back what the server side kept. The constructor connects and logs in as the
 * administrator, so every test starts logged in. Each test gets its own temporary preferences
 * folder, which Dispose deletes. The helpers show the call order the pages need: set
 * CurrentConstructInfo, fetch into CurrentConstruct, change it, and then accept before send.
 * Reports come back as ArrayLists, and the tests read them by fixed index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI;
using BelveNex.SMC.GUI.Constructs;
using Xunit;

namespace BelveNex.SMC.Tests
{
    /// <summary>
    /// Task agents, agent groups, users and user groups, runs on agents and agent deployment,
    /// through the OperationManager with the server stand-in behind it, as their pages and
    /// Window1's actions use them.
    /// </summary>
    public class AgentUserTests : IDisposable
    {
        /// <summary>
        /// These are the IDs of seeded objects. Info needs each one to appear exactly once in
        /// TreeContents.
        /// </summary>
        private const string DefaultsID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";
        private const string Build01ID = "{5F607182-0005-4E9F-8A3B-4C5D6E7F8A01}";
        private const string Web01ID = "{5F607182-0005-4E9F-8A3B-4C5D6E7F8A02}";
        private const string Proc01ID = "{5F607182-0005-4E9F-8A3B-4C5D6E7F8A03}";
        private const string ServersGroupID = "{60718293-0006-4FA0-9B4C-5D6E7F8A9B01}";
        private const string AdministratorsGroupID = "{8293A4B5-0008-41C2-9D6E-7F8A9B0C1D01}";
        private const string OperatorsGroupID = "{8293A4B5-0008-41C2-9D6E-7F8A9B0C1D02}";
        private const string JohnSmithID = "{718293A4-0007-40B1-8C5D-6E7F8A9B0C01}";
        private const string MaryLeeID = "{718293A4-0007-40B1-8C5D-6E7F8A9B0C02}";
        private const string UsersRootID = "{CF0A8EFD-08A7-47b1-9A2A-335B743D284A}";
        private const string BackupTaskID = "{2C3D4E5F-0002-4B6C-9D0E-1F2A3B4C5D01}";
        private const string RotateLogsProcessID = "{4E5F6071-0004-4D8E-9F2A-3B4C5D6E7F01}";
        private const string NightlyWorkflowID = "{1B2C3D4E-0001-4A5B-8C9D-0E1F2A3B4C01}";

        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets a folder with
        /// a fresh GUID and no preferences are shared between tests.
        /// </summary>
        private readonly string m_PrefsFolder = Path.Combine(Path.GetTempPath(), "smc-tests-" + Guid.NewGuid().ToString("N"));
        private readonly OperationManager m_Manager;

        public AgentUserTests()
        {
            m_Manager = new OperationManager(m_PrefsFolder);
            // If the connect or the login fails, the assert fails the test at construction, before
            // any test body runs.
            Assert.True(m_Manager.Connect("localhost"));
            Assert.True(m_Manager.Login("Administrator", "admin", false));
        }

        public void Dispose()
        {
            if (Directory.Exists(m_PrefsFolder))
            {
                // The delete is recursive, and it runs only when the manager has actually written
                // something into the folder.
                Directory.Delete(m_PrefsFolder, true);
            }
        }

        private AutomationObjectInfoConstruct Info(string id)
        {
            // Single throws when no tree entry or more than one has this ID, so a bad seed ID
            // fails loudly here.
            return m_Manager.TreeContents.Single(c => c.ID == id);
        }

        /// <summary>
        /// What ProxyUC does: fetch, then Apply (UnbindData, Accept, Send).
        /// </summary>
        private AgentPropertiesConstruct FetchAgentProperties(AgentPropertiesConstruct prototype)
        {
            // CurrentConstruct is cleared first so the returned value can only come from this
            // fetch. If the fetch sets nothing, the cast of null returns null instead of the
            // previous construct.
            m_Manager.CurrentConstruct = null;
            // A plain fetch passes a null prototype. The inherit step passes the page's own
            // construct, and its cleared Specified flag makes the fetch show the inherited values.
            m_Manager.FetchConstructProperties(ConstructType.TaskAgent, DefaultsID, "", Build01ID, "", prototype);
            return (AgentPropertiesConstruct)m_Manager.CurrentConstruct;
        }

        private void Apply()
        {
            // The accept has to run before the send, or the edits made to CurrentConstruct are not
            // the ones sent.
            m_Manager.AcceptChangesToCurrentConstruct();
            m_Manager.SendCurrentConstructsChanges();
        }

        private UserConstruct AddUser(string username, string password)
        {
            // CurrentConstructInfo describes the new user's type and parent before the save, the
            // same way the page sets it up.
            m_Manager.CurrentConstructInfo = new AutomationObjectInfoConstruct { Type = ConstructType.User, ParentID = UsersRootID };
            m_Manager.CurrentConstruct = new UserConstruct { ParentID = UsersRootID, Enabled = true, Username = username, Password = password };
            m_Manager.SaveModifiedUsersInfo(ActionType.AddNew, (UserConstruct)m_Manager.CurrentConstruct);
            // The added user is found by exact username. An add that created nothing would make
            // Single throw here.
            return m_Manager.Users.Single(u => u.Username == username);
        }

        [Fact]
        public void ATaskAgentsProxySavedAsItsOwnThenInheritedReadsTheDefaultsAgain()
        {
            m_Manager.CurrentConstructInfo = Info(Build01ID);
            AgentPropertiesConstruct agent = FetchAgentProperties(null);
            Assert.False(agent.ProxyPropertiesSpecified);
            Assert.Equal(string.Empty, agent.ProxyUserID);

            // Override, then Apply: the agent's first own properties get an ID and name the agent.
            agent.ProxyPropertiesSpecified = true;
            // The agent had no properties of its own, so the test supplies a fresh ID and parents
            // the properties to the agent before the first Apply.
            agent.ID = Guid.NewGuid().ToString();
            agent.ParentID = Build01ID;
            agent.ProxyHost = "proxy.example.com";
            Apply();
            agent = FetchAgentProperties(null);
            Assert.True(agent.ProxyPropertiesSpecified);
            Assert.Equal("proxy.example.com", agent.ProxyHost);

            // Inherit: the page refetches with itself as prototype, shows the defaults, applies.
            agent.ProxyPropertiesSpecified = false;
            // The edited construct is passed back as the prototype, so the cleared flag replaces
            // the overridden host with the inherited empty host.
            agent = FetchAgentProperties(agent);
            Assert.Equal("", agent.ProxyHost);
            Apply();
            agent = FetchAgentProperties(null);
            Assert.False(agent.ProxyPropertiesSpecified);
            // After the inherit is saved, the inheritance path points at the defaults object
            // rather than at the agent.
            Assert.Equal(DefaultsID, agent.ProxyPropertiesInheritancePath);
            Assert.Equal("", agent.ProxyHost);
        }

        [Fact]
        public void AConstantAddedOnTheEditPageIsSavedWithAnIDAndTheReplyArrives()
        {
            m_Manager.CurrentConstructInfo = Info(Build01ID);
            AgentPropertiesConstruct agent = FetchAgentProperties(null);
            agent.ID = Guid.NewGuid().ToString();
            agent.ParentID = Build01ID;
            agent.Constants.Add(new ConstantConstruct { Name = "Share", Value = @"\\files\share", Enabled = true, ParentID = agent.ID });

            int replies = 0;
            // The handler counts the replies, and exactly one is expected for a single Apply.
            m_Manager.SignalResponseReceived += (sender, e) => replies++;
            Apply();

            Assert.Equal(1, replies);
            ConstantConstruct saved = FetchAgentProperties(null).Constants.Single(c => c.Name == "Share");
            Assert.False(string.IsNullOrEmpty(saved.ID));
        }

        [Fact]
        public void AnAgentGroupsMembersReorderedAndSyncedKeepTheirNewOrder()
        {
            m_Manager.CurrentConstructInfo = Info(ServersGroupID);
            Assert.True(m_Manager.SyncAgentGroup());
            AgentGroupConstruct group = (AgentGroupConstruct)m_Manager.CurrentConstruct;
            // The seeded group holds two members in this order.
            Assert.Equal(new[] { Build01ID, Web01ID }, group.AgentIDs);

            // ModifyAgentGroupsUC's Down on the first member, then Apply.
            group.AgentIDs.Reverse();
            Apply();

            Assert.True(m_Manager.SyncAgentGroup());
            Assert.Equal(new[] { Web01ID, Build01ID }, ((AgentGroupConstruct)m_Manager.CurrentConstruct).AgentIDs);
            // The new order has to show both in the group that was synced again and in the
            // manager's cached AgentGroups list.
            Assert.Equal(new[] { Web01ID, Build01ID }, m_Manager.AgentGroups.Single(g => g.ID == ServersGroupID).AgentIDs);
        }

        [Fact]
        public void AUserAddedThenRenamedWithANewPasswordLogsInWithIt()
        {
            UserConstruct added = AddUser("kbrown", "First#1");
            // The add also puts an entry named after the username into the tree, under the users
            // root.
            Assert.Contains(m_Manager.TreeContents, c => c.ID == added.ID && c.Name == "kbrown" && c.ParentID == UsersRootID);

            // ModifyUsersUC in Modify mode: fetch, new name and password, save.
            m_Manager.CurrentConstructInfo = Info(added.ID);
            m_Manager.FetchConstruct(m_Manager.CurrentConstructInfo);
            UserConstruct user = (UserConstruct)m_Manager.CurrentConstruct;
            user.Username = "kbrown2";
            user.Password = "Second#2";
            m_Manager.SaveModifiedUsersInfo(ActionType.Modify, user);

            // After the rename, the old username and password must no longer log in.
            Assert.False(m_Manager.Login("kbrown", "First#1", false));
            Assert.True(m_Manager.Login("kbrown2", "Second#2", false));
            // The rename keeps the user's ID, and the login makes that user the active user.
            Assert.Equal(added.ID, m_Manager.ActiveUser.ID);
        }

        [Fact]
        public void AUserSavedWithoutANewPasswordKeepsItAndOneValidatedByTheDirectoryCannotLogIn()
        {
            UserConstruct added = AddUser("kbrown", "First#1");

            // An untouched password box sends the cached cipher back.
            m_Manager.CurrentConstructInfo = Info(added.ID);
            m_Manager.FetchConstruct(m_Manager.CurrentConstructInfo);
            // The construct is saved exactly as it was fetched, so its password field still holds
            // what the fetch returned. The login must still work with the original password.
            m_Manager.SaveModifiedUsersInfo(ActionType.Modify, (UserConstruct)m_Manager.CurrentConstruct);
            Assert.True(m_Manager.Login("kbrown", "First#1", false));

            m_Manager.FetchConstruct(Info(added.ID));
            UserConstruct user = (UserConstruct)m_Manager.CurrentConstruct;
            // The test expects that once this value is saved, neither the earlier password nor
            // this text itself logs in.
            user.Password = "<!*!>";
            m_Manager.SaveModifiedUsersInfo(ActionType.Modify, user);
            Assert.False(m_Manager.Login("kbrown", "First#1", false));
            Assert.False(m_Manager.Login("kbrown", "<!*!>", false));
        }

        [Fact]
        public void AUserSavedOnTheEditPageKeepsTheNameTheDetailsPageGaveHim()
        {
            m_Manager.CurrentConstructInfo = Info(JohnSmithID);
            m_Manager.FetchConstruct(m_Manager.CurrentConstructInfo);
            // An unchanged save must keep the seeded display name. Name is separate from Username
            // in both the Users list and the tree.
            m_Manager.SaveModifiedUsersInfo(ActionType.Modify, (UserConstruct)m_Manager.CurrentConstruct);

            Assert.Equal("John Smith", m_Manager.Users.Single(u => u.ID == JohnSmithID).Name);
            Assert.Equal("John Smith", Info(JohnSmithID).Name);
        }

        [Fact]
        public void AUserCannotBeAddedUnderANameTakenAlready()
        {
            // The username differs from a seeded one only by case, and the add is expected to
            // throw ArgumentException.
            Assert.Throws<ArgumentException>(() => AddUser("JSMITH", "Other#1"));
            // A case-insensitive search still finds only one match, so the rejected add left no
            // second user behind.
            Assert.Single(m_Manager.Users, u => string.Equals(u.Username, "jsmith", StringComparison.OrdinalIgnoreCase));
        }

        [Fact]
        public void AUserAddedToAGroupIsInIt()
        {
            m_Manager.CurrentConstructInfo = Info(OperatorsGroupID);
            Assert.True(m_Manager.SyncUserGroup());
            UserGroupConstruct group = (UserGroupConstruct)m_Manager.CurrentConstruct;

            // ModifyUserGroupsUC's UnbindData writes the listed members, then Apply.
            group.UserIDs.Add(MaryLeeID);
            Apply();

            // Membership is checked with a fresh FetchUserGroups call and not the construct that
            // was edited.
            Assert.Contains(MaryLeeID, m_Manager.FetchUserGroups().Single(g => g.ID == OperatorsGroupID).UserIDs);
            // Index 2 of the user report holds the groups the user belongs to.
            List<AutomationObjectInfoConstruct> groups = (List<AutomationObjectInfoConstruct>)m_Manager.GetUserReport(MaryLeeID)[2];
            Assert.Contains(groups, g => g.ID == OperatorsGroupID);
        }

        [Fact]
        public void TheAdministratorsGroupSavedWithoutTheBuiltInAdministratorLeavesHimEveryRight()
        {
            // A group saved without him, whoever removed him, leaves him every right all the same.
            m_Manager.CurrentConstructInfo = Info(AdministratorsGroupID);
            Assert.True(m_Manager.SyncUserGroup());
            ((UserGroupConstruct)m_Manager.CurrentConstruct).UserIDs.Clear();
            Apply();

            // The administrator still keeps item Modify rights and the system security right after
            // the group is saved empty.
            Assert.True(m_Manager.ValidateItemOperation(BackupTaskID, ItemPermissionType.Modify));
            Assert.True(m_Manager.ValidateSystemOperation(SystemPermissionType.AdministrateSecurity));
        }

        [Fact]
        public void AProcessRunsOnProcessAgentsOnlyAndTheSeedConnectsOne()
        {
            // The processing agent is already connected at the start, with no deploy step.
            Assert.Contains(m_Manager.ConnectedAgents, c => c.AgentID == Proc01ID);
            DateTime before = DateTime.UtcNow;

            // The Servers group's task agents are left out: PROC01 alone runs it.
            m_Manager.RunProcessesOnAgents(new List<string> { RotateLogsProcessID }, new List<string> { Proc01ID }, new List<string> { ServersGroupID });
            // Only events after the timestamp are counted, which leaves out the seeded events.
            ExecutionEventItemGUIConstruct run = Assert.Single(m_Manager.FetchNewExecutionEvents(before));
            Assert.Equal(ConstructType.Process, run.Type);
            Assert.Equal(WorkFlowItemExecutionStatus.Success, run.Status);
        }

        [Fact]
        public void ATaskRunOnAnAgentAndOnAGroupGivesAnExecutionEventForEachAgent()
        {
            DateTime before = DateTime.UtcNow;
            m_Manager.RunTasksByIDsOnAgents(new List<string> { BackupTaskID }, new List<string> { Build01ID }, new List<string> { ServersGroupID });

            // BUILD01 ran it twice (directly and in the group), WEB01 once; only BUILD01 is connected.
            ArrayList build01 = m_Manager.GetAgentReport(Build01ID);
            ExecutionEventConstruct build01Run = (ExecutionEventConstruct)build01[2];
            Assert.Equal(BackupTaskID, build01Run.ConstructID);
            Assert.Equal(ConstructRunResultType.Success, build01Run.ResultCode);
            // EndDateTime at or after the start of the test shows that this is the run just made
            // and not a seeded event.
            Assert.True(build01Run.EndDateTime >= before);
            Assert.Equal(BackupTaskID, ((AutomationObjectInfoConstruct)build01[3]).ID);

            ExecutionEventConstruct web01Run = (ExecutionEventConstruct)m_Manager.GetAgentReport(Web01ID)[2];
            Assert.Equal(BackupTaskID, web01Run.ConstructID);
            // The result here is Failure where BUILD01's is Success, as the connected-agent
            // comment above explains.
            Assert.Equal(ConstructRunResultType.Failure, web01Run.ResultCode);
            Assert.True(web01Run.EndDateTime >= before);
        }

        [Fact]
        public void TheAgentAndGroupReportsListWhatUsesThem()
        {
            // The nightly workflow inherits BUILD01 as its default agent; its backup item runs on
            // the Servers group, which BUILD01 is in.
            ArrayList agent = m_Manager.GetAgentReport(Build01ID);
            // Index 6 lists workflows that use the agent, index 7 is empty here, index 9 lists the
            // groups that contain the agent, and index 4 is null.
            Assert.Equal(new[] { NightlyWorkflowID }, ((List<AutomationObjectInfoConstruct>)agent[6]).Select(w => w.ID));
            Assert.Empty((List<AutomationObjectInfoConstruct>)agent[7]);
            Assert.Equal(new[] { ServersGroupID }, ((List<AutomationObjectInfoConstruct>)agent[9]).Select(g => g.ID));
            Assert.Equal(BackupTaskID, ((ExecutionEventConstruct)agent[2]).ConstructID);
            Assert.Null(agent[4]);

            ArrayList group = m_Manager.GetAgentGroupReport(ServersGroupID);
            // In the group report, index 2 lists workflows, index 3 lists tasks and index 4 is
            // empty, in the same way as the agent report.
            Assert.Equal(new[] { NightlyWorkflowID }, ((List<AutomationObjectInfoConstruct>)group[2]).Select(w => w.ID));
            Assert.Equal(new[] { BackupTaskID }, ((List<AutomationObjectInfoConstruct>)group[3]).Select(t => t.ID));
            Assert.Empty((List<AutomationObjectInfoConstruct>)group[4]);
        }

        [Fact]
        public void ADeployedAgentIsListedAnUpgradedOneUpdatedAndAnUninstalledOneIsNot()
        {
            // The name is given with spaces around it, and the lookup below expects it trimmed to
            // PC01 and typed as a task agent.
            m_Manager.DeployAgent(" PC01 ");
            AgentConstruct agent = m_Manager.Agents.Single(a => a.Name == "PC01");
            Assert.Equal(AgentType.Task, agent.AgentType);
            Assert.Contains(m_Manager.TreeContents, c => c.ID == agent.ID && c.Type == ConstructType.Agent);

            // An upgraded agent's version date is when it got the server's version.
            DateTime before = DateTime.UtcNow;
            m_Manager.UpgradeAgent(Web01ID);
            // The version date is compared against a timestamp taken just before the upgrade.
            Assert.True(m_Manager.Agents.Single(a => a.ID == Web01ID).VersionDate >= before);

            // Uninstalling removes the agent from the Agents list, the tree, the Servers group's
            // members and the connected agents, all four of which are checked below.
            m_Manager.UninstallAgent(Build01ID);
            Assert.DoesNotContain(m_Manager.Agents, a => a.ID == Build01ID);
            Assert.DoesNotContain(m_Manager.TreeContents, c => c.ID == Build01ID);
            Assert.DoesNotContain(Build01ID, m_Manager.AgentGroups.Single(g => g.ID == ServersGroupID).AgentIDs);
            Assert.DoesNotContain(m_Manager.ConnectedAgents, c => c.AgentID == Build01ID);
        }
    }
}
