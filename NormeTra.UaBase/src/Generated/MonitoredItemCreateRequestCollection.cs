using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region MonitoredItemCreateRequestCollection Class
	/// <summary>
	/// A collection of MonitoredItemCreateRequest objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfMonitoredItemCreateRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "MonitoredItemCreateRequest")]
	public class MonitoredItemCreateRequestCollection : List<MonitoredItemCreateRequest>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public MonitoredItemCreateRequestCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public MonitoredItemCreateRequestCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public MonitoredItemCreateRequestCollection(IEnumerable<MonitoredItemCreateRequest> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator MonitoredItemCreateRequestCollection(MonitoredItemCreateRequest[] values)
		{
			if (values != null)
			{
				return new MonitoredItemCreateRequestCollection(values);
			}

			return new MonitoredItemCreateRequestCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator MonitoredItemCreateRequest[](MonitoredItemCreateRequestCollection values)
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
			MonitoredItemCreateRequestCollection clone = new MonitoredItemCreateRequestCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((MonitoredItemCreateRequest)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
