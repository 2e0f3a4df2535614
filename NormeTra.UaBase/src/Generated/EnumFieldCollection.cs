using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region EnumFieldCollection Class
	/// <summary>
	/// A collection of EnumField objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfEnumField", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "EnumField")]
	public class EnumFieldCollection : List<EnumField>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public EnumFieldCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public EnumFieldCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public EnumFieldCollection(IEnumerable<EnumField> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator EnumFieldCollection(EnumField[] values)
		{
			if (values != null)
			{
				return new EnumFieldCollection(values);
			}

			return new EnumFieldCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator EnumField[](EnumFieldCollection values)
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
			EnumFieldCollection clone = new EnumFieldCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((EnumField)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
