/*
 * Tests that values saved on the defaults object are what items without their own values inherit.
 * Also tests that default exclusions go through create, modify and delete, and that console
 * preferences written to the folder are read by a new OperationManager. The defaults tests connect
 * and log in inside the test body. The preferences test runs with no connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI;
using Xunit;

namespace BelveNex.SMC.Tests
{
    /// <summary>
    /// The system defaults and the console's preferences, through the OperationManager with the
    /// server stand-in behind it, as the defaults' and preferences' pages use them.
    /// </summary>
    public class DefaultsTests : IDisposable
    {
        private const string DefaultsID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";
        private const string CleanTaskID = "{2C3D4E5F-0002-4B6C-9D0E-1F2A3B4C5D02}";

        private readonly string m_PrefsFolder = Path.Combine(Path.GetTempPath(), "smc-tests-" + Guid.NewGuid().ToString("N"));
        private readonly OperationManager m_Manager;

        public DefaultsTests()
        {
            // The constructor does not log in, so the preferences test can run offline.
            m_Manager = new OperationManager(m_PrefsFolder);
        }

        public void Dispose()
        {
            if (Directory.Exists(m_PrefsFolder))
            {
                Directory.Delete(m_PrefsFolder, true);
            }
        }

        [Fact]
        public void ADefaultSavedIsWhatATaskWithoutItsOwnInherits()
        {
            Assert.True(m_Manager.Connect("localhost"));
            Assert.True(m_Manager.Login("Administrator", "admin", false));

            // What the defaults' task priority page does: fetch by the defaults object, apply, send.
            m_Manager.CurrentConstructInfo = new AutomationObjectInfoConstruct { ID = DefaultsID, Type = ConstructType.Default };
            m_Manager.FetchConstructProperties(ConstructType.Task_Properties, "", "", "", DefaultsID, null);
            TaskPropertiesConstruct defaults = (TaskPropertiesConstruct)m_Manager.CurrentConstruct;
            defaults.MaxTaskInstances = 9;
            // ParentID is set to the defaults object before the accept, so the change is saved
            // under the defaults.
            defaults.ParentID = DefaultsID;
            m_Manager.AcceptChangesToCurrentConstruct();
            m_Manager.SendCurrentConstructsChanges();

            m_Manager.FetchConstructProperties(ConstructType.Task_Properties, "", "", "", CleanTaskID, null);
            TaskPropertiesConstruct task = (TaskPropertiesConstruct)m_Manager.CurrentConstruct;
            Assert.False(task.PriorityPropertiesSpecified);
            // The task has no priority values of its own, yet it reports the 9 just saved on the
            // defaults.
            Assert.Equal(9, task.MaxTaskInstances);
        }

        [Fact]
        public void ADefaultExclusionIsAddedModifiedAndDeleted()
        {
            Assert.True(m_Manager.Connect("localhost"));
            Assert.True(m_Manager.Login("Administrator", "admin", false));
            // This count of process exclusions already present is the baseline that the delete
            // step must return to.
            int seeded = m_Manager.GetItemExclusions(string.Empty, string.Empty, ConstructType.Process).Count;

            // As the defaults' exclusions page sends them: under the defaults object, by type.
            ExclusionPeriod exclusion = new ExclusionPeriod { ConstructID = DefaultsID, SourceType = ConstructType.Process, ScheduleType = ScheduleType.Daily, StartTime = "08:00", EndTime = "17:00" };
            m_Manager.ModifyItemExclusions(new List<ExclusionPeriod> { exclusion }, ActionType.Create);
            // The exclusion is found by the passed object's own ID, and that same object is sent
            // again for Modify and Delete.
            Assert.Equal("08:00", m_Manager.GetItemExclusions(string.Empty, string.Empty, ConstructType.Process).Single(e => e.ID == exclusion.ID).StartTime);

            exclusion.StartTime = "09:30";
            m_Manager.ModifyItemExclusions(new List<ExclusionPeriod> { exclusion }, ActionType.Modify);
            Assert.Equal("09:30", m_Manager.GetItemExclusions(string.Empty, string.Empty, ConstructType.Process).Single(e => e.ID == exclusion.ID).StartTime);

            m_Manager.ModifyItemExclusions(new List<ExclusionPeriod> { exclusion }, ActionType.Delete);
            // After the delete, the count is back to the baseline.
            Assert.Equal(seeded, m_Manager.GetItemExclusions(string.Empty, string.Empty, ConstructType.Process).Count);
        }

        [Fact]
        public void PreferencesSavedAreReadAtTheNextStart()
        {
            m_Manager.DesktopUserPrefs.AutomaticallyCheckProductVersion = true;
            m_Manager.DesktopUserPrefs.ExecutionEventSubscriptionType = EventSubscriptionTypes.All;
            m_Manager.SaveDesktopUserPrefs();

            // A second manager on the same folder reads back the preferences that were saved.
            OperationManager next = new OperationManager(m_PrefsFolder);

            Assert.True(next.DesktopUserPrefs.AutomaticallyCheckProductVersion);
            Assert.Equal(EventSubscriptionTypes.All, next.DesktopUserPrefs.ExecutionEventSubscriptionType);
        }
    }
}
