using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PriorityMappingEntryType Class
	/// <summary>
	/// The PriorityMappingEntryType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class PriorityMappingEntryType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PriorityMappingEntryType()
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
			m_mappingUri = null;
			m_priorityLabel = null;
			m_priorityValue_PCP = (byte)0;
			m_priorityValue_DSCP = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The MappingUri.
		/// </summary>
		[DataMember(Name = "MappingUri", IsRequired = false, Order = 1)]
		public string MappingUri
		{
			get { return m_mappingUri; }
			set { m_mappingUri = value; }
		}

		/// <summary>
		/// The PriorityLabel.
		/// </summary>
		[DataMember(Name = "PriorityLabel", IsRequired = false, Order = 2)]
		public string PriorityLabel
		{
			get { return m_priorityLabel; }
			set { m_priorityLabel = value; }
		}

		/// <summary>
		/// The PriorityValue_PCP.
		/// </summary>
		[DataMember(Name = "PriorityValue_PCP", IsRequired = false, Order = 3)]
		public byte PriorityValue_PCP
		{
			get { return m_priorityValue_PCP; }
			set { m_priorityValue_PCP = value; }
		}

		/// <summary>
		/// The PriorityValue_DSCP.
		/// </summary>
		[DataMember(Name = "PriorityValue_DSCP", IsRequired = false, Order = 4)]
		public uint PriorityValue_DSCP
		{
			get { return m_priorityValue_DSCP; }
			set { m_priorityValue_DSCP = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for PriorityMappingEntryType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.PriorityMappingEntryType; } }

		/// <summary>
		/// The BinaryEncodingId for PriorityMappingEntryType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.PriorityMappingEntryType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for PriorityMappingEntryType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.PriorityMappingEntryType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("MappingUri", MappingUri);
			encoder.WriteString("PriorityLabel", PriorityLabel);
			encoder.WriteByte("PriorityValue_PCP", PriorityValue_PCP);
			encoder.WriteUInt32("PriorityValue_DSCP", PriorityValue_DSCP);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			MappingUri = decoder.ReadString("MappingUri");
			PriorityLabel = decoder.ReadString("PriorityLabel");
			PriorityValue_PCP = decoder.ReadByte("PriorityValue_PCP");
			PriorityValue_DSCP = decoder.ReadUInt32("PriorityValue_DSCP");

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

			PriorityMappingEntryType value = encodeable as PriorityMappingEntryType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_mappingUri, value.m_mappingUri)) return false;
			if (!TypeUtils.IsEqual(m_priorityLabel, value.m_priorityLabel)) return false;
			if (!TypeUtils.IsEqual(m_priorityValue_PCP, value.m_priorityValue_PCP)) return false;
			if (!TypeUtils.IsEqual(m_priorityValue_DSCP, value.m_priorityValue_DSCP)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			PriorityMappingEntryType clone = (PriorityMappingEntryType)this.MemberwiseClone();

			clone.m_mappingUri = (string)TypeUtils.Clone(m_mappingUri);
			clone.m_priorityLabel = (string)TypeUtils.Clone(m_priorityLabel);
			clone.m_priorityValue_PCP = (byte)TypeUtils.Clone(m_priorityValue_PCP);
			clone.m_priorityValue_DSCP = (uint)TypeUtils.Clone(m_priorityValue_DSCP);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_mappingUri;
		private string m_priorityLabel;
		private byte m_priorityValue_PCP;
		private uint m_priorityValue_DSCP;
		#endregion
	}
	#endregion
}
