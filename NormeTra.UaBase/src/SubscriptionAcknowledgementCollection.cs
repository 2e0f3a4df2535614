using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of SubscriptionAcknowledgement objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfSubscriptionAcknowledgement", Namespace = Namespaces.OpcUaXsd, ItemName = "SubscriptionAcknowledgement")]
    public class SubscriptionAcknowledgementCollection : List<NormeTra.UaBase.SubscriptionAcknowledgement>, ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public SubscriptionAcknowledgementCollection() {}
        
        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public SubscriptionAcknowledgementCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public SubscriptionAcknowledgementCollection(IEnumerable<NormeTra.UaBase.SubscriptionAcknowledgement> collection) : base(collection) {}

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator SubscriptionAcknowledgementCollection(NormeTra.UaBase.SubscriptionAcknowledgement[] values)
        {
            // A null array becomes an empty collection rather than null, so callers can always
            // enumerate the result.
            if (values != null)
            {
                return new SubscriptionAcknowledgementCollection(values);
            }

            return new SubscriptionAcknowledgementCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.SubscriptionAcknowledgement[](SubscriptionAcknowledgementCollection values)
        {
            // Unlike the implicit conversion, a null collection maps back to a null array, so a
            // round trip from null does not return null.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity is preset to Count so the loop adds items without reallocating.
            SubscriptionAcknowledgementCollection clone = new SubscriptionAcknowledgementCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element is copied through TypeUtils.Clone, so the clone shares no element
                // instances with this collection.
                clone.Add((NormeTra.UaBase.SubscriptionAcknowledgement)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
    }
}
