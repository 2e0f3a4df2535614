using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region EnumDescriptionCollection Class
	/// <summary>
	/// A collection of EnumDescription objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfEnumDescription", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "EnumDescription")]
	public class EnumDescriptionCollection : List<EnumDescription>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public EnumDescriptionCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public EnumDescriptionCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public EnumDescriptionCollection(IEnumerable<EnumDescription> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator EnumDescriptionCollection(EnumDescription[] values)
		{
			if (values != null)
			{
				return new EnumDescriptionCollection(values);
			}

			return new EnumDescriptionCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator EnumDescription[](EnumDescriptionCollection values)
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
			EnumDescriptionCollection clone = new EnumDescriptionCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((EnumDescription)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
