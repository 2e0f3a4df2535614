using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PublishedDataSetDataTypeCollection Class
	/// <summary>
	/// A collection of PublishedDataSetDataType objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfPublishedDataSetDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "PublishedDataSetDataType")]
	public class PublishedDataSetDataTypeCollection : List<PublishedDataSetDataType>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public PublishedDataSetDataTypeCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public PublishedDataSetDataTypeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public PublishedDataSetDataTypeCollection(IEnumerable<PublishedDataSetDataType> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator PublishedDataSetDataTypeCollection(PublishedDataSetDataType[] values)
		{
			if (values != null)
			{
				return new PublishedDataSetDataTypeCollection(values);
			}

			return new PublishedDataSetDataTypeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator PublishedDataSetDataType[](PublishedDataSetDataTypeCollection values)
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
			PublishedDataSetDataTypeCollection clone = new PublishedDataSetDataTypeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((PublishedDataSetDataType)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
