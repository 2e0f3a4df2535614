using NormeTra.UaBase;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Evritor.Reviewer
{
    /// <summary>
    /// A collection of ReviewerMessage objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReviewerMessage", Namespace = "http://evritor.example/reviewer/", ItemName = "ReviewerMessage")]
    public class ReviewerMessageCollection : List<ReviewerMessage>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public ReviewerMessageCollection()
        {
        }
        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ReviewerMessageCollection(int capacity) : base(capacity)
        {
        }
        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ReviewerMessageCollection(IEnumerable<ReviewerMessage> collection) : base(collection)
        {
        }
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReviewerMessageCollection(ReviewerMessage[] values)
        {
            // Null input is mapped to an empty collection. Code receiving this implicit conversion
            // never sees null, but loses whether the array was absent or empty.
            if (values != null)
            {
                // The new list copies the array's references. Replacing an array slot afterwards
                // leaves the collection unchanged.
                return new ReviewerMessageCollection(values);
            }

            return new ReviewerMessageCollection();
        }
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReviewerMessage[](ReviewerMessageCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // The explicit conversion passes null through, while the reverse turns null into an
            // empty list. A null array round-tripped through both comes back as an empty array.
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Starting at capacity Count avoids growth copies while the loop fills the clone.
            var clone = new ReviewerMessageCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // The clone keeps the source order. Each item is the cast result of
                // TypeUtils.Clone, which throws if the returned object is not a ReviewerMessage.
                clone.Add((ReviewerMessage)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
