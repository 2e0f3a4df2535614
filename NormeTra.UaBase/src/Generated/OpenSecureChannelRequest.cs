using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region OpenSecureChannelRequest Class
	/// <summary>
	/// The OpenSecureChannelRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class OpenSecureChannelRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public OpenSecureChannelRequest()
		{
			// Defaults are set in one place for construction and deserialization.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer skips constructors, so without this the header would be null
			// after deserialization.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_requestHeader = new RequestHeader();
			m_clientProtocolVersion = (uint)0;
			// Both enums start at whichever member has the value zero.
			m_requestType = (SecurityTokenRequestType)0;
			m_securityMode = (MessageSecurityMode)0;
			// The nonce starts as null, not as an empty array. Nothing in this class replaces
			// null.
			m_clientNonce = null;
			m_requestedLifetime = (uint)0;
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
		/// The ClientProtocolVersion.
		/// </summary>
		[DataMember(Name = "ClientProtocolVersion", IsRequired = false, Order = 2)]
		public uint ClientProtocolVersion
		{
			get { return m_clientProtocolVersion; }
			set { m_clientProtocolVersion = value; }
		}

		/// <summary>
		/// The RequestType.
		/// </summary>
		[DataMember(Name = "RequestType", IsRequired = false, Order = 3)]
		public SecurityTokenRequestType RequestType
		{
			get { return m_requestType; }
			set { m_requestType = value; }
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
		/// The ClientNonce.
		/// </summary>
		[DataMember(Name = "ClientNonce", IsRequired = false, Order = 5)]
		public byte[] ClientNonce
		{
			get { return m_clientNonce; }
			// The caller's array is stored by reference without a copy, so later changes to that
			// array show up in this request.
			set { m_clientNonce = value; }
		}

		/// <summary>
		/// The RequestedLifetime.
		/// </summary>
		[DataMember(Name = "RequestedLifetime", IsRequired = false, Order = 6)]
		public uint RequestedLifetime
		{
			get { return m_requestedLifetime; }
			set { m_requestedLifetime = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for OpenSecureChannelRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.OpenSecureChannelRequest; } }

		/// <summary>
		/// The BinaryEncodingId for OpenSecureChannelRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.OpenSecureChannelRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for OpenSecureChannelRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.OpenSecureChannelRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// The write order must match Decode. In the OPC UA binary encoding, the fields after
			// the header take 4 + 4 + 4 + (4 + n) + 4 bytes, where n is the nonce length. A
			// 32-byte nonce gives 52 bytes.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32("ClientProtocolVersion", ClientProtocolVersion);
			encoder.WriteEnumerated("RequestType", RequestType);
			encoder.WriteEnumerated("SecurityMode", SecurityMode);
			// A ByteString carries its own length prefix ahead of the bytes.
			encoder.WriteByteString("ClientNonce", ClientNonce);
			encoder.WriteUInt32("RequestedLifetime", RequestedLifetime);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The header is read through a helper but written with WriteEncodeable. Both must
			// cover the same fields.
			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			ClientProtocolVersion = decoder.ReadUInt32("ClientProtocolVersion");
			RequestType = (SecurityTokenRequestType)decoder.ReadEnumerated("RequestType", typeof(SecurityTokenRequestType));
			SecurityMode = (MessageSecurityMode)decoder.ReadEnumerated("SecurityMode", typeof(MessageSecurityMode));
			ClientNonce = decoder.ReadByteString("ClientNonce");
			RequestedLifetime = decoder.ReadUInt32("RequestedLifetime");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// Comparing an object with itself returns true without checking fields.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// A null argument or a different type yields null and compares unequal.
			OpenSecureChannelRequest value = encodeable as OpenSecureChannelRequest;

			if (value == null)
			{
				return false;
			}

			// The first differing field returns false.
			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_clientProtocolVersion, value.m_clientProtocolVersion)) return false;
			if (!TypeUtils.IsEqual(m_requestType, value.m_requestType)) return false;
			if (!TypeUtils.IsEqual(m_securityMode, value.m_securityMode)) return false;
			if (!TypeUtils.IsEqual(m_clientNonce, value.m_clientNonce)) return false;
			if (!TypeUtils.IsEqual(m_requestedLifetime, value.m_requestedLifetime)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone alone would leave both objects sharing the header and the nonce
			// array. Both are replaced below.
			OpenSecureChannelRequest clone = (OpenSecureChannelRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_clientProtocolVersion = (uint)TypeUtils.Clone(m_clientProtocolVersion);
			clone.m_requestType = (SecurityTokenRequestType)TypeUtils.Clone(m_requestType);
			clone.m_securityMode = (MessageSecurityMode)TypeUtils.Clone(m_securityMode);
			clone.m_clientNonce = (byte[])TypeUtils.Clone(m_clientNonce);
			clone.m_requestedLifetime = (uint)TypeUtils.Clone(m_requestedLifetime);

			return clone;
		}
		#endregion

		#region Private Fields
		/// <summary>
		/// A new field must be added to Initialize, Encode, Decode, IsEqual and Clone together.
		/// </summary>
		private RequestHeader m_requestHeader;
		private uint m_clientProtocolVersion;
		private SecurityTokenRequestType m_requestType;
		private MessageSecurityMode m_securityMode;
		private byte[] m_clientNonce;
		private uint m_requestedLifetime;
		#endregion
	}
	#endregion
}
