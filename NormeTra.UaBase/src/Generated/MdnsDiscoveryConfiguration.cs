using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region MdnsDiscoveryConfiguration Class
	/// <summary>
	/// The MdnsDiscoveryConfiguration structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class MdnsDiscoveryConfiguration : DiscoveryConfiguration
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public MdnsDiscoveryConfiguration()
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
			m_mdnsServerName = null;
			m_serverCapabilities = new StringCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The MdnsServerName.
		/// </summary>
		[DataMember(Name = "MdnsServerName", IsRequired = false, Order = 1)]
		public string MdnsServerName
		{
			get { return m_mdnsServerName; }
			set { m_mdnsServerName = value; }
		}

		/// <summary>
		/// The ServerCapabilities.
		/// </summary>
		[DataMember(Name = "ServerCapabilities", IsRequired = false, Order = 2)]
		public StringCollection ServerCapabilities
		{
			get { return m_serverCapabilities; }

			set
			{
				m_serverCapabilities = value;

				if (value == null)
				{
					m_serverCapabilities = new StringCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for MdnsDiscoveryConfiguration.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.MdnsDiscoveryConfiguration; } }

		/// <summary>
		/// The BinaryEncodingId for MdnsDiscoveryConfiguration.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.MdnsDiscoveryConfiguration_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for MdnsDiscoveryConfiguration.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.MdnsDiscoveryConfiguration_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("MdnsServerName", MdnsServerName);
			encoder.WriteStringArray("ServerCapabilities", ServerCapabilities);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			MdnsServerName = decoder.ReadString("MdnsServerName");
			ServerCapabilities = decoder.ReadStringArray("ServerCapabilities");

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

			MdnsDiscoveryConfiguration value = encodeable as MdnsDiscoveryConfiguration;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_mdnsServerName, value.m_mdnsServerName)) return false;
			if (!TypeUtils.IsEqual(m_serverCapabilities, value.m_serverCapabilities)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			MdnsDiscoveryConfiguration clone = (MdnsDiscoveryConfiguration)base.Clone();

			clone.m_mdnsServerName = (string)TypeUtils.Clone(m_mdnsServerName);
			clone.m_serverCapabilities = (StringCollection)TypeUtils.Clone(m_serverCapabilities);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_mdnsServerName;
		private StringCollection m_serverCapabilities;
		#endregion
	}
	#endregion
}
