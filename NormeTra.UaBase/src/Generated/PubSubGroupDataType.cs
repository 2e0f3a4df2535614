using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PubSubGroupDataType Class
	/// <summary>
	/// The PubSubGroupDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class PubSubGroupDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PubSubGroupDataType()
		{
			// Every construction path ends in Initialize. The collection fields therefore start
			// non-null, and Encode can call ToArray on them without a check.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer does not run constructors, so this hook applies the same
			// defaults before member values are set. Without it, collections absent from the input
			// would stay null.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_name = null;
			m_enabled = false;
			// Zero cast to the enum is its default value. WriteEnumerated writes it as is.
			m_securityMode = (MessageSecurityMode)0;
			m_securityGroupId = null;
			m_securityKeyServices = new EndpointDescriptionCollection();
			m_maxNetworkMessageSize = (uint)0;
			m_groupProperties = new KeyValuePairCollection();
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
		/// The Enabled.
		/// </summary>
		[DataMember(Name = "Enabled", IsRequired = false, Order = 2)]
		public bool Enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		/// <summary>
		/// The SecurityMode.
		/// </summary>
		[DataMember(Name = "SecurityMode", IsRequired = false, Order = 3)]
		public MessageSecurityMode SecurityMode
		{
			get { return m_securityMode; }
			set { m_securityMode = value; }
		}

		/// <summary>
		/// The SecurityGroupId.
		/// </summary>
		[DataMember(Name = "SecurityGroupId", IsRequired = false, Order = 4)]
		public string SecurityGroupId
		{
			get { return m_securityGroupId; }
			set { m_securityGroupId = value; }
		}

		/// <summary>
		/// The SecurityKeyServices.
		/// </summary>
		[DataMember(Name = "SecurityKeyServices", IsRequired = false, Order = 5)]
		public EndpointDescriptionCollection SecurityKeyServices
		{
			get { return m_securityKeyServices; }

			set
			{
				// A null assignment is replaced at once by an empty collection, so the getter
				// never returns null. Decode relies on this when the array is absent or null.
				m_securityKeyServices = value;

				if (value == null)
				{
					m_securityKeyServices = new EndpointDescriptionCollection();
				}
			}
		}

		/// <summary>
		/// The MaxNetworkMessageSize.
		/// </summary>
		[DataMember(Name = "MaxNetworkMessageSize", IsRequired = false, Order = 6)]
		public uint MaxNetworkMessageSize
		{
			get { return m_maxNetworkMessageSize; }
			set { m_maxNetworkMessageSize = value; }
		}

		/// <summary>
		/// The GroupProperties.
		/// </summary>
		[DataMember(Name = "GroupProperties", IsRequired = false, Order = 7)]
		public KeyValuePairCollection GroupProperties
		{
			get { return m_groupProperties; }

			set
			{
				m_groupProperties = value;

				if (value == null)
				{
					m_groupProperties = new KeyValuePairCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for PubSubGroupDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.PubSubGroupDataType; } }

		/// <summary>
		/// The BinaryEncodingId for PubSubGroupDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.PubSubGroupDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for PubSubGroupDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.PubSubGroupDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// The namespace push and pop must stay paired around the writes. Fields go out in
			// DataMember Order. The binary form carries no field names, so Decode has to read them
			// in exactly this sequence.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("Name", Name);
			encoder.WriteBoolean("Enabled", Enabled);
			encoder.WriteEnumerated("SecurityMode", SecurityMode);
			encoder.WriteString("SecurityGroupId", SecurityGroupId);
			// ToArray is reached without a null check only because Initialize and the setter keep
			// this collection non-null.
			encoder.WriteEncodeableArray("SecurityKeyServices", SecurityKeyServices.ToArray(), typeof(EndpointDescription));
			encoder.WriteUInt32("MaxNetworkMessageSize", MaxNetworkMessageSize);
			encoder.WriteEncodeableArray("GroupProperties", GroupProperties.ToArray(), typeof(KeyValuePair));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Name = decoder.ReadString("Name");
			Enabled = decoder.ReadBoolean("Enabled");
			SecurityMode = (MessageSecurityMode)decoder.ReadEnumerated("SecurityMode", typeof(MessageSecurityMode));
			SecurityGroupId = decoder.ReadString("SecurityGroupId");
			// The decoded array is cast to the typed collection and then passes through the
			// setter, so a null array ends up as an empty collection.
			SecurityKeyServices = (EndpointDescriptionCollection)(EndpointDescription[])decoder.ReadEncodeableArray("SecurityKeyServices", typeof(EndpointDescription));
			MaxNetworkMessageSize = decoder.ReadUInt32("MaxNetworkMessageSize");
			GroupProperties = (KeyValuePairCollection)(KeyValuePair[])decoder.ReadEncodeableArray("GroupProperties", typeof(KeyValuePair));

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// The same reference is equal at once. A null or differently typed argument fails the
			// as-cast and yields false.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			PubSubGroupDataType value = encodeable as PubSubGroupDataType;

			if (value == null)
			{
				return false;
			}

			// Backing fields are compared one by one, and the first difference returns false.
			if (!TypeUtils.IsEqual(m_name, value.m_name)) return false;
			if (!TypeUtils.IsEqual(m_enabled, value.m_enabled)) return false;
			if (!TypeUtils.IsEqual(m_securityMode, value.m_securityMode)) return false;
			if (!TypeUtils.IsEqual(m_securityGroupId, value.m_securityGroupId)) return false;
			if (!TypeUtils.IsEqual(m_securityKeyServices, value.m_securityKeyServices)) return false;
			if (!TypeUtils.IsEqual(m_maxNetworkMessageSize, value.m_maxNetworkMessageSize)) return false;
			if (!TypeUtils.IsEqual(m_groupProperties, value.m_groupProperties)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone alone would leave the collection fields shared with the original, so
			// each field is reassigned from TypeUtils.Clone. These assignments bypass the setters'
			// null replacement.
			PubSubGroupDataType clone = (PubSubGroupDataType)this.MemberwiseClone();

			clone.m_name = (string)TypeUtils.Clone(m_name);
			clone.m_enabled = (bool)TypeUtils.Clone(m_enabled);
			clone.m_securityMode = (MessageSecurityMode)TypeUtils.Clone(m_securityMode);
			clone.m_securityGroupId = (string)TypeUtils.Clone(m_securityGroupId);
			clone.m_securityKeyServices = (EndpointDescriptionCollection)TypeUtils.Clone(m_securityKeyServices);
			clone.m_maxNetworkMessageSize = (uint)TypeUtils.Clone(m_maxNetworkMessageSize);
			clone.m_groupProperties = (KeyValuePairCollection)TypeUtils.Clone(m_groupProperties);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_name;
		private bool m_enabled;
		private MessageSecurityMode m_securityMode;
		private string m_securityGroupId;
		private EndpointDescriptionCollection m_securityKeyServices;
		private uint m_maxNetworkMessageSize;
		private KeyValuePairCollection m_groupProperties;
		#endregion
	}
	#endregion
}
