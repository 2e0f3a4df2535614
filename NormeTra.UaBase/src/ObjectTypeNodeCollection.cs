using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ObjectTypeNodeCollection Class
	/// <summary>
	/// A collection of ObjectTypeNode objects.
	/// </summary>
	[CollectionDataContract(
		Name = "ListOfObjectTypeNode",
		Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd",
		ItemName = "ObjectTypeNode")]
	public class ObjectTypeNodeCollection : List<NormeTra.UaBase.ObjectTypeNode>, ICloneable
	{
		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ObjectTypeNodeCollection(NormeTra.UaBase.ObjectTypeNode[] values)
		{
			if (values != null)
			{
				return new ObjectTypeNodeCollection(values);
			}

			return new ObjectTypeNodeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator NormeTra.UaBase.ObjectTypeNode[](ObjectTypeNodeCollection values)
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
			var clone = new ObjectTypeNodeCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((NormeTra.UaBase.ObjectTypeNode)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
		
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public ObjectTypeNodeCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public ObjectTypeNodeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ObjectTypeNodeCollection(IEnumerable<NormeTra.UaBase.ObjectTypeNode> collection) : base(collection) {}
		#endregion
	}
	#endregion
}
