using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region InstanceNodeCollection Class
    /// <summary>
    /// A collection of InstanceNodes.
    /// </summary>
    [CollectionDataContract(Name = "ListOfInstanceNode", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "InstanceNode")]
    public class InstanceNodeCollection : List<InstanceNode>, ICloneable
    {
        #region Public Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public InstanceNodeCollection() {}

        /// <summary>
        /// Intializes the collection with the specified capacity.
        /// </summary>
        public InstanceNodeCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with some element.
        /// </summary>
        public InstanceNodeCollection(IEnumerable<InstanceNode> collection) : base(collection) {}
        #endregion

        #region Public Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">Array of instance nodes</param>
        public static implicit operator InstanceNodeCollection(InstanceNode[] values)
        {
            if (values != null)
            {
                return new InstanceNodeCollection(values);
            }

            return new InstanceNodeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">Collection of instance nodes</param>
        public static explicit operator InstanceNode[](InstanceNodeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            var clone = new InstanceNodeCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((InstanceNode)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
