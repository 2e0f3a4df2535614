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
    #region NotificationDataCollection Class
    /// <summary>
    /// A collection of NotificationData objects.
    /// </summary>
    [CollectionDataContract(Name="ListOfNotificationData", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="NotificationData")]
    public class NotificationDataCollection : List<NotificationData>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public NotificationDataCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public NotificationDataCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public NotificationDataCollection(IEnumerable<NotificationData> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator NotificationDataCollection(NotificationData[] values)
        {
            // A null array becomes an empty collection, never null, so callers can enumerate the
            // result without a null check.
            if (values != null)
            {
                // Copies the element references into a new list; later changes to the array's
                // slots do not show here, but the items are shared.
                return new NotificationDataCollection(values);
            }

            return new NotificationDataCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator NotificationData[](NotificationDataCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Unlike the implicit conversion, null stays null here, so converting null to a
            // collection and back gives an empty collection, not null.
            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public Object Clone()
		{
			// Capacity is preset to Count so the adds below never regrow the list.
			NotificationDataCollection clone = new NotificationDataCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				// Index order is kept, so the clone lines up one-to-one with the source. The cast
				// throws if the copy is not a NotificationData.
				clone.Add((NotificationData)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
        #endregion
    }
    #endregion
}
