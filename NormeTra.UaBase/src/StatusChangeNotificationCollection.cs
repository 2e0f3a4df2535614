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
    #region StatusChangeNotificationCollection Class
    /// <summary>
    /// A collection of StatusChangeNotification objects.
    /// </summary>
    [CollectionDataContract(Name="ListOfStatusChangeNotification", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="StatusChangeNotification")]
    public class StatusChangeNotificationCollection : List<StatusChangeNotification>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public StatusChangeNotificationCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public StatusChangeNotificationCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public StatusChangeNotificationCollection(IEnumerable<StatusChangeNotification> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator StatusChangeNotificationCollection(StatusChangeNotification[] values)
        {
            // Null input gives an empty collection, never null, so the implicit conversion is
            // always usable in a foreach or Count check.
            if (values != null)
            {
                // A new list holds copies of the array's references; the two share the items
                // themselves but not their slots.
                return new StatusChangeNotificationCollection(values);
            }

            return new StatusChangeNotificationCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator StatusChangeNotification[](StatusChangeNotificationCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Null is passed through as null here, unlike the implicit conversion above, so the
            // two conversions are not symmetric for null input.
            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public Object Clone()
		{
			// Preallocating Count slots means the loop below adds every item without the list
			// having to grow.
			StatusChangeNotificationCollection clone = new StatusChangeNotificationCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				// Order follows the source index for index; a copy that is not a
				// StatusChangeNotification makes the cast throw InvalidCastException.
				clone.Add((StatusChangeNotification)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
        #endregion
    }
    #endregion
}
