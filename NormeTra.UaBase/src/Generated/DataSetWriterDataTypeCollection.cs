using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DataSetWriterDataTypeCollection Class
	/// <summary>
	/// A collection of DataSetWriterDataType objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfDataSetWriterDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "DataSetWriterDataType")]
	public class DataSetWriterDataTypeCollection : List<DataSetWriterDataType>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public DataSetWriterDataTypeCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public DataSetWriterDataTypeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public DataSetWriterDataTypeCollection(IEnumerable<DataSetWriterDataType> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator DataSetWriterDataTypeCollection(DataSetWriterDataType[] values)
		{
			if (values != null)
			{
				return new DataSetWriterDataTypeCollection(values);
			}

			return new DataSetWriterDataTypeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator DataSetWriterDataType[](DataSetWriterDataTypeCollection values)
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
			DataSetWriterDataTypeCollection clone = new DataSetWriterDataTypeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((DataSetWriterDataType)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
