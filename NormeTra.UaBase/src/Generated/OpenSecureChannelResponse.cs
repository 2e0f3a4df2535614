/*
 * Holds the server's reply to an open-secure-channel request: a response header, the server
 * protocol version, a channel security token and a server nonce. Encode and Decode move these four
 * fields through an IEncoder or IDecoder in one fixed order inside the Types.xsd namespace.
 * IsEqual compares them field by field, and Clone copies the object and then replaces each field
 * with a TypeUtils.Clone copy. The constructor and the deserialization hook both call the same
 * Initialize, so the fields get the same defaults on either path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region OpenSecureChannelResponse Class
	/// <summary>
	/// The OpenSecureChannelResponse structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class OpenSecureChannelResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public OpenSecureChannelResponse()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContract deserialization does not run constructors, so this hook is the only
			// place defaults are set before the serializer fills the members.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// The header and token start as empty objects, not null, while the nonce starts as
			// null; unlike some generated collection setters, these setters do not replace a null
			// value.
			m_responseHeader = new ResponseHeader();
			m_serverProtocolVersion = (uint)0;
			m_securityToken = new ChannelSecurityToken();
			m_serverNonce = null;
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
		/// The ServerProtocolVersion.
		/// </summary>
		[DataMember(Name = "ServerProtocolVersion", IsRequired = false, Order = 2)]
		public uint ServerProtocolVersion
		{
			get { return m_serverProtocolVersion; }
			set { m_serverProtocolVersion = value; }
		}

		/// <summary>
		/// The SecurityToken.
		/// </summary>
		[DataMember(Name = "SecurityToken", IsRequired = false, Order = 3)]
		public ChannelSecurityToken SecurityToken
		{
			get { return m_securityToken; }
			set { m_securityToken = value; }
		}

		/// <summary>
		/// The ServerNonce.
		/// </summary>
		[DataMember(Name = "ServerNonce", IsRequired = false, Order = 4)]
		public byte[] ServerNonce
		{
			get { return m_serverNonce; }
			set { m_serverNonce = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for OpenSecureChannelResponse.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.OpenSecureChannelResponse; } }

		/// <summary>
		/// The BinaryEncodingId for OpenSecureChannelResponse.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.OpenSecureChannelResponse_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for OpenSecureChannelResponse.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.OpenSecureChannelResponse_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// The four writes must stay in the same order as the reads in Decode, because a
			// decoder reads the fields back in the order they were written.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteUInt32("ServerProtocolVersion", ServerProtocolVersion);
			encoder.WriteEncodeable("SecurityToken", SecurityToken, typeof(ChannelSecurityToken));
			encoder.WriteByteString("ServerNonce", ServerNonce);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The header comes from DecodeHelpers.DecodeResponseHeader and not from
			// ReadEncodeable, but it is still read first, matching its position in Encode.
			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
			ServerProtocolVersion = decoder.ReadUInt32("ServerProtocolVersion");
			// ReadEncodeable returns an IEncodeable, so the result is cast back to the requested
			// ChannelSecurityToken type.
			SecurityToken = (ChannelSecurityToken)decoder.ReadEncodeable("SecurityToken", typeof(ChannelSecurityToken));
			ServerNonce = decoder.ReadByteString("ServerNonce");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// Passing the same instance returns true without comparing any fields.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// The `as` cast gives null for a null argument or for any other type, and both cases
			// return false.
			OpenSecureChannelResponse value = encodeable as OpenSecureChannelResponse;

			if (value == null)
			{
				return false;
			}

			// The checks run in field order, and the first mismatch returns false.
			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_serverProtocolVersion, value.m_serverProtocolVersion)) return false;
			if (!TypeUtils.IsEqual(m_securityToken, value.m_securityToken)) return false;
			if (!TypeUtils.IsEqual(m_serverNonce, value.m_serverNonce)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone copies every field shallowly; the lines below then overwrite each
			// field with TypeUtils.Clone's result, so the two objects do not share those
			// references.
			OpenSecureChannelResponse clone = (OpenSecureChannelResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
			clone.m_serverProtocolVersion = (uint)TypeUtils.Clone(m_serverProtocolVersion);
			clone.m_securityToken = (ChannelSecurityToken)TypeUtils.Clone(m_securityToken);
			clone.m_serverNonce = (byte[])TypeUtils.Clone(m_serverNonce);

			return clone;
		}
		#endregion

		#region Private Fields
		private ResponseHeader m_responseHeader;
		private uint m_serverProtocolVersion;
		private ChannelSecurityToken m_securityToken;
		private byte[] m_serverNonce;
		#endregion
	}
	#endregion
}
