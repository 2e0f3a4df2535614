using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of PublishRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfPublishRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "PublishRequest")]
    public class PublishRequestCollection : List<PublishRequest>, ICloneable
    {
        #region Constructors

        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public PublishRequestCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity
        /// </summary>
        public PublishRequestCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection with another collection.
        /// </summary>
        public PublishRequestCollection(IEnumerable<PublishRequest> collection) : base(collection) {}
        #endregion
        
        #region Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator PublishRequestCollection(PublishRequest[] values)
        {
            // A null array becomes an empty collection, never null, so callers can enumerate the
            // result without a null check.
            if (values != null)
            {
                // The elements are copied into a new list, so later changes to the array do not
                // affect the collection.
                return new PublishRequestCollection(values);
            }
            
            return new PublishRequestCollection();
        }

        /// <summary>
        /// Converts the collection to an array.
        /// </summary>
        public static explicit operator PublishRequest[](PublishRequestCollection values)
        {
            // Unlike the implicit conversion, this direction keeps null: a null collection gives a
            // null array, not an empty one.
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
			var clone = new PublishRequestCollection(Count);
			
			for (int ii = 0; ii < Count; ii++)
			{
				// Each element goes through TypeUtils.Clone, so the clone holds its own
				// PublishRequest objects and not shared references.
				clone.Add((PublishRequest)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
        #endregion
    }
}
