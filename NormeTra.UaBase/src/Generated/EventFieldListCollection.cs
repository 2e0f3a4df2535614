using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region EventFieldListCollection Class
	/// <summary>
	/// A collection of EventFieldList objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfEventFieldList", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "EventFieldList")]
	public class EventFieldListCollection : List<EventFieldList>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public EventFieldListCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public EventFieldListCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public EventFieldListCollection(IEnumerable<EventFieldList> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator EventFieldListCollection(EventFieldList[] values)
		{
			if (values != null)
			{
				return new EventFieldListCollection(values);
			}

			return new EventFieldListCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator EventFieldList[](EventFieldListCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}
		#endregion

		#region ICloneable Methods
		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			EventFieldListCollection clone = new EventFieldListCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((EventFieldList)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
