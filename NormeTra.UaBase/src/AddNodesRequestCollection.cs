/*
 * Wraps a List of AddNodesRequest so it serializes as the data contract list
 * ListOfAddNodesRequest, converts to and from arrays, and clones each request. Converting from an
 * array never gives null, while converting back can.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <remarks/>
    [CollectionDataContract(Name = "ListOfAddNodesRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "AddNodesRequest", IsReference = false)]
    public class AddNodesRequestCollection : List<AddNodesRequest>, ICloneable
    {
        #region Constructors

        /// <remarks/>
        public AddNodesRequestCollection() { }

        /// <remarks/>
        public AddNodesRequestCollection(int capacity) : base(capacity) { }

        /// <remarks/>
        public AddNodesRequestCollection(IEnumerable<AddNodesRequest> collection) : base(collection) { }

        #endregion
        #region Public Methods

        /// <remarks/>
        public static implicit operator AddNodesRequestCollection(AddNodesRequest[] values)
        {
            // A null array gives an empty collection, so code receiving this value can add to or
            // iterate it at once.
            if (values != null)
            {
                return new AddNodesRequestCollection(values);
            }

            return new AddNodesRequestCollection();
        }
        
        /// <remarks/>
        public static explicit operator AddNodesRequest[](AddNodesRequestCollection values)
        {
            // Null stays null here, so an absent collection maps to an absent array; otherwise
            // ToArray copies the elements into a new array.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <remarks/>
        public object Clone()
        {
            // The clone is sized to the current count and filled in index order with the
            // TypeUtils.Clone result of each request.
            AddNodesRequestCollection clone = new AddNodesRequestCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                clone.Add((AddNodesRequest)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }

        #endregion
    }
}
