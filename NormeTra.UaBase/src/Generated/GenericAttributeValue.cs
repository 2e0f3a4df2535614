using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region GenericAttributeValue Class
	/// <summary>
	/// The GenericAttributeValue structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class GenericAttributeValue : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public GenericAttributeValue()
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
			m_attributeId = (uint)0;
			m_value = Variant.Null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The AttributeId.
		/// </summary>
		[DataMember(Name = "AttributeId", IsRequired = false, Order = 1)]
		public uint AttributeId
		{
			get { return m_attributeId; }
			set { m_attributeId = value; }
		}

		/// <summary>
		/// The Value.
		/// </summary>
		[DataMember(Name = "Value", IsRequired = false, Order = 2)]
		public Variant Value
		{
			get { return m_value; }
			set { m_value = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for GenericAttributeValue.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.GenericAttributeValue; } }

		/// <summary>
		/// The BinaryEncodingId for GenericAttributeValue.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.GenericAttributeValue_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for GenericAttributeValue.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.GenericAttributeValue_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("AttributeId", AttributeId);
			encoder.WriteVariant("Value", Value);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			AttributeId = decoder.ReadUInt32("AttributeId");
			Value = decoder.ReadVariant("Value");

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

			GenericAttributeValue value = encodeable as GenericAttributeValue;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_attributeId, value.m_attributeId)) return false;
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
			GenericAttributeValue clone = (GenericAttributeValue)this.MemberwiseClone();

			clone.m_attributeId = (uint)TypeUtils.Clone(m_attributeId);
			clone.m_value = (Variant)TypeUtils.Clone(m_value);

			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_attributeId;
		private Variant m_value;
		#endregion
	}
	#endregion
}
