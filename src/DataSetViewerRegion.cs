/*
 * Event argument types that pass a list of snapshot infos, a single snapshot or a difference
 * report string to handlers. Values are set only in the constructor and cannot be replaced
 * afterward.
 */
using BelveNex.Constructs.v11;
using System;
using System.Collections.Generic;

namespace BelveNex.SMC.GUI
{
    public class SnapshotInfosEventArgs : EventArgs
    {
        public List<SnapshotInfoConstruct> List { get; private set; }
        /// <summary>
        /// Stores the list reference as passed, so handlers see any later changes made to that
        /// list.
        /// </summary>
        public SnapshotInfosEventArgs(List<SnapshotInfoConstruct> list)
        {
            List = list;
        }
    }

    public class SnapshotEventArgs : EventArgs
    {
        public SnapshotConstruct Snapshot { get; private set; }
        public SnapshotEventArgs(SnapshotConstruct snapshotConstruct)
        {
            Snapshot = snapshotConstruct;
        }
    }

    public class DiffReportEventArgs : EventArgs
    {
        public string DifferenceReport { get; private set; }
        public DiffReportEventArgs(string differenceReport)
        {
            DifferenceReport = differenceReport;
        }
    }
}
