using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region BrowseDescriptionCollection Class
	/// <summary>
	/// A collection of BrowseDescription objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfBrowseDescription", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "BrowseDescription")]
	public class BrowseDescriptionCollection : List<BrowseDescription>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public BrowseDescriptionCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public BrowseDescriptionCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public BrowseDescriptionCollection(IEnumerable<BrowseDescription> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator BrowseDescriptionCollection(BrowseDescription[] values)
		{
			if (values != null)
			{
				return new BrowseDescriptionCollection(values);
			}

			return new BrowseDescriptionCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator BrowseDescription[](BrowseDescriptionCollection values)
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
			BrowseDescriptionCollection clone = new BrowseDescriptionCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((BrowseDescription)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
