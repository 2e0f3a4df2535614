using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using NormeTra.UaBase;
using System.Diagnostics.CodeAnalysis;

namespace NormeTra.UaBase
{
    #region TranslateBrowsePathsToNodeIdsRequestCollection Class
    /// <summary>
    /// A collection of TranslateBrowsePathsToNodeIdsRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfTranslateBrowsePathsToNodeIdsRequest", Namespace = Namespaces.OpcUaXsd, ItemName = "TranslateBrowsePathsToNodeIdsRequest")]
    public class TranslateBrowsePathsToNodeIdsRequestCollection : List<TranslateBrowsePathsToNodeIdsRequest>, ICloneable
    {
        #region Public Methods

        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public TranslateBrowsePathsToNodeIdsRequestCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public TranslateBrowsePathsToNodeIdsRequestCollection(int capacity) : base(capacity) { }
        
        /// <summary>
        /// Initializes the collection with the specified collection.
        /// </summary>        
        public TranslateBrowsePathsToNodeIdsRequestCollection(IEnumerable<TranslateBrowsePathsToNodeIdsRequest> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator TranslateBrowsePathsToNodeIdsRequestCollection(TranslateBrowsePathsToNodeIdsRequest[] values)
        {
            // A null array yields an empty collection, never null, so an implicit conversion from
            // a missing array still gives a list to iterate.
            if (values != null)
            {
                return new TranslateBrowsePathsToNodeIdsRequestCollection(values);
            }

            return new TranslateBrowsePathsToNodeIdsRequestCollection();
        }
         
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator TranslateBrowsePathsToNodeIdsRequest[](TranslateBrowsePathsToNodeIdsRequestCollection values)
        {
            // A null collection gives a null array; converting that back then yields an empty
            // collection, not null.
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
            // The capacity is preset to Count; the clone holds exactly as many items as this
            // collection.
            TranslateBrowsePathsToNodeIdsRequestCollection clone = new TranslateBrowsePathsToNodeIdsRequestCollection(Count);
            
            for (int ii = 0; ii < Count; ii++)
            {
                // Each request is cloned through TypeUtils.Clone, so changing a copied request
                // leaves the original unchanged.
                clone.Add((TranslateBrowsePathsToNodeIdsRequest)TypeUtils.Clone(this[ii]));
            }
            return clone;
        }
        #endregion

    }
    #endregion
}
