using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ActivateSessionRequest Class
	/// <summary>
	/// The ActivateSessionRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ActivateSessionRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ActivateSessionRequest()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer does not run constructors, so this hook sets the defaults
			// before any member is read. A member missing from the stream keeps the value set
			// here.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// Every member except UserIdentityToken starts as a non-null object. The token starts
			// as null and its setter keeps null, so code that reads it has to allow for that.
			m_requestHeader = new RequestHeader();
			m_clientSignature = new SignatureData();
			m_clientSoftwareCertificates = new SignedSoftwareCertificateCollection();
			m_localeIds = new StringCollection();
			m_userIdentityToken = null;
			m_userTokenSignature = new SignatureData();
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
		/// The ClientSignature.
		/// </summary>
		[DataMember(Name = "ClientSignature", IsRequired = false, Order = 2)]
		public SignatureData ClientSignature
		{
			get { return m_clientSignature; }
			set { m_clientSignature = value; }
		}

		/// <summary>
		/// The ClientSoftwareCertificates.
		/// </summary>
		[DataMember(Name = "ClientSoftwareCertificates", IsRequired = false, Order = 3)]
		public SignedSoftwareCertificateCollection ClientSoftwareCertificates
		{
			get { return m_clientSoftwareCertificates; }

			set
			{
				m_clientSoftwareCertificates = value;

				// This setter never stores null; a null value becomes an empty collection. Encode
				// relies on this when it calls ToArray without a null check.
				if (value == null)
				{
					m_clientSoftwareCertificates = new SignedSoftwareCertificateCollection();
				}
			}
		}

		/// <summary>
		/// The LocaleIds.
		/// </summary>
		[DataMember(Name = "LocaleIds", IsRequired = false, Order = 4)]
		public StringCollection LocaleIds
		{
			get { return m_localeIds; }

			set
			{
				m_localeIds = value;

				// As with ClientSoftwareCertificates, null is replaced by an empty collection. A
				// decoder that returns null for the array leaves LocaleIds empty, with Count 0.
				if (value == null)
				{
					m_localeIds = new StringCollection();
				}
			}
		}

		/// <summary>
		/// The UserIdentityToken.
		/// </summary>
		[DataMember(Name = "UserIdentityToken", IsRequired = false, Order = 5)]
		public ExtensionObject UserIdentityToken
		{
			get { return m_userIdentityToken; }
			set { m_userIdentityToken = value; }
		}

		/// <summary>
		/// The UserTokenSignature.
		/// </summary>
		[DataMember(Name = "UserTokenSignature", IsRequired = false, Order = 6)]
		public SignatureData UserTokenSignature
		{
			get { return m_userTokenSignature; }
			set { m_userTokenSignature = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ActivateSessionRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ActivateSessionRequest; } }

		/// <summary>
		/// The BinaryEncodingId for ActivateSessionRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ActivateSessionRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ActivateSessionRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ActivateSessionRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// The field names and write order here must match Decode and the DataMember Order
			// values. Changing one side alone breaks the round trip. PushNamespace and
			// PopNamespace must stay paired.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteEncodeable("ClientSignature", ClientSignature, typeof(SignatureData));
			// ToArray is called directly because the setter keeps this collection non-null.
			// Dropping the null substitution in the setter would make this line throw.
			encoder.WriteEncodeableArray("ClientSoftwareCertificates", ClientSoftwareCertificates.ToArray(), typeof(SignedSoftwareCertificate));
			encoder.WriteStringArray("LocaleIds", LocaleIds);
			encoder.WriteExtensionObject("UserIdentityToken", UserIdentityToken);
			encoder.WriteEncodeable("UserTokenSignature", UserTokenSignature, typeof(SignatureData));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Decode assigns through the properties rather than the fields, so decoded values pass
			// through the null-to-empty rule of the collection setters.
			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			ClientSignature = (SignatureData)decoder.ReadEncodeable("ClientSignature", typeof(SignatureData));
			ClientSoftwareCertificates = (SignedSoftwareCertificateCollection)(SignedSoftwareCertificate[])decoder.ReadEncodeableArray("ClientSoftwareCertificates", typeof(SignedSoftwareCertificate));
			LocaleIds = decoder.ReadStringArray("LocaleIds");
			UserIdentityToken = decoder.ReadExtensionObject("UserIdentityToken");
			UserTokenSignature = (SignatureData)decoder.ReadEncodeable("UserTokenSignature", typeof(SignatureData));

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// If the reference is the same, the members are not compared. A null argument is not
			// the same reference and fails the cast below, so it returns false.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// The as cast also accepts an instance of a subclass. That instance is then compared
			// only on the members declared here.
			ActivateSessionRequest value = encodeable as ActivateSessionRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_clientSignature, value.m_clientSignature)) return false;
			if (!TypeUtils.IsEqual(m_clientSoftwareCertificates, value.m_clientSoftwareCertificates)) return false;
			if (!TypeUtils.IsEqual(m_localeIds, value.m_localeIds)) return false;
			if (!TypeUtils.IsEqual(m_userIdentityToken, value.m_userIdentityToken)) return false;
			if (!TypeUtils.IsEqual(m_userTokenSignature, value.m_userTokenSignature)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone copies every field shallowly. Each reference field is then replaced
			// below, so the clone does not keep the original's references. A field added later
			// needs its own line here or the two objects share it.
			ActivateSessionRequest clone = (ActivateSessionRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_clientSignature = (SignatureData)TypeUtils.Clone(m_clientSignature);
			clone.m_clientSoftwareCertificates = (SignedSoftwareCertificateCollection)TypeUtils.Clone(m_clientSoftwareCertificates);
			clone.m_localeIds = (StringCollection)TypeUtils.Clone(m_localeIds);
			clone.m_userIdentityToken = (ExtensionObject)TypeUtils.Clone(m_userIdentityToken);
			clone.m_userTokenSignature = (SignatureData)TypeUtils.Clone(m_userTokenSignature);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private SignatureData m_clientSignature;
		private SignedSoftwareCertificateCollection m_clientSoftwareCertificates;
		private StringCollection m_localeIds;
		private ExtensionObject m_userIdentityToken;
		private SignatureData m_userTokenSignature;
		#endregion
	}
	#endregion
}
