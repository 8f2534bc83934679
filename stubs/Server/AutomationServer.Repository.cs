// Stand-in for the automation server: what the repository keeps besides its objects. Each save of
// a workflow, task, condition or process (or of its properties) keeps a revision of it: a snapshot
// holding the XML form of a PackageConstruct1100 with the object and its own properties. A removed
// object goes to the recycle bin as such a snapshot and can be restored from it. Also the rights
// on each item and the exclusion periods of the items and of the defaults.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Xml.Serialization;
using BelveNex.Constructs.v11;

namespace BelveNex.ServerStandIn
{
    public partial class AutomationServer
    {
        private static readonly XmlSerializer PackageSerializer = new XmlSerializer(typeof(PackageConstruct1100));

        /// <summary>
        /// The root folder of each kind of item the recycle bin holds.
        /// </summary>
        private static readonly Dictionary<ConstructType, string> BinRoots = new Dictionary<ConstructType, string>
        {
            { ConstructType.Workflow, ConstructTypeString.Workflow },
            { ConstructType.Task, ConstructTypeString.Task },
            { ConstructType.Condition, ConstructTypeString.Condition },
            { ConstructType.Process, ConstructTypeString.Process }
        };

        private readonly List<StoredSnapshot> m_Revisions = new List<StoredSnapshot>();
        private readonly List<StoredSnapshot> m_RecycleBin = new List<StoredSnapshot>();

        /// <summary>
        /// The user logged in on this connection: revisions, removals and audit events are
        /// recorded as theirs.
        /// </summary>
        private string m_SessionUserID;

        private class StoredSnapshot
        {
            public SnapshotInfoConstruct Info;
            public string Xml;

            /// <summary>
            /// The items of a removed workflow, which come back with it.
            /// </summary>
            public List<AutomationConstruct> Items = new List<AutomationConstruct>();
        }

        #region Revisions

        /// <summary>
        /// The revisions of the object, the live one (the highest Version) among them.
        /// </summary>
        public List<SnapshotInfoConstruct> GetRevisions(string constructID)
        {
            lock (m_Lock)
            {
                return m_Revisions.Where(r => SameID(r.Info.ConstructID, constructID)).Select(r => Copy(r.Info)).ToList();
            }
        }

        /// <summary>
        /// A revision or a recycle bin entry with its content, or null. Its text fields hold an
        /// empty string where they hold nothing, as the revision history reads every one.
        /// </summary>
        public SnapshotConstruct GetSnapshot(string snapshotID)
        {
            lock (m_Lock)
            {
                StoredSnapshot stored = FindSnapshot(snapshotID);
                if (stored == null)
                {
                    return null;
                }

                PackageConstruct1100 package = Unpack(stored.Xml);
                FillStrings(package);
                return new SnapshotConstruct { ID = stored.Info.ID, Name = stored.Info.ConstructName, Type = stored.Info.ConstructType, Snapshot = Pack(package) };
            }
        }

        /// <summary>
        /// Brings the objects of the revision back as they were then (with their own properties);
        /// this is a save, so it makes a new live revision. False when there is no such revision.
        /// </summary>
        public bool RestoreRevision(string snapshotID)
        {
            lock (m_Lock)
            {
                StoredSnapshot revision = m_Revisions.FirstOrDefault(r => SameID(r.Info.ID, snapshotID));
                if (revision == null)
                {
                    return false;
                }

                PackageConstruct1100 package = Unpack(revision.Xml);
                foreach (AutomationConstruct construct in Objects(package))
                {
                    construct.ModifiedOn = DateTime.UtcNow;
                    m_Objects.RemoveAll(o => SameID(o.ID, construct.ID));
                    m_Objects.Add(construct);
                }

                Properties(package).ForEach(SaveProperties);
                TakeSnapshot(revision.Info.ConstructID);
                RecordAuditEvent(Find(revision.Info.ConstructID), "restored to version " + revision.Info.Version);
                return true;
            }
        }

        /// <summary>
        /// Deletes the object's revisions with these IDs, but never its live one.
        /// </summary>
        public void DeleteRevisions(List<string> snapshotIDs, string constructID)
        {
            lock (m_Lock)
            {
                int live = CurrentVersion(constructID);
                m_Revisions.RemoveAll(r => SameID(r.Info.ConstructID, constructID) && r.Info.Version != live && snapshotIDs.Any(id => SameID(id, r.Info.ID)));
            }
        }

