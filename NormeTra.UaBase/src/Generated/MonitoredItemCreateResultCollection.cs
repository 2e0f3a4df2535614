using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region MonitoredItemCreateResultCollection Class
	/// <summary>
	/// A collection of MonitoredItemCreateResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfMonitoredItemCreateResult", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "MonitoredItemCreateResult")]
	public class MonitoredItemCreateResultCollection : List<MonitoredItemCreateResult>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public MonitoredItemCreateResultCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public MonitoredItemCreateResultCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public MonitoredItemCreateResultCollection(IEnumerable<MonitoredItemCreateResult> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator MonitoredItemCreateResultCollection(MonitoredItemCreateResult[] values)
		{
			if (values != null)
			{
				return new MonitoredItemCreateResultCollection(values);
			}

			return new MonitoredItemCreateResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator MonitoredItemCreateResult[](MonitoredItemCreateResultCollection values)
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
			MonitoredItemCreateResultCollection clone = new MonitoredItemCreateResultCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((MonitoredItemCreateResult)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
