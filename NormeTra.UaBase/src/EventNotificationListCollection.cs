#region Using Directives
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaBase
{
    #region EventNotificationListCollection Class
    /// <summary>
    /// A collection of EventNotificationList objects.
    /// </summary>
    [CollectionDataContract(Name="ListOfEventNotificationList", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="EventNotificationList")]
    public class EventNotificationListCollection : List<EventNotificationList>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public EventNotificationListCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public EventNotificationListCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public EventNotificationListCollection(IEnumerable<EventNotificationList> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator EventNotificationListCollection(EventNotificationList[] values)
        {
            // A null array yields an empty collection rather than null, so code holding the result
            // may iterate it at once.
            if (values != null)
            {
                // Element references are copied into a new list; replacing an array slot later
                // leaves this collection unchanged, while the items stay shared.
                return new EventNotificationListCollection(values);
            }

            return new EventNotificationListCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator EventNotificationList[](EventNotificationListCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // This direction keeps null as null, which differs from the implicit conversion, so
            // null converted in and back out ends up as an empty array-free collection, not null.
            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public Object Clone()
		{
			// Capacity equals Count, so adding every copied item needs no growth.
			EventNotificationListCollection clone = new EventNotificationListCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				// Copies go in by index, preserving order; if the copy is not an
				// EventNotificationList, the cast throws InvalidCastException.
				clone.Add((EventNotificationList)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
        #endregion
    }
    #endregion
}
