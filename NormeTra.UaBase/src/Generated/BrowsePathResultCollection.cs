using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region BrowsePathResultCollection Class
	/// <summary>
	/// A collection of BrowsePathResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfBrowsePathResult", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "BrowsePathResult")]
	public class BrowsePathResultCollection : List<BrowsePathResult>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public BrowsePathResultCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public BrowsePathResultCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public BrowsePathResultCollection(IEnumerable<BrowsePathResult> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator BrowsePathResultCollection(BrowsePathResult[] values)
		{
			if (values != null)
			{
				return new BrowsePathResultCollection(values);
			}

			return new BrowsePathResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator BrowsePathResult[](BrowsePathResultCollection values)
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
			BrowsePathResultCollection clone = new BrowsePathResultCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((BrowsePathResult)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
