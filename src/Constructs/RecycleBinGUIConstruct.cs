namespace BelveNex.SMC.GUI.Constructs
{
    using System;

    using BelveNex.Constructs.v11;

    /// <summary>
    /// One row of the recycle bin: a deleted item's snapshot with the folder it was deleted from
    /// and the key of its lock icon ("SecurityGreen", "SecurityRed", or empty when unlocked).
    /// </summary>
    public class RecycleBinGUIConstruct
    {
        public RecycleBinGUIConstruct(SnapshotInfoConstruct snapshot, string path, string lockImage)
        {
            Snapshot = snapshot;
            Path = path;
            LockImage = lockImage;
        }

        /// <summary>
        /// The snapshot that a restore or a permanent delete acts on.
        /// </summary>
        public SnapshotInfoConstruct Snapshot { get; private set; }

        public string ConstructName
        {
            get { return Snapshot.ConstructName; }
        }

        public ConstructType ConstructType
        {
            get { return Snapshot.ConstructType; }
        }

        /// <summary>
        /// The repository folder path, such as "Tasks\Reports\".
        /// </summary>
        public string Path { get; private set; }

        public string LockImage { get; private set; }

        /// <summary>
        /// When the item was deleted, in local time.
        /// </summary>
        public DateTime ArchivedOn
        {
            get { return Snapshot.ArchivedOn.ToLocalTime(); }
        }

        /// <summary>
        /// Who deleted the item; the recycle bin puts the user's name here in place of the ID.
        /// </summary>
        public string ArchivedBy
        {
            get { return Snapshot.ArchivedBy; }
        }
    }
}
