using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ServerOnNetworkCollection Class
	/// <summary>
	/// A collection of ServerOnNetwork objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfServerOnNetwork", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ServerOnNetwork")]
	public class ServerOnNetworkCollection : List<ServerOnNetwork>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public ServerOnNetworkCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public ServerOnNetworkCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ServerOnNetworkCollection(IEnumerable<ServerOnNetwork> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ServerOnNetworkCollection(ServerOnNetwork[] values)
		{
			if (values != null)
			{
				return new ServerOnNetworkCollection(values);
			}

			return new ServerOnNetworkCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ServerOnNetwork[](ServerOnNetworkCollection values)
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
			ServerOnNetworkCollection clone = new ServerOnNetworkCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((ServerOnNetwork)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
