using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region UserTokenPolicyCollection Class
	/// <summary>
	/// A collection of UserTokenPolicy objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfUserTokenPolicy", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "UserTokenPolicy")]
	public class UserTokenPolicyCollection : List<UserTokenPolicy>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public UserTokenPolicyCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public UserTokenPolicyCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public UserTokenPolicyCollection(IEnumerable<UserTokenPolicy> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator UserTokenPolicyCollection(UserTokenPolicy[] values)
		{
			if (values != null)
			{
				return new UserTokenPolicyCollection(values);
			}

			return new UserTokenPolicyCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator UserTokenPolicy[](UserTokenPolicyCollection values)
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
			UserTokenPolicyCollection clone = new UserTokenPolicyCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((UserTokenPolicy)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
