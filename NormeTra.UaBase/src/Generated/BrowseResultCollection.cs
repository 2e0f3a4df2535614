using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region BrowseResultCollection Class
	/// <summary>
	/// A collection of BrowseResult objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfBrowseResult", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "BrowseResult")]
	public class BrowseResultCollection : List<BrowseResult>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public BrowseResultCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public BrowseResultCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public BrowseResultCollection(IEnumerable<BrowseResult> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator BrowseResultCollection(BrowseResult[] values)
		{
			if (values != null)
			{
				return new BrowseResultCollection(values);
			}

			return new BrowseResultCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator BrowseResult[](BrowseResultCollection values)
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
			BrowseResultCollection clone = new BrowseResultCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((BrowseResult)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
