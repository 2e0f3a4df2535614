using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of PublishResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfPublishResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "PublishResponse")]
    public class PublishResponseCollection : List<PublishResponse>, ICloneable
    {
        #region Constructors

        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public PublishResponseCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity
        /// </summary>
        public PublishResponseCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public PublishResponseCollection(IEnumerable<PublishResponse> collection) : base(collection) {}
        #endregion
        
        #region Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator PublishResponseCollection(PublishResponse[] values)
        {
            // A null array becomes an empty collection, never null, so the result can always be
            // enumerated without a null check.
            if (values != null)
            {
                // The elements are copied into a new list, so later writes to the array are not
                // seen by the collection.
                return new PublishResponseCollection(values);
            }
            
            return new PublishResponseCollection();
        }

        /// <summary>
        /// Converts the collection to an array.
        /// </summary>
        public static explicit operator PublishResponse[](PublishResponseCollection values)
        {
            // This direction keeps null: a null collection gives a null array, so the two
            // conversions are not symmetric.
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
			// Presizing to Count avoids regrowth while the copies are added.
			var clone = new PublishResponseCollection(Count);
			
			for (int ii = 0; ii < Count; ii++)
			{
				// Each element goes through TypeUtils.Clone, so the clone does not share
				// PublishResponse objects with the source.
				clone.Add((PublishResponse)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
        #endregion
    }
}
