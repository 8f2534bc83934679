// Stand-in for the automation server: the console reaches it in process for the host the user
// picks. Its state is in memory, loaded on connect from Seed.json beside this assembly; every
// answer is computed from that state, and callers get copies, never the stand-in's own instances.
// Later answers (reports, snapshots, recycle bin, credentials, events, runs...) go in further
// partial files of this class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Serialization;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;

namespace BelveNex.ServerStandIn
{
    /// <summary>
    /// Stand-in for the automation server: one connection's view of its state.
    /// </summary>
    public partial class AutomationServer
    {
        /// <summary>
        /// The defaults object, whose properties every object without its own inherits.
        /// </summary>
        public const string DefaultsID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";

        private const string SeedFileName = "Seed.json";

        private static readonly JsonSerializerOptions SeedOptions = new JsonSerializerOptions
        {
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            Converters = { new JsonStringEnumConverter() }
        };

        private readonly object m_Lock = new object();
        private readonly ServerSeed m_Seed;

        /// <summary>
        /// Every repository object: folders (the fixed roots among them), workflows, tasks,
        /// conditions, processes, agents, agent groups, users and user groups.
        /// </summary>
        private readonly List<AutomationConstruct> m_Objects = new List<AutomationConstruct>();

        /// <summary>
        /// Properties constructs, each belonging to the object its ParentID names.
        /// </summary>
        private readonly List<AutomationConstruct> m_Properties = new List<AutomationConstruct>();

        private AutomationServer(string hostName, string seedJson)
        {
            HostName = hostName;
            m_Seed = JsonSerializer.Deserialize<ServerSeed>(seedJson, SeedOptions);
            PlaceSeedEvents();

            // The seed gives passwords in clear text; the server keeps them encrypted.
            foreach (UserConstruct user in m_Seed.Users)
            {
                user.CipherPassword = StringManager.EncryptWithMostAdvanced(user.Password);
                user.Password = null;
            }

            m_Objects.AddRange(m_Seed.Folders);
            m_Objects.AddRange(m_Seed.Workflows);
            m_Objects.AddRange(m_Seed.WorkflowItems);
            m_Objects.AddRange(m_Seed.Tasks);
            m_Objects.AddRange(m_Seed.Conditions);
            m_Objects.AddRange(m_Seed.Processes);
            m_Objects.AddRange(m_Seed.Agents);
            m_Objects.AddRange(m_Seed.AgentGroups);
            m_Objects.AddRange(m_Seed.Users);
            m_Objects.AddRange(m_Seed.UserGroups);

            m_Properties.AddRange(m_Seed.TaskProperties);
            m_Properties.AddRange(m_Seed.WorkflowProperties);
            m_Properties.AddRange(m_Seed.WorkflowItemProperties);
            m_Properties.AddRange(m_Seed.AgentProperties);
            TakeFirstRevisions();
        }

        public string HostName { get; private set; }

        /// <summary>
        /// Reaches the server on the host: the host name is looked up, and when it is known the
        /// server's state is loaded from its seed. Null when the host cannot be found.
        /// </summary>
        public static AutomationServer Connect(string hostName)
        {
            try
            {
                Dns.GetHostAddresses(hostName);
            }
            catch (SocketException)
            {
                return null;
            }

            string folder = Path.GetDirectoryName(typeof(AutomationServer).Assembly.Location);
            return new AutomationServer(hostName, File.ReadAllText(Path.Combine(folder, SeedFileName)));
        }

        /// <summary>
        /// The user whose name and password these are, or null when there is none or the password
        /// is wrong. The user name is not case-sensitive; the password is.
        /// </summary>
        public UserConstruct LogIn(string username, string password)
        {
            lock (m_Lock)
            {
                UserConstruct user = m_Objects.OfType<UserConstruct>().FirstOrDefault(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase));
                // A user the directory validates cannot log in: there is no directory here.
                if (user == null || !user.Enabled || user.CipherPassword == null || user.ShouldValidateByAD()
                    || password != StringManager.DecryptWithMostAdvanced(user.CipherPassword))
                {
                    RecordAuditEvent(user == null ? null : user.ID, ConstructType.Global, user == null ? null : user.ID, "User " + username + " failed to log in.", StatusType.Failure);
                    return null;
                }

                m_SessionUserID = user.ID;
                RecordAuditEvent(user.ID, ConstructType.Global, user.ID, "User " + username + " logged in.", StatusType.Success);
                return Copy(user);
            }
        }

        /// <summary>
        /// What the repository tree shows of every object, roots first.
        /// </summary>
        public List<AutomationObjectInfoConstruct> GetRepositoryContents()
        {
            lock (m_Lock)
            {
                return m_Objects.Select(ToInfo).ToList();
            }
        }

        public List<UserConstruct> GetUsers()
        {
            lock (m_Lock)
            {
                return m_Objects.OfType<UserConstruct>().Select(Copy).ToList();
            }
        }

