using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using NormeTra.UaBase;
using System.Diagnostics.CodeAnalysis;

namespace NormeTra.UaBase
{
    #region TransferSubscriptionsResponseCollection Class
    /// <summary>
    /// A collection of TransferSubscriptionsResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfTransferSubscriptionsResponse", Namespace = Namespaces.OpcUaXsd, ItemName = "TransferSubscriptionsResponse")]
    public class TransferSubscriptionsResponseCollection : List<TransferSubscriptionsResponse>, ICloneable
    {
        #region Public Methods

        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public TransferSubscriptionsResponseCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public TransferSubscriptionsResponseCollection(int capacity) : base(capacity) { }
        
        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>        
        public TransferSubscriptionsResponseCollection(IEnumerable<TransferSubscriptionsResponse> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator TransferSubscriptionsResponseCollection(TransferSubscriptionsResponse[] values)
        {
            // A null array becomes an empty collection rather than null, so the result is always
            // usable.
            if (values != null)
            {
                return new TransferSubscriptionsResponseCollection(values);
            }

            return new TransferSubscriptionsResponseCollection();
        }
         
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator TransferSubscriptionsResponse[](TransferSubscriptionsResponseCollection values)
        {
            // A null collection converts to a null array, unlike the opposite conversion, which
            // never returns null.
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
            // The capacity is preset to Count to avoid regrowth while copying.
            TransferSubscriptionsResponseCollection clone = new TransferSubscriptionsResponseCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                // Each response is copied through TypeUtils.Clone, so the collections share no
                // response instances.
                clone.Add((TransferSubscriptionsResponse)TypeUtils.Clone(this[ii]));
            }
            return clone;
        }
        #endregion

    }
    #endregion
}
