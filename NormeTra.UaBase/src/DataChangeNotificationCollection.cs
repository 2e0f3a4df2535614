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
    #region DataChangeNotificationCollection Class
    /// <summary>
    /// A collection of DataChangeNotification objects.
    /// </summary>
    [CollectionDataContract(Name="ListOfDataChangeNotification", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="DataChangeNotification")]
    public class DataChangeNotificationCollection : List<DataChangeNotification>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes the collection with default values.
        /// </summary>
        public DataChangeNotificationCollection() {}

        /// <summary>
        /// Initializes the collection with the specified capacity.
        /// </summary>
        public DataChangeNotificationCollection(int capacity) : base(capacity) {}

        /// <summary>
        /// Initializes the collection with the specified values.
        /// </summary>
        public DataChangeNotificationCollection(IEnumerable<DataChangeNotification> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public static implicit operator DataChangeNotificationCollection(DataChangeNotification[] values)
        {
            // A null array maps to an empty collection, never null, so implicit assignments always
            // yield something enumerable.
            if (values != null)
            {
                // The list copies the array's references: the array and the collection share items
                // but not slots.
                return new DataChangeNotificationCollection(values);
            }

            return new DataChangeNotificationCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The values.</param>
        public static explicit operator DataChangeNotification[](DataChangeNotificationCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // Null stays null on the way out, unlike the implicit conversion, which turns null
            // into an empty collection; a round trip of null is therefore not null.
            return null;
        }
        #endregion

        #region ICloneable Methods
        /// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public Object Clone()
		{
			// Sized to Count up front so the copy loop adds without reallocating.
			DataChangeNotificationCollection clone = new DataChangeNotificationCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				// Each item is copied in index order, keeping positions identical to the source; a
				// copy of another type makes the cast throw.
				clone.Add((DataChangeNotification)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
        #endregion
    }
    #endregion
}
