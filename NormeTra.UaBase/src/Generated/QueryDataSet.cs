using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region QueryDataSet Class
	/// <summary>
	/// The QueryDataSet structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class QueryDataSet : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public QueryDataSet()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_nodeId = null;
			m_typeDefinitionNode = null;
			m_values = new VariantCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The NodeId.
		/// </summary>
		[DataMember(Name = "NodeId", IsRequired = false, Order = 1)]
		public ExpandedNodeId NodeId
		{
			get { return m_nodeId; }
			set { m_nodeId = value; }
		}

		/// <summary>
		/// The TypeDefinitionNode.
		/// </summary>
		[DataMember(Name = "TypeDefinitionNode", IsRequired = false, Order = 2)]
		public ExpandedNodeId TypeDefinitionNode
		{
			get { return m_typeDefinitionNode; }
			set { m_typeDefinitionNode = value; }
		}

		/// <summary>
		/// The Values.
		/// </summary>
		[DataMember(Name = "Values", IsRequired = false, Order = 3)]
		public VariantCollection Values
		{
			get { return m_values; }

			set
			{
				m_values = value;

				if (value == null)
				{
					m_values = new VariantCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for QueryDataSet.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.QueryDataSet; } }

		/// <summary>
		/// The BinaryEncodingId for QueryDataSet.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.QueryDataSet_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for QueryDataSet.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.QueryDataSet_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteExpandedNodeId("NodeId", NodeId);
			encoder.WriteExpandedNodeId("TypeDefinitionNode", TypeDefinitionNode);
			encoder.WriteVariantArray("Values", Values);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			NodeId = decoder.ReadExpandedNodeId("NodeId");
			TypeDefinitionNode = decoder.ReadExpandedNodeId("TypeDefinitionNode");
			Values = decoder.ReadVariantArray("Values");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			QueryDataSet value = encodeable as QueryDataSet;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_typeDefinitionNode, value.m_typeDefinitionNode)) return false;
			if (!TypeUtils.IsEqual(m_values, value.m_values)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			QueryDataSet clone = (QueryDataSet)this.MemberwiseClone();

			clone.m_nodeId = (ExpandedNodeId)TypeUtils.Clone(m_nodeId);
			clone.m_typeDefinitionNode = (ExpandedNodeId)TypeUtils.Clone(m_typeDefinitionNode);
			clone.m_values = (VariantCollection)TypeUtils.Clone(m_values);

			return clone;
		}
		#endregion

		#region Private Fields
		private ExpandedNodeId m_nodeId;
		private ExpandedNodeId m_typeDefinitionNode;
		private VariantCollection m_values;
		#endregion
	}
	#endregion
}
