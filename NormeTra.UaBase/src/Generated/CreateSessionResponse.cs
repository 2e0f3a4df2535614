using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region CreateSessionResponse Class
	/// <summary>
	/// The CreateSessionResponse structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class CreateSessionResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CreateSessionResponse()
		{
			// Every new instance starts from the same defaults that deserialization applies, so
			// the header and both collections are never null on a fresh object.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContract deserialization does not run the constructor, so this hook fills in the
			// defaults first; a member missing from the payload (all are IsRequired = false) keeps
			// its default instead of staying null.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// The header, collections and signature start as empty objects, but the NodeIds and
			// byte strings start as null; Encode passes both kinds to the encoder as they are.
			m_responseHeader = new ResponseHeader();
			m_sessionId = null;
			m_authenticationToken = null;
			m_revisedSessionTimeout = (double)0;
			m_serverNonce = null;
			m_serverCertificate = null;
			// Encode calls ToArray on this collection with no null check, so it must not start as
			// null.
			m_serverEndpoints = new EndpointDescriptionCollection();
			m_serverSoftwareCertificates = new SignedSoftwareCertificateCollection();
			m_serverSignature = new SignatureData();
			m_maxRequestMessageSize = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ResponseHeader.
		/// </summary>
		[DataMember(Name = "ResponseHeader", IsRequired = false, Order = 1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader; }
			set { m_responseHeader = value; }
		}

		/// <summary>
		/// The SessionId.
		/// </summary>
		[DataMember(Name = "SessionId", IsRequired = false, Order = 2)]
		public NodeId SessionId
		{
			get { return m_sessionId; }
			set { m_sessionId = value; }
		}

		/// <summary>
		/// The AuthenticationToken.
		/// </summary>
		[DataMember(Name = "AuthenticationToken", IsRequired = false, Order = 3)]
		public NodeId AuthenticationToken
		{
			get { return m_authenticationToken; }
			set { m_authenticationToken = value; }
		}

		/// <summary>
		/// The RevisedSessionTimeout.
		/// </summary>
		[DataMember(Name = "RevisedSessionTimeout", IsRequired = false, Order = 4)]
		public double RevisedSessionTimeout
		{
			get { return m_revisedSessionTimeout; }
			set { m_revisedSessionTimeout = value; }
		}

		/// <summary>
		/// The ServerNonce.
		/// </summary>
		[DataMember(Name = "ServerNonce", IsRequired = false, Order = 5)]
		public byte[] ServerNonce
		{
			get { return m_serverNonce; }
			set { m_serverNonce = value; }
		}

		/// <summary>
		/// The ServerCertificate.
		/// </summary>
		[DataMember(Name = "ServerCertificate", IsRequired = false, Order = 6)]
		public byte[] ServerCertificate
		{
			get { return m_serverCertificate; }
			set { m_serverCertificate = value; }
		}

		/// <summary>
		/// The ServerEndpoints.
		/// </summary>
		[DataMember(Name = "ServerEndpoints", IsRequired = false, Order = 7)]
		public EndpointDescriptionCollection ServerEndpoints
		{
			get { return m_serverEndpoints; }

			set
			{
				// Null is replaced by an empty collection rather than stored, which keeps the rule
				// Encode relies on; a non-null argument is stored as that same instance.
				m_serverEndpoints = value;

				if (value == null)
				{
					m_serverEndpoints = new EndpointDescriptionCollection();
				}
			}
		}

		/// <summary>
		/// The ServerSoftwareCertificates.
		/// </summary>
		[DataMember(Name = "ServerSoftwareCertificates", IsRequired = false, Order = 8)]
		public SignedSoftwareCertificateCollection ServerSoftwareCertificates
		{
			get { return m_serverSoftwareCertificates; }

			set
			{
				m_serverSoftwareCertificates = value;

				if (value == null)
				{
					m_serverSoftwareCertificates = new SignedSoftwareCertificateCollection();
				}
			}
		}

		/// <summary>
		/// The ServerSignature.
		/// </summary>
		[DataMember(Name = "ServerSignature", IsRequired = false, Order = 9)]
		public SignatureData ServerSignature
		{
			get { return m_serverSignature; }
			set { m_serverSignature = value; }
		}

		/// <summary>
		/// The MaxRequestMessageSize.
		/// </summary>
		[DataMember(Name = "MaxRequestMessageSize", IsRequired = false, Order = 10)]
		public uint MaxRequestMessageSize
		{
			get { return m_maxRequestMessageSize; }
			set { m_maxRequestMessageSize = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for CreateSessionResponse.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.CreateSessionResponse; } }

		/// <summary>
		/// The BinaryEncodingId for CreateSessionResponse.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.CreateSessionResponse_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for CreateSessionResponse.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.CreateSessionResponse_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// The namespace pushed here is popped at the end. Encode and Decode handle the fields
			// in the same sequence as the DataMember Order values, and a positional encoding reads
			// fields back by position alone, so all three must change together.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteNodeId("SessionId", SessionId);
			encoder.WriteNodeId("AuthenticationToken", AuthenticationToken);
			encoder.WriteDouble("RevisedSessionTimeout", RevisedSessionTimeout);
			encoder.WriteByteString("ServerNonce", ServerNonce);
			encoder.WriteByteString("ServerCertificate", ServerCertificate);
			// ToArray never sees null here because Initialize and the property setter never leave
			// the collection null.
			encoder.WriteEncodeableArray("ServerEndpoints", ServerEndpoints.ToArray(), typeof(EndpointDescription));
			encoder.WriteEncodeableArray("ServerSoftwareCertificates", ServerSoftwareCertificates.ToArray(), typeof(SignedSoftwareCertificate));
			encoder.WriteEncodeable("ServerSignature", ServerSignature, typeof(SignatureData));
			encoder.WriteUInt32("MaxRequestMessageSize", MaxRequestMessageSize);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The header is read through DecodeHelpers rather than ReadEncodeable, as in the other
			// message types here.
			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
			SessionId = decoder.ReadNodeId("SessionId");
			AuthenticationToken = decoder.ReadNodeId("AuthenticationToken");
			RevisedSessionTimeout = decoder.ReadDouble("RevisedSessionTimeout");
			ServerNonce = decoder.ReadByteString("ServerNonce");
			ServerCertificate = decoder.ReadByteString("ServerCertificate");
			// The decoded array is converted to the collection type; if that yields null, the
			// setter stores an empty collection instead.
			ServerEndpoints = (EndpointDescriptionCollection)(EndpointDescription[])decoder.ReadEncodeableArray("ServerEndpoints", typeof(EndpointDescription));
			ServerSoftwareCertificates = (SignedSoftwareCertificateCollection)(SignedSoftwareCertificate[])decoder.ReadEncodeableArray("ServerSoftwareCertificates", typeof(SignedSoftwareCertificate));
			// Unlike the collections, ServerSignature has no null guard in its setter, so it holds
			// whatever the decoder returns.
			ServerSignature = (SignatureData)decoder.ReadEncodeable("ServerSignature", typeof(SignatureData));
			MaxRequestMessageSize = decoder.ReadUInt32("MaxRequestMessageSize");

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

			// A null argument and an object of another type both make this cast yield null, so the
			// method returns false. A subclass instance passes the cast, and then only the fields
			// declared here are compared.
			CreateSessionResponse value = encodeable as CreateSessionResponse;

			if (value == null)
			{
				return false;
			}

			// Comparison stops at the first field that differs; every field takes part, including
			// ones still at their Initialize defaults.
			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_sessionId, value.m_sessionId)) return false;
			if (!TypeUtils.IsEqual(m_authenticationToken, value.m_authenticationToken)) return false;
			if (!TypeUtils.IsEqual(m_revisedSessionTimeout, value.m_revisedSessionTimeout)) return false;
			if (!TypeUtils.IsEqual(m_serverNonce, value.m_serverNonce)) return false;
			if (!TypeUtils.IsEqual(m_serverCertificate, value.m_serverCertificate)) return false;
			if (!TypeUtils.IsEqual(m_serverEndpoints, value.m_serverEndpoints)) return false;
			if (!TypeUtils.IsEqual(m_serverSoftwareCertificates, value.m_serverSoftwareCertificates)) return false;
			if (!TypeUtils.IsEqual(m_serverSignature, value.m_serverSignature)) return false;
			if (!TypeUtils.IsEqual(m_maxRequestMessageSize, value.m_maxRequestMessageSize)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone keeps the runtime type and copies the value fields; each reference
			// field is then replaced with what TypeUtils.Clone returns for the original.
			CreateSessionResponse clone = (CreateSessionResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
			clone.m_sessionId = (NodeId)TypeUtils.Clone(m_sessionId);
			clone.m_authenticationToken = (NodeId)TypeUtils.Clone(m_authenticationToken);
			// TypeUtils.Clone returns object, so value fields come back boxed, and the cast
			// unboxes them; the cast type must match the field type exactly, or it throws
			// InvalidCastException.
			clone.m_revisedSessionTimeout = (double)TypeUtils.Clone(m_revisedSessionTimeout);
			clone.m_serverNonce = (byte[])TypeUtils.Clone(m_serverNonce);
			clone.m_serverCertificate = (byte[])TypeUtils.Clone(m_serverCertificate);
			clone.m_serverEndpoints = (EndpointDescriptionCollection)TypeUtils.Clone(m_serverEndpoints);
			clone.m_serverSoftwareCertificates = (SignedSoftwareCertificateCollection)TypeUtils.Clone(m_serverSoftwareCertificates);
			clone.m_serverSignature = (SignatureData)TypeUtils.Clone(m_serverSignature);
			clone.m_maxRequestMessageSize = (uint)TypeUtils.Clone(m_maxRequestMessageSize);

			return clone;
		}
		#endregion

		#region Private Fields
		private ResponseHeader m_responseHeader;
		private NodeId m_sessionId;
		private NodeId m_authenticationToken;
		private double m_revisedSessionTimeout;
		private byte[] m_serverNonce;
		private byte[] m_serverCertificate;
		private EndpointDescriptionCollection m_serverEndpoints;
		private SignedSoftwareCertificateCollection m_serverSoftwareCertificates;
		private SignatureData m_serverSignature;
		private uint m_maxRequestMessageSize;
		#endregion
	}
	#endregion
}
