using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region WriteValue Class
	/// <summary>
	/// The WriteValue structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class WriteValue : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public WriteValue()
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
			m_attributeId = (uint)0;
			m_indexRange = null;
			m_value = null;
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
		/// The AttributeId.
		/// </summary>
		[DataMember(Name = "AttributeId", IsRequired = false, Order = 2)]
		public uint AttributeId
		{
			get { return m_attributeId; }
			set { m_attributeId = value; }
		}

		/// <summary>
		/// The IndexRange.
		/// </summary>
		[DataMember(Name = "IndexRange", IsRequired = false, Order = 3)]
		public string IndexRange
		{
			get { return m_indexRange; }
			set { m_indexRange = value; }
		}

		/// <summary>
		/// The Value.
		/// </summary>
		[DataMember(Name = "Value", IsRequired = false, Order = 4)]
		public DataValue Value
		{
			get { return m_value; }
			set { m_value = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for WriteValue.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.WriteValue; } }

		/// <summary>
		/// The BinaryEncodingId for WriteValue.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.WriteValue_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for WriteValue.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.WriteValue_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("NodeId", NodeId);
			encoder.WriteUInt32("AttributeId", AttributeId);
			encoder.WriteString("IndexRange", IndexRange);
			encoder.WriteDataValue("Value", Value);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			NodeId = decoder.ReadNodeId("NodeId");
			AttributeId = decoder.ReadUInt32("AttributeId");
			IndexRange = decoder.ReadString("IndexRange");
			Value = decoder.ReadDataValue("Value");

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

			WriteValue value = encodeable as WriteValue;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
			if (!TypeUtils.IsEqual(m_attributeId, value.m_attributeId)) return false;
			if (!TypeUtils.IsEqual(m_indexRange, value.m_indexRange)) return false;
			if (!TypeUtils.IsEqual(m_value, value.m_value)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			WriteValue clone = (WriteValue)this.MemberwiseClone();

			clone.m_nodeId = (NodeId)TypeUtils.Clone(m_nodeId);
			clone.m_attributeId = (uint)TypeUtils.Clone(m_attributeId);
			clone.m_indexRange = (string)TypeUtils.Clone(m_indexRange);
			clone.m_value = (DataValue)TypeUtils.Clone(m_value);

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
		private NodeId m_nodeId;
		private uint m_attributeId;
		private string m_indexRange;
		private DataValue m_value;
		#endregion
	}
	#endregion
}
