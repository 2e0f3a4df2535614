using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ServerOnNetwork Class
	/// <summary>
	/// The ServerOnNetwork structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ServerOnNetwork : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ServerOnNetwork()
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
			m_recordId = (uint)0;
			m_serverName = null;
			m_discoveryUrl = null;
			m_serverCapabilities = new StringCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The RecordId.
		/// </summary>
		[DataMember(Name = "RecordId", IsRequired = false, Order = 1)]
		public uint RecordId
		{
			get { return m_recordId; }
			set { m_recordId = value; }
		}

		/// <summary>
		/// The ServerName.
		/// </summary>
		[DataMember(Name = "ServerName", IsRequired = false, Order = 2)]
		public string ServerName
		{
			get { return m_serverName; }
			set { m_serverName = value; }
		}

		/// <summary>
		/// The DiscoveryUrl.
		/// </summary>
		[DataMember(Name = "DiscoveryUrl", IsRequired = false, Order = 3)]
		public string DiscoveryUrl
		{
			get { return m_discoveryUrl; }
			set { m_discoveryUrl = value; }
		}

		/// <summary>
		/// The ServerCapabilities.
		/// </summary>
		[DataMember(Name = "ServerCapabilities", IsRequired = false, Order = 4)]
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
		/// The DataType Id for ServerOnNetwork.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ServerOnNetwork; } }

		/// <summary>
		/// The BinaryEncodingId for ServerOnNetwork.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ServerOnNetwork_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ServerOnNetwork.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ServerOnNetwork_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("RecordId", RecordId);
			encoder.WriteString("ServerName", ServerName);
			encoder.WriteString("DiscoveryUrl", DiscoveryUrl);
			encoder.WriteStringArray("ServerCapabilities", ServerCapabilities);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			RecordId = decoder.ReadUInt32("RecordId");
			ServerName = decoder.ReadString("ServerName");
			DiscoveryUrl = decoder.ReadString("DiscoveryUrl");
			ServerCapabilities = decoder.ReadStringArray("ServerCapabilities");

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

			ServerOnNetwork value = encodeable as ServerOnNetwork;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_recordId, value.m_recordId)) return false;
			if (!TypeUtils.IsEqual(m_serverName, value.m_serverName)) return false;
			if (!TypeUtils.IsEqual(m_discoveryUrl, value.m_discoveryUrl)) return false;
			if (!TypeUtils.IsEqual(m_serverCapabilities, value.m_serverCapabilities)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ServerOnNetwork clone = (ServerOnNetwork)this.MemberwiseClone();

			clone.m_recordId = (uint)TypeUtils.Clone(m_recordId);
			clone.m_serverName = (string)TypeUtils.Clone(m_serverName);
			clone.m_discoveryUrl = (string)TypeUtils.Clone(m_discoveryUrl);
			clone.m_serverCapabilities = (StringCollection)TypeUtils.Clone(m_serverCapabilities);

			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_recordId;
		private string m_serverName;
		private string m_discoveryUrl;
		private StringCollection m_serverCapabilities;
		#endregion
	}
	#endregion
}
