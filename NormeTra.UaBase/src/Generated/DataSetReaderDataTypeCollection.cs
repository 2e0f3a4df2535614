using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DataSetReaderDataTypeCollection Class
	/// <summary>
	/// A collection of DataSetReaderDataType objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfDataSetReaderDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "DataSetReaderDataType")]
	public class DataSetReaderDataTypeCollection : List<DataSetReaderDataType>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public DataSetReaderDataTypeCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public DataSetReaderDataTypeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public DataSetReaderDataTypeCollection(IEnumerable<DataSetReaderDataType> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator DataSetReaderDataTypeCollection(DataSetReaderDataType[] values)
		{
			if (values != null)
			{
				return new DataSetReaderDataTypeCollection(values);
			}

			return new DataSetReaderDataTypeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator DataSetReaderDataType[](DataSetReaderDataTypeCollection values)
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
			DataSetReaderDataTypeCollection clone = new DataSetReaderDataTypeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((DataSetReaderDataType)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
