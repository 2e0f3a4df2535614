using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

#pragma warning disable 1591

namespace NormeTra.UaBase
{
	/// <summary>
	/// A collection of VariableNode objects.
	/// </summary>
	#if !NET_STANDARD
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
	[System.SerializableAttribute()]
	#endif
	[System.Runtime.Serialization.CollectionDataContractAttribute(Name="ListOfVariableNode", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="VariableNode")]
	public class VariableNodeCollection : System.Collections.Generic.List<VariableNode>, ICloneable
	{
		#region Public Members

		/// <summary>
		/// Initializes the collection.
		/// </summary>
		public VariableNodeCollection() {}
		
		/// <summary>
		/// Initializes the collection with the specified capacity.
		/// </summary>
		public VariableNodeCollection(int capacity) : base(capacity) {}
		
		/// <summary>
		/// Initializes the collection with the specified collection.
		/// </summary>
		public VariableNodeCollection(IEnumerable<VariableNode> collection) : base(collection) {}
		
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator VariableNodeCollection(VariableNode[] values)
		{
			if (values != null)
			{
				return new VariableNodeCollection(values);
			}

			return new VariableNodeCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator VariableNode[](VariableNodeCollection values)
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
			VariableNodeCollection clone = new VariableNodeCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((VariableNode)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
}