        public List<AgentConstruct> GetAgents()
        {
            lock (m_Lock)
            {
                return m_Objects.OfType<AgentConstruct>().Select(Copy).ToList();
            }
        }

        public List<AgentGroupConstruct> GetAgentGroups()
        {
            lock (m_Lock)
            {
                return m_Objects.OfType<AgentGroupConstruct>().Select(Copy).ToList();
            }
        }

        /// <summary>
        /// The agents connected now.
        /// </summary>
        public List<ConnectionInformation> GetConnections()
        {
            lock (m_Lock)
            {
                return m_Seed.Connections.Select(c => new ConnectionInformation { Type = c.Type, AgentID = c.AgentID }).ToList();
            }
        }

        /// <summary>
        /// The construct with this ID, or null. The server's properties are one construct, so for
        /// ConstructType.ServerProperties the ID is not looked at.
        /// </summary>
        public ObjectConstruct GetConstruct(ConstructType type, string id)
        {
            lock (m_Lock)
            {
                if (type == ConstructType.ServerProperties)
                {
                    return Copy(m_Seed.ServerProperties);
                }

                if (SameID(id, DefaultsID))
                {
                    return Copy(m_Seed.Defaults);
                }

                AutomationConstruct construct = Find(id);
                return construct == null ? null : Copy(construct);
            }
        }

        public bool Exists(string id)
        {
            lock (m_Lock)
            {
                return Find(id) != null || SameID(id, DefaultsID) || SameID(id, m_Seed.ServerProperties.ID);
            }
        }

        /// <summary>
        /// Stores a copy of the construct: the server's properties, an object's properties (under
        /// the object its ParentID names) or a repository object (replacing the one with its ID,
        /// or added when there is none), recorded as an audit event of the session's user.
        /// </summary>
        public void Save(ObjectConstruct construct)
        {
            lock (m_Lock)
            {
                ObjectConstruct copy = construct.Clone();
                if (copy is ServerPropertiesConstruct)
                {
                    AssignConstantIDs((ServerPropertiesConstruct)copy);
                    m_Seed.ServerProperties = (ServerPropertiesConstruct)copy;
                    RecordAuditEvent(copy, "saved");
                    return;
                }

                if (IsPropertiesClass(copy.GetType()))
                {
                    SaveProperties((AutomationConstruct)copy);
                    TakeSnapshot(copy.ParentID);
                    RecordAuditEvent(GetConstruct(copy.Type, copy.ParentID) ?? copy, "saved");
                    return;
                }

                AutomationConstruct saved = copy as AutomationConstruct;
                if (saved == null)
                {
                    throw new ArgumentException("The server does not store a " + copy.GetType().Name + ".");
                }

                saved.ModifiedOn = DateTime.UtcNow;
                if (SameID(saved.ID, DefaultsID))
                {
                    m_Seed.Defaults = saved;
                    RecordAuditEvent(saved, "saved");
                    return;
                }

                int index = m_Objects.FindIndex(o => SameID(o.ID, saved.ID));
                if (index >= 0)
                {
                    m_Objects[index] = saved;
                }
                else
                {
                    m_Objects.Add(saved);
                }
                TakeSnapshot(saved.ID);
                RecordAuditEvent(saved, "saved");
            }
        }

        private AutomationConstruct Find(string id)
        {
            return m_Objects.FirstOrDefault(o => SameID(o.ID, id));
        }

        private AutomationObjectInfoConstruct ToInfo(AutomationConstruct construct)
        {
            AutomationObjectInfoConstruct info = new AutomationObjectInfoConstruct
            {
                ID = construct.ID,
                Name = construct.Name,
                Type = construct.Type,
                ParentID = construct.ParentID,
                CompletionState = construct.CompletionState,
                Enabled = construct.Enabled,
                Notes = construct.Notes,
                CreatedBy = construct.CreatedBy,
                CreatedOn = construct.CreatedOn,
                ModifiedOn = construct.ModifiedOn,
                VersionDate = construct.VersionDate,
                LockedBy = construct.LockedBy
            };

            if (construct is TriggerConstruct)
            {
                info.TriggerType = ((TriggerConstruct)construct).TriggerType;
                info.Empty = ((TriggerConstruct)construct).Empty;
            }
            else if (construct is WorkFlowConstruct)
            {
                info.Empty = ((WorkFlowConstruct)construct).Triggers.Count == 0;
            }
            else if (construct.Type == ConstructType.Folder)
            {
                info.Empty = !m_Objects.Any(o => SameID(o.ParentID, construct.ID));
            }

            return info;
        }

        private static T Copy<T>(T construct) where T : ObjectConstruct
        {
            return (T)construct.Clone();
        }

        private static bool SameID(string first, string second)
        {
            return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
        }
    }
}
