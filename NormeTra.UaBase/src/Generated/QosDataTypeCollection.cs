using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region QosDataTypeCollection Class
	/// <summary>
	/// A collection of QosDataType objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfQosDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "QosDataType")]
	public class QosDataTypeCollection : List<QosDataType>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public QosDataTypeCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public QosDataTypeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public QosDataTypeCollection(IEnumerable<QosDataType> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator QosDataTypeCollection(QosDataType[] values)
		{
			if (values != null)
			{
				return new QosDataTypeCollection(values);
			}

			return new QosDataTypeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator QosDataType[](QosDataTypeCollection values)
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
			QosDataTypeCollection clone = new QosDataTypeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((QosDataType)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
