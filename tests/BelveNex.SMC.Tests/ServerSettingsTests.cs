/*
 * Tests the server settings pages' work end to end: each test logs in afresh, reads the server
 * construct, changes it or calls a manager operation, and reads the result back to check what the
 * server kept. LogIn must run before FetchServer, because FetchServer fetches by the ID that LogIn
 * stores in CurrentConstructInfo. Apply, Credentials and VaultConnections rely on replies arriving
 * before the call returns, so they read a captured value straight away. Revisions, the audit-log
 * query and the autodiscover exchange instead wait on an event or a background task.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BelveNex.Constructs.v11;
using BelveNex.Notifications.Exchange;
using BelveNex.SMC.GUI;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;
using Xunit;

namespace BelveNex.SMC.Tests
{
    /// <summary>
    /// The server settings pages' work (ServerPropertiesUC and the ServerUCs), done as the pages
    /// do it, through the OperationManager with the server stand-in behind it.
    /// </summary>
    public class ServerSettingsTests : IDisposable
    {
        private const string DefaultsID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";
        private const string AllUsers = "{CF0A8EFD-08A7-47b1-9A2A-335B743D284A}";
        private const string AdministratorsID = "{8293A4B5-0008-41C2-9D6E-7F8A9B0C1D01}";
        private const string OperatorsID = "{8293A4B5-0008-41C2-9D6E-7F8A9B0C1D02}";
        private const string JohnSmithID = "{718293A4-0007-40B1-8C5D-6E7F8A9B0C01}";
        private const string BackupTaskID = "{2C3D4E5F-0002-4B6C-9D0E-1F2A3B4C5D01}";

        /// <summary>
        /// A new GUID per instance keeps each test's preferences folder apart. xUnit builds a fresh
        /// instance for every test and calls Dispose after it, so no test sees another's saved
        /// preferences.
        /// </summary>
        private readonly string m_PrefsFolder = Path.Combine(Path.GetTempPath(), "smc-tests-" + Guid.NewGuid().ToString("N"));
        private readonly OperationManager m_Manager;

        public ServerSettingsTests()
        {
            m_Manager = new OperationManager(m_PrefsFolder);
        }

        public void Dispose()
        {
            if (Directory.Exists(m_PrefsFolder))
            {
                // Recursive delete, since the manager may have written files and subfolders under
                // the folder.
                Directory.Delete(m_PrefsFolder, true);
            }
        }

        /// <summary>
        /// Connects afresh (the stand-in loads its seed again) and sets the server's info as
        /// Window1 does before it opens the server's property list. Without a UI thread the
        /// server's replies are raised at once.
        /// </summary>
        private void LogIn(string username = "Administrator", string password = "admin")
        {
            SynchronizationContext.SetSynchronizationContext(null);
            // Connect and Login are asserted so that a failed login stops the test here, not later
            // at a null construct.
            Assert.True(m_Manager.Connect("localhost"));
            Assert.True(m_Manager.Login(username, password, false));
            m_Manager.FetchConstruct(ConstructType.ServerProperties, null);
            // The info is built from the construct fetched on the line before, so it carries the
            // live server ID that FetchServer fetches by.
            m_Manager.CurrentConstructInfo = new AutomationObjectInfoConstruct { ID = m_Manager.CurrentConstruct.ID, Type = ConstructType.ServerProperties };
        }

        /// <summary>
        /// What a server page's BindData does.
        /// </summary>
        private ServerPropertiesConstruct FetchServer()
        {
            // Cleared first so that only a fetch that sets CurrentConstruct gives a result; a
            // failed fetch then returns null rather than the construct read earlier.
            m_Manager.CurrentConstruct = null;
            m_Manager.FetchConstruct(ConstructType.ServerPropertiesConstruct, m_Manager.CurrentConstructInfo.ID);
            return (ServerPropertiesConstruct)m_Manager.CurrentConstruct;
        }

        /// <summary>
        /// What a page's Apply does after UnbindData.
        /// </summary>
        private void Apply()
        {
            // The changes are accepted before they are sent, the same order the pages use.
            m_Manager.AcceptChangesToCurrentConstruct();
            m_Manager.SendCurrentConstructsChanges();
        }

        private CredentialsEventArgs Credentials(CredentialConstruct credential, ActionType action)
        {
            CredentialsEventArgs reply = null;
            // The handler only records the reply. Because LogIn removed the synchronization
            // context, it runs inside ModifyCredentials, so reply is already set when that call
            // returns.
            EventHandler handler = (sender, e) => reply = (CredentialsEventArgs)e;
            m_Manager.CredentialsReceived += handler;
            m_Manager.ModifyCredentials(credential, action);
            // Detached after each call so that handlers from earlier calls don't pile up on the
            // manager and each reply goes to one capture only.
            m_Manager.CredentialsReceived -= handler;
            // A null here means the server raised no CredentialsReceived for this action.
            Assert.NotNull(reply);
            return reply;
        }

        private VaultConnectionsEventArgs VaultConnections(VaultConnectionConstruct connection, ActionType action)
        {
            VaultConnectionsEventArgs reply = null;
            // Works like Credentials: the reply is captured synchronously during
            // ModifyVaultConnections and the handler is removed again.
            EventHandler handler = (sender, e) => reply = (VaultConnectionsEventArgs)e;
            m_Manager.VaultConnectionsReceived += handler;
            m_Manager.ModifyVaultConnections(connection, action);
            m_Manager.VaultConnectionsReceived -= handler;
            Assert.NotNull(reply);
            return reply;
        }

        [Fact]
        public void TheServerPagesSettingsAreSavedAndReadBack()
        {
            LogIn();
            ServerPropertiesConstruct server = FetchServer();
            server.UseSSL = true;
            server.CertSearchValue = "server.example.com";
            server.ConfigurationConstruct.EmailServer.Port = 587;
            server.DefaultStaging = CompletionState.Pause;
            // Covers the main kinds of setting in one round: booleans, strings, a nested email
            // setting, an enum, a number and two lists.
            server.MaximumRunningWorkflows = 4;
            server.TimeoutUserIDs.Add(JohnSmithID);
            server.UseIPFilters = true;
            server.BlockedIPList.Add(new IPBlockEntry { IPAddressString = "10.0.0.0", IPSubnetString = "255.0.0.0" });
            // Counts SignalResponseReceived across one Apply. The check below expects exactly one
            // signal for a single save.
            int signals = 0;
            m_Manager.SignalResponseReceived += (sender, e) => signals++;
            Apply();

            server = FetchServer();
            Assert.Equal(1, signals);
            Assert.True(server.UseSSL);
            Assert.Equal("server.example.com", server.CertSearchValue);
            Assert.Equal(587, server.ConfigurationConstruct.EmailServer.Port);
            Assert.Equal(CompletionState.Pause, server.DefaultStaging);
            Assert.Equal(4, server.MaximumRunningWorkflows);
            // An exact match, so any ID in the saved list besides JohnSmithID fails the test.
            Assert.Equal(new[] { JohnSmithID }, server.TimeoutUserIDs);
            Assert.Equal("255.0.0.0", server.BlockedIPList.Single().IPSubnetString);
        }

        [Fact]
        public void AServerConstantAndASqlConnectionAddedGetIDsAndAreReadBack()
        {
            LogIn();
            ServerPropertiesConstruct server = FetchServer();
            // What the edit pages' UnbindData does with a new constant's view model.
            ConstantViewModel constant = new ConstantViewModel(new ConstantConstruct { ConstantUsage = ConstantUsageType.AutomationObject }, true)
            {
                Name = "ReportFolder", Comment = "Where reports go", IsEnabled = true, ClearTextValue = @"E:\Reports"
            };
            // Copies the view model's Name, Comment, IsEnabled and value into its
            // ConstantConstruct, which is the object added to the server's list.
            constant.SyncConstantConstruct();
            server.Constants.Add(constant.ConstantConstruct);
            // This is added straight as a construct with no view model, as a SQL connection
            // constant that is hidden and enabled.
            server.SqlConnectionConstants.Add(new ConstantConstruct { Name = "Orders", ClearTextValue = "Data Source=db;Initial Catalog=Orders", Hidden = true, Enabled = true });
            Apply();

            server = FetchServer();
            ConstantConstruct saved = server.Constants.Single(c => c.Name == "ReportFolder");
            // The new constant was sent without an ID, so a non-empty ID shows the server assigned
            // one when it saved it.
            Assert.False(string.IsNullOrEmpty(saved.ID));
            Assert.Equal(@"E:\Reports", saved.ClearTextValue);
            Assert.Equal("Where reports go", saved.Comment);
            Assert.True(saved.Enabled);
            Assert.False(string.IsNullOrEmpty(server.SqlConnectionConstants.Single(c => c.Name == "Orders").ID));
            // Single() also requires exactly one SQL connection constant after the save. The IDs
            // of the two new entries must differ even though they sit in separate lists.
            Assert.NotEqual(saved.ID, server.SqlConnectionConstants.Single().ID);

            // ConstantsUC's Remove: the list is rebuilt without the constant and sent at once.
            server.Constants.RemoveAll(c => c.ID == saved.ID);
            Apply();
            Assert.DoesNotContain(FetchServer().Constants, c => c.Name == "ReportFolder");
        }

        [Fact]
        public void HolidayCategoriesAndDatesAreSavedAndReadBack()
        {
            LogIn();
            ServerPropertiesConstruct server = FetchServer();
            // Splits the server's flat holiday list into a dictionary keyed by category name.
            // Dictionary.Add on the next line throws if a "Plant" category already exists.
            Dictionary<string, List<HolidayGUIConstruct>> holidays = Utility.GenerateHolidayCollections(server.DefaultHolidays);
            // The string is "name,date". No calendar code is given, which the last assertion
            // expects to read back as 0.
            holidays.Add("Plant", new List<HolidayGUIConstruct> { new HolidayGUIConstruct("Inventory,2024-12-30") });
            // Flattens the dictionary, including the new category, back into the form the server
            // stores.
            server.DefaultHolidays = Utility.GenerateFlatHolidays(holidays);
            Apply();

            HolidayGUIConstruct day = Utility.GenerateHolidayCollections(FetchServer().DefaultHolidays)["Plant"].Single();
            Assert.Equal("Inventory", day.Name);
            Assert.Equal(new DateTime(2024, 12, 30), day.Date);
            Assert.Equal(0, day.CalendarCode);
        }

        [Fact]
        public void TheServerTestsTheDataStoreTheFormedStringNames()
        {
            LogIn();
            // Port 0 lets the system pick a free port. The listener accepts TCP connections, which
            // is all the reachability tests below need from a database.
            TcpListener database = new TcpListener(IPAddress.Loopback, 0);
            database.Start();
            int port = ((IPEndPoint)database.LocalEndpoint).Port;
            try
            {
                // What the Test button sends for SQL Server.
                string reachable = StringManager.GetFormedConnectionString((int)DataStoreType.MSSQL, "localhost," + port, "Automation", "sa", "pw");
                Assert.True(m_Manager.TestConnectionFromServer(DataStoreType.MSSQL, reachable));
                Assert.True(m_Manager.TestConnectionFromServer(DataStoreType.OracleODBC, StringManager.GetFormedConnectionString((int)DataStoreType.OracleODBC, "localhost:" + port, "Automation", "u", "p")));
            }
            finally
            {
                // The listener is stopped in finally so the port is released even if an assertion
                // above throws.
                database.Stop();
            }

            // Nothing listens on the port any more, and this raw string has no user or password;
            // the server must answer false.
            Assert.False(m_Manager.TestConnectionFromServer(DataStoreType.MSSQL, "Data Source=localhost," + port + ";Initial Catalog=Automation"));
            // There is no Data Source at all, so no address exists to reach.
            Assert.False(m_Manager.TestConnectionFromServer(DataStoreType.MSSQL, "Initial Catalog=Automation"));
            // The XML store takes no connection string, and an empty one passes.
            Assert.True(m_Manager.TestConnectionFromServer(DataStoreType.Xml, string.Empty));
        }

        [Fact]
        public void ADataStoreChangeIsRefusedForAStringThatNamesNothingReachable()
        {
            LogIn();
            TcpListener database = new TcpListener(IPAddress.Loopback, 0);
            database.Start();
            // The port is read while the listener runs and closed on the next line, which leaves
            // an address that nothing answers.
            string connectionString = "Data Source=localhost," + ((IPEndPoint)database.LocalEndpoint).Port + ";Initial Catalog=Automation;User ID=sa;Password=pw";
            database.Stop();

            Assert.False(m_Manager.ChangeDataStore(connectionString, DataStoreType.MSSQL, string.Empty, DataStoreType.Xml));
            // After the refusal the store must still be the XML one it started as.
            Assert.Equal(DataStoreType.Xml, FetchServer().DataStore);

            // A new listener makes the second attempt reachable. The system may pick a different
            // port, so the string is built again.
            database = new TcpListener(IPAddress.Loopback, 0);
            database.Start();
            connectionString = "Data Source=localhost," + ((IPEndPoint)database.LocalEndpoint).Port + ";Initial Catalog=Automation;User ID=sa;Password=pw";
            try
            {
                Assert.True(m_Manager.ChangeDataStore(connectionString, DataStoreType.MSSQL, string.Empty, DataStoreType.Xml));
            }
            finally
            {
                database.Stop();
            }
            ServerPropertiesConstruct server = FetchServer();
            Assert.Equal(DataStoreType.MSSQL, server.DataStore);
            // The server keeps the connection string exactly as sent.
            Assert.Equal(connectionString, server.ConnectionString);
        }

        [Fact]
        public void ChoosingTheEmbeddedDatabaseSwitchesTheStore()
        {
            // What DataStoreUC's ValidateData sends for the embedded database: the server makes
            // it, as it makes its XML store.
            LogIn();
            // The file path is built in InfoManager.ServerDatabaseFolder. No listener is needed
            // because this store is a file, not a network server.
            string connectionString = string.Format("Data Source={0}\\BPA Local Database.vdb3", InfoManager.ServerDatabaseFolder);
            Assert.True(m_Manager.ChangeDataStore(connectionString, DataStoreType.VistaDB, string.Empty, DataStoreType.Xml));
            Assert.Equal(DataStoreType.VistaDB, FetchServer().DataStore);
        }

        /// <summary>
        /// An autodiscover service on this machine: it asks for Basic credentials, keeps the user
        /// name it is given and answers with its EWS address.
        /// </summary>
        private static string ServeAutodiscover(TcpListener listener, X509Certificate2 certificate, List<string> logins)
        {
            // The reply the client must parse: its EwsUrl element is the address the test expects
            // on discovery.Url.
            const string answer = "<Autodiscover xmlns=\"http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006\">" +
                "<Response xmlns=\"http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a\"><Account><Action>settings</Action>" +
                "<Protocol><Type>EXCH</Type><EwsUrl>https://mail.example.com/EWS/Exchange.asmx</EwsUrl></Protocol></Account></Response></Autodiscover>";
            // Each pass serves one connection. An unauthenticated request gets the 401 challenge,
            // the client connects again with credentials, and the loop returns on that second
            // request. If none arrives, the listener.Stop in the test makes AcceptTcpClient throw,
            // which ends the task.
            while (true)
            {
                using (SslStream stream = new SslStream(listener.AcceptTcpClient().GetStream()))
                {
                    // The client checks the server's certificate during this handshake; the test
                    // sets IgnoreServerCertificate because the certificate is self-signed.
                    stream.AuthenticateAsServer(certificate);
                    string request = string.Empty;
                    byte[] buffer = new byte[4096];
                    int read;
                    // Reads until the request body's closing tag has arrived or the client closes
                    // the stream. Read may return any part of the data, so the chunks are
                    // appended.
                    while (!request.Contains("</Autodiscover>") && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        request += Encoding.UTF8.GetString(buffer, 0, read);
                    }
                    string authorization = request.Split("\r\n").FirstOrDefault(h => h.StartsWith("Authorization: Basic "));
                    string reply = "HTTP/1.1 401 Unauthorized\r\nWWW-Authenticate: Basic realm=\"mail\"\r\nConnection: close\r\nContent-Length: 0\r\n\r\n";
                    if (authorization != null)
                    {
                        // "Authorization: " is 15 characters and "Basic " is 6 more, so
                        // Substring(21) leaves only the Base64 text, which decodes to
                        // "user:password".
                        logins.Add(Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(21))));
                        // Content-Length counts UTF-8 bytes, not characters, which is what the
                        // HTTP header means.
                        reply = "HTTP/1.1 200 OK\r\nContent-Type: text/xml\r\nConnection: close\r\nContent-Length: " + Encoding.UTF8.GetByteCount(answer) + "\r\n\r\n" + answer;
                    }
                    stream.Write(Encoding.UTF8.GetBytes(reply));
                    // Only the authorized request is returned. After a 401 the using block closes
                    // this connection and the loop waits for the client's retry.
                    if (authorization != null)
                    {
                        return request;
                    }
                }
            }
        }

        [Fact]
        public void ExchangeDiscoveryLogsInWithTheAddressWhenNoUserIsSetAndFindsTheServer()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The domain part of the address includes the listener's port, so discovery based on
            // the address's domain reaches this local service.
            string address = "jane@localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            List<string> logins = new List<string>();
            using (RSA key = RSA.Create(2048))
            using (X509Certificate2 certificate = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)))
            {
                // The service runs on a pool thread because AutoDiscoverEWSUrl blocks the test
                // thread until it has its answer.
                Task<string> service = Task.Run(() => ServeAutodiscover(listener, certificate, logins));
                // What ExchangeUserControl's AutoDiscover hands the worker: no Exchange field sets the user name.
                EmailServerConstruct discovery = new EmailServerConstruct { EmailAddress = address, Password = "pw", DomainName = string.Empty, IgnoreServerCertificate = true };
                try
                {
                    Discover.AutoDiscoverEWSUrl(discovery);
                }
                finally
                {
                    // Stopping the listener also ends the service's loop if discovery failed
                    // before it sent credentials.
                    listener.Stop();
                }

                // service.Result is the authorized request, which must name the full address in
                // its EMailAddress element.
                Assert.Contains("<EMailAddress>" + address + "</EMailAddress>", service.Result);
                // Exactly one login, made with the whole address as the user name, since
                // DomainName is empty and no user name is set.
                Assert.Equal(new[] { address + ":pw" }, logins);
                Assert.Equal("https://mail.example.com/EWS/Exchange.asmx", discovery.Url);
                Assert.Equal("https", discovery.Protocol);
            }
        }

        [Fact]
        public void ClearingALogTableEmptiesThatTableOnly()
        {
            // The seed has one workflow run, one step of it and one run outside any workflow.
            LogIn();
            // The Instances trim removes only "Nightly backup", which marks it as the workflow-run
            // entry; the step and the separate run remain.
            Assert.True(m_Manager.TrimLoggingTable(TableToTrim.Instances));
            Assert.Equal(new[] { "Back up database", "Clean temp folder" }, m_Manager.FetchNewExecutionEvents().Select(e => e.Name).OrderBy(n => n));

            // A new login reloads the seed, so each trim below starts from the same three entries.
            LogIn();
            // The step "Back up database" is the one removed, while the workflow run and the
            // separate run stay.
            Assert.True(m_Manager.TrimLoggingTable(TableToTrim.TaskSteps));
            Assert.Equal(new[] { "Clean temp folder", "Nightly backup" }, m_Manager.FetchNewExecutionEvents().Select(e => e.Name).OrderBy(n => n));

            LogIn();
            // Removes the run outside any workflow, "Clean temp folder".
            Assert.True(m_Manager.TrimLoggingTable(TableToTrim.InstanceExecution));
            Assert.Equal(new[] { "Back up database", "Nightly backup" }, m_Manager.FetchNewExecutionEvents().Select(e => e.Name).OrderBy(n => n));

            // There is no LogIn before this trim; it acts on audit events, a table the three trims
            // above did not check.
            Assert.True(m_Manager.TrimLoggingTable(TableToTrim.AuditEvents));
            List<GeneralEventConstruct> audit = null;
            using (ManualResetEventSlim finished = new ManualResetEventSlim())
            {
                m_Manager.ReportsGeneralEventConstructsReceived += (sender, e) => audit = ((GeneralQueryEventArgs)e).List;
                m_Manager.ReportsGeneralEventConstructsFinished += (sender, e) => finished.Set();
                // This reply arrives through events that don't depend on the missing
                // synchronization context, so the test waits up to five seconds for the finished
                // signal.
                m_Manager.ReportsGetLogEventsRequestMessage(string.Empty, 100);
                Assert.True(finished.Wait(5000));
            }
            // Either no list or an empty one counts as "no audit events left".
            Assert.True(audit == null || audit.Count == 0);
        }

        private List<int> Revisions(string constructID)
        {
            List<SnapshotInfoConstruct> revisions = null;
            // Snapshot info is awaited on an event with a five-second limit, unlike the credential
            // helpers, which read their reply as soon as the call returns.
            using (ManualResetEventSlim received = new ManualResetEventSlim())
            {
                EventHandler handler = (sender, e) => { revisions = ((SnapshotInfosEventArgs)e).List; received.Set(); };
                m_Manager.SnapshotsInfoReceived += handler;
                m_Manager.RequestSnapshotInfos(constructID);
                Assert.True(received.Wait(5000));
                m_Manager.SnapshotsInfoReceived -= handler;
            }
            // Only version numbers are compared, in ascending order, so the server's list order
            // doesn't matter.
            return revisions.Select(r => r.Version).OrderBy(v => v).ToList();
        }

        [Fact]
        public void TrimmingRevisionsKeepsTheLatestAndTrimmingNowKeepsOnlyTheCurrentOne()
        {
            LogIn();
            AutomationObjectInfoConstruct task = m_Manager.TreeContents.Single(c => c.ID == BackupTaskID);
            // Three saves on top of the seed's one revision give versions 1 to 4.
            for (int save = 1; save <= 3; save++)
            {
                m_Manager.FetchConstruct(task);
                ((TaskConstruct)m_Manager.CurrentConstruct).Notes = "Save " + save;
                Apply();
            }
            Assert.Equal(new[] { 1, 2, 3, 4 }, Revisions(BackupTaskID));

            // VersioningUC's Apply trims as chosen before it saves; its "trim now" passes -1. The
            // first revision is the seed's, archived in 2024.
            Assert.True(m_Manager.TrimRevision(VersioningBehavior.TrimByDay, 30));
            // Trimming by day with 30 drops version 1, the only revision older than that, and
            // keeps 2 to 4.
            Assert.Equal(new[] { 2, 3, 4 }, Revisions(BackupTaskID));
            // Trimming by count with 2 keeps the newest two: 3 and 4.
            Assert.True(m_Manager.TrimRevision(VersioningBehavior.TrimByCount, 2));
            Assert.Equal(new[] { 3, 4 }, Revisions(BackupTaskID));
            // A day value of -1 leaves only the current revision, 4.
            Assert.True(m_Manager.TrimRevision(VersioningBehavior.TrimByDay, -1));
            Assert.Equal(new[] { 4 }, Revisions(BackupTaskID));
        }

        [Fact]
        public void SystemPermissionsSetAreReadBackAndDecideWhatAUserMayDo()
        {
            LogIn();
            List<SystemPermissionsConstruct> permissions = null;
            BindingList<UserConstruct> users = null;
            List<UserGroupConstruct> groups = null;
            // All three lists are filled through ref. Users and groups must include the IDs used
            // below, or the entries made for them would point at nothing.
            m_Manager.GetSystemPermissions(ref permissions, ref users, ref groups);
            Assert.Contains(users, u => u.ID == JohnSmithID);
            Assert.Contains(groups, g => g.ID == OperatorsID);

            // What SecurityUC sends: every entry, each marked as the page left it.
            permissions.Add(new SystemPermissionsConstruct { GroupID = JohnSmithID, CredentialsSettingsAccess = true, ConstructAction = ActionType.Insert });
            permissions.Single(p => p.GroupID == OperatorsID).ConstructAction = ActionType.Delete;
            SystemPermissionsConstruct administrators = permissions.Single(p => p.GroupID == AdministratorsID);
            administrators.VaultConnectionsAccess = false;
            administrators.ConstructAction = ActionType.Update;
            // Entries marked Insert, Delete and Update go together in one call; entries with no
            // mark are sent as well.
            m_Manager.SetSystemPermissions(permissions);

            permissions = null;
            m_Manager.GetSystemPermissions(ref permissions, ref users, ref groups);
            // Operators is gone and John Smith is added. Ordered as strings, JohnSmithID's "{7"
            // sorts before AdministratorsID's "{8".
            Assert.Equal(new[] { JohnSmithID, AdministratorsID }, permissions.Select(p => p.GroupID).OrderBy(id => id));
            Assert.False(permissions.Single(p => p.GroupID == AdministratorsID).VaultConnectionsAccess);
            Assert.False(string.IsNullOrEmpty(permissions.Single(p => p.GroupID == JohnSmithID).ID));

            // The login switches to jsmith, whose permission check below must use the entry just
            // saved for him.
            Assert.True(m_Manager.Login("jsmith", "Operator#1", false));
            Assert.True(m_Manager.ValidateSystemOperation(SystemPermissionType.CredentialsSettingsAccess));
            // VersionControlAccess was never set on jsmith's entry, so it is denied.
            Assert.False(m_Manager.ValidateSystemOperation(SystemPermissionType.VersionControlAccess));
        }

        [Fact]
        public void ApiPermissionsSetAreReadBack()
        {
            LogIn();
            List<ApiPermissionsConstruct> permissions = null;
            BindingList<UserConstruct> users = null;
            List<UserGroupConstruct> groups = null;
            m_Manager.GetSystemApiPermissions(ref permissions, ref users, ref groups);
            Assert.Empty(permissions);

            // What APISecurityUC sends once the server has the page's construct.
            permissions.Add(new ApiPermissionsConstruct { GroupID = OperatorsID, View = true, Run = true, ConstructAction = ActionType.Add });
            permissions.Add(new ApiPermissionsConstruct { GroupID = JohnSmithID, View = true, ConstructAction = ActionType.Add });
            m_Manager.SetSystemApiPermissions(permissions);
            // The records are read back before they are changed, so the Edit and Delete below act
            // on the server's copies rather than the ones first sent.
            m_Manager.GetSystemApiPermissions(ref permissions, ref users, ref groups);
            permissions.Single(p => p.GroupID == OperatorsID).Run = false;
            permissions.Single(p => p.GroupID == OperatorsID).ConstructAction = ActionType.Edit;
            permissions.Single(p => p.GroupID == JohnSmithID).ConstructAction = ActionType.Delete;
            m_Manager.SetSystemApiPermissions(permissions);

            m_Manager.GetSystemApiPermissions(ref permissions, ref users, ref groups);
            // Single() proves the Delete took effect; only Operators remains, with View kept and
            // Run now false.
            ApiPermissionsConstruct operators = permissions.Single();
            Assert.Equal(OperatorsID, operators.GroupID);
            Assert.True(operators.View);
            Assert.False(operators.Run);
        }

        [Fact]
        public void ACredentialSavedAndSelectedReturnsItsValue()
        {
            LogIn();
            // What CredentialsEditUC's UnbindData sends for a new credential.
            CredentialViewModel model = new CredentialViewModel(new CredentialConstruct { ParentID = DefaultsID }) { Name = "BackupAccount", Comment = "For backups", IsEnabled = true };
            // Copies the view model's name, comment and enabled flag into its CredentialConstruct.
            // AllowedUsers and Value are then set on the construct directly.
            model.SyncCredentialConstruct();
            model.CredentialConstruct.AllowedUsers = OperatorsID + "," + JohnSmithID;
            model.CredentialConstruct.Value = "S3cret!";
            Assert.False(Credentials(model.CredentialConstruct, ActionType.Add).IsError);

            CredentialConstruct listed = Credentials(null, ActionType.List).List.Single();
            Assert.Equal("BackupAccount", listed.Name);
            // The list action returns records without their secret value; only Select returns it.
            Assert.Null(listed.Value);
            // The access text is built from AllowedUsers by looking up names in the given users
            // and groups. Its order differs from the ID order in AllowedUsers.
            Assert.Equal("John Smith, Operators", new CredentialViewModel(listed, m_Manager.Users.ToList(), m_Manager.FetchUserGroups()).Access);

            // The list's enable toggle sends the listed record, without its value.
            listed.Enabled = false;
            // The listed record has a null Value; the Select below shows the update keeps the
            // stored secret rather than clearing it.
            Assert.False(Credentials(listed, ActionType.Update).IsError);

            CredentialConstruct selected = Credentials(listed, ActionType.Select).List.Single();
            Assert.Equal("S3cret!", selected.Value);
            Assert.False(selected.Enabled);
            Assert.Equal("For backups", selected.Comment);
        }

        [Fact]
        public void ACredentialWhoseNameIsTakenOrThatIsGoneIsAnError()
        {
            LogIn();
            Credentials(new CredentialConstruct { Name = "Service", Value = "a", AllowedUsers = AllUsers }, ActionType.Add);
            // The names differ only in case and the add is refused, so name clashes are checked
            // case-insensitively.
            Assert.True(Credentials(new CredentialConstruct { Name = "SERVICE", Value = "b", AllowedUsers = AllUsers }, ActionType.Add).IsError);

            CredentialConstruct listed = Credentials(null, ActionType.List).List.Single();
            Assert.False(Credentials(listed, ActionType.Remove).IsError);
            Assert.Empty(Credentials(null, ActionType.List).List);
            // After removal, Select returns an empty list rather than an error.
            Assert.Empty(Credentials(listed, ActionType.Select).List);
            // A second remove of the same record is reported as an error.
            Assert.True(Credentials(listed, ActionType.Remove).IsError);
        }

        [Fact]
        public void AVaultConnectionsSettingsRoundTripAndAreKeptEncrypted()
        {
            LogIn();
            // What VaultConnectionsEditUC's UnbindData sends for a new connection.
            VaultConnectionsViewModel model = new VaultConnectionsViewModel(new VaultConnectionConstruct { ParentID = DefaultsID })
            {
                Name = "CyberArkProd", EndPoint = "https://vault.example.com", Port = "443", UserName = "svc", Password = "pw",
                APPID = "Automation", SafeName = "Ops", TimeOut = "60", IsEnabled = true, AllowedUsers = AllUsers
            };
            // Copies the view model's fields into its VaultConnectionConstruct; the list below
            // shows the connection details are stored in AuthorizationInformation.
            model.SyncVaultConnectionConstruct();
            Assert.False(VaultConnections(model.VaultConnectionConstruct, ActionType.AMAdd).IsError);

            VaultConnectionConstruct listed = VaultConnections(null, ActionType.Retrieve).List.Single();
            // The list shows AuthorizationInformation still encrypted, so a record must be fetched
            // and wrapped in a view model to read its fields.
            Assert.True(StringManager.IsStringEncryptedWithMostAdvanced(listed.AuthorizationInformation));

            // The list's enable toggle sends the listed record back as it came.
            listed.Enabled = false;
            Assert.False(VaultConnections(listed, ActionType.AMModify).IsError);

            // Building the view model from the fetched record decodes the stored settings back
            // into separate properties.
            VaultConnectionsViewModel fetched = new VaultConnectionsViewModel(VaultConnections(listed, ActionType.AMFetch).List.Single());
            Assert.Equal("https://vault.example.com", fetched.EndPoint);
            Assert.Equal("pw", fetched.Password);
            Assert.Equal("Automation", fetched.APPID);
            Assert.Equal("Ops", fetched.SafeName);
            Assert.Equal("60", fetched.TimeOut);
            Assert.False(fetched.IsEnabled);
            // VaultType was never set on the model, so this is the type a connection gets when
            // none is given.
            Assert.Equal(VaultType.Cyberark, fetched.VaultType);

            Assert.False(VaultConnections(listed, ActionType.Delete).IsError);
            // After Delete, the Retrieve list is empty again.
            Assert.Empty(VaultConnections(null, ActionType.Retrieve).List);
        }
    }
}
