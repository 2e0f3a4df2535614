/*
 * Wraps a List of AddNodesItem so it serializes as the data contract list ListOfAddNodesItem,
 * converts to and from arrays, and clones item by item. Its conversions and Clone behave like the
 * other generated collections here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <remarks/>
    [CollectionDataContract(Name = "ListOfAddNodesItem", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "AddNodesItem", IsReference = false)]
    public class AddNodesItemCollection : List<AddNodesItem>, ICloneable
    {
        #region Constructors

        /// <remarks/>
        public AddNodesItemCollection() { }

        /// <remarks/>
        public AddNodesItemCollection(int capacity) : base(capacity) { }

        /// <remarks/>
        public AddNodesItemCollection(IEnumerable<AddNodesItem> collection) : base(collection) { }

        #endregion
        #region Public Methods

        /// <remarks/>
        public static implicit operator AddNodesItemCollection(AddNodesItem[] values)
        {
            // A null array yields an empty collection rather than null, so callers never get null
            // from this conversion.
            if (values != null)
            {
                return new AddNodesItemCollection(values);
            }

            return new AddNodesItemCollection();
        }
        
        /// <remarks/>
        public static explicit operator AddNodesItem[](AddNodesItemCollection values)
        {
            // The reverse conversion keeps null as null; a non-null collection is copied into a
            // new array by ToArray.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <remarks/>
        public object Clone()
        {
            // Preset capacity avoids regrowth; each item passes through TypeUtils.Clone, and the
            // clone keeps the original order.
            AddNodesItemCollection clone = new AddNodesItemCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((AddNodesItem)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }

        #endregion
    }
}
