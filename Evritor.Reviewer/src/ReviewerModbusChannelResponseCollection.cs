using NormeTra.UaBase;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Evritor.Reviewer
{
    /// <summary>
    /// A collection of ReviewerModbusChannelResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReviewerModbusChannelResponse", Namespace = "http://evritor.example/reviewer/", ItemName = "ReviewerModbusChannelResponse")]
    public class ReviewerModbusChannelResponseCollection : List<ReviewerModbusChannelResponse>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public ReviewerModbusChannelResponseCollection()
        {
        }
        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ReviewerModbusChannelResponseCollection(int capacity) : base(capacity)
        {
        }
        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ReviewerModbusChannelResponseCollection(IEnumerable<ReviewerModbusChannelResponse> collection) : base(collection)
        {
        }
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReviewerModbusChannelResponseCollection(ReviewerModbusChannelResponse[] values)
        {
            // Null arrays become empty collections, so results of the implicit conversion can be
            // enumerated without checking for null. Whether the array was null or empty is not
            // preserved.
            if (values != null)
            {
                // A new list is filled with the array's references. Later replacement of array
                // slots does not reach this collection.
                return new ReviewerModbusChannelResponseCollection(values);
            }

            return new ReviewerModbusChannelResponseCollection();
        }
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReviewerModbusChannelResponse[](ReviewerModbusChannelResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Null passes through unchanged here, unlike the array-to-collection path. A null
            // array converted to a collection and back yields an empty array, not null.
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity equal to Count lets every clone be added without a resize.
            var clone = new ReviewerModbusChannelResponseCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Elements are cloned in order via TypeUtils.Clone and cast to
                // ReviewerModbusChannelResponse. If the returned object has another type, an
                // InvalidCastException is thrown.
                clone.Add((ReviewerModbusChannelResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
