using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ReferenceTypeNodeCollection Class
	/// <summary>
	/// A collection of ReferenceTypeNode objects.
	/// </summary>
	[CollectionDataContract(
		Name = "ListOfReferenceTypeNode",
		Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd",
		ItemName = "ReferenceTypeNode")]
	public class ReferenceTypeNodeCollection : List<NormeTra.UaBase.ReferenceTypeNode>, ICloneable
	{
		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator ReferenceTypeNodeCollection(NormeTra.UaBase.ReferenceTypeNode[] values)
		{
			if (values != null)
			{
				return new ReferenceTypeNodeCollection(values);
			}

			return new ReferenceTypeNodeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator NormeTra.UaBase.ReferenceTypeNode[](ReferenceTypeNodeCollection values)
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
			var clone = new ReferenceTypeNodeCollection(this.Count);
			
			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((NormeTra.UaBase.ReferenceTypeNode)TypeUtils.Clone(this[ii]));
			}
			
			return clone;
		}
		#endregion
		
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public ReferenceTypeNodeCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public ReferenceTypeNodeCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public ReferenceTypeNodeCollection(IEnumerable<NormeTra.UaBase.ReferenceTypeNode> collection) : base(collection) {}
		#endregion
	}
	#endregion
}
