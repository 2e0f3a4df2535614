using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region StructureDescription Class
	/// <summary>
	/// The StructureDescription structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class StructureDescription : DataTypeDescription
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public StructureDescription()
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
			m_structureDefinition = new StructureDefinitionDataType();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The StructureDefinition.
		/// </summary>
		[DataMember(Name = "StructureDefinition", IsRequired = false, Order = 1)]
		public StructureDefinitionDataType StructureDefinition
		{
			get { return m_structureDefinition; }
			set { m_structureDefinition = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for StructureDescription.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.StructureDescription; } }

		/// <summary>
		/// The BinaryEncodingId for StructureDescription.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.StructureDescription_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for StructureDescription.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.StructureDescription_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("StructureDefinition", StructureDefinition, typeof(StructureDefinitionDataType));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			StructureDefinition = (StructureDefinitionDataType)decoder.ReadEncodeable("StructureDefinition", typeof(StructureDefinitionDataType));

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

			StructureDescription value = encodeable as StructureDescription;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_structureDefinition, value.m_structureDefinition)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			StructureDescription clone = (StructureDescription)base.Clone();

			clone.m_structureDefinition = (StructureDefinitionDataType)TypeUtils.Clone(m_structureDefinition);

			return clone;
		}
		#endregion

		#region Private Fields
		private StructureDefinitionDataType m_structureDefinition;
		#endregion
	}
	#endregion
}
