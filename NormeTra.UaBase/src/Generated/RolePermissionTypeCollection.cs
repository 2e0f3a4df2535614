using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region RolePermissionTypeCollection Class
	/// <summary>
	/// A collection of RolePermissionType objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfRolePermissionType", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "RolePermissionType")]
	public class RolePermissionTypeCollection : List<RolePermissionType>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public RolePermissionTypeCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public RolePermissionTypeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public RolePermissionTypeCollection(IEnumerable<RolePermissionType> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator RolePermissionTypeCollection(RolePermissionType[] values)
		{
			if (values != null)
			{
				return new RolePermissionTypeCollection(values);
			}

			return new RolePermissionTypeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator RolePermissionType[](RolePermissionTypeCollection values)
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
			RolePermissionTypeCollection clone = new RolePermissionTypeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((RolePermissionType)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
