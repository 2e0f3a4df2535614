using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ReferenceDescriptionCollection Class
	/// <summary>
	/// A collection of ReferenceDescription objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfReferenceDescription", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ReferenceDescription")]
	public class ReferenceDescriptionCollection : List<ReferenceDescription>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public ReferenceDescriptionCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public ReferenceDescriptionCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ReferenceDescriptionCollection(IEnumerable<ReferenceDescription> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ReferenceDescriptionCollection(ReferenceDescription[] values)
		{
			if (values != null)
			{
				return new ReferenceDescriptionCollection(values);
			}

			return new ReferenceDescriptionCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ReferenceDescription[](ReferenceDescriptionCollection values)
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
			ReferenceDescriptionCollection clone = new ReferenceDescriptionCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((ReferenceDescription)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
