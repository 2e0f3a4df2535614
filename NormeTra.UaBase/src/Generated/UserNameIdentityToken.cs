using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region UserNameIdentityToken Class
	/// <summary>
	/// The UserNameIdentityToken structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class UserNameIdentityToken : UserIdentityToken
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UserNameIdentityToken()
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
			m_userName = null;
			m_password = null;
			m_encryptionAlgorithm = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The UserName.
		/// </summary>
		[DataMember(Name = "UserName", IsRequired = false, Order = 1)]
		public string UserName
		{
			get { return m_userName; }
			set { m_userName = value; }
		}

		/// <summary>
		/// The Password.
		/// </summary>
		[DataMember(Name = "Password", IsRequired = false, Order = 2)]
		public byte[] Password
		{
			get { return m_password; }
			set { m_password = value; }
		}

		/// <summary>
		/// The EncryptionAlgorithm.
		/// </summary>
		[DataMember(Name = "EncryptionAlgorithm", IsRequired = false, Order = 3)]
		public string EncryptionAlgorithm
		{
			get { return m_encryptionAlgorithm; }
			set { m_encryptionAlgorithm = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for UserNameIdentityToken.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.UserNameIdentityToken; } }

		/// <summary>
		/// The BinaryEncodingId for UserNameIdentityToken.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.UserNameIdentityToken_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for UserNameIdentityToken.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.UserNameIdentityToken_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("UserName", UserName);
			encoder.WriteByteString("Password", Password);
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

			UserName = decoder.ReadString("UserName");
			Password = decoder.ReadByteString("Password");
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

			UserNameIdentityToken value = encodeable as UserNameIdentityToken;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_userName, value.m_userName)) return false;
			if (!TypeUtils.IsEqual(m_password, value.m_password)) return false;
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
			UserNameIdentityToken clone = (UserNameIdentityToken)base.Clone();

			clone.m_userName = (string)TypeUtils.Clone(m_userName);
			clone.m_password = (byte[])TypeUtils.Clone(m_password);
			clone.m_encryptionAlgorithm = (string)TypeUtils.Clone(m_encryptionAlgorithm);

			return clone;
		}
		#endregion

		#region Security Members
		/// <summary>
		/// The password in plain text; it is not encoded.
		/// </summary>
		public string DecryptedPassword { get; set; }

		/// <summary>
		/// Encrypts DecryptedPassword into Password with the receiver's certificate and nonce.
		/// </summary>
		public override void Encrypt(ISecurityProvider provider, ICertificate certificate, byte[] receiverNonce, string securityPolicyUri)
		{
			byte[] password = (DecryptedPassword != null) ? System.Text.Encoding.UTF8.GetBytes(DecryptedPassword) : new byte[0];
			string algorithm;
			Password = EncryptSecret(provider, certificate, receiverNonce, securityPolicyUri, password, out algorithm);
			EncryptionAlgorithm = algorithm;
		}

		/// <summary>
		/// Decrypts Password into DecryptedPassword with the receiver's certificate and nonce.
		/// </summary>
		public override void Decrypt(ISecurityProvider provider, ICertificate certificate, byte[] receiverNonce, string securityPolicyUri)
		{
			byte[] password = DecryptSecret(provider, certificate, receiverNonce, securityPolicyUri, Password, EncryptionAlgorithm);
			DecryptedPassword = (password != null) ? System.Text.Encoding.UTF8.GetString(password) : null;
		}

		/// <summary>
		/// Encrypts the secret with the public key of the receiver's certificate: the secret is preceded by its
		/// length and followed by the receiver's nonce. Under the policy None the secret stays plain.
		/// </summary>
		internal static byte[] EncryptSecret(ISecurityProvider provider, ICertificate certificate, byte[] receiverNonce, string securityPolicyUri, byte[] secret, out string algorithm)
		{
			algorithm = null;

			if (secret == null)
			{
				secret = new byte[0];
			}

			if (provider == null || certificate == null || String.IsNullOrEmpty(securityPolicyUri) || securityPolicyUri == SecurityPolicies.None)
			{
				return secret;
			}

			using (ICryptoProvider cryptoProvider = provider.CreateCryptoProvider(new CryptoProviderSettings() { SecurityProfileUri = securityPolicyUri }))
			{
				if (cryptoProvider == null || String.IsNullOrEmpty(cryptoProvider.AsymmetricEnryptionAlgorithmUri))
				{
					return secret;
				}

				byte[] nonce = receiverNonce ?? new byte[0];
				byte[] plainText = new byte[4 + secret.Length + nonce.Length];
				byte[] length = BitConverter.GetBytes((uint)(secret.Length + nonce.Length));

				if (!BitConverter.IsLittleEndian)
				{
					Array.Reverse(length);
				}

				Array.Copy(length, 0, plainText, 0, 4);
				Array.Copy(secret, 0, plainText, 4, secret.Length);
				Array.Copy(nonce, 0, plainText, 4 + secret.Length, nonce.Length);

				byte[] cipherText = new byte[cryptoProvider.GetAsymmetricEncryptedDataSize(certificate, plainText.Length)];
				cryptoProvider.AsymmetricEncrypt(certificate, new ArraySegment<byte>(plainText), new ArraySegment<byte>(cipherText));

				algorithm = cryptoProvider.AsymmetricEnryptionAlgorithmUri;
				return cipherText;
			}
		}

		/// <summary>
		/// Decrypts a secret that EncryptSecret made, with the private key of the receiver's certificate, and checks
		/// the length and the receiver's nonce in it. A secret sent without an algorithm is returned as it is.
		/// </summary>
		internal static byte[] DecryptSecret(ISecurityProvider provider, ICertificate certificate, byte[] receiverNonce, string securityPolicyUri, byte[] data, string algorithm)
		{
			if (data == null)
			{
				return null;
			}

			if (String.IsNullOrEmpty(algorithm))
			{
				return data;
			}

			using (ICryptoProvider cryptoProvider = provider.CreateCryptoProvider(new CryptoProviderSettings() { SecurityProfileUri = securityPolicyUri }))
			{
				if (cryptoProvider == null || algorithm != cryptoProvider.AsymmetricEnryptionAlgorithmUri)
				{
					throw new StatusException(StatusCodes.BadIdentityTokenInvalid, "The encryption algorithm {0} does not match the security policy {1}.", algorithm, securityPolicyUri);
				}

				byte[] plainText = new byte[cryptoProvider.GetAsymmetricPlainTextDataSize(certificate, data.Length)];
				cryptoProvider.AsymmetricDecrypt(certificate, new ArraySegment<byte>(data), new ArraySegment<byte>(plainText));

				if (plainText.Length < 4)
				{
					throw new StatusException(StatusCodes.BadIdentityTokenInvalid, "The encrypted secret is too short.");
				}

				byte[] length = new byte[4];
				Array.Copy(plainText, 0, length, 0, 4);

				if (!BitConverter.IsLittleEndian)
				{
					Array.Reverse(length);
				}

				uint secretAndNonceLength = BitConverter.ToUInt32(length, 0);
				byte[] nonce = receiverNonce ?? new byte[0];

				if (secretAndNonceLength < nonce.Length || secretAndNonceLength > plainText.Length - 4)
				{
					throw new StatusException(StatusCodes.BadIdentityTokenInvalid, "The length of the encrypted secret is not valid.");
				}

				int secretLength = (int)secretAndNonceLength - nonce.Length;

				for (int ii = 0; ii < nonce.Length; ii++)
				{
					if (plainText[4 + secretLength + ii] != nonce[ii])
					{
						throw new StatusException(StatusCodes.BadIdentityTokenInvalid, "The encrypted secret does not end with the server nonce.");
					}
				}

				byte[] secret = new byte[secretLength];
				Array.Copy(plainText, 4, secret, 0, secretLength);
				return secret;
			}
		}
		#endregion

		#region Private Fields
		private string m_userName;
		private byte[] m_password;
		private string m_encryptionAlgorithm;
		#endregion
	}
	#endregion
}
