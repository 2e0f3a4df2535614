using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ApplicationDescriptionCollection Class
	/// <summary>
	/// A collection of ApplicationDescription objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfApplicationDescription", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "ApplicationDescription")]
	public class ApplicationDescriptionCollection : List<ApplicationDescription>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public ApplicationDescriptionCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public ApplicationDescriptionCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ApplicationDescriptionCollection(IEnumerable<ApplicationDescription> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ApplicationDescriptionCollection(ApplicationDescription[] values)
		{
			if (values != null)
			{
				return new ApplicationDescriptionCollection(values);
			}

			return new ApplicationDescriptionCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator ApplicationDescription[](ApplicationDescriptionCollection values)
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
			ApplicationDescriptionCollection clone = new ApplicationDescriptionCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((ApplicationDescription)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