        public void UpdateRevisionComments(string snapshotID, string comments)
        {
            lock (m_Lock)
            {
                StoredSnapshot revision = m_Revisions.FirstOrDefault(r => SameID(r.Info.ID, snapshotID));
                if (revision != null)
                {
                    revision.Info.Comments = comments;
                }
            }
        }

        /// <summary>
        /// What differs from the older of the two snapshots to the newer: a line per setting,
        /// "Tasks: Notes: 'old' -> 'new'" (the time of the save itself left out). Empty when
        /// nothing differs; null when one of them is not there.
        /// </summary>
        public string GetDifferenceReport(List<string> snapshotIDs)
        {
            lock (m_Lock)
            {
                List<StoredSnapshot> snapshots = snapshotIDs.Select(FindSnapshot).ToList();
                if (snapshots.Count != 2 || snapshots.Contains(null))
                {
                    return null;
                }

                snapshots = snapshots.OrderBy(s => s.Info.Version).ThenBy(s => s.Info.ArchivedOn).ToList();
                PackageConstruct1100 older = Unpack(snapshots[0].Xml);
                PackageConstruct1100 newer = Unpack(snapshots[1].Xml);
                StringBuilder report = new StringBuilder();
                foreach (PropertyInfo list in typeof(PackageConstruct1100).GetProperties())
                {
                    IList before = (IList)list.GetValue(older);
                    IList after = (IList)list.GetValue(newer);
                    for (int i = 0; i < Math.Max(before.Count, after.Count); i++)
                    {
                        object first = i < before.Count ? before[i] : null;
                        object second = i < after.Count ? after[i] : null;
                        foreach (PropertyInfo setting in (first ?? second).GetType().GetProperties().Where(p => p.Name != "ModifiedOn" && p.Name != "VersionDate"))
                        {
                            string was = first == null ? string.Empty : Text(setting.GetValue(first));
                            string now = second == null ? string.Empty : Text(setting.GetValue(second));
                            if (was != now)
                            {
                                report.AppendLine(string.Format("{0}: {1}: '{2}' -> '{3}'", list.Name, setting.Name, was, now));
                            }
                        }
                    }
                }

                return report.ToString();
            }
        }

        /// <summary>
        /// Each object with a history starts with its state as loaded, as its first revision.
        /// </summary>
        private void TakeFirstRevisions()
        {
            foreach (AutomationConstruct construct in m_Objects.Where(IsVersioned).ToList())
            {
                m_Revisions.Add(new StoredSnapshot { Info = SnapshotInfo(construct, 1, construct.CreatedBy, construct.VersionDate), Xml = Package(construct) });
            }
        }

        /// <summary>
        /// Keeps a new live revision of the object saved (for the session's user), when it is one
        /// with a history.
        /// </summary>
        private void TakeSnapshot(string id)
        {
            AutomationConstruct construct = Find(id);
            if (!IsVersioned(construct))
            {
                return;
            }

            construct.VersionDate = DateTime.UtcNow;
            m_Revisions.Add(new StoredSnapshot { Info = SnapshotInfo(construct, CurrentVersion(id) + 1, m_SessionUserID, construct.VersionDate), Xml = Package(construct) });
        }

        private int CurrentVersion(string constructID)
        {
            return m_Revisions.Where(r => SameID(r.Info.ConstructID, constructID)).Select(r => r.Info.Version).DefaultIfEmpty(0).Max();
        }

        private StoredSnapshot FindSnapshot(string snapshotID)
        {
            return m_Revisions.Concat(m_RecycleBin).FirstOrDefault(s => SameID(s.Info.ID, snapshotID));
        }

        private static bool IsVersioned(AutomationConstruct construct)
        {
            return construct is WorkFlowConstruct || construct is TaskConstruct || construct is TriggerConstruct || construct is ProcessConstruct;
        }

        private static SnapshotInfoConstruct SnapshotInfo(AutomationConstruct construct, int version, string archivedBy, DateTime archivedOn)
        {
            return new SnapshotInfoConstruct
            {
                ID = NewID(),
                Name = construct.Name,
                ConstructID = construct.ID,
                ConstructName = construct.Name,
                ConstructParentID = construct.ParentID,
                ConstructType = construct.Type,
                Version = version,
                ArchivedBy = archivedBy,
                ArchivedOn = archivedOn,
                Comments = string.Empty,
                LockedBy = construct.LockedBy
            };
        }

