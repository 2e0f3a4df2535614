using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PubSubConnectionDataTypeCollection Class
	/// <summary>
	/// A collection of PubSubConnectionDataType objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfPubSubConnectionDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "PubSubConnectionDataType")]
	public class PubSubConnectionDataTypeCollection : List<PubSubConnectionDataType>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public PubSubConnectionDataTypeCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public PubSubConnectionDataTypeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public PubSubConnectionDataTypeCollection(IEnumerable<PubSubConnectionDataType> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator PubSubConnectionDataTypeCollection(PubSubConnectionDataType[] values)
		{
			if (values != null)
			{
				return new PubSubConnectionDataTypeCollection(values);
			}

			return new PubSubConnectionDataTypeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator PubSubConnectionDataType[](PubSubConnectionDataTypeCollection values)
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
			PubSubConnectionDataTypeCollection clone = new PubSubConnectionDataTypeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((PubSubConnectionDataType)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
