using NormeTra.UaBase;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Evritor.Reviewer
{
    /// <summary>
    /// A collection of ReviewerModbusChannelConfig objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfReviewerModbusChannelConfig", Namespace = "http://evritor.example/reviewer/", ItemName = "ReviewerModbusChannelConfig")]
    public class ReviewerModbusChannelConfigCollection : List<ReviewerModbusChannelConfig>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes the collection.
        /// </summary>
        public ReviewerModbusChannelConfigCollection()
        {
        }
        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ReviewerModbusChannelConfigCollection(int capacity) : base(capacity)
        {
        }
        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public ReviewerModbusChannelConfigCollection(IEnumerable<ReviewerModbusChannelConfig> collection) : base(collection)
        {
        }
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator ReviewerModbusChannelConfigCollection(ReviewerModbusChannelConfig[] values)
        {
            // A null array maps to an empty collection, so the implicit conversion never hands
            // back null. The distinction between a null array and an empty one is lost.
            if (values != null)
            {
                // The array's references are copied into a new list. Swapping an array element
                // later does not change the collection.
                return new ReviewerModbusChannelConfigCollection(values);
            }

            return new ReviewerModbusChannelConfigCollection();
        }
        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator ReviewerModbusChannelConfig[](ReviewerModbusChannelConfigCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // The explicit conversion returns null for a null collection, while the implicit one
            // returns empty for a null array. A round trip starting from a null array therefore
            // ends with an empty array.
            return null;
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Sizing the clone to Count up front avoids growth copies during the loop.
            var clone = new ReviewerModbusChannelConfigCollection(Count);

            for (int ii = 0; ii < Count; ii++)
            {
                // The source order is kept. Each item is whatever TypeUtils.Clone returns, cast to
                // ReviewerModbusChannelConfig, and any other type makes the cast throw.
                clone.Add((ReviewerModbusChannelConfig)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
