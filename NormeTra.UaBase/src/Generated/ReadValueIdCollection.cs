using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ReadValueIdCollection Class
	/// <summary>
	/// A collection of ReadValueId objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfReadValueId", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ReadValueId")]
	public class ReadValueIdCollection : List<ReadValueId>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public ReadValueIdCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public ReadValueIdCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ReadValueIdCollection(IEnumerable<ReadValueId> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ReadValueIdCollection(ReadValueId[] values)
		{
			if (values != null)
			{
				return new ReadValueIdCollection(values);
			}

			return new ReadValueIdCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ReadValueId[](ReadValueIdCollection values)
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
			ReadValueIdCollection clone = new ReadValueIdCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((ReadValueId)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