        /// <summary>
        /// The object with its own properties, as a package's XML.
        /// </summary>
        private string Package(AutomationConstruct construct)
        {
            PackageConstruct1100 package = new PackageConstruct1100();
            if (construct is WorkFlowConstruct)
            {
                package.WorkFlows.Add((WorkFlowConstruct)construct);
                package.WorkFlowProperties.AddRange(m_Properties.OfType<WorkflowPropertiesConstruct>().Where(p => SameID(p.ParentID, construct.ID)));
            }
            else if (construct is TaskConstruct)
            {
                package.Tasks.Add((TaskConstruct)construct);
                package.TaskProperties.AddRange(m_Properties.OfType<TaskPropertiesConstruct>().Where(p => SameID(p.ParentID, construct.ID)));
            }
            else if (construct is TriggerConstruct)
            {
                package.Triggers.Add((TriggerConstruct)construct);
            }
            else
            {
                package.Processes.Add((ProcessConstruct)construct);
            }

            return Pack(package);
        }

        private static string Pack(PackageConstruct1100 package)
        {
            using (StringWriter writer = new StringWriter())
            {
                PackageSerializer.Serialize(writer, package);
                return writer.ToString();
            }
        }

        private static PackageConstruct1100 Unpack(string xml)
        {
            PackageConstruct1100 package = new PackageConstruct1100();
            package.DeserializeFromXmlToThis(xml);
            return package;
        }

        private static List<AutomationConstruct> Objects(PackageConstruct1100 package)
        {
            return package.WorkFlows.Cast<AutomationConstruct>().Concat(package.Tasks).Concat(package.Triggers).Concat(package.Processes).ToList();
        }

        private static List<AutomationConstruct> Properties(PackageConstruct1100 package)
        {
            return package.TaskProperties.Cast<AutomationConstruct>().Concat(package.WorkFlowProperties).ToList();
        }

        /// <summary>
        /// Puts an empty string in each text field that holds nothing, in the item and in the
        /// items of its lists.
        /// </summary>
        private static void FillStrings(object item)
        {
            foreach (PropertyInfo property in item.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                object value = property.GetValue(item);
                if (property.PropertyType == typeof(string) && value == null)
                {
                    property.SetValue(item, string.Empty);
                }
                else if (value is IEnumerable && !(value is string))
                {
                    foreach (object element in (IEnumerable)value)
                    {
                        if (element != null && !(element is string) && !element.GetType().IsValueType)
                        {
                            FillStrings(element);
                        }
                    }
                }
            }
        }

