using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SimpleTypeDescriptionCollection Class
	/// <summary>
	/// A collection of SimpleTypeDescription objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfSimpleTypeDescription", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "SimpleTypeDescription")]
	public class SimpleTypeDescriptionCollection : List<SimpleTypeDescription>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public SimpleTypeDescriptionCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public SimpleTypeDescriptionCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public SimpleTypeDescriptionCollection(IEnumerable<SimpleTypeDescription> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator SimpleTypeDescriptionCollection(SimpleTypeDescription[] values)
		{
			if (values != null)
			{
				return new SimpleTypeDescriptionCollection(values);
			}

			return new SimpleTypeDescriptionCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator SimpleTypeDescription[](SimpleTypeDescriptionCollection values)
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
			SimpleTypeDescriptionCollection clone = new SimpleTypeDescriptionCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((SimpleTypeDescription)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
