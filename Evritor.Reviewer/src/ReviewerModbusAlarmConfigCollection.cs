using NormeTra.UaBase;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Evritor.Reviewer
{
    /// <summary>
    /// A collection of ReviewerModbusAlarmConfig objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReviewerModbusAlarmConfig", Namespace = "http://evritor.example/reviewer/", ItemName = "ReviewerModbusAlarmConfig")]
    public class ReviewerModbusAlarmConfigCollection : List<ReviewerModbusAlarmConfig>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public ReviewerModbusAlarmConfigCollection()
        {
        }
        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ReviewerModbusAlarmConfigCollection(int capacity) : base(capacity)
        {
        }
        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ReviewerModbusAlarmConfigCollection(IEnumerable<ReviewerModbusAlarmConfig> collection) : base(collection)
        {
        }
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReviewerModbusAlarmConfigCollection(ReviewerModbusAlarmConfig[] values)
        {
            // The implicit conversion returns an empty collection for a null array. This lets it
            // feed loops and Count checks without a null guard.
            if (values != null)
            {
                // The constructor copies the array's element references into a new list. The array
                // and the collection can then change independently, though they share element
                // objects.
                return new ReviewerModbusAlarmConfigCollection(values);
            }

            return new ReviewerModbusAlarmConfigCollection();
        }
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReviewerModbusAlarmConfig[](ReviewerModbusAlarmConfigCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection converts to null, which is not symmetric with the other
            // conversion. Null to collection to array ends as a zero-length array.
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Capacity is fixed at the current count, so the following adds never trigger a
            // resize.
            var clone = new ReviewerModbusAlarmConfigCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // Every element is passed through TypeUtils.Clone and cast back in index order. A
                // returned object of another type makes the cast throw.
                clone.Add((ReviewerModbusAlarmConfig)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
