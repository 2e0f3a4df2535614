using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DataSetMetaDataTypeCollection Class
	/// <summary>
	/// A collection of DataSetMetaDataType objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfDataSetMetaDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "DataSetMetaDataType")]
	public class DataSetMetaDataTypeCollection : List<DataSetMetaDataType>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public DataSetMetaDataTypeCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public DataSetMetaDataTypeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public DataSetMetaDataTypeCollection(IEnumerable<DataSetMetaDataType> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator DataSetMetaDataTypeCollection(DataSetMetaDataType[] values)
		{
			if (values != null)
			{
				return new DataSetMetaDataTypeCollection(values);
			}

			return new DataSetMetaDataTypeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator DataSetMetaDataType[](DataSetMetaDataTypeCollection values)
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
			DataSetMetaDataTypeCollection clone = new DataSetMetaDataTypeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((DataSetMetaDataType)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
