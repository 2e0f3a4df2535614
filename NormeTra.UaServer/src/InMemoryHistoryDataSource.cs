using System;
using System.Data;

using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
    //============================================================================
    /// <summary>
    /// A class that implements a historical data source stored in memory.
    /// </summary>
    public class InMemoryHistoryDataSource : IHistoryDataSource, IDisposable
    {
        #region Public Members

        /// <summary>
        /// Gets or sets the maximum number of items that can be stored in the history.
        /// </summary>
        /// <value>The capacity.</value>
        public int Capacity { get; set; } = 100000;

        /// <summary>
        /// Inserts a new value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="status">The status.</param>
        /// <param name="timestamp">The timestamp.</param>
        public void Insert(Variant value, StatusCode status, DateTime timestamp)
        {
            // The server timestamp is taken at insert time in UTC; the caller supplies only the
            // source timestamp.
            Insert(new DataValue()
            {
                WrappedValue    = value,
                StatusCode      = status,

                SourceTimestamp = timestamp,
                ServerTimestamp = DateTime.UtcNow
            });
        }

        /// <summary>
        /// Inserts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        public void Insert(DataValue value)
        {
            lock (m_lock)
            {
                // Column order is fixed by the constructor: 0 is the source timestamp used for
                // sorting and searching, 1 the DataValue, 2 the ModificationInfo, which is left
                // null for plain inserts.
                var row = m_dataset.Tables[0].NewRow();
                row[0] = value.SourceTimestamp;
                row[1] = value;
                row[2] = null;

                m_dataset.Tables[0].Rows.Add(row);

                // Evicts at most one row per insert, so the table holds at most Capacity rows only
                // while Capacity is not lowered below Count; row 0 is the oldest inserted, not the
                // earliest timestamp.
                if (Count == Capacity+1)
                {
                    m_dataset.Tables[0].Rows.RemoveAt(0);
                }

                // Commits the added and removed rows so the view over CurrentRows sees a settled
                // table.
                m_dataset.AcceptChanges();
            }
        }

        /// <summary>
        /// Gets the number of items in the data source.
        /// </summary>
        /// <value>The count.</value>
        public int Count
        {
            // Read without the lock, so a value taken during a concurrent Insert can be one higher
            // than Capacity.
            get { return m_dataset.Tables[0].Rows.Count; }
        }
        #endregion

        #region IHistoryDataSource Members

        /// <summary>
        /// Gets an enumerator.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="timestamp">The timestamp.</param>
        public IHistoryDataEnumerator GetEnumerator(
            RequestContext context,
            DateTime       timestamp)
        {
            lock (m_lock)
            {
                // The view sorts rows by the Timestamp column, so enumeration runs in source-time
                // order even when values were inserted out of order; it is a live view over the
                // table, so later inserts and evictions shift the indexes an open enumerator
                // holds.
                return new Enumerator(new DataView(m_dataset.Tables[0], null, "Timestamp", DataViewRowState.CurrentRows), timestamp);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// An enumerator.
        /// </summary>
        class Enumerator : IHistoryDataEnumerator
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="Enumerator"/> class.
            /// </summary>
            /// <param name="view">The view.</param>
            /// <param name="timestamp">The timestamp.</param>
            public Enumerator(DataView view, DateTime timestamp)
            {
                if (view == null)
                {
                    throw new ArgumentNullException("view");
                }

                m_view  = view;
                m_lock  = view.Table;
                // Search returns -1 for an empty view, the view count when every row is before the
                // timestamp, otherwise the first row at or after it.
                m_index = Search(timestamp);
            }

            /// <summary>
            /// Moves to the next item.
            /// </summary>
            public bool MoveNext()
            {
                lock (m_lock)
                {
                    // Int32.MaxValue marks the position past the end; once there, MoveNext keeps
                    // returning false until Reset or MoveBack.
                    if (m_index == Int32.MaxValue)
                    {
                        return false;
                    }

                    // A negative index means before the first row, so the first MoveNext lands on
                    // row 0 rather than skipping it.
                    if (m_index < 0)
                    {
                        m_index = 0;
                    }
                    else
                    {
                        m_index++;
                    }

                    // Stepping past the last row parks the enumerator at the end marker so a later
                    // MoveBack can start from the last row.
                    if (m_index >= m_view.Count)
                    {
                        m_index = Int32.MaxValue;
                        return false;
                    }

                    return true;
                }
            }

            /// <summary>
            /// Moves to the previous item.
            /// </summary>
            public bool MoveBack()
            {
                lock (m_lock)
                {
                    // From the end marker the index becomes the view count and is then decremented,
                    // so the first MoveBack after the end lands on the last row.
                    if (m_index == Int32.MaxValue)
                    {
                        m_index = m_view.Count;
                    }

                    if (m_index < 0)
                    {
                        return false;
                    }
                    else
                    {
                        m_index--;
                    }

                    if (m_index < 0)
                    {
                        return false;
                    }

                    if (m_index >= m_view.Count)
                    {
                        m_index = Int32.MaxValue;
                        return false;
                    }

                    return true;
                }
            }

            /// <summary>
            /// Resets the enumerator to the position of the specified timestamp.
            /// </summary>
            public void Reset(DateTime timestamp)
            {
                lock (m_lock)
                {
                    m_index = Search(timestamp);
                }
            }

            /// <summary>
            /// Gets the current value.
            /// </summary>
            public DataValue GetValue()
            {
                lock (m_lock)
                {
                    // Any index outside the view, including -1 and the end marker, yields null
                    // rather than throwing.
                    if (m_index >= 0 && m_index < m_view.Count)
                    {
                        DataRowView row = m_view[m_index];

                        if (!row.Row.IsNull(1))
                        {
                            return (DataValue)row[1];
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Gets the current modification info.
            /// </summary>
            public ModificationInfo GetModificationInfo()
            {
                lock (m_lock)
                {
                    if (m_index >= 0 && m_index < m_view.Count)
                    {
                        DataRowView row = m_view[m_index];

                        if (!row.Row.IsNull(2))
                        {
                            return (ModificationInfo)row[2];
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Searches for the next value.
            /// </summary>
            /// <param name="timestamp">The timestamp.</param>
            /// <returns>The index of the first value at or after the timestamp.</returns>
            private int Search(DateTime timestamp)
            {
                if (m_view.Count <= 0)
                {
                    return -1;
                }

                DateTime target = timestamp;
                int lo = 0;
                int hi = m_view.Count;
                // Starts at the middle; for 5 rows n is 2, and the loop narrows lo and hi around
                // the target.
                int n = (hi - lo) / 2;

                while (n >= 0 && n < m_view.Count)
                {
                    DateTime current = (DateTime)m_view[n].Row[0];

                    if (current == target)
                    {
                        // With equal timestamps, steps back to the first duplicate so enumeration
                        // starts at the earliest matching row.
                        while (n > 0 && (DateTime)m_view[n - 1].Row[0] == target)
                        {
                            n--;
                        }

                        return n;
                    }

                    if (current < target) lo = n + 1;
                    // hi is set to n - 1, not n, so the range can close one row early; the walk
                    // forward below corrects the landing row.
                    if (current > target) hi = n - 1;

                    if (hi < lo)
                    {
                        if (n >= 0)
                        {
                            target = (DateTime)m_view[n].Row[0];

                            // Walks forward from the last probe to the first row whose timestamp
                            // is not before the requested one; reaching the view count means none
                            // is.
                            while (target < timestamp && n < m_view.Count)
                            {
                                n++;

                                if (n >= m_view.Count)
                                {
                                    break;
                                }

                                target = (DateTime)m_view[n].Row[0];
                            }
                        }

                        return n;
                    }

                    n = lo + (hi - lo) / 2;
                }

                // Reached when the probe runs off the end of the view; the count doubles as "after
                // every row".
                if (n == m_view.Count)
                {
                    return n;
                }

                return -1;
            }

            private readonly DataView m_view;
            private int m_index;
            private readonly object m_lock = new object();
        }
        #endregion

        #region Private Fields
        private readonly DataSet m_dataset;
        #endregion
        private readonly object m_lock = new object();

        /// <summary>
        /// Initializes the object.
        /// </summary>
        public InMemoryHistoryDataSource()
        {
            m_dataset = new DataSet();
            m_dataset.Tables.Add("Data");
            m_dataset.Tables[0].Columns.Add("Timestamp", typeof(DateTime));
            m_dataset.Tables[0].Columns.Add("Value", typeof(DataValue));
            m_dataset.Tables[0].Columns.Add("ModificationInfo", typeof(ModificationInfo));
            m_lock = m_dataset.Tables[0];
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            // Dispose(true) has already disposed the data set, so this second call repeats it.
            m_dataset.Dispose();
        }

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_dataset.Dispose();
            }
        }
    }
}
