using NormeTra.UaBase;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Evritor.Reviewer
{
    /// <summary>
    /// A collection of ReviewerEvent objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReviewerEvent", Namespace = "http://evritor.example/reviewer/", ItemName = "ReviewerEvent")]
    public class ReviewerEventCollection : List<ReviewerEvent>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public ReviewerEventCollection()
        {
        }
        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ReviewerEventCollection(int capacity) : base(capacity)
        {
        }
        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ReviewerEventCollection(IEnumerable<ReviewerEvent> collection) : base(collection)
        {
        }
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReviewerEventCollection(ReviewerEvent[] values)
        {
            // The implicit conversion never yields null. A null array gives an empty collection,
            // so code holding the result can enumerate it directly.
            if (values != null)
            {
                return new ReviewerEventCollection(values);
            }

            // Because of this path, a null array and an empty array convert to collections that
            // cannot be told apart.
            return new ReviewerEventCollection();
        }
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReviewerEvent[](ReviewerEventCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection stays null here, unlike the array-to-collection conversion.
            // Converting null to a collection and back yields a zero-length array.
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // The capacity equals the source count, so adding all elements causes no reallocation.
            var clone = new ReviewerEventCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Elements are copied one by one through TypeUtils.Clone, in the same order. The
                // cast fails if that call returns another type.
                clone.Add((ReviewerEvent)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
