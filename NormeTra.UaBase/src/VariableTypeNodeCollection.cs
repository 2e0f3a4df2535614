using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

#pragma warning disable 1591

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of VariableTypeNode objects.
	/// </summary>
	#if !NET_STANDARD
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
	[System.SerializableAttribute()]
	#endif
	[System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfVariableTypeNode", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="VariableTypeNode")]
	public class VariableTypeNodeCollection : System.Collections.Generic.List<VariableTypeNode>, ICloneable
	{
		#region Public Members

		/// <summary>
		/// Initializes the collection.
		/// </summary>
		public VariableTypeNodeCollection() {}
		
		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public VariableTypeNodeCollection(int capacity) : base(capacity) {}
		
		/// <summary>
		/// Initializes the collection with the specified collection.
		/// </summary>
		public VariableTypeNodeCollection(IEnumerable<VariableTypeNode> collection) : base(collection) {}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator VariableTypeNodeCollection(VariableTypeNode[] values)
		{
			if (values != null)
			{
				return new VariableTypeNodeCollection(values);
			}

			return new VariableTypeNodeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator VariableTypeNode[](VariableTypeNodeCollection values)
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
			VariableTypeNodeCollection clone = new VariableTypeNodeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((VariableTypeNode)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
}
