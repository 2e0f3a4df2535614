using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SecurityGroupDataTypeCollection Class
	/// <summary>
	/// A collection of SecurityGroupDataType objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfSecurityGroupDataType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SecurityGroupDataType")]
	public class SecurityGroupDataTypeCollection : List<SecurityGroupDataType>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public SecurityGroupDataTypeCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public SecurityGroupDataTypeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public SecurityGroupDataTypeCollection(IEnumerable<SecurityGroupDataType> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator SecurityGroupDataTypeCollection(SecurityGroupDataType[] values)
		{
			if (values != null)
			{
				return new SecurityGroupDataTypeCollection(values);
			}

			return new SecurityGroupDataTypeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator SecurityGroupDataType[](SecurityGroupDataTypeCollection values)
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
			SecurityGroupDataTypeCollection clone = new SecurityGroupDataTypeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((SecurityGroupDataType)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
