using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region TrustListDataType Class
	/// <summary>
	/// The TrustListDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class TrustListDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TrustListDataType()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// The data contract serializer does not run constructors, so this gives every member a
			// value before any are read. A member missing from the stream keeps its default: zero,
			// or an empty list.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_specifiedLists = (uint)0;
			m_trustedCertificates = new ByteStringCollection();
			m_trustedCrls = new ByteStringCollection();
			m_issuerCertificates = new ByteStringCollection();
			m_issuerCrls = new ByteStringCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The SpecifiedLists.
		/// </summary>
		[DataMember(Name = "SpecifiedLists", IsRequired = false, Order = 1)]
		public uint SpecifiedLists
		{
			get { return m_specifiedLists; }
			set { m_specifiedLists = value; }
		}

		/// <summary>
		/// The TrustedCertificates.
		/// </summary>
		[DataMember(Name = "TrustedCertificates", IsRequired = false, Order = 2)]
		public ByteStringCollection TrustedCertificates
		{
			get { return m_trustedCertificates; }

			set
			{
				m_trustedCertificates = value;

				// A null value is stored as an empty collection. This applies to all four lists,
				// so none of them is ever null when Encode or IsEqual reads it.
				if (value == null)
				{
					m_trustedCertificates = new ByteStringCollection();
				}
			}
		}

		/// <summary>
		/// The TrustedCrls.
		/// </summary>
		[DataMember(Name = "TrustedCrls", IsRequired = false, Order = 3)]
		public ByteStringCollection TrustedCrls
		{
			get { return m_trustedCrls; }

			set
			{
				m_trustedCrls = value;

				if (value == null)
				{
					m_trustedCrls = new ByteStringCollection();
				}
			}
		}

		/// <summary>
		/// The IssuerCertificates.
		/// </summary>
		[DataMember(Name = "IssuerCertificates", IsRequired = false, Order = 4)]
		public ByteStringCollection IssuerCertificates
		{
			get { return m_issuerCertificates; }

			set
			{
				m_issuerCertificates = value;

				if (value == null)
				{
					m_issuerCertificates = new ByteStringCollection();
				}
			}
		}

		/// <summary>
		/// The IssuerCrls.
		/// </summary>
		[DataMember(Name = "IssuerCrls", IsRequired = false, Order = 5)]
		public ByteStringCollection IssuerCrls
		{
			get { return m_issuerCrls; }

			set
			{
				m_issuerCrls = value;

				if (value == null)
				{
					m_issuerCrls = new ByteStringCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for TrustListDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.TrustListDataType; } }

		/// <summary>
		/// The BinaryEncodingId for TrustListDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.TrustListDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for TrustListDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.TrustListDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Fields are written in the order Decode reads them and the DataMember Order lists
			// them. Changing one side without the other breaks round trips, and every push needs
			// its matching pop.
			encoder.WriteUInt32("SpecifiedLists", SpecifiedLists);
			encoder.WriteByteStringArray("TrustedCertificates", TrustedCertificates);
			encoder.WriteByteStringArray("TrustedCrls", TrustedCrls);
			encoder.WriteByteStringArray("IssuerCertificates", IssuerCertificates);
			encoder.WriteByteStringArray("IssuerCrls", IssuerCrls);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			SpecifiedLists = decoder.ReadUInt32("SpecifiedLists");
			// Assigning through the properties rather than the fields applies the setters' null
			// rule to whatever the decoder returns.
			TrustedCertificates = decoder.ReadByteStringArray("TrustedCertificates");
			TrustedCrls = decoder.ReadByteStringArray("TrustedCrls");
			IssuerCertificates = decoder.ReadByteStringArray("IssuerCertificates");
			IssuerCrls = decoder.ReadByteStringArray("IssuerCrls");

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

			TrustListDataType value = encodeable as TrustListDataType;

			// A null argument or an unrelated type ends here. A derived type passes the as cast
			// and is compared only on the fields below.
			if (value == null)
			{
				return false;
			}

			// Equality covers every field. A new field must also be added here, as well as in
			// Encode, Decode and Clone.
			if (!TypeUtils.IsEqual(m_specifiedLists, value.m_specifiedLists)) return false;
			if (!TypeUtils.IsEqual(m_trustedCertificates, value.m_trustedCertificates)) return false;
			if (!TypeUtils.IsEqual(m_trustedCrls, value.m_trustedCrls)) return false;
			if (!TypeUtils.IsEqual(m_issuerCertificates, value.m_issuerCertificates)) return false;
			if (!TypeUtils.IsEqual(m_issuerCrls, value.m_issuerCrls)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// SpecifiedLists is a value type, so MemberwiseClone already copies it. The
			// collections are only shared by reference, so each gets its own copy below to keep
			// the clone's byte string lists separate from the source's.
			TrustListDataType clone = (TrustListDataType)this.MemberwiseClone();

			clone.m_specifiedLists = (uint)TypeUtils.Clone(m_specifiedLists);
			clone.m_trustedCertificates = (ByteStringCollection)TypeUtils.Clone(m_trustedCertificates);
			clone.m_trustedCrls = (ByteStringCollection)TypeUtils.Clone(m_trustedCrls);
			clone.m_issuerCertificates = (ByteStringCollection)TypeUtils.Clone(m_issuerCertificates);
			clone.m_issuerCrls = (ByteStringCollection)TypeUtils.Clone(m_issuerCrls);

			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_specifiedLists;
		private ByteStringCollection m_trustedCertificates;
		private ByteStringCollection m_trustedCrls;
		private ByteStringCollection m_issuerCertificates;
		private ByteStringCollection m_issuerCrls;
		#endregion
	}
	#endregion
}