        private static string Text(object value)
        {
            if (value == null || value is string)
            {
                return (string)value ?? string.Empty;
            }

            return value is IEnumerable ? JsonSerializer.Serialize(value) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Recycle bin

        /// <summary>
        /// The recycle bin's entries of one kind: workflows, tasks, conditions or processes.
        /// </summary>
        public List<SnapshotInfoConstruct> GetRecycleBin(ConstructType type)
        {
            lock (m_Lock)
            {
                return m_RecycleBin.Where(s => BinType(s.Info.ConstructType) == BinType(type)).Select(s => Copy(s.Info)).ToList();
            }
        }

        /// <summary>
        /// Moves the objects to the recycle bin (for the session's user): workflows, tasks,
        /// conditions and processes, each as a snapshot of its last state; a folder takes those in
        /// it along, and goes itself once it holds nothing more.
        /// </summary>
        public void RemoveToRecycleBin(List<string> ids)
        {
            lock (m_Lock)
            {
                foreach (AutomationConstruct construct in ids.Select(Find).Where(c => c != null).ToList())
                {
                    RemoveToRecycleBin(construct);
                }
            }
        }

        /// <summary>
        /// For each of the objects (and those in the folders among them): the workflows that use
        /// it and are not removed with it, as pairs of the object and the workflow.
        /// </summary>
        public List<Tuple<AutomationObjectInfoConstruct, AutomationObjectInfoConstruct>> GetWorkflowsUsing(List<string> ids)
        {
            lock (m_Lock)
            {
                List<AutomationConstruct> removed = new List<AutomationConstruct>();
                ids.Select(Find).Where(c => c != null).ToList().ForEach(c => AddWithContents(c, removed));

                List<Tuple<AutomationObjectInfoConstruct, AutomationObjectInfoConstruct>> users = new List<Tuple<AutomationObjectInfoConstruct, AutomationObjectInfoConstruct>>();
                foreach (AutomationConstruct construct in removed.Where(IsVersioned))
                {
                    foreach (WorkFlowConstruct workflow in m_Objects.OfType<WorkFlowConstruct>().Where(w => !removed.Contains(w)))
                    {
                        bool uses = workflow.Triggers.Any(t => SameID(t.ConstructID, construct.ID))
                            || m_Objects.OfType<WorkflowItemConstruct>().Any(i => SameID(i.ParentID, workflow.ID) && SameID(i.ConstructID, construct.ID));
                        if (uses)
                        {
                            users.Add(Tuple.Create(ToInfo(construct), ToInfo(workflow)));
                        }
                    }
                }

                return users;
            }
        }

        /// <summary>
        /// What collides with the live repository if the entry came back: a live object with its
        /// ID, or another of its kind with its name in the folder it goes back to (that folder, or
        /// the root of its kind when the folder is gone). NoReplace when the live object is locked
        /// by another user. Null when nothing collides.
        /// </summary>
        public ImportConflict GetRestoreConflict(string snapshotID)
        {
            lock (m_Lock)
            {
                StoredSnapshot entry = m_RecycleBin.FirstOrDefault(s => SameID(s.Info.ID, snapshotID));
                if (entry == null)
                {
                    return null;
                }

                AutomationConstruct construct = Objects(Unpack(entry.Xml))[0];
                construct.ParentID = RestoreFolder(entry.Info);
                AutomationConstruct sameID = Find(construct.ID);
                AutomationConstruct sameName = SameName(construct, construct.Name);
                if (sameID == null && sameName == null)
                {
                    return null;
                }

                AutomationConstruct existing = sameID ?? sameName;
                bool replaceable = string.IsNullOrEmpty(existing.LockedBy) || SameID(existing.LockedBy, m_SessionUserID);
                ImportConflictType type = sameID == null ? ImportConflictType.RecycleBinName
                    : sameName == null ? (replaceable ? ImportConflictType.RecycleBinID : ImportConflictType.RecycleBinIDNoReplace)
                    : (replaceable ? ImportConflictType.RecycleBinIDAndName : ImportConflictType.RecycleBinIDAndNameNoReplace);

                AutomationObjectInfoConstruct info = ToInfo(construct);
                info.Type = BinType(construct.Type);
                return new ImportConflict { ConflictType = type, ImportedObjectInfo = info, NewName = FreeName(construct) };
            }
        }

        /// <summary>
        /// Brings the entry back into the folder it was removed from (or the root of its kind when
        /// that folder is gone), with its revisions going on. When it collides with a live object
        /// (GetRestoreConflict), the resolution says what to do: Replace moves the live object to
        /// the recycle bin (unless a NoReplace conflict), Create gives the restored one a new ID,
        /// Rename the conflict's new name, CreateRename both; any other leaves it in the bin, as a
        /// choice that leaves its ID taken does. Close is the choice when nothing was asked.
        /// </summary>
        public void RestoreFromRecycleBin(string snapshotID, ConflictResolutionType resolution)
        {
            lock (m_Lock)
            {
                StoredSnapshot entry = m_RecycleBin.FirstOrDefault(s => SameID(s.Info.ID, snapshotID));
                ImportConflict conflict = GetRestoreConflict(snapshotID);
                bool noReplace = conflict != null && (conflict.ConflictType == ImportConflictType.RecycleBinIDNoReplace || conflict.ConflictType == ImportConflictType.RecycleBinIDAndNameNoReplace);
                bool resolved = resolution == ConflictResolutionType.Create || resolution == ConflictResolutionType.Rename || resolution == ConflictResolutionType.CreateRename
                    || (resolution == ConflictResolutionType.Replace && !noReplace);
                if (entry == null || (conflict != null && !resolved))
                {
                    return;
                }

                PackageConstruct1100 package = Unpack(entry.Xml);
                AutomationConstruct construct = Objects(package)[0];
                List<AutomationConstruct> properties = Properties(package);
                List<AutomationConstruct> items = entry.Items.Select(Copy).ToList();
                construct.ParentID = RestoreFolder(entry.Info);
                if (conflict != null && resolution == ConflictResolutionType.Replace)
                {
                    new[] { Find(construct.ID), SameName(construct, construct.Name) }.Where(c => c != null).Distinct().ToList().ForEach(RemoveToRecycleBin);
                }

                if (conflict != null && (resolution == ConflictResolutionType.Rename || resolution == ConflictResolutionType.CreateRename))
                {
                    construct.Name = conflict.NewName;
                }

                if (conflict != null && (resolution == ConflictResolutionType.Create || resolution == ConflictResolutionType.CreateRename))
                {
                    construct.ID = NewID();
                    properties.ForEach(p => p.ParentID = construct.ID);
                    items.ForEach(i => { i.ID = NewID(); i.ParentID = construct.ID; });
                }

                if (Find(construct.ID) != null)
                {
                    return;
                }

                m_Objects.Add(construct);
                m_Objects.AddRange(items);
                properties.ForEach(SaveProperties);
                m_RecycleBin.Remove(entry);
                TakeSnapshot(construct.ID);
                RecordAuditEvent(construct, "restored from the recycle bin");
            }
        }

        /// <summary>
        /// Deletes the recycle bin's entries for good; the revisions of an object that is then
        /// neither live nor in the bin go with them.
        /// </summary>
        public void DeleteFromRecycleBin(List<string> snapshotIDs)
        {
            lock (m_Lock)
            {
                foreach (StoredSnapshot entry in m_RecycleBin.Where(s => snapshotIDs.Any(id => SameID(id, s.Info.ID))).ToList())
                {
                    RecordAuditEvent(Objects(Unpack(entry.Xml))[0], "deleted for good");
                }
                m_RecycleBin.RemoveAll(s => snapshotIDs.Any(id => SameID(id, s.Info.ID)));
                m_Revisions.RemoveAll(r => Find(r.Info.ConstructID) == null && !m_RecycleBin.Any(s => SameID(s.Info.ConstructID, r.Info.ConstructID)));
            }
        }

        private void RemoveToRecycleBin(AutomationConstruct construct)
        {
            if (construct.Type == ConstructType.Folder)
            {
                m_Objects.Where(o => SameID(o.ParentID, construct.ID)).ToList().ForEach(RemoveToRecycleBin);
                if (!m_Objects.Any(o => SameID(o.ParentID, construct.ID)))
                {
                    m_Objects.Remove(construct);
                }
                return;
            }

            if (!IsVersioned(construct))
            {
                return;
            }

            StoredSnapshot entry = new StoredSnapshot { Info = SnapshotInfo(construct, CurrentVersion(construct.ID), m_SessionUserID, DateTime.UtcNow), Xml = Package(construct) };
            entry.Items = m_Objects.Where(o => SameID(o.ParentID, construct.ID)).ToList();
            m_RecycleBin.Add(entry);
            m_Objects.Remove(construct);
            RecordAuditEvent(construct, "moved to the recycle bin");
            m_Objects.RemoveAll(entry.Items.Contains);
            m_Properties.RemoveAll(p => SameID(p.ParentID, construct.ID));
        }

        private void AddWithContents(AutomationConstruct construct, List<AutomationConstruct> removed)
        {
            removed.Add(construct);
            if (construct.Type == ConstructType.Folder)
            {
                m_Objects.Where(o => SameID(o.ParentID, construct.ID)).ToList().ForEach(c => AddWithContents(c, removed));
            }
        }

        /// <summary>
        /// The folder the entry was removed from, or the root of its kind when that is gone.
        /// </summary>
        private string RestoreFolder(SnapshotInfoConstruct info)
        {
            return Find(info.ConstructParentID) != null ? info.ConstructParentID : BinRoots[BinType(info.ConstructType)];
        }

        /// <summary>
        /// Another live object of the same kind with the name in the folder the construct is in.
        /// </summary>
        private AutomationConstruct SameName(AutomationConstruct construct, string name)
        {
            return m_Objects.FirstOrDefault(o => !SameID(o.ID, construct.ID) && SameID(o.ParentID, construct.ParentID)
                && BinType(o.Type) == BinType(construct.Type) && string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The construct's name with the first number from 2 up that no other of its kind in its
        /// folder has: "Report (2)".
        /// </summary>
        private string FreeName(AutomationConstruct construct)
        {
            int number = 2;
            while (SameName(construct, string.Format("{0} ({1})", construct.Name, number)) != null)
            {
                number++;
            }
            return string.Format("{0} ({1})", construct.Name, number);
        }

        /// <summary>
        /// The recycle bin's kind of a type: conditions of every sort are one kind.
        /// </summary>
        private static ConstructType BinType(ConstructType type)
        {
            return type == ConstructType.Trigger || type == ConstructType.CustomCondition ? ConstructType.Condition : type;
        }

        #endregion

        #region Permissions and exclusions

        /// <summary>
        /// The rights given on the item itself, to each user or group.
        /// </summary>
        public List<ItemPermissionsConstruct> GetItemPermissions(string constructID)
        {
            lock (m_Lock)
            {
                return m_Seed.ItemPermissions.Where(p => SameID(p.ConstructID, constructID)).Select(Copy).ToList();
            }
        }

        /// <summary>
        /// Stores each entry's rights for its user or group on its item, or, with ConstructAction
        /// Remove, takes them away, in the order given.
        /// </summary>
        public void SetItemPermissions(List<ItemPermissionsConstruct> permissions)
        {
            lock (m_Lock)
            {
                foreach (ItemPermissionsConstruct permission in permissions)
                {
                    m_Seed.ItemPermissions.RemoveAll(p => SameID(p.ConstructID, permission.ConstructID) && SameID(p.GroupID, permission.GroupID));
                    if (permission.ConstructAction != ActionType.Remove)
                    {
                        ItemPermissionsConstruct saved = Copy(permission);
                        saved.ID = string.IsNullOrEmpty(saved.ID) ? NewID() : saved.ID;
                        saved.ConstructAction = ActionType.None;
                        m_Seed.ItemPermissions.Add(saved);
                    }
                }
            }
        }

        /// <summary>
        /// The exclusions of one kind (SourceType) that bear on the item: its own, the markers by
        /// which it switches others off (RemoveID), and those it inherits: the defaults' and, for
        /// an item of a workflow, the workflow's. Without an item, the defaults' own.
        /// </summary>
        public List<ExclusionPeriod> GetExclusions(string workflowID, string constructID, ConstructType sourceType)
        {
            lock (m_Lock)
            {
                string owner = string.IsNullOrEmpty(constructID) ? DefaultsID : constructID;
                return m_Seed.Exclusions.Where(e => ExclusionKind(e.SourceType) == ExclusionKind(sourceType)
                        && (SameID(e.ConstructID, owner)
                            || (string.IsNullOrEmpty(e.RemoveID) && (SameID(e.ConstructID, DefaultsID) || (!string.IsNullOrEmpty(workflowID) && SameID(e.ConstructID, workflowID))))))
                    .Select(Copy).ToList();
            }
        }

        /// <summary>
        /// Adds the exclusions (or markers), replaces those with their IDs (Modify) or deletes
        /// them (Remove); an exclusion deleted takes the markers that switch it off along. Each
        /// comes with its ID.
        /// </summary>
        public void ModifyExclusions(List<ExclusionPeriod> exclusions, ActionType action)
        {
            lock (m_Lock)
            {
                foreach (ExclusionPeriod exclusion in exclusions.Where(e => !string.IsNullOrEmpty(e.ID)))
                {
                    m_Seed.Exclusions.RemoveAll(e => SameID(e.ID, exclusion.ID) || (action == ActionType.Remove && SameID(e.RemoveID, exclusion.ID)));
                    if (action != ActionType.Remove)
                    {
                        m_Seed.Exclusions.Add(Copy(exclusion));
                    }
                }
            }
        }

        /// <summary>
        /// The defaults keep one kind of exclusion for both kinds of agent, and call conditions'
        /// exclusions condition exclusions.
        /// </summary>
        private static ConstructType ExclusionKind(ConstructType sourceType)
        {
            return sourceType == ConstructType.ProcessAgent ? ConstructType.Agent : BinType(sourceType);
        }

        #endregion
    }
}
