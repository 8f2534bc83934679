// Stand-in for DynamicDataDisplay's data sources (Microsoft.Research.DynamicDataDisplay.DataSources):
// a collection of items that a mapping turns into the points a line graph draws.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    /// <summary>
    /// The points of a graph, and notice when they change.
    /// </summary>
    public interface IPointDataSource
    {
        IEnumerable<Point> GetPoints();

        event EventHandler DataChanged;
    }

    public class ObservableDataSource<T> : IPointDataSource
    {
        private Func<T, Point> m_Mapping;
        private bool m_Appending;

        public ObservableDataSource()
        {
            Collection = new ObservableCollection<T>();
            Collection.CollectionChanged += (sender, e) =>
            {
                if (!m_Appending)
                    OnDataChanged();
            };
        }

        public event EventHandler DataChanged;

        /// <summary>
        /// The items; every change to it changes the points.
        /// </summary>
        public ObservableCollection<T> Collection { get; }

        /// <summary>
        /// Sets how an item becomes a point. Until it is set the source has no points.
        /// </summary>
        public void SetXYMapping(Func<T, Point> mapping)
        {
            m_Mapping = mapping;
            OnDataChanged();
        }

        /// <summary>
        /// Adds the items to Collection and reports one change for them all.
        /// </summary>
        public void AppendMany(IEnumerable<T> items)
        {
            m_Appending = true;
            try
            {
                foreach (T item in items)
                    Collection.Add(item);
            }
            finally
            {
                m_Appending = false;
            }

            OnDataChanged();
        }

        public IEnumerable<Point> GetPoints()
        {
            if (m_Mapping == null)
                return Enumerable.Empty<Point>();

            return Collection.Select(m_Mapping).ToList();
        }

        private void OnDataChanged()
        {
            if (DataChanged != null)
                DataChanged(this, EventArgs.Empty);
        }
    }
}
