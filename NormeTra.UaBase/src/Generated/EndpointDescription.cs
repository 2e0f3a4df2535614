using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region EndpointDescription Class
	/// <summary>
	/// The EndpointDescription structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class EndpointDescription : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EndpointDescription()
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
			m_endpointUrl = null;
			m_server = new ApplicationDescription();
			m_serverCertificate = null;
			m_securityMode = (MessageSecurityMode)0;
			m_securityPolicyUri = null;
			m_userIdentityTokens = new UserTokenPolicyCollection();
			m_transportProfileUri = null;
			m_securityLevel = (byte)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The EndpointUrl.
		/// </summary>
		[DataMember(Name = "EndpointUrl", IsRequired = false, Order = 1)]
		public string EndpointUrl
		{
			get { return m_endpointUrl; }
			set { m_endpointUrl = value; }
		}

		/// <summary>
		/// The Server.
		/// </summary>
		[DataMember(Name = "Server", IsRequired = false, Order = 2)]
		public ApplicationDescription Server
		{
			get { return m_server; }
			set { m_server = value; }
		}

		/// <summary>
		/// The ServerCertificate.
		/// </summary>
		[DataMember(Name = "ServerCertificate", IsRequired = false, Order = 3)]
		public byte[] ServerCertificate
		{
			get { return m_serverCertificate; }
			set { m_serverCertificate = value; }
		}

		/// <summary>
		/// The SecurityMode.
		/// </summary>
		[DataMember(Name = "SecurityMode", IsRequired = false, Order = 4)]
		public MessageSecurityMode SecurityMode
		{
			get { return m_securityMode; }
			set { m_securityMode = value; }
		}

		/// <summary>
		/// The SecurityPolicyUri.
		/// </summary>
		[DataMember(Name = "SecurityPolicyUri", IsRequired = false, Order = 5)]
		public string SecurityPolicyUri
		{
			get { return m_securityPolicyUri; }
			set { m_securityPolicyUri = value; }
		}

		/// <summary>
		/// The UserIdentityTokens.
		/// </summary>
		[DataMember(Name = "UserIdentityTokens", IsRequired = false, Order = 6)]
		public UserTokenPolicyCollection UserIdentityTokens
		{
			get { return m_userIdentityTokens; }

			set
			{
				m_userIdentityTokens = value;

				if (value == null)
				{
					m_userIdentityTokens = new UserTokenPolicyCollection();
				}
			}
		}

		/// <summary>
		/// The TransportProfileUri.
		/// </summary>
		[DataMember(Name = "TransportProfileUri", IsRequired = false, Order = 7)]
		public string TransportProfileUri
		{
			get { return m_transportProfileUri; }
			set { m_transportProfileUri = value; }
		}

		/// <summary>
		/// The SecurityLevel.
		/// </summary>
		[DataMember(Name = "SecurityLevel", IsRequired = false, Order = 8)]
		public byte SecurityLevel
		{
			get { return m_securityLevel; }
			set { m_securityLevel = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for EndpointDescription.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.EndpointDescription; } }

		/// <summary>
		/// The BinaryEncodingId for EndpointDescription.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.EndpointDescription_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for EndpointDescription.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.EndpointDescription_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("EndpointUrl", EndpointUrl);
			encoder.WriteEncodeable("Server", Server, typeof(ApplicationDescription));
			encoder.WriteByteString("ServerCertificate", ServerCertificate);
			encoder.WriteEnumerated("SecurityMode", SecurityMode);
			encoder.WriteString("SecurityPolicyUri", SecurityPolicyUri);
			encoder.WriteEncodeableArray("UserIdentityTokens", UserIdentityTokens.ToArray(), typeof(UserTokenPolicy));
			encoder.WriteString("TransportProfileUri", TransportProfileUri);
			encoder.WriteByte("SecurityLevel", SecurityLevel);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			EndpointUrl = decoder.ReadString("EndpointUrl");
			Server = (ApplicationDescription)decoder.ReadEncodeable("Server", typeof(ApplicationDescription));
			ServerCertificate = decoder.ReadByteString("ServerCertificate");
			SecurityMode = (MessageSecurityMode)decoder.ReadEnumerated("SecurityMode", typeof(MessageSecurityMode));
			SecurityPolicyUri = decoder.ReadString("SecurityPolicyUri");
			UserIdentityTokens = (UserTokenPolicyCollection)(UserTokenPolicy[])decoder.ReadEncodeableArray("UserIdentityTokens", typeof(UserTokenPolicy));
			TransportProfileUri = decoder.ReadString("TransportProfileUri");
			SecurityLevel = decoder.ReadByte("SecurityLevel");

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

			EndpointDescription value = encodeable as EndpointDescription;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_endpointUrl, value.m_endpointUrl)) return false;
			if (!TypeUtils.IsEqual(m_server, value.m_server)) return false;
			if (!TypeUtils.IsEqual(m_serverCertificate, value.m_serverCertificate)) return false;
			if (!TypeUtils.IsEqual(m_securityMode, value.m_securityMode)) return false;
			if (!TypeUtils.IsEqual(m_securityPolicyUri, value.m_securityPolicyUri)) return false;
			if (!TypeUtils.IsEqual(m_userIdentityTokens, value.m_userIdentityTokens)) return false;
			if (!TypeUtils.IsEqual(m_transportProfileUri, value.m_transportProfileUri)) return false;
			if (!TypeUtils.IsEqual(m_securityLevel, value.m_securityLevel)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			EndpointDescription clone = (EndpointDescription)this.MemberwiseClone();

			clone.m_endpointUrl = (string)TypeUtils.Clone(m_endpointUrl);
			clone.m_server = (ApplicationDescription)TypeUtils.Clone(m_server);
			clone.m_serverCertificate = (byte[])TypeUtils.Clone(m_serverCertificate);
			clone.m_securityMode = (MessageSecurityMode)TypeUtils.Clone(m_securityMode);
			clone.m_securityPolicyUri = (string)TypeUtils.Clone(m_securityPolicyUri);
			clone.m_userIdentityTokens = (UserTokenPolicyCollection)TypeUtils.Clone(m_userIdentityTokens);
			clone.m_transportProfileUri = (string)TypeUtils.Clone(m_transportProfileUri);
			clone.m_securityLevel = (byte)TypeUtils.Clone(m_securityLevel);

			return clone;
		}
		#endregion

		#region Application Data
		/// <summary>
		/// Data that the application attaches to the object; it is neither encoded nor compared.
		/// </summary>
		public object UserData { get; set; }
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns the user token policy of the endpoint with the specified id, or null if the endpoint has none.
		/// </summary>
		public UserTokenPolicy FindUserTokenPolicy(string policyId)
		{
			foreach (UserTokenPolicy policy in m_userIdentityTokens)
			{
				if (policy != null && policy.PolicyId == policyId)
				{
					return policy;
				}
			}

			return null;
		}
		#endregion

		#region Overridden Methods
		/// <summary>
		/// Returns the URL of the endpoint with its security mode and the name of its security policy.
		/// </summary>
		public override string ToString()
		{
			string policy = m_securityPolicyUri ?? String.Empty;
			return String.Format("{0} [{1}:{2}]", m_endpointUrl, m_securityMode, policy.Substring(policy.LastIndexOf('#') + 1));
		}
		#endregion

		#region Private Fields
		private string m_endpointUrl;
		private ApplicationDescription m_server;
		private byte[] m_serverCertificate;
		private MessageSecurityMode m_securityMode;
		private string m_securityPolicyUri;
		private UserTokenPolicyCollection m_userIdentityTokens;
		private string m_transportProfileUri;
		private byte m_securityLevel;
		#endregion
	}
	#endregion
}
