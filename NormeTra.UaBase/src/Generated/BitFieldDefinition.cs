using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region BitFieldDefinition Class
	/// <summary>
	/// The BitFieldDefinition structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class BitFieldDefinition : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public BitFieldDefinition()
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
			m_name = null;
			m_description = null;
			m_reserved = false;
			m_startingBitPosition = (uint)0;
			m_endingBitPosition = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Name.
		/// </summary>
		[DataMember(Name = "Name", IsRequired = false, Order = 1)]
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// The Description.
		/// </summary>
		[DataMember(Name = "Description", IsRequired = false, Order = 2)]
		public LocalizedText Description
		{
			get { return m_description; }
			set { m_description = value; }
		}

		/// <summary>
		/// The Reserved.
		/// </summary>
		[DataMember(Name = "Reserved", IsRequired = false, Order = 3)]
		public bool Reserved
		{
			get { return m_reserved; }
			set { m_reserved = value; }
		}

		/// <summary>
		/// The StartingBitPosition.
		/// </summary>
		[DataMember(Name = "StartingBitPosition", IsRequired = false, Order = 4)]
		public uint StartingBitPosition
		{
			get { return m_startingBitPosition; }
			set { m_startingBitPosition = value; }
		}

		/// <summary>
		/// The EndingBitPosition.
		/// </summary>
		[DataMember(Name = "EndingBitPosition", IsRequired = false, Order = 5)]
		public uint EndingBitPosition
		{
			get { return m_endingBitPosition; }
			set { m_endingBitPosition = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for BitFieldDefinition.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.BitFieldDefinition; } }

		/// <summary>
		/// The BinaryEncodingId for BitFieldDefinition.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.BitFieldDefinition_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for BitFieldDefinition.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.BitFieldDefinition_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("Name", Name);
			encoder.WriteLocalizedText("Description", Description);
			encoder.WriteBoolean("Reserved", Reserved);
			encoder.WriteUInt32("StartingBitPosition", StartingBitPosition);
			encoder.WriteUInt32("EndingBitPosition", EndingBitPosition);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Name = decoder.ReadString("Name");
			Description = decoder.ReadLocalizedText("Description");
			Reserved = decoder.ReadBoolean("Reserved");
			StartingBitPosition = decoder.ReadUInt32("StartingBitPosition");
			EndingBitPosition = decoder.ReadUInt32("EndingBitPosition");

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

			BitFieldDefinition value = encodeable as BitFieldDefinition;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
			if (!TypeUtils.IsEqual(m_description, value.m_description)) return false;
			if (!TypeUtils.IsEqual(m_reserved, value.m_reserved)) return false;
			if (!TypeUtils.IsEqual(m_startingBitPosition, value.m_startingBitPosition)) return false;
			if (!TypeUtils.IsEqual(m_endingBitPosition, value.m_endingBitPosition)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			BitFieldDefinition clone = (BitFieldDefinition)this.MemberwiseClone();

			clone.m_name = (string)TypeUtils.Clone(m_name);
			clone.m_description = (LocalizedText)TypeUtils.Clone(m_description);
			clone.m_reserved = (bool)TypeUtils.Clone(m_reserved);
			clone.m_startingBitPosition = (uint)TypeUtils.Clone(m_startingBitPosition);
			clone.m_endingBitPosition = (uint)TypeUtils.Clone(m_endingBitPosition);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_name;
		private LocalizedText m_description;
		private bool m_reserved;
		private uint m_startingBitPosition;
		private uint m_endingBitPosition;
		#endregion
	}
	#endregion
}
