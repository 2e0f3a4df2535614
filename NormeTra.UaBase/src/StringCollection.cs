using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Stores a list of strings.
    /// </summary>
    [CollectionDataContract(Name = "ListOfString", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "String")]
    public class StringCollection : List<string>, ICloneable
    {
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
		public StringCollection()
          : base()
        {
        }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
		public StringCollection(IEnumerable<string> values)
          : base(values)
        {
        }

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
		public StringCollection(int capacity)
          : base(capacity)
        {
        }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator StringCollection(string[] values)
        {
            // A null array converts to an empty collection, never to null, so callers can
            // enumerate the result without a null check.
            if (values != null)
            {
                return new StringCollection(values);
            }

            return new StringCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator string[](StringCollection values)
        {
            if (values != null)
            {
                // ToArray copies the items, so changes to the returned array do not affect this
                // collection.
                return values.ToArray();
            }

            // A null collection gives an empty array rather than null.
            return new string[0];
        }
        # region ICloneable Members

        /// <summary>
        /// Creates a copy of the collection.
        /// </summary>
        public object Clone()
        {
            // The copy is a new list, so adding or removing items in it leaves this collection
            // unchanged.
            return new StringCollection(this);
        }

        #endregion
    }
}
