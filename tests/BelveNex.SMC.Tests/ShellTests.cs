/*
 * Exercises OperationManager's object search, the search pane's six sort comparers and the console
 * update check against a server reached on localhost. xUnit builds a new instance for each test,
 * so each test gets its own manager over a fresh temporary preferences folder, and Dispose deletes
 * that folder afterwards. Tests that need the server call LogIn first. Search subscribes to
 * SearchResultsReceived around a single RequestSearch call and returns the list that the event
 * carried. The update tests build a second manager over the same folder to show which preferences
 * carry over to the next start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelveNex.Constructs.v11;
using BelveNex.Messages.WCF;
using BelveNex.SMC.GUI;
using Xunit;

namespace BelveNex.SMC.Tests
{
    /// <summary>
    /// Window1's search pane and update offer, through the OperationManager with the server
    /// stand-in behind it, and the search pane's sort comparers.
    /// </summary>
    public class ShellTests : IDisposable
    {
        /// <summary>
        /// The GUID in the name keeps runs apart. Nothing here creates the folder, which is why
        /// Dispose checks that it exists before deleting it.
        /// </summary>
        private readonly string m_PrefsFolder = Path.Combine(Path.GetTempPath(), "smc-shell-" + Guid.NewGuid().ToString("N"));
        private readonly OperationManager m_Manager;

        public ShellTests()
        {
            // The manager is only constructed here, not connected, because one test connects
            // without logging in.
            m_Manager = new OperationManager(m_PrefsFolder);
        }

        public void Dispose()
        {
            if (Directory.Exists(m_PrefsFolder))
            {
                // The delete is recursive because saved preferences may leave files inside the
                // folder.
                Directory.Delete(m_PrefsFolder, true);
            }
        }

        /// <summary>
        /// Connect and Login are asserted separately, so a failure shows at the step that broke
        /// rather than as empty results later. The manager is returned so that a new one can be
        /// built and logged in on one line.
        /// </summary>
        private static OperationManager LogIn(OperationManager manager)
        {
            Assert.True(manager.Connect("localhost"));
            Assert.True(manager.Login("Administrator", "admin", false));
            return manager;
        }

        private List<ObjectSearchResult> Search(string term, SearchOptionsViewModel options)
        {
            List<ObjectSearchResult> results = null;
            // The handler only stores the list it receives. It is removed straight after the call,
            // so results stays null unless the event is raised before RequestSearch returns.
            EventHandler handler = (sender, e) => results = ((SearchResultsEventArgs)e).List;
            m_Manager.SearchResultsReceived += handler;
            m_Manager.RequestSearch(term, options);
            // Without removing it, each earlier handler would also run on every later search made
            // through the same manager.
            m_Manager.SearchResultsReceived -= handler;
            return results;
        }

        private static string[] Names(IEnumerable<ObjectSearchResult> results)
        {
            // The names are sorted so that assertions do not depend on the order in which results
            // come back.
            return results.Select(r => r.ObjectInfo.Name).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void ASearchByNameFindsExactlyTheObjectsSoNamedWithTheirFolderAndMatch()
        {
            LogIn(m_Manager);

            // Properties and content are switched off, so only the name criterion applies. The
            // term is in upper case while the names are in mixed case, so a match here shows that
            // case is ignored.
            List<ObjectSearchResult> results = Search("NIGHT", new SearchOptionsViewModel { SearchProperties = false, SearchContent = false });

            // The folder "Nightly" is no object kind the options offer.
            Assert.Equal(new[] { "Every night at 2", "Nightly backup" }, Names(results));
            // Single also fails if two results carry this name.
            ObjectSearchResult workflow = results.Single(r => r.ObjectInfo.Name == "Nightly backup");
            // FolderPath is the backslash-joined folder chain above the workflow, and it includes
            // the folder that the results themselves leave out.
            Assert.Equal("Repository\\Workflows\\Nightly", workflow.FolderPath);
            // A name-only search gives one match per object, holding the criterion and the term as
            // it was typed.
            SearchMatch match = Assert.Single(workflow.Matches);
            Assert.Equal(SearchTypes.Name, match.Criteria);
            Assert.Equal("NIGHT", match.SearchTerm);
            // SearchUC lets a condition open only while its trigger type is active.
            ObjectSearchResult condition = results.Single(r => r.ObjectInfo.Name == "Every night at 2");
            // A condition result carries both its automation object type and its trigger type.
            Assert.Equal(ConstructType.Condition, condition.ObjectInfo.AutomationObjectType);
            Assert.Equal(TriggerType.Schedule, condition.ObjectInfo.TriggerType);
        }

        [Fact]
        public void ASearchByPropertiesOrContentFindsExactlyTheObjectsWhoseFieldsHoldTheTerm()
        {
            LogIn(m_Manager);

            // Each call switches off the two criteria it is not testing, so any hit can only come
            // from the remaining one.
            List<ObjectSearchResult> byProperties = Search("database", new SearchOptionsViewModel { SearchName = false, SearchContent = false });
            List<ObjectSearchResult> byContent = Search("sqlcmd", new SearchOptionsViewModel { SearchName = false, SearchProperties = false });

            Assert.Equal(new[] { "Back up database", "Nightly backup" }, Names(byProperties));
            // Each object found by properties has exactly one match, and that match is in its
            // Notes property.
            Assert.All(byProperties, r => Assert.Equal("Notes", Assert.Single(r.Matches).PropertyName));
            ObjectSearchResult task = Assert.Single(byContent);
            Assert.Equal("Back up database", task.ObjectInfo.Name);
            // A content hit is reported with Content as its criterion.
            Assert.Equal(SearchTypes.Content, Assert.Single(task.Matches).Criteria);
        }

        [Fact]
        public void AClearedKindIsLeftOutAndNothingIsFoundBeforeALogIn()
        {
            // While connected but not logged in, the search still raises its event with an empty
            // list. Assert.Empty would throw on null.
            Assert.True(m_Manager.Connect("localhost"));
            Assert.Empty(Search("night", new SearchOptionsViewModel()));

            Assert.True(m_Manager.Login("Administrator", "admin", false));
            // Clearing SearchWorkflows drops the workflow that the same term found earlier,
            // leaving only the condition. The lower-case term finds it just as the upper-case one
            // did.
            Assert.Equal(new[] { "Every night at 2" }, Names(Search("night", new SearchOptionsViewModel { SearchWorkflows = false })));
        }

        [Fact]
        public void ResultsSortByNameDateAndTypeAsTheComparersSay()
        {
            LogIn(m_Manager);
            // A one-letter term gives a broad list, and each result is wrapped in the view model
            // that the comparers sort.
            List<ObjectSearchResultViewModel> items = Search("e", new SearchOptionsViewModel { SearchProperties = false, SearchContent = false })
                .Select(r => new ObjectSearchResultViewModel { ObjectInfo = r.ObjectInfo, FolderPath = r.FolderPath })
                .ToList();
            // With more than five items, a comparer that sorts by the wrong key or in the wrong
            // direction is unlikely to pass by chance.
            Assert.True(items.Count > 5);

            // The comparers implement the non-generic IComparer, so each one sorts a fresh
            // ArrayList copy. The sorted items are then projected back to their object infos.
            Func<IComparer, List<AutomationObjectInfoConstruct>> sorted = comparer =>
            {
                ArrayList list = new ArrayList(items);
                list.Sort(comparer);
                return list.Cast<ObjectSearchResultViewModel>().Select(i => i.ObjectInfo).ToList();
            };

            // Each comparer is checked against a LINQ ordering of the same key. Only the keys are
            // compared, so the order in which tied items land does not matter.
            Assert.Equal(items.Select(i => i.ObjectInfo.Name).OrderBy(n => n, StringComparer.CurrentCulture), sorted(new SortByNameAsc()).Select(i => i.Name));
            Assert.Equal(items.Select(i => i.ObjectInfo.Name).OrderByDescending(n => n, StringComparer.CurrentCulture), sorted(new SortByNameDesc()).Select(i => i.Name));
            Assert.Equal(items.Select(i => i.ObjectInfo.ModifiedOn).OrderBy(d => d), sorted(new SortByDateAsc()).Select(i => i.ModifiedOn));
            Assert.Equal(items.Select(i => i.ObjectInfo.ModifiedOn).OrderByDescending(d => d), sorted(new SortByDateDesc()).Select(i => i.ModifiedOn));
            // Types are ordered by the enum member's name as text, not by its numeric value.
            Assert.Equal(items.Select(i => i.ObjectInfo.Type.ToString()).OrderBy(t => t, StringComparer.CurrentCulture), sorted(new SortByTypeAsc()).Select(i => i.Type.ToString()));
            Assert.Equal(items.Select(i => i.ObjectInfo.Type.ToString()).OrderByDescending(t => t, StringComparer.CurrentCulture), sorted(new SortByTypeDesc()).Select(i => i.Type.ToString()));
        }

        [Fact]
        public void TheUpdateCheckOffersANewerVersionAndNotAnEqualOne()
        {
            LogIn(m_Manager);
            // The check offers nothing unless this preference is on, as the last test shows.
            m_Manager.DesktopUserPrefs.AutomaticallyCheckProductVersion = true;

            Assert.Equal("22.2.0.12", m_Manager.GetNewerConsoleVersion("22.1.0.64"));
            Assert.Null(m_Manager.GetNewerConsoleVersion("22.2.0.12"));
            Assert.Null(m_Manager.GetNewerConsoleVersion("23.0.0.1"));
        }

        [Fact]
        public void AWeeklyCheckIsMadeAgainOnlyOnceTheWeekHasPassed()
        {
            LogIn(m_Manager);
            m_Manager.DesktopUserPrefs.AutomaticallyCheckProductVersion = true;
            // With Weekly, whether a check is made depends on the stored time of the last one.
            m_Manager.DesktopUserPrefs.ProductCheckFrequency = ScheduleType.Weekly;
            Assert.Equal("22.2.0.12", m_Manager.GetNewerConsoleVersion("22.1.0.64"));

            // The preferences keep when the check was made: the next start within the week makes none.
            OperationManager restarted = LogIn(new OperationManager(m_PrefsFolder));
            // The restarted manager reads the check time that the first manager kept, so it
            // returns null within the week.
            Assert.Null(restarted.GetNewerConsoleVersion("22.1.0.64"));

            // Moving the last check back eight days puts it more than a week in the past, so the
            // check runs again.
            restarted.DesktopUserPrefs.LastProductCheck = DateTime.UtcNow.AddDays(-8);
            Assert.Equal("22.2.0.12", restarted.GetNewerConsoleVersion("22.1.0.64"));
        }

        [Fact]
        public void DoNotAskAgainIsSavedAndStopsTheOfferAtTheNextStart()
        {
            // UpdateUC's "Do not ask again" box does this.
            m_Manager.DesktopUserPrefs.AutomaticallyCheckProductVersion = false;
            // Saving writes the flag into the folder; without this step the restarted manager
            // would not see the change.
            m_Manager.SaveDesktopUserPrefs();

            OperationManager restarted = LogIn(new OperationManager(m_PrefsFolder));

            // Logging in does not reset the saved flag.
            Assert.False(restarted.DesktopUserPrefs.AutomaticallyCheckProductVersion);
            // With the flag off, the check returns null even though a newer version exists.
            Assert.Null(restarted.GetNewerConsoleVersion("22.1.0.64"));
        }
    }
}
