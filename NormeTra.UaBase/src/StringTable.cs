using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
	/// Stores a simple list of strings.
	/// </summary>
    public class StringTable : IList<string>
    {

        #region Constructors
        /// <summary>
        /// Initializes an empty object.
        /// </summary>
        public StringTable()
        {
            m_strings = new List<string>();
        }

        /// <summary>
        /// Initializes the object from an existing collection.
        /// </summary>
        public StringTable(IEnumerable<string> strings)
        {
            m_strings = new List<string>(strings);
        }
        #endregion

        #region Public Methods

		/// <summary>
		/// Adds a string.
		/// </summary>
		/// <returns>The table reference for the string.</returns>
        public int Add(string item)
        {
            // Duplicates are allowed, and the returned index is the position of this copy. Use
            // GetIndexOrAppend to keep each string once.
            lock (m_lock)
            {
                m_strings.Add(item);
                return m_strings.Count - 1;
            }
        }

        /// <summary>
        /// Returns the index of the string. 
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        /// The index if the strings exists in the table, otherwise appends it to the table.
        /// </returns>
        public int GetIndexOrAppend(string item)
        {
            // Search and append run under one lock, so two threads adding the same string get the
            // same index and the string is stored once.
            lock (m_lock)
            {
                int index = m_strings.IndexOf(item);
                if (index < 0)
                {
                    m_strings.Add(item);
                    index = m_strings.Count - 1;
                }

                return index;
            }
        }

        /// <summary>
        /// Translates an index to a different string table.
        /// </summary>
        /// <param name="index">The index in the source table.</param>
        /// <param name="target">The target table.</param>
        /// <returns>
        /// The equivalent index in the target table. 
        /// If the string in the source table does not exist in the target table 'ushort.MaxValue' is returned.
        /// </returns>
        public ushort TranslateIndex(ushort index, StringTable target)
        {
            // A result of -1 from the int overload becomes 65535, the value used for "not found".
            int translatedIndex = TranslateIndex((int)index, target);
            if (translatedIndex < 0)
            {
                return UInt16.MaxValue;
            }
            return (ushort)translatedIndex;
        }
        /// <summary>
        /// Translates an index to a different string table.
        /// </summary>
        /// <param name="index">The index in the source table.</param>
        /// <param name="target">The target table.</param>
        /// <returns>The equivalent index in the target table. 
        /// If the string in the source table does not exist in the target table '-1' is returned.
        /// </returns>
        public int TranslateIndex(int index, StringTable target)
        {
            string item;

            lock (m_lock)
            {
                // An index past the end and a null entry both give -1 instead of throwing.
                if (index >= Count)
                {
                    return -1;
                }

                item = this[index];
            }

            if (item == null)
            {
                return -1;
            }

            // The target's own lock is taken here after this table's lock is released. If
            // the target has duplicates, the first match is returned.
            return target.IndexOf(item);
        }

        /// <summary>
        /// Creates a mapping from the indexes in a source table to a target table.
        /// </summary>
        /// <param name="source">The source table.</param>
        /// <param name="updateTable">if set to <c>true</c> add strings to the table when they don't exist.</param>
        /// <returns>The mapping indexed by the indexes in the source table with 
        /// values equal to indexes in the target table.</returns>
        public ushort[] CreateMapping(StringTable source, bool updateTable)
        {
            // A null source gives null, not an empty array.
            if (source == null)
            {
                return null;
            }

            // mapping[i] is the index in this table of source[i]. Example: this table holds [A, B]
            // and source holds [B, C]. Without update the result is [1, 65535]; with update, C is
            // appended and the result is [1, 2].
            ushort[] mapping = new ushort[source.Count];

            for (int ii = 0; ii < source.Count; ii++)
            {
                string item = source[ii];

                int index = this.IndexOf(item);

                if (index < 0)
                {
                    if (!updateTable)
                    {
                        mapping[ii] = UInt16.MaxValue;
                        continue;
                    }

                    index = GetIndexOrAppend(item);
                }

                mapping[ii] = (ushort)index;
            }

            return mapping;
        }
        #endregion
        #region IList<string> Members


        /// <summary>
        /// Returns the index of the string. 
        /// </summary>
        /// <param name="item">string to retrieve the index for.</param>
        /// <returns>
        /// The requested index,
        /// or '-1' if the specified string could not be found.
        /// </returns>
        public int IndexOf(string item)
        {
            lock (m_lock)
            {
				return m_strings.IndexOf(item);
            }
        }

        /// <summary>
        /// Inserting, removing or replacing would shift or change indexes already handed out, so
        /// these throw. Only appending and Clear change the table.
        /// </summary>
        void IList<string>.Insert(int index, string item)
        {
            throw new NotSupportedException();
        }

        void IList<string>.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the value at the specified index.
        /// </summary>
        /// <param name="index">Index of the value.</param>
        /// <returns>
        /// The string at the specified index.
        /// </returns>
        public string this[int index]
        {
            get
            {
                lock (m_lock)
                {
                    return m_strings[index];
                }
            }

            set
            {
                throw new NotSupportedException();
            }
        }
        #endregion

        #region ICollection<string> Members

        void ICollection<string>.Add(string item)
        {
            Add(item);
        }

        /// <summary>
        /// Removed all strings from the table.
        /// </summary>
        public virtual void Clear()
        {
            lock (m_lock)
            {
                m_strings.Clear();
            }
        }

        /// <summary>
        /// Determines whether any string in the table matches the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public bool Contains(string item)
        {
            lock (m_lock)
            {
                return m_strings.Contains(item);
            }
        }

        /// <summary>
        /// Copies the contents of the table to an array.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <param name="arrayIndex">Index of the array.</param>
        public void CopyTo(string[] array, int arrayIndex)
        {
            lock (m_lock)
            {
                m_strings.CopyTo(array, arrayIndex);
            }
        }

        /// <summary>
        /// Gets the number of strings in the table.
        /// </summary>
        public int Count
        {
            get { return m_strings.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is read only; always returns true.
        /// </summary>
        public bool IsReadOnly
        {
            get { return true; }
        }

        bool ICollection<string>.Remove(string item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        public IEnumerator<string> GetEnumerator()
        {
            lock (m_lock)
            {
                return m_strings.GetEnumerator();
            }

        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            lock (m_lock)
            {
                return m_strings.GetEnumerator();
            }
        }
        #endregion

        #region Private Fields
        /// <remarks/>
        protected List<string> m_strings;
        /// <remarks/>
        protected object m_lock = new object();
        #endregion
    }


    /// <summary>
    /// A standard namespace table.
    /// </summary>
    /// <remarks>
    /// Unlike a standard string table, the first index (the null namespace) is 
    /// always the well-known URL value indicated by the Namespaces class.
    /// It also cannot be removed.
    /// </remarks>
    public class NamespaceTable : StringTable
    {
        /// <summary>
        /// Initializes an empty object.
        /// </summary>
        public NamespaceTable() 
        {
            // Index 0 always holds the standard namespace, so a new table starts with one entry.
            Add(Namespaces.OpcUa);
        }

        /// <summary>
        /// Initializes the object from an existing collection.
        /// </summary>
        public NamespaceTable(IEnumerable<string> strings) : base(strings)
        {
            // Only index 0 is checked. If the standard URI appears later in the input, it stays
            // there as well as in the copy inserted at 0.
            if (m_strings.Count == 0 || m_strings[0] != Namespaces.OpcUa)
            {
                m_strings.Insert(0, Namespaces.OpcUa);
            }
        }

        /// <remarks/>
        public override void Clear()
        {
            // The re-add happens inside the same lock, so no reader sees the table empty. Monitor
            // locks are reentrant, so the nested lock taken in Add does not block.
            lock (m_lock)
            {
                base.Clear();
                Add(Namespaces.OpcUa);
            }
        }

        #region Object Overrides
        /// <remarks/>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            NamespaceTable nst = obj as NamespaceTable;

            if (nst == null)
            {
                return false;
            }

            // Tables are equal only with the same strings in the same order, compared ordinally. A
            // StringTable that is not a NamespaceTable is never equal.
            if (nst.Count != this.Count)
            {
                return false;
            }

            for (int ii = 0; ii < this.Count; ii++)
            {
                if (nst[ii] != this[ii])
                {
                    return false;
                }
            }

            return true;
        }

        /// <remarks/>
        public override int GetHashCode()
        {
            if (m_strings == null || m_strings.Count == 0)
            {
                return 0;
            }

            unchecked
            {
                // This combination depends on order, as Equals does: swapping two URIs changes the
                // hash. unchecked lets the multiplication wrap instead of throwing.
                int hash = 17;

                for (int ii = 0; ii < m_strings.Count; ii++)
                {
                    hash = hash * 23 + m_strings[ii].GetHashCode();
                }

                return hash;
            }
        }
        #endregion
    }
}
