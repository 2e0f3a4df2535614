using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region BrowsePathTargetCollection Class
	/// <summary>
	/// A collection of BrowsePathTarget objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfBrowsePathTarget", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "BrowsePathTarget")]
	public class BrowsePathTargetCollection : List<BrowsePathTarget>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public BrowsePathTargetCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public BrowsePathTargetCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public BrowsePathTargetCollection(IEnumerable<BrowsePathTarget> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator BrowsePathTargetCollection(BrowsePathTarget[] values)
		{
			if (values != null)
			{
				return new BrowsePathTargetCollection(values);
			}

			return new BrowsePathTargetCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator BrowsePathTarget[](BrowsePathTargetCollection values)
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
			BrowsePathTargetCollection clone = new BrowsePathTargetCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((BrowsePathTarget)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
