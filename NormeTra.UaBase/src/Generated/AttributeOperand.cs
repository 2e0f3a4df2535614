using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region AttributeOperand Class
	/// <summary>
	/// The AttributeOperand structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class AttributeOperand : FilterOperand
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AttributeOperand()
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
			m_alias = null;
			m_browsePath = new RelativePath();
			m_attributeId = (uint)0;
			m_indexRange = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The NodeId.
		/// </summary>
		[DataMember(Name = "NodeId", IsRequired = false, Order = 1)]
		public NodeId NodeId
		{
			get { return m_nodeId; }
			set { m_nodeId = value; }
		}

		/// <summary>
		/// The Alias.
		/// </summary>
		[DataMember(Name = "Alias", IsRequired = false, Order = 2)]
		public string Alias
		{
			get { return m_alias; }
			set { m_alias = value; }
		}

		/// <summary>
		/// The BrowsePath.
		/// </summary>
		[DataMember(Name = "BrowsePath", IsRequired = false, Order = 3)]
		public RelativePath BrowsePath
		{
			get { return m_browsePath; }
			set { m_browsePath = value; }
		}

		/// <summary>
		/// The AttributeId.
		/// </summary>
		[DataMember(Name = "AttributeId", IsRequired = false, Order = 4)]
		public uint AttributeId
		{
			get { return m_attributeId; }
			set { m_attributeId = value; }
		}

		/// <summary>
		/// The IndexRange.
		/// </summary>
		[DataMember(Name = "IndexRange", IsRequired = false, Order = 5)]
		public string IndexRange
		{
			get { return m_indexRange; }
			set { m_indexRange = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for AttributeOperand.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.AttributeOperand; } }

		/// <summary>
		/// The BinaryEncodingId for AttributeOperand.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.AttributeOperand_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for AttributeOperand.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.AttributeOperand_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("NodeId", NodeId);
			encoder.WriteString("Alias", Alias);
			encoder.WriteEncodeable("BrowsePath", BrowsePath, typeof(RelativePath));
			encoder.WriteUInt32("AttributeId", AttributeId);
			encoder.WriteString("IndexRange", IndexRange);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			NodeId = decoder.ReadNodeId("NodeId");
			Alias = decoder.ReadString("Alias");
			BrowsePath = (RelativePath)decoder.ReadEncodeable("BrowsePath", typeof(RelativePath));
			AttributeId = decoder.ReadUInt32("AttributeId");
			IndexRange = decoder.ReadString("IndexRange");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			AttributeOperand value = encodeable as AttributeOperand;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_alias, value.m_alias)) return false;
			if (!TypeUtils.IsEqual(m_browsePath, value.m_browsePath)) return false;
			if (!TypeUtils.IsEqual(m_attributeId, value.m_attributeId)) return false;
			if (!TypeUtils.IsEqual(m_indexRange, value.m_indexRange)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			AttributeOperand clone = (AttributeOperand)base.Clone();

			clone.m_nodeId = (NodeId)TypeUtils.Clone(m_nodeId);
			clone.m_alias = (string)TypeUtils.Clone(m_alias);
			clone.m_browsePath = (RelativePath)TypeUtils.Clone(m_browsePath);
			clone.m_attributeId = (uint)TypeUtils.Clone(m_attributeId);
			clone.m_indexRange = (string)TypeUtils.Clone(m_indexRange);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_nodeId;
		private string m_alias;
		private RelativePath m_browsePath;
		private uint m_attributeId;
		private string m_indexRange;
		#endregion
	}
	#endregion
}
