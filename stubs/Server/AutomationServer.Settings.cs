// Stand-in for the automation server: the server settings pages' requests. System and API
// permissions, credentials and vault connections (their secrets kept encrypted), trimming the log
// tables and the revisions, and testing and changing the data store, which tries to reach what a
// connection string names from this machine.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;

namespace BelveNex.ServerStandIn
{
    public partial class AutomationServer
    {
        /// <summary>
        /// How long a data-store test waits for the database's host to answer.
        /// </summary>
        private const int DataStoreTimeoutMilliseconds = 3000;

        /// <summary>
        /// Credentials, each Value encrypted with StringManager.
        /// </summary>
        private readonly List<CredentialConstruct> m_Credentials = new List<CredentialConstruct>();

        /// <summary>
        /// Vault connections, each AuthorizationInformation encrypted with StringManager.
        /// </summary>
        private readonly List<VaultConnectionConstruct> m_VaultConnections = new List<VaultConnectionConstruct>();

        private readonly List<ApiPermissionsConstruct> m_ApiPermissions = new List<ApiPermissionsConstruct>();

        #region Permissions

        public List<SystemPermissionsConstruct> GetSystemPermissions()
        {
            lock (m_Lock)
            {
                return m_Seed.SystemPermissions.Select(Copy).ToList();
            }
        }

        /// <summary>
        /// Applies each entry as its ConstructAction says: Add inserts it (with a new ID), Modify
        /// replaces the entry with its ID, Delete removes it; entries without an action are
        /// unchanged.
        /// </summary>
        public void SetSystemPermissions(List<SystemPermissionsConstruct> permissions)
        {
            lock (m_Lock)
            {
                ApplyActions(m_Seed.SystemPermissions, permissions);
            }
        }

        public List<ApiPermissionsConstruct> GetApiPermissions()
        {
            lock (m_Lock)
            {
                return m_ApiPermissions.Select(Copy).ToList();
            }
        }

        /// <summary>
        /// Applies each entry as SetSystemPermissions does.
        /// </summary>
        public void SetApiPermissions(List<ApiPermissionsConstruct> permissions)
        {
            lock (m_Lock)
            {
                ApplyActions(m_ApiPermissions, permissions);
            }
        }

        private static void ApplyActions<T>(List<T> stored, List<T> changes) where T : ObjectConstruct
        {
            foreach (T change in changes)
            {
                T copy = Copy(change);
                int index = stored.FindIndex(p => p.ID != null && SameID(p.ID, copy.ID));
                switch (copy.ConstructAction)
                {
                    case ActionType.Add:
                        copy.ID = NewID();
                        copy.ConstructAction = ActionType.None;
                        stored.Add(copy);
                        break;
                    case ActionType.Modify:
                        copy.ConstructAction = ActionType.None;
                        if (index >= 0)
                        {
                            stored[index] = copy;
                        }
                        break;
                    case ActionType.Delete:
                        if (index >= 0)
                        {
                            stored.RemoveAt(index);
                        }
                        break;
                }
            }
        }

        #endregion

        #region Credentials and vault connections

        /// <summary>
        /// Answers a credentials request: the list that comes back, and whether it failed. List
        /// gives every credential without its value; Select the one with the construct's ID, value
        /// in clear text (none when there is no such credential); Add stores a new one (refused
        /// when its name is taken); Modify replaces the one with its ID (a request without a value
        /// keeps the stored one, as the enable toggle sends it); Delete removes it. A saved or
        /// removed credential comes back in the list, without its value.
        /// </summary>
        public List<CredentialConstruct> ModifyCredentials(CredentialConstruct credential, ActionType action, out bool isError)
        {
            lock (m_Lock)
            {
                isError = false;
                int index = credential == null ? -1 : m_Credentials.FindIndex(c => SameID(c.ID, credential.ID));
                switch (action)
                {
                    case ActionType.List:
                        return m_Credentials.Select(WithoutValue).ToList();

                    case ActionType.Select:
                        if (index < 0)
                        {
                            return new List<CredentialConstruct>();
                        }
                        CredentialConstruct selected = Copy(m_Credentials[index]);
                        selected.Value = StringManager.DecryptWithMostAdvanced(selected.Value);
                        return new List<CredentialConstruct> { selected };

                    case ActionType.Add:
                    case ActionType.Modify:
                        bool isNew = action == ActionType.Add;
                        if ((isNew ? index >= 0 : index < 0) || m_Credentials.Any(c => !SameID(c.ID, credential.ID) && string.Equals(c.Name, credential.Name, StringComparison.OrdinalIgnoreCase)))
                        {
                            isError = true;
                            return new List<CredentialConstruct>();
                        }
                        CredentialConstruct saved = Copy(credential);
                        saved.ConstructAction = ActionType.None;
                        saved.Value = saved.Value == null && !isNew ? m_Credentials[index].Value : StringManager.EncryptWithMostAdvanced(saved.Value ?? string.Empty);
                        if (isNew)
                        {
                            saved.ID = NewID();
                            m_Credentials.Add(saved);
                        }
                        else
                        {
                            m_Credentials[index] = saved;
                        }
                        return new List<CredentialConstruct> { WithoutValue(saved) };

                    case ActionType.Delete:
                        if (index < 0)
                        {
                            isError = true;
                            return new List<CredentialConstruct>();
                        }
                        CredentialConstruct removed = m_Credentials[index];
                        m_Credentials.RemoveAt(index);
                        return new List<CredentialConstruct> { WithoutValue(removed) };

                    default:
                        isError = true;
                        return new List<CredentialConstruct>();
                }
            }
        }

