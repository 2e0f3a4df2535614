using NormeTra.UaBase;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Evritor.Reviewer
{
    /// <summary>
    /// A collection of ReviewerChannelSampleMinMax objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReviewerChannelSampleMinMax", Namespace = "http://evritor.example/reviewer/", ItemName = "ReviewerChannelSampleMinMax")]
    public class ReviewerChannelSampleMinMaxCollection : List<ReviewerChannelSampleMinMax>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public ReviewerChannelSampleMinMaxCollection()
        {
        }
        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ReviewerChannelSampleMinMaxCollection(int capacity) : base(capacity)
        {
        }
        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ReviewerChannelSampleMinMaxCollection(IEnumerable<ReviewerChannelSampleMinMax> collection) : base(collection)
        {
        }
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReviewerChannelSampleMinMaxCollection(ReviewerChannelSampleMinMax[] values)
        {
            // A null array becomes an empty collection rather than null, so callers of the
            // implicit conversion can iterate the result without a null check.
            if (values != null)
            {
                // The elements are copied into a new list, so later changes to the array's slots
                // do not show in the collection. The element objects themselves are shared.
                return new ReviewerChannelSampleMinMaxCollection(values);
            }

            return new ReviewerChannelSampleMinMaxCollection();
        }
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReviewerChannelSampleMinMax[](ReviewerChannelSampleMinMaxCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // This is the opposite of the array-to-collection rule. A null array turned into a
            // collection and back comes out as an empty array, not null.
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Presizing to Count lets the loop add every element without regrowing the list.
            var clone = new ReviewerChannelSampleMinMaxCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Each element goes through TypeUtils.Clone and is cast back. If the clone comes
                // back as a different type, the cast throws InvalidCastException.
                clone.Add((ReviewerChannelSampleMinMax)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
