using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region StructureDescriptionCollection Class
	/// <summary>
	/// A collection of StructureDescription objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfStructureDescription", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "StructureDescription")]
	public class StructureDescriptionCollection : List<StructureDescription>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public StructureDescriptionCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public StructureDescriptionCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public StructureDescriptionCollection(IEnumerable<StructureDescription> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator StructureDescriptionCollection(StructureDescription[] values)
		{
			if (values != null)
			{
				return new StructureDescriptionCollection(values);
			}

			return new StructureDescriptionCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator StructureDescription[](StructureDescriptionCollection values)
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
			StructureDescriptionCollection clone = new StructureDescriptionCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((StructureDescription)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
