using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ObjectNodeCollection Class
	/// <summary>
	/// A collection of ObjectNode objects.
	/// </summary>
	[CollectionDataContract(
		Name = "ListOfObjectNode",
		Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd",
		ItemName = "ObjectNode")]
	public class ObjectNodeCollection : List<NormeTra.UaBase.ObjectNode>, ICloneable
	{
		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ObjectNodeCollection(NormeTra.UaBase.ObjectNode[] values)
		{
			if (values != null)
			{
				return new ObjectNodeCollection(values);
			}

			return new ObjectNodeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator NormeTra.UaBase.ObjectNode[](ObjectNodeCollection values)
		{
			if (values != null)
			{
				return values.ToArray();
			}

			return null;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the collection.
		/// </summary>
		public object Clone()
		{
			var clone = new ObjectNodeCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((NormeTra.UaBase.ObjectNode)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
		
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public ObjectNodeCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public ObjectNodeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ObjectNodeCollection(IEnumerable<NormeTra.UaBase.ObjectNode> collection) : base(collection) {}
		#endregion
	}
	#endregion
}
