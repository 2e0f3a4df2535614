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
    #region NotificationMessageCollection Class
    /// <summary>
    /// A collection of NotificationMessage objects.
    /// </summary>
    [CollectionDataContract(Name="ListOfNotificationMessage", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="NotificationMessage")]
    public class NotificationMessageCollection : List<NotificationMessage>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public NotificationMessageCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public NotificationMessageCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public NotificationMessageCollection(IEnumerable<NotificationMessage> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator NotificationMessageCollection(NotificationMessage[] values)
        {
            // A null array is turned into an empty collection, never null, so an implicit
            // assignment always leaves a usable list.
            if (values != null)
            {
                // Only references are copied: the collection and the array share items, but
                // reassigning an array slot does not affect the list.
                return new NotificationMessageCollection(values);
            }

            return new NotificationMessageCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator NotificationMessage[](NotificationMessageCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Null maps back to null here, whereas the implicit conversion maps null to empty;
            // converting null in and then out gives an empty array, not null.
            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public Object Clone()
		{
			// Capacity is set to Count so adding the copies never triggers a resize.
			NotificationMessageCollection clone = new NotificationMessageCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				// Copies keep the source order; the cast throws if the copied object is not a
				// NotificationMessage.
				clone.Add((NotificationMessage)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
        #endregion
    }
    #endregion
}
