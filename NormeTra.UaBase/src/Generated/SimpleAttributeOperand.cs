using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SimpleAttributeOperand Class
	/// <summary>
	/// The SimpleAttributeOperand structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class SimpleAttributeOperand : FilterOperand
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SimpleAttributeOperand()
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
			m_typeDefinitionId = null;
			m_browsePath = new QualifiedNameCollection();
			m_attributeId = (uint)0;
			m_indexRange = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The TypeDefinitionId.
		/// </summary>
		[DataMember(Name = "TypeDefinitionId", IsRequired = false, Order = 1)]
		public NodeId TypeDefinitionId
		{
			get { return m_typeDefinitionId; }
			set { m_typeDefinitionId = value; }
		}

		/// <summary>
		/// The BrowsePath.
		/// </summary>
		[DataMember(Name = "BrowsePath", IsRequired = false, Order = 2)]
		public QualifiedNameCollection BrowsePath
		{
			get { return m_browsePath; }

			set
			{
				m_browsePath = value;

				if (value == null)
				{
					m_browsePath = new QualifiedNameCollection();
				}
			}
		}

		/// <summary>
		/// The AttributeId.
		/// </summary>
		[DataMember(Name = "AttributeId", IsRequired = false, Order = 3)]
		public uint AttributeId
		{
			get { return m_attributeId; }
			set { m_attributeId = value; }
		}

		/// <summary>
		/// The IndexRange.
		/// </summary>
		[DataMember(Name = "IndexRange", IsRequired = false, Order = 4)]
		public string IndexRange
		{
			get { return m_indexRange; }
			set { m_indexRange = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for SimpleAttributeOperand.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.SimpleAttributeOperand; } }

		/// <summary>
		/// The BinaryEncodingId for SimpleAttributeOperand.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.SimpleAttributeOperand_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for SimpleAttributeOperand.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.SimpleAttributeOperand_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("TypeDefinitionId", TypeDefinitionId);
			encoder.WriteQualifiedNameArray("BrowsePath", BrowsePath);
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

			TypeDefinitionId = decoder.ReadNodeId("TypeDefinitionId");
			BrowsePath = decoder.ReadQualifiedNameArray("BrowsePath");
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

			SimpleAttributeOperand value = encodeable as SimpleAttributeOperand;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_typeDefinitionId, value.m_typeDefinitionId)) return false;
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
			SimpleAttributeOperand clone = (SimpleAttributeOperand)base.Clone();

			clone.m_typeDefinitionId = (NodeId)TypeUtils.Clone(m_typeDefinitionId);
			clone.m_browsePath = (QualifiedNameCollection)TypeUtils.Clone(m_browsePath);
			clone.m_attributeId = (uint)TypeUtils.Clone(m_attributeId);
			clone.m_indexRange = (string)TypeUtils.Clone(m_indexRange);

			return clone;
		}
		#endregion

		#region Application Data
		/// <summary>
		/// Data that the application attaches to the object; it is neither encoded nor compared.
		/// </summary>
		public object UserData { get; set; }
		#endregion

		#region Private Fields
		private NodeId m_typeDefinitionId;
		private QualifiedNameCollection m_browsePath;
		private uint m_attributeId;
		private string m_indexRange;
		#endregion
	}
	#endregion
}
