using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of DateTime.
    /// </summary>
    [CollectionDataContract(
        Name = "ListOfDateTime",
        Namespace = Namespaces.OpcUa,
        ItemName = "DateTime")]
    public class DateTimeCollection : List<DateTime>, ICloneable
    {
        #region Constructors

        /// <summary>
        /// Serializable list of DateTime, with null-tolerant conversions to and from arrays.
        /// </summary>
        public DateTimeCollection()
        {
            // no other initialization required.
        }

        public DateTimeCollection(IEnumerable<DateTime> values) : base(values)
        {
            // no other initialization required.
        }

        public DateTimeCollection(int capacity) : base(capacity)
        {
            // no other initialization required.
        }
        #endregion Constructors

        /// <summary>
        /// Implicitly converts a DateTime[] parameter to a DateTimeCollection.
        /// </summary>
        public static implicit operator DateTimeCollection(DateTime[] values)
        {
            if (values != null)
            {
                return new DateTimeCollection(values);
            }

            return new DateTimeCollection();
        }

        /// <summary>
        /// Explicitly converts a DateTimeCollection to a DateTime[].
        /// </summary>
        public static explicit operator DateTime[] (DateTimeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return new DateTime[0];
        }
        
        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // DateTime is a value type, so copying the list is a full deep copy.
            return new DateTimeCollection(this);
        }
        #endregion
    }
}
