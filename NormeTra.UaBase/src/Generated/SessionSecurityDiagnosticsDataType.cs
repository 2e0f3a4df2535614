using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SessionSecurityDiagnosticsDataType Class
	/// <summary>
	/// The SessionSecurityDiagnosticsDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class SessionSecurityDiagnosticsDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SessionSecurityDiagnosticsDataType()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer creates the object without running the constructor, so
			// defaults are set here. Without this, a ClientUserIdHistory member absent from the
			// stream would leave the collection null.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_sessionId = null;
			m_clientUserIdOfSession = null;
			// This is the only field given a non-null default, matching the setter's rule that the
			// history is never null.
			m_clientUserIdHistory = new StringCollection();
			m_authenticationMechanism = null;
			m_encoding = null;
			m_transportProtocol = null;
			m_securityMode = (MessageSecurityMode)0;
			m_securityPolicyUri = null;
			m_clientCertificate = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The SessionId.
		/// </summary>
		[DataMember(Name = "SessionId", IsRequired = false, Order = 1)]
		public NodeId SessionId
		{
			get { return m_sessionId; }
			set { m_sessionId = value; }
		}

		/// <summary>
		/// The ClientUserIdOfSession.
		/// </summary>
		[DataMember(Name = "ClientUserIdOfSession", IsRequired = false, Order = 2)]
		public string ClientUserIdOfSession
		{
			get { return m_clientUserIdOfSession; }
			set { m_clientUserIdOfSession = value; }
		}

		/// <summary>
		/// The ClientUserIdHistory.
		/// </summary>
		[DataMember(Name = "ClientUserIdHistory", IsRequired = false, Order = 3)]
		public StringCollection ClientUserIdHistory
		{
			get { return m_clientUserIdHistory; }

			set
			{
				m_clientUserIdHistory = value;

				// Null is replaced by an empty collection, so the getter never returns null and
				// Encode and IsEqual see an empty list instead.
				if (value == null)
				{
					m_clientUserIdHistory = new StringCollection();
				}
			}
		}

		/// <summary>
		/// The AuthenticationMechanism.
		/// </summary>
		[DataMember(Name = "AuthenticationMechanism", IsRequired = false, Order = 4)]
		public string AuthenticationMechanism
		{
			get { return m_authenticationMechanism; }
			set { m_authenticationMechanism = value; }
		}

		/// <summary>
		/// The Encoding.
		/// </summary>
		[DataMember(Name = "Encoding", IsRequired = false, Order = 5)]
		public string Encoding
		{
			get { return m_encoding; }
			set { m_encoding = value; }
		}

		/// <summary>
		/// The TransportProtocol.
		/// </summary>
		[DataMember(Name = "TransportProtocol", IsRequired = false, Order = 6)]
		public string TransportProtocol
		{
			get { return m_transportProtocol; }
			set { m_transportProtocol = value; }
		}

		/// <summary>
		/// The SecurityMode.
		/// </summary>
		[DataMember(Name = "SecurityMode", IsRequired = false, Order = 7)]
		public MessageSecurityMode SecurityMode
		{
			get { return m_securityMode; }
			set { m_securityMode = value; }
		}

		/// <summary>
		/// The SecurityPolicyUri.
		/// </summary>
		[DataMember(Name = "SecurityPolicyUri", IsRequired = false, Order = 8)]
		public string SecurityPolicyUri
		{
			get { return m_securityPolicyUri; }
			set { m_securityPolicyUri = value; }
		}

		/// <summary>
		/// The ClientCertificate.
		/// </summary>
		[DataMember(Name = "ClientCertificate", IsRequired = false, Order = 9)]
		public byte[] ClientCertificate
		{
			// The array is returned and stored by reference, so changes a caller makes to its
			// bytes show up in this object.
			get { return m_clientCertificate; }
			set { m_clientCertificate = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for SessionSecurityDiagnosticsDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.SessionSecurityDiagnosticsDataType; } }

		/// <summary>
		/// The BinaryEncodingId for SessionSecurityDiagnosticsDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.SessionSecurityDiagnosticsDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for SessionSecurityDiagnosticsDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.SessionSecurityDiagnosticsDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// In the binary encoding fields are positional, with no names. The write order must
			// match the reads in Decode and the DataMember Order values, or values land in the
			// wrong members. Push and Pop must stay paired.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("SessionId", SessionId);
			encoder.WriteString("ClientUserIdOfSession", ClientUserIdOfSession);
			encoder.WriteStringArray("ClientUserIdHistory", ClientUserIdHistory);
			encoder.WriteString("AuthenticationMechanism", AuthenticationMechanism);
			encoder.WriteString("Encoding", Encoding);
			encoder.WriteString("TransportProtocol", TransportProtocol);
			encoder.WriteEnumerated("SecurityMode", SecurityMode);
			encoder.WriteString("SecurityPolicyUri", SecurityPolicyUri);
			encoder.WriteByteString("ClientCertificate", ClientCertificate);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			// Reads run in the same order as the writes in Encode. Assigning through the
			// properties lets a null history array become an empty collection.
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			SessionId = decoder.ReadNodeId("SessionId");
			ClientUserIdOfSession = decoder.ReadString("ClientUserIdOfSession");
			ClientUserIdHistory = decoder.ReadStringArray("ClientUserIdHistory");
			AuthenticationMechanism = decoder.ReadString("AuthenticationMechanism");
			Encoding = decoder.ReadString("Encoding");
			TransportProtocol = decoder.ReadString("TransportProtocol");
			SecurityMode = (MessageSecurityMode)decoder.ReadEnumerated("SecurityMode", typeof(MessageSecurityMode));
			SecurityPolicyUri = decoder.ReadString("SecurityPolicyUri");
			ClientCertificate = decoder.ReadByteString("ClientCertificate");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// Identical references are equal without comparing any field.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// The as cast yields null for a null argument or any other type, so those compare
			// unequal. A derived instance is compared on these fields only.
			SessionSecurityDiagnosticsDataType value = encodeable as SessionSecurityDiagnosticsDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_sessionId, value.m_sessionId)) return false;
			if (!TypeUtils.IsEqual(m_clientUserIdOfSession, value.m_clientUserIdOfSession)) return false;
			if (!TypeUtils.IsEqual(m_clientUserIdHistory, value.m_clientUserIdHistory)) return false;
			if (!TypeUtils.IsEqual(m_authenticationMechanism, value.m_authenticationMechanism)) return false;
			if (!TypeUtils.IsEqual(m_encoding, value.m_encoding)) return false;
			if (!TypeUtils.IsEqual(m_transportProtocol, value.m_transportProtocol)) return false;
			if (!TypeUtils.IsEqual(m_securityMode, value.m_securityMode)) return false;
			if (!TypeUtils.IsEqual(m_securityPolicyUri, value.m_securityPolicyUri)) return false;
			if (!TypeUtils.IsEqual(m_clientCertificate, value.m_clientCertificate)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone alone would leave the NodeId, the collection and the byte array
			// shared with this instance, so each field is reassigned from TypeUtils.Clone. Fields
			// are set directly, bypassing the setters' null handling.
			SessionSecurityDiagnosticsDataType clone = (SessionSecurityDiagnosticsDataType)this.MemberwiseClone();

			clone.m_sessionId = (NodeId)TypeUtils.Clone(m_sessionId);
			clone.m_clientUserIdOfSession = (string)TypeUtils.Clone(m_clientUserIdOfSession);
			clone.m_clientUserIdHistory = (StringCollection)TypeUtils.Clone(m_clientUserIdHistory);
			clone.m_authenticationMechanism = (string)TypeUtils.Clone(m_authenticationMechanism);
			clone.m_encoding = (string)TypeUtils.Clone(m_encoding);
			clone.m_transportProtocol = (string)TypeUtils.Clone(m_transportProtocol);
			clone.m_securityMode = (MessageSecurityMode)TypeUtils.Clone(m_securityMode);
			clone.m_securityPolicyUri = (string)TypeUtils.Clone(m_securityPolicyUri);
			clone.m_clientCertificate = (byte[])TypeUtils.Clone(m_clientCertificate);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_sessionId;
		private string m_clientUserIdOfSession;
		private StringCollection m_clientUserIdHistory;
		private string m_authenticationMechanism;
		private string m_encoding;
		private string m_transportProtocol;
		private MessageSecurityMode m_securityMode;
		private string m_securityPolicyUri;
		private byte[] m_clientCertificate;
		#endregion
	}
	#endregion
}
