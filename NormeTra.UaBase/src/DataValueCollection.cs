using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Serializable list of DataValue. Clone deep-copies each element and keeps null elements.
    /// </summary>
    [CollectionDataContract(
        Name = "ListOfDataValue", 
        Namespace = Namespaces.OpcUa,
        ItemName = "DataValue")]
    public class DataValueCollection : List<DataValue>, ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public DataValueCollection() {}
        
        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="values"></param>
        public DataValueCollection(IEnumerable<DataValue> values) : base(values)
        {
            // no other initialization required.
        }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        /// <param name="capacity"></param>
        public DataValueCollection(int capacity) : base(capacity)
        {
            // no other initialization required.
        }

        #region Static Methods

        /// <summary>
        /// Implicitly converts a DataValue[] parameter to a DataValueCollection.
        /// </summary>
        public static implicit operator DataValueCollection(DataValue[] values)
        {
            if (values != null)
            {
                return new DataValueCollection(values);
            }

            return new DataValueCollection();
        }

        /// <summary>
        /// Explicitly converts a DataValueCollection to a DataValue[].
        /// </summary>
        public static explicit operator DataValue[] (DataValueCollection values)
        {
            if (values != null)
            {
                // The new array holds the same DataValue instances, not copies.
                return values.ToArray();
            }

            return new DataValue[0];
        }
        #endregion Static Methods

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            DataValueCollection clone = new DataValueCollection(this.Count);

            foreach (DataValue element in this)
            {
                if (element == null)
                {
                    clone.Add(null);
                    continue;
                }

                // Each element is cloned so the copy does not share mutable values.
                clone.Add((DataValue)element.Clone());
            }

            return clone;
        }
        #endregion
    }
}
