// Stand-in for the automation server: permissions per user and group, and the licence.
using System.Collections.Generic;
using System.Linq;
using BelveNex.Constructs.v11;

namespace BelveNex.ServerStandIn
{
    public partial class AutomationServer
    {
        /// <summary>
        /// The built-in Administrator: he needs no membership, and every operation is allowed him.
        /// </summary>
        private const string AdministratorID = "{6AD627E8-373B-4104-81B7-9670A9D2F430}";

        /// <summary>
        /// Whether the user may do the operation on the object. The built-in Administrator may do
        /// every one; for others the rights that count are those granted to the user or to a group
        /// the user is in, on the object itself or, where it has none for them, on the nearest
        /// folder above it that has.
        /// </summary>
        public bool IsItemOperationAllowed(string userID, string constructID, ItemPermissionType operation)
        {
            lock (m_Lock)
            {
                if (SameID(userID, AdministratorID))
                {
                    return true;
                }

                HashSet<string> principals = Principals(userID);
                string id = constructID;
                while (!string.IsNullOrEmpty(id))
                {
                    List<ItemPermissionsConstruct> granted = m_Seed.ItemPermissions.Where(p => SameID(p.ConstructID, id) && principals.Contains(p.GroupID)).ToList();
                    if (granted.Count > 0)
                    {
                        return granted.Any(p => Grants(p, operation));
                    }

                    AutomationConstruct construct = Find(id);
                    id = construct == null ? null : construct.ParentID;
                }

                return false;
            }
        }

        /// <summary>
        /// Whether the user is the built-in Administrator or he, or a group he is in, holds the
        /// server-wide right.
        /// </summary>
        public bool IsSystemOperationAllowed(string userID, SystemPermissionType operation)
        {
            lock (m_Lock)
            {
                if (SameID(userID, AdministratorID))
                {
                    return true;
                }

                HashSet<string> principals = Principals(userID);
                return m_Seed.SystemPermissions.Any(p => principals.Contains(p.GroupID) && Grants(p, operation));
            }
        }

        /// <summary>
        /// The licence: it grants no feature.
        /// </summary>
        public bool IsFeatureLicensed(LicensedFeature feature)
        {
            return false;
        }

        private HashSet<string> Principals(string userID)
        {
            HashSet<string> principals = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase) { userID };
            foreach (UserGroupConstruct group in m_Objects.OfType<UserGroupConstruct>())
            {
                if (group.UserIDs.Any(id => SameID(id, userID)))
                {
                    principals.Add(group.ID);
                }
            }

            return principals;
        }

        private static bool Grants(ItemPermissionsConstruct permissions, ItemPermissionType operation)
        {
            switch (operation)
            {
                case ItemPermissionType.View:
                    return permissions.View;
                case ItemPermissionType.Modify:
                    return permissions.Modify;
                case ItemPermissionType.GroupChange:
                    return permissions.GroupChange;
                default:
                    return false;
            }
        }

        private static bool Grants(SystemPermissionsConstruct permissions, SystemPermissionType operation)
        {
            switch (operation)
            {
                case SystemPermissionType.GeneralSettingsAccess:
                    return permissions.GeneralSettingsAccess;
                case SystemPermissionType.AdministrateSecurity:
                    return permissions.AdministrateSecurity;
                case SystemPermissionType.VersionControlAccess:
                    return permissions.VersionControlAccess;
                case SystemPermissionType.CredentialsSettingsAccess:
                    return permissions.CredentialsSettingsAccess;
                case SystemPermissionType.ModifyServerCredentials:
                    return permissions.ModifyServerCredentials;
                case SystemPermissionType.VaultConnectionsAccess:
                    return permissions.VaultConnectionsAccess;
                default:
                    return false;
            }
        }
    }
}
