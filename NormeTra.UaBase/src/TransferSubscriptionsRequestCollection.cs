using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using NormeTra.UaBase;
using System.Diagnostics.CodeAnalysis;

namespace NormeTra.UaBase
{
    #region TransferSubscriptionsRequestCollection Class
    /// <summary>
    /// A collection of TransferSubscriptionsRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfTransferSubscriptionsRequest", Namespace = Namespaces.OpcUaXsd, ItemName = "TransferSubscriptionsRequest")]
    public class TransferSubscriptionsRequestCollection : List<TransferSubscriptionsRequest>, ICloneable
    {
        #region Public Methods

        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public TransferSubscriptionsRequestCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public TransferSubscriptionsRequestCollection(int capacity) : base(capacity) { }
        
        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>        
        public TransferSubscriptionsRequestCollection(IEnumerable<TransferSubscriptionsRequest> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator TransferSubscriptionsRequestCollection(TransferSubscriptionsRequest[] values)
        {
            // A null array becomes an empty collection rather than null, so callers can always
            // enumerate the result.
            if (values != null)
            {
                return new TransferSubscriptionsRequestCollection(values);
            }

            return new TransferSubscriptionsRequestCollection();
        }
         
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator TransferSubscriptionsRequest[](TransferSubscriptionsRequestCollection values)
        {
            // Unlike the array-to-collection conversion, a null collection maps back to a null
            // array, so the round trip is not symmetric for null.
            if (values != null)
            {
                return values.ToArray();
            }
            
            return null;
        }
        
        /// <summary>
        /// Creates a deep copy of the collection
        /// </summary>
        public object Clone()
        {
            // The capacity is preset to Count because exactly Count items are added below.
            TransferSubscriptionsRequestCollection clone = new TransferSubscriptionsRequestCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                // Each element is cloned through TypeUtils.Clone, so the copy does not share
                // element instances with this collection.
                clone.Add((TransferSubscriptionsRequest)TypeUtils.Clone(this[ii]));
            }
            return clone;
        }
        #endregion

    }
    #endregion
}
