/*
 * Wraps a List of AddNodesResponse so it serializes as the data contract list
 * ListOfAddNodesResponse, converts to and from arrays, and clones each response. Each clone goes
 * through TypeUtils.Clone, which in turn may reach AddNodesResponse's own Clone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <remarks/>
    [CollectionDataContract(Name = "ListOfAddNodesResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "AddNodesResponse", IsReference = false)]
    public class AddNodesResponseCollection : List<AddNodesResponse>, ICloneable
    {
        #region Constructors

        /// <remarks/>
        public AddNodesResponseCollection() { }

        /// <remarks/>
        public AddNodesResponseCollection(int capacity) : base(capacity) { }

        /// <remarks/>
        public AddNodesResponseCollection(IEnumerable<AddNodesResponse> collection) : base(collection) { }

        #endregion
        #region Public Methods

        /// <remarks/>
        public static implicit operator AddNodesResponseCollection(AddNodesResponse[] values)
        {
            // A null array gives an empty collection, so the implicit conversion never produces
            // null.
            if (values != null)
            {
                return new AddNodesResponseCollection(values);
            }

            return new AddNodesResponseCollection();
        }
        
        /// <remarks/>
        public static explicit operator AddNodesResponse[](AddNodesResponseCollection values)
        {
            // A null collection converts back to null, not an empty array; a non-null one is
            // copied by ToArray.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <remarks/>
        public object Clone()
        {
            // The clone is created with capacity equal to the count, then filled in index order
            // with cloned responses.
            AddNodesResponseCollection clone = new AddNodesResponseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((AddNodesResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }

        #endregion
    }
}
