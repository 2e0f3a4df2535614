using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region EndpointDescriptionCollection Class
	/// <summary>
	/// A collection of EndpointDescription objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfEndpointDescription", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "EndpointDescription")]
	public class EndpointDescriptionCollection : List<EndpointDescription>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public EndpointDescriptionCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public EndpointDescriptionCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public EndpointDescriptionCollection(IEnumerable<EndpointDescription> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator EndpointDescriptionCollection(EndpointDescription[] values)
		{
			if (values != null)
			{
				return new EndpointDescriptionCollection(values);
			}

			return new EndpointDescriptionCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator EndpointDescription[](EndpointDescriptionCollection values)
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
			EndpointDescriptionCollection clone = new EndpointDescriptionCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((EndpointDescription)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
