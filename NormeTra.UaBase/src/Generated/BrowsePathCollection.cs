using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region BrowsePathCollection Class
	/// <summary>
	/// A collection of BrowsePath objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfBrowsePath", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "BrowsePath")]
	public class BrowsePathCollection : List<BrowsePath>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public BrowsePathCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public BrowsePathCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public BrowsePathCollection(IEnumerable<BrowsePath> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator BrowsePathCollection(BrowsePath[] values)
		{
			if (values != null)
			{
				return new BrowsePathCollection(values);
			}

			return new BrowsePathCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator BrowsePath[](BrowsePathCollection values)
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
			BrowsePathCollection clone = new BrowsePathCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((BrowsePath)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
