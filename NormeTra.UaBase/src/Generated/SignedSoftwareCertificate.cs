using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SignedSoftwareCertificate Class
	/// <summary>
	/// The SignedSoftwareCertificate structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class SignedSoftwareCertificate : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SignedSoftwareCertificate()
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
			m_signature = null;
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

		/// <summary>
		/// The Signature.
		/// </summary>
		[DataMember(Name = "Signature", IsRequired = false, Order = 2)]
		public byte[] Signature
		{
			get { return m_signature; }
			set { m_signature = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for SignedSoftwareCertificate.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.SignedSoftwareCertificate; } }

		/// <summary>
		/// The BinaryEncodingId for SignedSoftwareCertificate.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.SignedSoftwareCertificate_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for SignedSoftwareCertificate.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.SignedSoftwareCertificate_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteByteString("CertificateData", CertificateData);
			encoder.WriteByteString("Signature", Signature);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			CertificateData = decoder.ReadByteString("CertificateData");
			Signature = decoder.ReadByteString("Signature");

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

			SignedSoftwareCertificate value = encodeable as SignedSoftwareCertificate;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_certificateData, value.m_certificateData)) return false;
			if (!TypeUtils.IsEqual(m_signature, value.m_signature)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			SignedSoftwareCertificate clone = (SignedSoftwareCertificate)this.MemberwiseClone();

			clone.m_certificateData = (byte[])TypeUtils.Clone(m_certificateData);
			clone.m_signature = (byte[])TypeUtils.Clone(m_signature);

			return clone;
		}
		#endregion

		#region Private Fields
		private byte[] m_certificateData;
		private byte[] m_signature;
		#endregion
	}
	#endregion
}
