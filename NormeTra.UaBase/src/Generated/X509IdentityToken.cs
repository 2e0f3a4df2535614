using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region X509IdentityToken Class
	/// <summary>
	/// The X509IdentityToken structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class X509IdentityToken : UserIdentityToken
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public X509IdentityToken()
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
			m_certificateData = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The CertificateData.
		/// </summary>
		[DataMember(Name = "CertificateData", IsRequired = false, Order = 1)]
		public byte[] CertificateData
		{
			get { return m_certificateData; }
			set { m_certificateData = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for X509IdentityToken.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.X509IdentityToken; } }

		/// <summary>
		/// The BinaryEncodingId for X509IdentityToken.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.X509IdentityToken_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for X509IdentityToken.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.X509IdentityToken_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteByteString("CertificateData", CertificateData);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			CertificateData = decoder.ReadByteString("CertificateData");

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

			X509IdentityToken value = encodeable as X509IdentityToken;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_certificateData, value.m_certificateData)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			X509IdentityToken clone = (X509IdentityToken)base.Clone();

			clone.m_certificateData = (byte[])TypeUtils.Clone(m_certificateData);

			return clone;
		}
		#endregion

		#region Security Members
		/// <summary>
		/// The certificate of the user (the one CertificateData holds); it is not encoded.
		/// </summary>
		public ICertificate Certificate { get; set; }

		/// <summary>
		/// Signs the data with the private key of the user's certificate.
		/// </summary>
		public override SignatureData Sign(ISecurityProvider provider, byte[] dataToSign, string securityPolicyUri)
		{
			return SecurityUtils.Sign(provider, securityPolicyUri, Certificate, dataToSign);
		}

		/// <summary>
		/// Verifies a signature with the public key of the user's certificate.
		/// </summary>
		public override bool Verify(ISecurityProvider provider, byte[] dataToVerify, SignatureData signatureData, string securityPolicyUri)
		{
			return SecurityUtils.Verify(provider, securityPolicyUri, Certificate, dataToVerify, signatureData);
		}
		#endregion

		#region Private Fields
		private byte[] m_certificateData;
		#endregion
	}
	#endregion
}
