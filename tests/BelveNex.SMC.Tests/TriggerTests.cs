/*
 * Tests conditions end to end. New trigger constructs come from the trigger library's loaded
 * triggers, values are set through a TriggerBinder, and the construct is added, saved and read
 * back through an OperationManager logged in to localhost. ApplyingOperationManager overrides
 * ShowTriggerPanel, so adding a trigger either saves it at once or, with Apply false, saves
 * nothing. The constructor initializes the trigger library and logs in before any test runs, and
 * each test's preferences folder is deleted in Dispose. Several tests work on objects the server
 * already holds, named by the ID constants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI;
using BelveNex.Triggers;
using BelveNex.Triggers.Stock.UI;
using Xunit;

namespace BelveNex.SMC.Tests
{
    /// <summary>
    /// Conditions: the trigger library's constructs and binders, and adding, editing and saving
    /// them through the OperationManager with the server stand-in behind it. The settings panel is
    /// a WPF window, so where it would open, ApplyingOperationManager does what its Apply does.
    /// </summary>
    public class TriggerTests : IDisposable
    {
        /// <summary>
        /// These are IDs of objects the server already holds; the tests look them up or add objects
        /// under them but never create them.
        /// </summary>
        private const string ConditionsRootID = "{5B00CA35-3EFB-41ea-95C0-D8B50B9BFA9F}";
        private const string NightlyConditionID = "{3D4E5F60-0003-4C7D-8E1F-2A3B4C5D6E01}";
        private const string NightlyWorkflowID = "{1B2C3D4E-0001-4A5B-8C9D-0E1F2A3B4C01}";
        private const string AdministratorID = "{6AD627E8-373B-4104-81B7-9670A9D2F430}";

        /// <summary>
        /// The folder is unique for each test instance, so preferences written by one manager never
        /// reach another.
        /// </summary>
        private readonly string m_PrefsFolder = Path.Combine(Path.GetTempPath(), "smc-tests-" + Guid.NewGuid().ToString("N"));
        private readonly ApplyingOperationManager m_Manager;

        public TriggerTests()
        {
            // The library is initialized first, before anything asks it for loaded triggers,
            // constructs or binders.
            TriggerUISingleton.Instance.Initialize();
            m_Manager = new ApplyingOperationManager(m_PrefsFolder);
            // Connect and Login are asserted, so a failed setup fails the test here rather than
            // later.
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
        /// What Triggers does with the type the user chose.
        /// </summary>
        private static TriggerConstruct CreateNew(TriggerType type)
        {
            // Single throws unless exactly one loaded trigger has this type, so a missing or
            // duplicated type fails at once.
            Trigger trigger = TriggerUISingleton.Instance.GetLoadedTriggers().Single(t => t.TriggerType == type);
            TriggerConstruct construct = TriggerUISingleton.Instance.CreateTriggerConstruct(trigger);
            // AddNew marks the construct as a new object rather than an edit of a stored one.
            construct.ConstructAction = ActionType.AddNew;
            return construct;
        }

        [Fact]
        public void ATriggerGivenValuesThroughItsBinderAndSavedReadsBackWithThem()
        {
            TriggerConstruct construct = CreateNew(TriggerType.FileSystemMonitor);
            // The binder keys values by setting name, and they reach the construct only through
            // Save.
            TriggerBinder binder = (TriggerBinder)TriggerUISingleton.Instance.CreateAndInitializeBinder(construct);
            binder.Values["Folder"] = @"C:\Incoming";
            binder.Values["SubFolders"] = true;
            binder.Values["PollingInterval"] = 30;
            binder.Values["TimeoutUnit"] = TimeMeasure.Minutes;
            // Only the type's own settings are saved: a schedule setting is not a file one.
            binder.Values["ScheduleType"] = ScheduleType.Weekly;
            // Save copies the binder's values into the construct before the construct is handed to
            // the manager.
            binder.Save(construct);
            m_Manager.CurrentTrigger = construct;
            // With Apply left on, the overridden panel saves the trigger during this call, under
            // the conditions root.
            m_Manager.AddNewTrigger(ConditionsRootID);

            // The fetch replaces CurrentTrigger with the server's copy, which is why the next
            // assertion expects a different object from the one sent.
            m_Manager.SyncTriggerFetch(construct.ID);

            TriggerConstruct stored = m_Manager.CurrentTrigger;
            Assert.NotSame(construct, stored);
            Assert.Equal(@"C:\Incoming", stored.Folder);
            Assert.True(stored.SubFolders);
            Assert.Equal(30, stored.PollingInterval);
            Assert.Equal(TimeMeasure.Minutes, stored.TimeoutUnit);
            // The Weekly value put in the binder was dropped: the stored value is Secondly, and
            // the binder's Types never listed ScheduleType for a file system trigger.
            Assert.Equal(ScheduleType.Secondly, stored.ScheduleType);
            Assert.DoesNotContain("ScheduleType", binder.Types.Keys);
        }

        [Fact]
        public void AScheduleTriggerWithHolidaysKeepsThem()
        {
            // The server's holiday list, as its Holidays page saves it.
            m_Manager.FetchConstruct(ConstructType.ServerProperties, null);
            // The list has lines of name, date and a flag, grouped under bracketed categories. It
            // also holds a line before any category and a line whose date is not a date; neither
            // appears among the days taken below.
            string holidays = "Before any category,2024-03-03,0\r\n[United States]\r\nNew Year's Day,2024-01-01,0\r\nNo date,someday,0\r\nIndependence Day,2024-07-04,0\r\n\r\n[Canada]\r\nCanada Day,2024-07-01,0\r\n";
            ((ServerPropertiesConstruct)m_Manager.CurrentConstruct).DefaultHolidays = holidays;
            // The edited server properties are sent, so the next fetch returns this list.
            m_Manager.SendCurrentConstructsChanges();

            TriggerConstruct construct = CreateNew(TriggerType.Schedule);
            TriggerBinder binder = (TriggerBinder)TriggerUISingleton.Instance.CreateAndInitializeBinder(construct);
            binder.Values["ScheduleType"] = ScheduleType.Holidays;
            // The country picks which bracketed category TakeHolidayDates reads.
            binder.Values["HolidayCountry"] = "United States";
            // What the schedule editor does with the holiday list the panel gives it.
            m_Manager.FetchConstruct(ConstructType.ServerProperties, null);
            // The list is fetched again rather than using the local string, so the days come from
            // what the server stored.
            binder.TakeHolidayDates(((ServerPropertiesConstruct)m_Manager.CurrentConstruct).DefaultHolidays);
            binder.Save(construct);
            m_Manager.CurrentTrigger = construct;
            m_Manager.AddNewTrigger(ConditionsRootID);

            m_Manager.SyncTriggerFetch(construct.ID);

            Assert.Equal(ScheduleType.Holidays, m_Manager.CurrentTrigger.ScheduleType);
            Assert.Equal("United States", m_Manager.CurrentTrigger.HolidayCountry);
            // Day holds only the two dated lines of the chosen category, in list order. The line
            // before any category, the undated line and the other category's line are all left
            // out.
            Assert.Equal(new[] { "2024-01-01", "2024-07-04" }, m_Manager.CurrentTrigger.Day.Cast<string>());

            // A category the holiday list does not have leaves the days as they were.
            binder = (TriggerBinder)TriggerUISingleton.Instance.CreateAndInitializeBinder(m_Manager.CurrentTrigger);
            // The list has no such category.
            binder.Values["HolidayCountry"] = "Mexico";
            binder.TakeHolidayDates(holidays);
            // Day keeps the two days loaded from the stored trigger, because nothing matched to
            // replace them.
            Assert.Equal(new[] { "2024-01-01", "2024-07-04" }, ((ArrayList)binder.Values["Day"]).Cast<string>());
        }

        [Fact]
        public void AddNewTriggerUnderAFolderPutsTheSavedConditionInThatFolder()
        {
            TriggerConstruct construct = CreateNew(TriggerType.Service);
            m_Manager.CurrentTrigger = construct;

            // The panel saves during this call, and the new object then appears in TreeContents.
            m_Manager.AddNewTrigger(ConditionsRootID);

            // Single asserts that exactly one tree entry has the new ID.
            AutomationObjectInfoConstruct info = m_Manager.TreeContents.Single(c => c.ID == construct.ID);
            Assert.Equal(ConditionsRootID, info.ParentID);
            Assert.Equal(TriggerType.Service, info.TriggerType);
            Assert.Equal(ConstructType.Trigger, info.Type);
            // The creator is the logged-in account, whose ID is AdministratorID.
            Assert.Equal(AdministratorID, info.CreatedBy);
            Assert.True(m_Manager.DoesObjectExist(info));

            // Cancelled, the panel saves nothing, and nothing is added.
            m_Manager.Apply = false;
            TriggerConstruct cancelled = CreateNew(TriggerType.Service);
            m_Manager.CurrentTrigger = cancelled;
            // With Apply false the overridden panel saves nothing, so no tree entry with that ID
            // appears.
            m_Manager.AddNewTrigger(ConditionsRootID);
            Assert.DoesNotContain(m_Manager.TreeContents, c => c.ID == cancelled.ID);
        }

        [Fact]
        public void EditingAStoredConditionSavesOverItAndKeepsItsCreator()
        {
            // The fetch loads the stored condition into CurrentTrigger, and that condition starts
            // with a Daily schedule.
            m_Manager.SyncTriggerFetch(NightlyConditionID);
            TriggerConstruct stored = m_Manager.CurrentTrigger;
            Assert.Equal(ScheduleType.Daily, stored.ScheduleType);

            TriggerBinder binder = (TriggerBinder)TriggerUISingleton.Instance.CreateAndInitializeBinder(stored);
            binder.Values["Frequency"] = 2;
            // Day takes an ArrayList of day names, the same type the binder hands back in the
            // holiday test.
            binder.Values["Day"] = new ArrayList { "Monday", "Friday" };
            binder.Save(stored);
            // This saves over the stored condition rather than adding a new one: the tree still
            // has exactly one entry with that ID.
            m_Manager.SaveTriggerModifications();

            Assert.Single(m_Manager.TreeContents, c => c.ID == NightlyConditionID);
            m_Manager.SyncTriggerFetch(NightlyConditionID);
            Assert.Equal(2, m_Manager.CurrentTrigger.Frequency);
            Assert.Equal(new[] { "Monday", "Friday" }, m_Manager.CurrentTrigger.Day.Cast<string>());
            Assert.Equal(AdministratorID, m_Manager.CurrentTrigger.CreatedBy);
            // Creator and creation time survive the edit. ToUniversalTime keeps the comparison
            // independent of the machine's time zone.
            Assert.Equal(new DateTime(2024, 1, 10, 10, 5, 0, DateTimeKind.Utc), m_Manager.CurrentTrigger.CreatedOn.ToUniversalTime());
        }

        [Fact]
        public void TheTriggerReportListsTheWorkflowsThatUseTheCondition()
        {
            // The report is an ArrayList read by position, and index 4 holds the workflows that
            // use the condition.
            ArrayList report = m_Manager.GetTriggerReport(NightlyConditionID);

            Assert.Equal(new[] { NightlyWorkflowID }, ((List<AutomationObjectInfoConstruct>)report[4]).Select(w => w.ID));
        }

        [Fact]
        public void IsTriggerActiveRefusesEveryTrigger()
        {
            IList<Trigger> triggers = TriggerUISingleton.Instance.GetLoadedTriggers();

            Assert.Contains(triggers, t => t.TriggerType == TriggerType.Schedule);
            // Every loaded trigger is reported inactive, and so is the Schedule construct type,
            // even though a Schedule trigger is loaded.
            Assert.All(triggers, t => Assert.False(TriggerUISingleton.Instance.IsTriggerActive(t)));
            Assert.False(TriggerUISingleton.Instance.IsTriggerConstructActive(TriggerType.Schedule));
        }

        /// <summary>
        /// Where the settings panel would open, does what its Apply does (or, with Apply false,
        /// what Cancel does: nothing).
        /// </summary>
        private sealed class ApplyingOperationManager : OperationManager
        {
            public ApplyingOperationManager(string prefsFolder)
                : base(prefsFolder)
            {
            }

            /// <summary>
            /// Apply starts true, so tests add triggers unless they switch it off.
            /// </summary>
            public bool Apply { get; set; } = true;

            /// <summary>
            /// SaveTriggerModifications saves CurrentTrigger, which each test sets before calling
            /// AddNewTrigger.
            /// </summary>
            protected override void ShowTriggerPanel()
            {
                if (Apply)
                {
                    SaveTriggerModifications();
                }
            }
        }
    }
}
