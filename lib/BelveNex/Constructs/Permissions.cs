using System;
using System.Collections.Generic;

namespace BelveNex.Constructs.v11
{
    // Each permission construct grants rights to one user or group (GroupID holds the user's or
    // the group's ID). Its rights are public bool properties; the static maps give, in display
    // order, (text to show, name of the property) for the rights that apply.

    /// <summary>
    /// Rights of a user or group on one object. Each ItemPermissionType names the property that
    /// grants it.
    /// </summary>
    public class ItemPermissionsConstruct : ObjectConstruct
    {
        /// <summary>
        /// The object the rights are on.
        /// </summary>
        public string ConstructID { get; set; }
        public string GroupID { get; set; }

        public bool View { get; set; }
        public bool Modify { get; set; }
        public bool Delete { get; set; }
        public bool Run { get; set; }
        public bool Create { get; set; }
        public bool GroupChange { get; set; }
        public bool PostBack { get; set; }

        /// <summary>
        /// The rights that apply to an object of the given type. A root folder's own right is to
        /// create items in it. postBack adds the post-back right to the runnable types.
        /// </summary>
        public static List<Tuple<string, string>> MapTypeToDisplayAndValuePair(ConstructType type, bool postBack)
        {
            List<Tuple<string, string>> map = new List<Tuple<string, string>>();
            if (type == ConstructType.RootFolder)
            {
                map.Add(Tuple.Create("Create items", "Create"));
                return map;
            }

            map.Add(Tuple.Create("View", "View"));
            map.Add(Tuple.Create("Modify", "Modify"));
            map.Add(Tuple.Create("Delete", "Delete"));
            switch (type)
            {
                case ConstructType.Folder:
                    map.Add(Tuple.Create("Create items", "Create"));
                    break;
                case ConstructType.Workflow:
                case ConstructType.Task:
                case ConstructType.Process:
                    map.Add(Tuple.Create("Run", "Run"));
                    if (postBack)
                    {
                        map.Add(Tuple.Create("Post back results", "PostBack"));
                    }
                    break;
                case ConstructType.Agent:
                case ConstructType.ProcessAgent:
                    map.Add(Tuple.Create("Run on this agent", "Run"));
                    break;
                case ConstructType.AgentGroup:
                    map.Add(Tuple.Create("Change members", "GroupChange"));
                    break;
            }
            return map;
        }
    }

    /// <summary>
    /// Server-wide rights of a user or group. Each SystemPermissionType names the property that
    /// grants it.
    /// </summary>
    public class SystemPermissionsConstruct : ObjectConstruct
    {
        public string GroupID { get; set; }

        public bool GeneralSettingsAccess { get; set; }
        public bool AdministrateSecurity { get; set; }
        public bool VersionControlAccess { get; set; }
        public bool CredentialsSettingsAccess { get; set; }
        public bool ModifyServerCredentials { get; set; }
        public bool VaultConnectionsAccess { get; set; }

        /// <summary>
        /// The server-wide rights; the general settings and version control rights exist only with
        /// enterprise server management.
        /// </summary>
        public static List<Tuple<string, string>> GetDisplayAndValuePairs(bool enterpriseServerManagement)
        {
            List<Tuple<string, string>> map = new List<Tuple<string, string>>();
            if (enterpriseServerManagement)
            {
                map.Add(Tuple.Create("Change general settings", "GeneralSettingsAccess"));
                map.Add(Tuple.Create("Manage revisions", "VersionControlAccess"));
            }
            map.Add(Tuple.Create("Administrate security", "AdministrateSecurity"));
            map.Add(Tuple.Create("Change credential settings", "CredentialsSettingsAccess"));
            map.Add(Tuple.Create("Modify server credentials", "ModifyServerCredentials"));
            map.Add(Tuple.Create("Change vault connections", "VaultConnectionsAccess"));
            return map;
        }
    }

    /// <summary>
    /// Rights of a user or group on the server's REST API.
    /// </summary>
    public class ApiPermissionsConstruct : ObjectConstruct
    {
        public string GroupID { get; set; }

        public bool View { get; set; }
        public bool Modify { get; set; }
        public bool Run { get; set; }
        public bool ViewEvents { get; set; }

        /// <summary>
        /// The API rights; only ConstructType.ApiPermissions has any.
        /// </summary>
        public static List<Tuple<string, string>> MapTypeToDisplayAndValuePair(ConstructType type)
        {
            List<Tuple<string, string>> map = new List<Tuple<string, string>>();
            if (type == ConstructType.ApiPermissions)
            {
                map.Add(Tuple.Create("View objects", "View"));
                map.Add(Tuple.Create("Modify objects", "Modify"));
                map.Add(Tuple.Create("Run workflows, tasks and processes", "Run"));
                map.Add(Tuple.Create("View events", "ViewEvents"));
            }
            return map;
        }
    }
}
