using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region StructureDefinitionDataType Class
	/// <summary>
	/// The StructureDefinitionDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class StructureDefinitionDataType : DataTypeDefinitionDataType
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public StructureDefinitionDataType()
		{
			// Initialize sets only the fields declared in this class. The base-class fields are
			// left to the base class.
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
			// Both NodeIds stay null until assigned or decoded; only Fields is guaranteed
			// non-null.
			m_defaultEncodingId = null;
			m_baseDataType = null;
			m_structureType = (StructureType)0;
			m_fields = new StructureFieldDataTypeCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The DefaultEncodingId.
		/// </summary>
		[DataMember(Name = "DefaultEncodingId", IsRequired = false, Order = 1)]
		public NodeId DefaultEncodingId
		{
			get { return m_defaultEncodingId; }
			set { m_defaultEncodingId = value; }
		}

		/// <summary>
		/// The BaseDataType.
		/// </summary>
		[DataMember(Name = "BaseDataType", IsRequired = false, Order = 2)]
		public NodeId BaseDataType
		{
			get { return m_baseDataType; }
			set { m_baseDataType = value; }
		}

		/// <summary>
		/// The StructureType.
		/// </summary>
		[DataMember(Name = "StructureType", IsRequired = false, Order = 3)]
		public StructureType StructureType
		{
			get { return m_structureType; }
			set { m_structureType = value; }
		}

		/// <summary>
		/// The Fields.
		/// </summary>
		[DataMember(Name = "Fields", IsRequired = false, Order = 4)]
		public StructureFieldDataTypeCollection Fields
		{
			get { return m_fields; }

			set
			{
				m_fields = value;

				if (value == null)
				{
					m_fields = new StructureFieldDataTypeCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for StructureDefinitionDataType.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.StructureDefinition; } }

		/// <summary>
		/// The BinaryEncodingId for StructureDefinitionDataType.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.StructureDefinition_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for StructureDefinitionDataType.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.StructureDefinition_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			// Base fields are written first, and Decode reads them first. Swapping either call
			// breaks the positional binary layout.
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("DefaultEncodingId", DefaultEncodingId);
			encoder.WriteNodeId("BaseDataType", BaseDataType);
			encoder.WriteEnumerated("StructureType", StructureType);
			// Fields is never null because of its setter, so ToArray is always callable here.
			encoder.WriteEncodeableArray("Fields", Fields.ToArray(), typeof(StructureFieldDataType));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			DefaultEncodingId = decoder.ReadNodeId("DefaultEncodingId");
			BaseDataType = decoder.ReadNodeId("BaseDataType");
			StructureType = (StructureType)decoder.ReadEnumerated("StructureType", typeof(StructureType));
			// The cast to StructureFieldDataType[] throws InvalidCastException if the decoder
			// returns an array of an unrelated element type. The collection conversion is applied
			// after that cast.
			Fields = (StructureFieldDataTypeCollection)(StructureFieldDataType[])decoder.ReadEncodeableArray("Fields", typeof(StructureFieldDataType));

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

			StructureDefinitionDataType value = encodeable as StructureDefinitionDataType;

			if (value == null)
			{
				return false;
			}

			// This runs only after the type check, so the base comparison is reached only for
			// instances of this class or a subclass.
			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_defaultEncodingId, value.m_defaultEncodingId)) return false;
			if (!TypeUtils.IsEqual(m_baseDataType, value.m_baseDataType)) return false;
			if (!TypeUtils.IsEqual(m_structureType, value.m_structureType)) return false;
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
			// base.Clone is used instead of MemberwiseClone so the base fields get their own
			// copying. The cast holds only if base.Clone keeps the runtime type.
			StructureDefinitionDataType clone = (StructureDefinitionDataType)base.Clone();

			clone.m_defaultEncodingId = (NodeId)TypeUtils.Clone(m_defaultEncodingId);
			clone.m_baseDataType = (NodeId)TypeUtils.Clone(m_baseDataType);
			clone.m_structureType = (StructureType)TypeUtils.Clone(m_structureType);
			clone.m_fields = (StructureFieldDataTypeCollection)TypeUtils.Clone(m_fields);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_defaultEncodingId;
		private NodeId m_baseDataType;
		private StructureType m_structureType;
		private StructureFieldDataTypeCollection m_fields;
		#endregion
	}
	#endregion
}
