using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region TransmitQosDataTypeCollection Class
	/// <summary>
	/// A collection of TransmitQosDataType objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfTransmitQosDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "TransmitQosDataType")]
	public class TransmitQosDataTypeCollection : List<TransmitQosDataType>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public TransmitQosDataTypeCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public TransmitQosDataTypeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public TransmitQosDataTypeCollection(IEnumerable<TransmitQosDataType> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator TransmitQosDataTypeCollection(TransmitQosDataType[] values)
		{
			if (values != null)
			{
				return new TransmitQosDataTypeCollection(values);
			}

			return new TransmitQosDataTypeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator TransmitQosDataType[](TransmitQosDataTypeCollection values)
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
			TransmitQosDataTypeCollection clone = new TransmitQosDataTypeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((TransmitQosDataType)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
