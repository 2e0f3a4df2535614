using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region FieldMetaDataCollection Class
	/// <summary>
	/// A collection of FieldMetaData objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfFieldMetaData", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "FieldMetaData")]
	public class FieldMetaDataCollection : List<FieldMetaData>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public FieldMetaDataCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public FieldMetaDataCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public FieldMetaDataCollection(IEnumerable<FieldMetaData> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator FieldMetaDataCollection(FieldMetaData[] values)
		{
			if (values != null)
			{
				return new FieldMetaDataCollection(values);
			}

			return new FieldMetaDataCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator FieldMetaData[](FieldMetaDataCollection values)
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
			FieldMetaDataCollection clone = new FieldMetaDataCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((FieldMetaData)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
