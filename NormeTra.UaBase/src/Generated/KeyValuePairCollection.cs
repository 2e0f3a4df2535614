using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region KeyValuePairCollection Class
	/// <summary>
	/// A collection of KeyValuePair objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfKeyValuePair", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "KeyValuePair")]
	public class KeyValuePairCollection : List<KeyValuePair>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public KeyValuePairCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public KeyValuePairCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public KeyValuePairCollection(IEnumerable<KeyValuePair> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator KeyValuePairCollection(KeyValuePair[] values)
		{
			if (values != null)
			{
				return new KeyValuePairCollection(values);
			}

			return new KeyValuePairCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator KeyValuePair[](KeyValuePairCollection values)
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
			KeyValuePairCollection clone = new KeyValuePairCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((KeyValuePair)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
