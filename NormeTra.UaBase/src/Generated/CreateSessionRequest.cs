using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region CreateSessionRequest Class
	/// <summary>
	/// The CreateSessionRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class CreateSessionRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CreateSessionRequest()
		{
			// The constructor and the OnDeserializing hook both call Initialize, so either
			// creation path has the same defaults.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContract deserialization does not call the constructor. This hook sets defaults
			// before members are read, and missing members keep them.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// The header and the client description start as new objects. The strings and byte
			// arrays start as null, and the timeout and message size start as 0.
			m_requestHeader = new RequestHeader();
			m_clientDescription = new ApplicationDescription();
			m_serverUri = null;
			m_endpointUrl = null;
			m_sessionName = null;
			m_clientNonce = null;
			m_clientCertificate = null;
			m_requestedSessionTimeout = (double)0;
			m_maxResponseMessageSize = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The RequestHeader.
		/// </summary>
		[DataMember(Name = "RequestHeader", IsRequired = false, Order = 1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader; }
			set { m_requestHeader = value; }
		}

		/// <summary>
		/// The ClientDescription.
		/// </summary>
		[DataMember(Name = "ClientDescription", IsRequired = false, Order = 2)]
		public ApplicationDescription ClientDescription
		{
			get { return m_clientDescription; }
			set { m_clientDescription = value; }
		}

		/// <summary>
		/// The ServerUri.
		/// </summary>
		[DataMember(Name = "ServerUri", IsRequired = false, Order = 3)]
		public string ServerUri
		{
			get { return m_serverUri; }
			set { m_serverUri = value; }
		}

		/// <summary>
		/// The EndpointUrl.
		/// </summary>
		[DataMember(Name = "EndpointUrl", IsRequired = false, Order = 4)]
		public string EndpointUrl
		{
			get { return m_endpointUrl; }
			set { m_endpointUrl = value; }
		}

		/// <summary>
		/// The SessionName.
		/// </summary>
		[DataMember(Name = "SessionName", IsRequired = false, Order = 5)]
		public string SessionName
		{
			get { return m_sessionName; }
			set { m_sessionName = value; }
		}

		/// <summary>
		/// The ClientNonce.
		/// </summary>
		[DataMember(Name = "ClientNonce", IsRequired = false, Order = 6)]
		public byte[] ClientNonce
		{
			get { return m_clientNonce; }
			// The setter keeps the caller's array reference. Later changes to that array show
			// through this property, and the same holds for ClientCertificate.
			set { m_clientNonce = value; }
		}

		/// <summary>
		/// The ClientCertificate.
		/// </summary>
		[DataMember(Name = "ClientCertificate", IsRequired = false, Order = 7)]
		public byte[] ClientCertificate
		{
			get { return m_clientCertificate; }
			set { m_clientCertificate = value; }
		}

		/// <summary>
		/// The RequestedSessionTimeout.
		/// </summary>
		[DataMember(Name = "RequestedSessionTimeout", IsRequired = false, Order = 8)]
		public double RequestedSessionTimeout
		{
			get { return m_requestedSessionTimeout; }
			// The timeout is stored as a double. It is written with WriteDouble and read back with
			// ReadDouble, so the type must stay the same on both sides.
			set { m_requestedSessionTimeout = value; }
		}

		/// <summary>
		/// The MaxResponseMessageSize.
		/// </summary>
		[DataMember(Name = "MaxResponseMessageSize", IsRequired = false, Order = 9)]
		public uint MaxResponseMessageSize
		{
			get { return m_maxResponseMessageSize; }
			set { m_maxResponseMessageSize = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for CreateSessionRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.CreateSessionRequest; } }

		/// <summary>
		/// The BinaryEncodingId for CreateSessionRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.CreateSessionRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for CreateSessionRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.CreateSessionRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// All nine fields are written under the Types.xsd namespace. PopNamespace restores the
			// caller's namespace, so the two calls must stay paired.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Write order follows DataMember Order 1 to 9 and the reads in Decode. Reordering only
			// one side breaks a round trip.
			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeable("ClientDescription", ClientDescription, typeof(ApplicationDescription));
			encoder.WriteString("ServerUri", ServerUri);
			encoder.WriteString("EndpointUrl", EndpointUrl);
			encoder.WriteString("SessionName", SessionName);
			// The nonce and the certificate are written as byte strings, and Decode reads them
			// back with ReadByteString.
			encoder.WriteByteString("ClientNonce", ClientNonce);
			encoder.WriteByteString("ClientCertificate", ClientCertificate);
			encoder.WriteDouble("RequestedSessionTimeout", RequestedSessionTimeout);
			encoder.WriteUInt32("MaxResponseMessageSize", MaxResponseMessageSize);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Reads mirror Encode in name and order. Byte arrays and strings, including null, are
			// stored unchanged through the setters.
			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			ClientDescription = (ApplicationDescription)decoder.ReadEncodeable("ClientDescription", typeof(ApplicationDescription));
			ServerUri = decoder.ReadString("ServerUri");
			EndpointUrl = decoder.ReadString("EndpointUrl");
			SessionName = decoder.ReadString("SessionName");
			ClientNonce = decoder.ReadByteString("ClientNonce");
			ClientCertificate = decoder.ReadByteString("ClientCertificate");
			RequestedSessionTimeout = decoder.ReadDouble("RequestedSessionTimeout");
			MaxResponseMessageSize = decoder.ReadUInt32("MaxResponseMessageSize");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// Identical references are equal at once. `as` gives null for a null argument or
			// another type, which returns false.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			CreateSessionRequest value = encodeable as CreateSessionRequest;

			if (value == null)
			{
				return false;
			}

			// Fields are compared in declaration order, and the first mismatch returns false. The
			// byte arrays are compared by TypeUtils.IsEqual, not by reference.
			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_clientDescription, value.m_clientDescription)) return false;
			if (!TypeUtils.IsEqual(m_serverUri, value.m_serverUri)) return false;
			if (!TypeUtils.IsEqual(m_endpointUrl, value.m_endpointUrl)) return false;
			if (!TypeUtils.IsEqual(m_sessionName, value.m_sessionName)) return false;
			if (!TypeUtils.IsEqual(m_clientNonce, value.m_clientNonce)) return false;
			if (!TypeUtils.IsEqual(m_clientCertificate, value.m_clientCertificate)) return false;
			if (!TypeUtils.IsEqual(m_requestedSessionTimeout, value.m_requestedSessionTimeout)) return false;
			if (!TypeUtils.IsEqual(m_maxResponseMessageSize, value.m_maxResponseMessageSize)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone copies every field shallowly, including the byte-array references.
			// Each field is then replaced with the TypeUtils.Clone result.
			CreateSessionRequest clone = (CreateSessionRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_clientDescription = (ApplicationDescription)TypeUtils.Clone(m_clientDescription);
			clone.m_serverUri = (string)TypeUtils.Clone(m_serverUri);
			clone.m_endpointUrl = (string)TypeUtils.Clone(m_endpointUrl);
			clone.m_sessionName = (string)TypeUtils.Clone(m_sessionName);
			clone.m_clientNonce = (byte[])TypeUtils.Clone(m_clientNonce);
			clone.m_clientCertificate = (byte[])TypeUtils.Clone(m_clientCertificate);
			clone.m_requestedSessionTimeout = (double)TypeUtils.Clone(m_requestedSessionTimeout);
			clone.m_maxResponseMessageSize = (uint)TypeUtils.Clone(m_maxResponseMessageSize);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private ApplicationDescription m_clientDescription;
		private string m_serverUri;
		private string m_endpointUrl;
		private string m_sessionName;
		private byte[] m_clientNonce;
		private byte[] m_clientCertificate;
		private double m_requestedSessionTimeout;
		private uint m_maxResponseMessageSize;
		#endregion
	}
	#endregion
}