        /// <summary>
        /// Answers a vault connections request as ModifyCredentials does (List, Select, Add,
        /// Modify, Delete). The connection settings (AuthorizationInformation) come back encrypted
        /// as the server keeps them; settings sent in clear text are encrypted, settings sent back
        /// encrypted are kept as they are.
        /// </summary>
        public List<VaultConnectionConstruct> ModifyVaultConnections(VaultConnectionConstruct connection, ActionType action, out bool isError)
        {
            lock (m_Lock)
            {
                isError = false;
                int index = connection == null ? -1 : m_VaultConnections.FindIndex(c => SameID(c.ID, connection.ID));
                switch (action)
                {
                    case ActionType.List:
                        return m_VaultConnections.Select(Copy).ToList();

                    case ActionType.Select:
                        return index < 0 ? new List<VaultConnectionConstruct>() : new List<VaultConnectionConstruct> { Copy(m_VaultConnections[index]) };

                    case ActionType.Add:
                    case ActionType.Modify:
                        bool isNew = action == ActionType.Add;
                        if ((isNew ? index >= 0 : index < 0) || m_VaultConnections.Any(c => !SameID(c.ID, connection.ID) && string.Equals(c.Name, connection.Name, StringComparison.OrdinalIgnoreCase)))
                        {
                            isError = true;
                            return new List<VaultConnectionConstruct>();
                        }
                        VaultConnectionConstruct saved = Copy(connection);
                        saved.ConstructAction = ActionType.None;
                        if (!StringManager.IsStringEncryptedWithMostAdvanced(saved.AuthorizationInformation))
                        {
                            saved.AuthorizationInformation = StringManager.EncryptWithMostAdvanced(saved.AuthorizationInformation ?? string.Empty);
                        }
                        if (isNew)
                        {
                            saved.ID = NewID();
                            m_VaultConnections.Add(saved);
                        }
                        else
                        {
                            m_VaultConnections[index] = saved;
                        }
                        return new List<VaultConnectionConstruct> { Copy(saved) };

                    case ActionType.Delete:
                        if (index < 0)
                        {
                            isError = true;
                            return new List<VaultConnectionConstruct>();
                        }
                        VaultConnectionConstruct removed = m_VaultConnections[index];
                        m_VaultConnections.RemoveAt(index);
                        return new List<VaultConnectionConstruct> { Copy(removed) };

                    default:
                        isError = true;
                        return new List<VaultConnectionConstruct>();
                }
            }
        }

        private static CredentialConstruct WithoutValue(CredentialConstruct credential)
        {
            CredentialConstruct copy = Copy(credential);
            copy.Value = null;
            return copy;
        }

        #endregion

        #region Server properties

        /// <summary>
        /// Gives each of the server's constants and SQL connections that has none an ID of its
        /// own, as they are saved.
        /// </summary>
        private static void AssignConstantIDs(ServerPropertiesConstruct properties)
        {
            foreach (ConstantConstruct constant in properties.Constants.Concat(properties.SqlConnectionConstants))
            {
                if (string.IsNullOrEmpty(constant.ID))
                {
                    constant.ID = NewID();
                }
            }
        }

        #endregion

        #region Trims

