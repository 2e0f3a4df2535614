using NormeTra.UaBase;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Evritor.Reviewer
{
    /// <summary>
    /// A collection of ReviewerModbusBatchFieldResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReviewerModbusBatchFieldResponse", Namespace = "http://evritor.example/reviewer/", ItemName = "ReviewerModbusBatchFieldResponse")]
    public class ReviewerModbusBatchFieldResponseCollection : List<ReviewerModbusBatchFieldResponse>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public ReviewerModbusBatchFieldResponseCollection()
        {
        }
        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ReviewerModbusBatchFieldResponseCollection(int capacity) : base(capacity)
        {
        }
        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ReviewerModbusBatchFieldResponseCollection(IEnumerable<ReviewerModbusBatchFieldResponse> collection) : base(collection)
        {
        }
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReviewerModbusBatchFieldResponseCollection(ReviewerModbusBatchFieldResponse[] values)
        {
            // The implicit conversion turns null into an empty collection. Callers can loop over
            // the result safely, but cannot tell a missing array from an empty one.
            if (values != null)
            {
                // This builds a separate list holding the array's references. Later edits to the
                // array's slots are not reflected in the collection.
                return new ReviewerModbusBatchFieldResponseCollection(values);
            }

            return new ReviewerModbusBatchFieldResponseCollection();
        }
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReviewerModbusBatchFieldResponse[](ReviewerModbusBatchFieldResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // This direction keeps null as null, unlike the other conversion, which makes it
            // empty. For example, null becomes a collection with Count 0, and that becomes an
            // array of Length 0.
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // With the capacity set to the source count, the loop below fills the list without any
            // reallocation.
            var clone = new ReviewerModbusBatchFieldResponseCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // The elements are cloned in index order through TypeUtils.Clone and cast back.
                // The cast throws if the returned object is not a
                // ReviewerModbusBatchFieldResponse.
                clone.Add((ReviewerModbusBatchFieldResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
