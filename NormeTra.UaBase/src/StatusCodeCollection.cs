using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Stores a list of status codes.
    /// </summary>
    [CollectionDataContract(Name = "ListOfStatusCode", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "StatusCode")]
    public class StatusCodeCollection : List<StatusCode>, ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
		public StatusCodeCollection()
          : base()
        {
        }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
		public StatusCodeCollection(IEnumerable<StatusCode> values)
          : base(values)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
		public StatusCodeCollection(int capacity)
          : base(capacity)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator StatusCodeCollection(StatusCode[] values)
        {
            // A null array converts to an empty collection, never to null, so callers can
            // enumerate the result without a null check.
            if (values != null)
            {
                return new StatusCodeCollection(values);
            }

            return new StatusCodeCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator StatusCode[](StatusCodeCollection values)
        {
            if (values != null)
            {
                // ToArray copies the items, so changes to the returned array do not affect this
                // collection.
                return values.ToArray();
            }

            // A null collection gives an empty array rather than null.
            return new StatusCode[0];
        }
        # region ICloneable Members

        /// <summary>
        /// Creates a copy of the collection.
        /// </summary>
        public object Clone()
        {
            // The copy is a new list, so adding or removing items in it leaves this collection
            // unchanged.
            return new StatusCodeCollection(this);
        }

        #endregion
    }
}
