using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PubSubConfigurationRefDataType Class
	/// <summary>
	/// The PubSubConfigurationRefDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class PubSubConfigurationRefDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PubSubConfigurationRefDataType()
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
			m_configurationMask = (PubSubConfigurationRefMask)0;
			m_elementIndex = (ushort)0;
			m_connectionIndex = (ushort)0;
			m_groupIndex = (ushort)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ConfigurationMask.
		/// </summary>
		[DataMember(Name = "ConfigurationMask", IsRequired = false, Order = 1)]
		public PubSubConfigurationRefMask ConfigurationMask
		{
			get { return m_configurationMask; }
			set { m_configurationMask = value; }
		}

		/// <summary>
		/// The ElementIndex.
		/// </summary>
		[DataMember(Name = "ElementIndex", IsRequired = false, Order = 2)]
		public ushort ElementIndex
		{
			get { return m_elementIndex; }
			set { m_elementIndex = value; }
		}

		/// <summary>
		/// The ConnectionIndex.
		/// </summary>
		[DataMember(Name = "ConnectionIndex", IsRequired = false, Order = 3)]
		public ushort ConnectionIndex
		{
			get { return m_connectionIndex; }
			set { m_connectionIndex = value; }
		}

		/// <summary>
		/// The GroupIndex.
		/// </summary>
		[DataMember(Name = "GroupIndex", IsRequired = false, Order = 4)]
		public ushort GroupIndex
		{
			get { return m_groupIndex; }
			set { m_groupIndex = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for PubSubConfigurationRefDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.PubSubConfigurationRefDataType; } }

		/// <summary>
		/// The BinaryEncodingId for PubSubConfigurationRefDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.PubSubConfigurationRefDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for PubSubConfigurationRefDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.PubSubConfigurationRefDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("ConfigurationMask", (uint)ConfigurationMask);
			encoder.WriteUInt16("ElementIndex", ElementIndex);
			encoder.WriteUInt16("ConnectionIndex", ConnectionIndex);
			encoder.WriteUInt16("GroupIndex", GroupIndex);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ConfigurationMask = (PubSubConfigurationRefMask)decoder.ReadUInt32("ConfigurationMask");
			ElementIndex = decoder.ReadUInt16("ElementIndex");
			ConnectionIndex = decoder.ReadUInt16("ConnectionIndex");
			GroupIndex = decoder.ReadUInt16("GroupIndex");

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

			PubSubConfigurationRefDataType value = encodeable as PubSubConfigurationRefDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_configurationMask, value.m_configurationMask)) return false;
			if (!TypeUtils.IsEqual(m_elementIndex, value.m_elementIndex)) return false;
			if (!TypeUtils.IsEqual(m_connectionIndex, value.m_connectionIndex)) return false;
			if (!TypeUtils.IsEqual(m_groupIndex, value.m_groupIndex)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			PubSubConfigurationRefDataType clone = (PubSubConfigurationRefDataType)this.MemberwiseClone();

			clone.m_configurationMask = (PubSubConfigurationRefMask)TypeUtils.Clone(m_configurationMask);
			clone.m_elementIndex = (ushort)TypeUtils.Clone(m_elementIndex);
			clone.m_connectionIndex = (ushort)TypeUtils.Clone(m_connectionIndex);
			clone.m_groupIndex = (ushort)TypeUtils.Clone(m_groupIndex);

			return clone;
		}
		#endregion

		#region Private Fields
		private PubSubConfigurationRefMask m_configurationMask;
		private ushort m_elementIndex;
		private ushort m_connectionIndex;
		private ushort m_groupIndex;
		#endregion
	}
	#endregion
}
