using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region TypeNodeCollection Class
	/// <summary>
	/// A collection of TypeNode objects.
	/// </summary>
	[CollectionDataContract(
		Name = "ListOfTypeNode",
		Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd",
		ItemName = "TypeNode")]
	public class TypeNodeCollection : List<NormeTra.UaBase.TypeNode>, ICloneable
	{
		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator TypeNodeCollection(NormeTra.UaBase.TypeNode[] values)
		{
			if (values != null)
			{
				return new TypeNodeCollection(values);
			}

			return new TypeNodeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator NormeTra.UaBase.TypeNode[](TypeNodeCollection values)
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
			var clone = new TypeNodeCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((NormeTra.UaBase.TypeNode)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
		
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public TypeNodeCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public TypeNodeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public TypeNodeCollection(IEnumerable<NormeTra.UaBase.TypeNode> collection) : base(collection) {}
		#endregion
	}
	#endregion
}
