using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region MethodNodeCollection Class
    /// <summary>
    /// A collection of MethodNodes.
    /// </summary>
    [CollectionDataContract(Name = "ListOfMethodNode", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "MethodNode")]
    public class MethodNodeCollection : List<MethodNode>, ICloneable
    {
        #region Public Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public MethodNodeCollection() { }

        /// <summary>
        /// Intializes the collection with the specified capacity.
        /// </summary>
        public MethodNodeCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with some element.
        /// </summary>
        public MethodNodeCollection(IEnumerable<MethodNode> collection) : base(collection) { }
        #endregion

        #region Public Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">Method node array</param>
        public static implicit operator MethodNodeCollection(MethodNode[] values)
        {
            if (values != null)
            {
                return new MethodNodeCollection(values);
            }

            return new MethodNodeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">Method node collection</param>
        public static explicit operator MethodNode[](MethodNodeCollection values)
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
            var clone = new MethodNodeCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((MethodNode)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
