using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region IssuedIdentityToken Class
	/// <summary>
	/// The IssuedIdentityToken structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class IssuedIdentityToken : UserIdentityToken
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public IssuedIdentityToken()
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
			m_tokenData = null;
			m_encryptionAlgorithm = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The TokenData.
		/// </summary>
		[DataMember(Name = "TokenData", IsRequired = false, Order = 1)]
		public byte[] TokenData
		{
			get { return m_tokenData; }
			set { m_tokenData = value; }
		}

		/// <summary>
		/// The EncryptionAlgorithm.
		/// </summary>
		[DataMember(Name = "EncryptionAlgorithm", IsRequired = false, Order = 2)]
		public string EncryptionAlgorithm
		{
			get { return m_encryptionAlgorithm; }
			set { m_encryptionAlgorithm = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for IssuedIdentityToken.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.IssuedIdentityToken; } }

		/// <summary>
		/// The BinaryEncodingId for IssuedIdentityToken.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.IssuedIdentityToken_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for IssuedIdentityToken.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.IssuedIdentityToken_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteByteString("TokenData", TokenData);
			encoder.WriteString("EncryptionAlgorithm", EncryptionAlgorithm);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			TokenData = decoder.ReadByteString("TokenData");
			EncryptionAlgorithm = decoder.ReadString("EncryptionAlgorithm");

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

			IssuedIdentityToken value = encodeable as IssuedIdentityToken;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_tokenData, value.m_tokenData)) return false;
			if (!TypeUtils.IsEqual(m_encryptionAlgorithm, value.m_encryptionAlgorithm)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			IssuedIdentityToken clone = (IssuedIdentityToken)base.Clone();

			clone.m_tokenData = (byte[])TypeUtils.Clone(m_tokenData);
			clone.m_encryptionAlgorithm = (string)TypeUtils.Clone(m_encryptionAlgorithm);

			return clone;
		}
		#endregion

		#region Security Members
		/// <summary>
		/// The token data in plain form; it is not encoded.
		/// </summary>
		public byte[] DecryptedTokenData { get; set; }

		/// <summary>
		/// Encrypts DecryptedTokenData into TokenData with the receiver's certificate and nonce.
		/// </summary>
		public override void Encrypt(ISecurityProvider provider, ICertificate certificate, byte[] receiverNonce, string securityPolicyUri)
		{
			string algorithm;
			TokenData = UserNameIdentityToken.EncryptSecret(provider, certificate, receiverNonce, securityPolicyUri, DecryptedTokenData, out algorithm);
			EncryptionAlgorithm = algorithm;
		}

		/// <summary>
		/// Decrypts TokenData into DecryptedTokenData with the receiver's certificate and nonce.
		/// </summary>
		public override void Decrypt(ISecurityProvider provider, ICertificate certificate, byte[] receiverNonce, string securityPolicyUri)
		{
			DecryptedTokenData = UserNameIdentityToken.DecryptSecret(provider, certificate, receiverNonce, securityPolicyUri, TokenData, EncryptionAlgorithm);
		}
		#endregion

		#region Private Fields
		private byte[] m_tokenData;
		private string m_encryptionAlgorithm;
		#endregion
	}
	#endregion
}
