using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region EnumDefinitionDataType Class
	/// <summary>
	/// The EnumDefinitionDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class EnumDefinitionDataType : DataTypeDefinitionDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EnumDefinitionDataType()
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
			m_fields = new EnumFieldCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Fields.
		/// </summary>
		[DataMember(Name = "Fields", IsRequired = false, Order = 1)]
		public EnumFieldCollection Fields
		{
			get { return m_fields; }

			set
			{
				m_fields = value;

				if (value == null)
				{
					m_fields = new EnumFieldCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for EnumDefinitionDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.EnumDefinition; } }

		/// <summary>
		/// The BinaryEncodingId for EnumDefinitionDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.EnumDefinition_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for EnumDefinitionDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.EnumDefinition_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeableArray("Fields", Fields.ToArray(), typeof(EnumField));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Fields = (EnumFieldCollection)(EnumField[])decoder.ReadEncodeableArray("Fields", typeof(EnumField));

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

			EnumDefinitionDataType value = encodeable as EnumDefinitionDataType;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_fields, value.m_fields)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			EnumDefinitionDataType clone = (EnumDefinitionDataType)base.Clone();

			clone.m_fields = (EnumFieldCollection)TypeUtils.Clone(m_fields);

			return clone;
		}
		#endregion

		#region Private Fields
		private EnumFieldCollection m_fields;
		#endregion
	}
	#endregion
}
