using NormeTra.UaBase;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Evritor.Reviewer
{
    /// <summary>
    /// A collection of ReviewerModbusAlarmResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReviewerModbusAlarmResponse", Namespace = "http://evritor.example/reviewer/", ItemName = "ReviewerModbusAlarmResponse")]
    public class ReviewerModbusAlarmResponseCollection : List<ReviewerModbusAlarmResponse>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public ReviewerModbusAlarmResponseCollection()
        {
        }
        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ReviewerModbusAlarmResponseCollection(int capacity) : base(capacity)
        {
        }
        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ReviewerModbusAlarmResponseCollection(IEnumerable<ReviewerModbusAlarmResponse> collection) : base(collection)
        {
        }
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReviewerModbusAlarmResponseCollection(ReviewerModbusAlarmResponse[] values)
        {
            // A null array gives an empty collection instead of null. The implicit conversion
            // therefore always produces something enumerable.
            if (values != null)
            {
                // Element references are copied into a fresh list. Reassigning array slots later
                // does not affect this collection.
                return new ReviewerModbusAlarmResponseCollection(values);
            }

            return new ReviewerModbusAlarmResponseCollection();
        }
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReviewerModbusAlarmResponse[](ReviewerModbusAlarmResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Here null stays null, while the array-to-collection direction turns null into empty.
            // A null array passed through both conversions returns as an empty array of length 0.
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Presizing to Count means adding all the clones never regrows the backing array.
            var clone = new ReviewerModbusAlarmResponseCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Each element is copied with TypeUtils.Clone and cast to
                // ReviewerModbusAlarmResponse, keeping the order. A result of any other type
                // throws InvalidCastException.
                clone.Add((ReviewerModbusAlarmResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
