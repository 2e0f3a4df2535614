using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of instances.
    /// </summary>
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name = "ListOfCreateSubscriptionResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CreateSubscriptionResponse")]
    public class CreateSubscriptionResponseCollection : List<CreateSubscriptionResponse>, System.ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public CreateSubscriptionResponseCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public CreateSubscriptionResponseCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public CreateSubscriptionResponseCollection(IEnumerable<CreateSubscriptionResponse> collection) : base(collection) {}
        
        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator CreateSubscriptionResponseCollection(CreateSubscriptionResponse[] values)
        {
            // A null array yields an empty collection rather than null, so callers can enumerate
            // the result without a null check.
            if (values != null)
            {
                return new CreateSubscriptionResponseCollection(values);
            }

            return new CreateSubscriptionResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator CreateSubscriptionResponse[](CreateSubscriptionResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Unlike the array-to-collection conversion, a null collection maps back to a null
            // array, so the two conversions are not symmetric on null.
            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Sized to Count up front so adding each copied element never triggers a reallocation
            // of the backing list.
            CreateSubscriptionResponseCollection clone = new CreateSubscriptionResponseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {
                // Each element goes through TypeUtils.Clone rather than being added directly, so
                // the copy does not share response objects with this collection.
                clone.Add((CreateSubscriptionResponse)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
