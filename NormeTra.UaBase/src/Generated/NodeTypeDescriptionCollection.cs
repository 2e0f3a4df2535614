using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region NodeTypeDescriptionCollection Class
	/// <summary>
	/// A collection of NodeTypeDescription objects.
	/// </summary>
	[CollectionDataContract(Name = "ListOfNodeTypeDescription", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "NodeTypeDescription")]
	public class NodeTypeDescriptionCollection : List<NodeTypeDescription>, ICloneable
	{
		#region Constructors
		/// <summary>
		/// Initializes the collection with default values.
		/// </summary>
		public NodeTypeDescriptionCollection() {}

		/// <summary>
		/// Initializes the collection with an initial capacity.
		/// </summary>
		public NodeTypeDescriptionCollection(int capacity) : base(capacity) {}

		/// <summary>
		/// Initializes the collection with another collection.
		/// </summary>
		public NodeTypeDescriptionCollection(IEnumerable<NodeTypeDescription> collection) : base(collection) {}
		#endregion

		#region Static Operators
		/// <summary>
		/// Converts an array to a collection.
		/// </summary>
		public static implicit operator NodeTypeDescriptionCollection(NodeTypeDescription[] values)
		{
			if (values != null)
			{
				return new NodeTypeDescriptionCollection(values);
			}

			return new NodeTypeDescriptionCollection();
		}

		/// <summary>
		/// Converts a collection to an array.
		/// </summary>
		public static explicit operator NodeTypeDescription[](NodeTypeDescriptionCollection values)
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
			NodeTypeDescriptionCollection clone = new NodeTypeDescriptionCollection(this.Count);

			for (int ii = 0; ii < this.Count; ii++)
			{
				clone.Add((NodeTypeDescription)TypeUtils.Clone(this[ii]));
			}

			return clone;
		}
		#endregion
	}
	#endregion
}
