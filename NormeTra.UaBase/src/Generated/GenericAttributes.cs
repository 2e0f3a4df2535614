using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region GenericAttributes Class
	/// <summary>
	/// The GenericAttributes structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class GenericAttributes : NodeAttributes
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public GenericAttributes()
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
			m_attributeValues = new GenericAttributeValueCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The AttributeValues.
		/// </summary>
		[DataMember(Name = "AttributeValues", IsRequired = false, Order = 1)]
		public GenericAttributeValueCollection AttributeValues
		{
			get { return m_attributeValues; }

			set
			{
				m_attributeValues = value;

				if (value == null)
				{
					m_attributeValues = new GenericAttributeValueCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for GenericAttributes.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.GenericAttributes; } }

		/// <summary>
		/// The BinaryEncodingId for GenericAttributes.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.GenericAttributes_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for GenericAttributes.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.GenericAttributes_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeableArray("AttributeValues", AttributeValues.ToArray(), typeof(GenericAttributeValue));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			AttributeValues = (GenericAttributeValueCollection)(GenericAttributeValue[])decoder.ReadEncodeableArray("AttributeValues", typeof(GenericAttributeValue));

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

			GenericAttributes value = encodeable as GenericAttributes;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_attributeValues, value.m_attributeValues)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			GenericAttributes clone = (GenericAttributes)base.Clone();

			clone.m_attributeValues = (GenericAttributeValueCollection)TypeUtils.Clone(m_attributeValues);

			return clone;
		}
		#endregion

		#region Private Fields
		private GenericAttributeValueCollection m_attributeValues;
		#endregion
	}
	#endregion
}
