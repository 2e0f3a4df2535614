using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region FieldTargetDataTypeCollection Class
	/// <summary>
	/// A collection of FieldTargetDataType objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfFieldTargetDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "FieldTargetDataType")]
	public class FieldTargetDataTypeCollection : List<FieldTargetDataType>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public FieldTargetDataTypeCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public FieldTargetDataTypeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public FieldTargetDataTypeCollection(IEnumerable<FieldTargetDataType> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator FieldTargetDataTypeCollection(FieldTargetDataType[] values)
		{
			if (values != null)
			{
				return new FieldTargetDataTypeCollection(values);
			}

			return new FieldTargetDataTypeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator FieldTargetDataType[](FieldTargetDataTypeCollection values)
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
			FieldTargetDataTypeCollection clone = new FieldTargetDataTypeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((FieldTargetDataType)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
