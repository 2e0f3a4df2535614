using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A collection of EventFilter objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfEventFilter", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "EventFilter")]
    public class EventFilterCollection : List<EventFilter>, ICloneable
    {
        /// <summary cref="List{EventFilter}.List()" />
        public EventFilterCollection() { }

        /// <summary cref="List{EventFilter}.List(int)" />
        public EventFilterCollection(int capacity) : base(capacity) { }

        /// <summary cref="List{EventFilter}.List(IEnumerable{EventFilter})" />
        public EventFilterCollection(IEnumerable<EventFilter> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator EventFilterCollection(EventFilter[] values)
        {
            if (values != null)
            {
                // Element references are copied into a new list. The collection does not follow
                // later changes to the array.
                return new EventFilterCollection(values);
            }

            // A null array results in an empty collection, so callers get a list they can always
            // enumerate.
            return new EventFilterCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator EventFilter[](EventFilterCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // The reverse direction keeps null, so a null array converted into this type and back
            // becomes an empty array.
            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            // Presizing to Count means the list allocates its storage only once.
            EventFilterCollection clone = new EventFilterCollection(Count);
            for (int ii = 0; ii < Count; ii++)
            {
	            // Each event filter is copied via TypeUtils.Clone so the two lists share no items.
	            // The cast assumes the copy keeps the EventFilter type.
	            clone.Add((EventFilter)TypeUtils.Clone(this[ii]));
            }
            return clone;
        }
    }
}
