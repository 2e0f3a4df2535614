using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ReceiveQosDataTypeCollection Class
	/// <summary>
	/// A collection of ReceiveQosDataType objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfReceiveQosDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ReceiveQosDataType")]
	public class ReceiveQosDataTypeCollection : List<ReceiveQosDataType>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public ReceiveQosDataTypeCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public ReceiveQosDataTypeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ReceiveQosDataTypeCollection(IEnumerable<ReceiveQosDataType> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ReceiveQosDataTypeCollection(ReceiveQosDataType[] values)
		{
			if (values != null)
			{
				return new ReceiveQosDataTypeCollection(values);
			}

			return new ReceiveQosDataTypeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ReceiveQosDataType[](ReceiveQosDataTypeCollection values)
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
			ReceiveQosDataTypeCollection clone = new ReceiveQosDataTypeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((ReceiveQosDataType)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