        /// <summary>
        /// Empties one log table: the workflow instance records (the runs of workflows), the
        /// workflow step records (the other runs within a workflow's run), the execution log (the
        /// runs outside workflows) or the audit events. True when the table is empty.
        /// </summary>
        public bool TrimLoggingTable(TableToTrim table)
        {
            lock (m_Lock)
            {
                switch (table)
                {
                    case TableToTrim.Instances:
                        m_Seed.ExecutionEvents.RemoveAll(IsWorkflowInstance);
                        return true;
                    case TableToTrim.TaskSteps:
                        m_Seed.ExecutionEvents.RemoveAll(run => !IsWorkflowInstance(run) && !string.IsNullOrEmpty(run.WorkflowInstanceID));
                        return true;
                    case TableToTrim.InstanceExecution:
                        m_Seed.ExecutionEvents.RemoveAll(run => !IsWorkflowInstance(run) && string.IsNullOrEmpty(run.WorkflowInstanceID));
                        return true;
                    case TableToTrim.AuditEvents:
                        m_Seed.GeneralEvents.Clear();
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Trims the stored revisions of every object, always keeping its current one: by count
        /// keeps each object's latest value revisions, by day those archived in the last value
        /// days; a value of -1 keeps only the current ones. Keeping all (or none) trims nothing.
        /// </summary>
        public bool TrimRevisions(VersioningBehavior behavior, int value)
        {
            lock (m_Lock)
            {
                DateTime oldest = DateTime.UtcNow.AddDays(-value);
                HashSet<StoredSnapshot> trimmed = new HashSet<StoredSnapshot>();
                foreach (IGrouping<string, StoredSnapshot> revisions in m_Revisions.GroupBy(r => r.Info.ConstructID, StringComparer.OrdinalIgnoreCase))
                {
                    List<StoredSnapshot> newestFirst = revisions.OrderByDescending(r => r.Info.Version).ToList();
                    for (int index = 1; index < newestFirst.Count; index++)
                    {
                        SnapshotInfoConstruct info = newestFirst[index].Info;
                        if (value == -1
                            || (behavior == VersioningBehavior.TrimByCount && index >= value)
                            || (behavior == VersioningBehavior.TrimByDay && info.ArchivedOn.ToUniversalTime() < oldest))
                        {
                            trimmed.Add(newestFirst[index]);
                        }
                    }
                }

                m_Revisions.RemoveAll(trimmed.Contains);
                return true;
            }
        }

        private bool IsWorkflowInstance(ExecutionEventConstruct run)
        {
            return Find(run.ConstructID) is WorkFlowConstruct;
        }

        #endregion

        #region Data store

        /// <summary>
        /// Whether the server reaches the store the connection string names: the XML store and the
        /// embedded database always (the server makes them itself); a file when it or its folder
        /// exists; a database server when its host answers on the database's port (the one the
        /// string gives, else 1433 for SQL Server and OLE DB, 1521 for Oracle).
        /// </summary>
        public bool TestDataStore(DataStoreType type, string connectionString)
        {
            if (type == DataStoreType.Xml || type == DataStoreType.VistaDB)
            {
                return true;
            }

            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            try
            {
                builder.ConnectionString = StringManager.DecryptWithMostAdvanced(connectionString) ?? string.Empty;
            }
            catch (ArgumentException)
            {
                return false;
            }

            string source = Value(builder, "Data Source", "Server", "Address", "Addr", "Network Address", "Host", "DBQ");
            if (string.IsNullOrWhiteSpace(source))
            {
                return false;
            }

            if (Path.IsPathFullyQualified(source))
            {
                return File.Exists(source) || Directory.Exists(Path.GetDirectoryName(source));
            }

            int port = type == DataStoreType.OracleODBC || type == DataStoreType.SQLCe ? 1521 : 1433;
            string host = source.Trim();
            Match descriptor = Regex.Match(host, @"\(\s*HOST\s*=\s*([^)\s]+)\s*\)(?:.*?\(\s*PORT\s*=\s*(\d+)\s*\))?", RegexOptions.IgnoreCase);
            if (descriptor.Success)
            {
                host = descriptor.Groups[1].Value;
                port = descriptor.Groups[2].Success ? int.Parse(descriptor.Groups[2].Value) : port;
            }
            else
            {
                // tcp:host,port (SQL Server), host\instance, host:port/service (Oracle).
                Match address = Regex.Match(host, @"^(?:tcp:)?([^,:\\/]+)(?:[,:](\d+))?", RegexOptions.IgnoreCase);
                host = address.Groups[1].Value.Trim();
                port = address.Groups[2].Success ? int.Parse(address.Groups[2].Value) : port;
            }

            string portValue = Value(builder, "Port");
            if (portValue != null && int.TryParse(portValue, out int givenPort))
            {
                port = givenPort;
            }

            if (host == "." || host.Equals("(local)", StringComparison.OrdinalIgnoreCase))
            {
                host = "localhost";
            }

            try
            {
                using (TcpClient client = new TcpClient())
                {
                    return client.ConnectAsync(host, port).Wait(DataStoreTimeoutMilliseconds) && client.Connected;
                }
            }
            catch (Exception e) when (e is AggregateException || e is SocketException || e is ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Switches the server to the new store when it can reach it, and keeps it on the previous
        /// one (false) when it cannot. The stand-in's data is in memory, so nothing is moved.
        /// </summary>
        public bool ChangeDataStore(string connectionString, DataStoreType type, string previousConnectionString, DataStoreType previousType)
        {
            if (!TestDataStore(type, connectionString))
            {
                return false;
            }

            lock (m_Lock)
            {
                m_Seed.ServerProperties.DataStore = type;
                m_Seed.ServerProperties.ConnectionString = connectionString;
                return true;
            }
        }

        private static string Value(DbConnectionStringBuilder builder, params string[] keys)
        {
            foreach (string key in keys)
            {
                if (builder.TryGetValue(key, out object value) && value != null)
                {
                    return value.ToString();
                }
            }

            return null;
        }

        #endregion
    }
}
