/*
 * Holds the five settings of a user token policy and moves them through the encoder and decoder in
 * one fixed order inside a pushed namespace. The constructor and the deserialization hook both
 * call the parameterless Initialize, so every instance starts with null strings and a token type
 * of 0. IsEqual compares the five fields one by one and stops at the first mismatch. Clone takes a
 * memberwise copy and then replaces each field with the result of TypeUtils.Clone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region UserTokenPolicy Class
	/// <summary>
	/// The UserTokenPolicy structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class UserTokenPolicy : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public UserTokenPolicy()
		{
			// Sharing Initialize with the deserialization hook keeps both ways of creating an
			// instance on the same defaults.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer creates objects without running constructors, so this hook is
			// what resets the fields before the data members are filled in.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_policyId = null;
			// Casting 0 gives the enum member whose value is 0, which is Anonymous in the
			// UserTokenType enumeration.
			m_tokenType = (UserTokenType)0;
			m_issuedTokenType = null;
			m_issuerEndpointUrl = null;
			m_securityPolicyUri = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The PolicyId.
		/// </summary>
		[DataMember(Name = "PolicyId", IsRequired = false, Order = 1)]
		public string PolicyId
		{
			get { return m_policyId; }
			set { m_policyId = value; }
		}

		/// <summary>
		/// The TokenType.
		/// </summary>
		[DataMember(Name = "TokenType", IsRequired = false, Order = 2)]
		public UserTokenType TokenType
		{
			get { return m_tokenType; }
			set { m_tokenType = value; }
		}

		/// <summary>
		/// The IssuedTokenType.
		/// </summary>
		[DataMember(Name = "IssuedTokenType", IsRequired = false, Order = 3)]
		public string IssuedTokenType
		{
			get { return m_issuedTokenType; }
			set { m_issuedTokenType = value; }
		}

		/// <summary>
		/// The IssuerEndpointUrl.
		/// </summary>
		[DataMember(Name = "IssuerEndpointUrl", IsRequired = false, Order = 4)]
		public string IssuerEndpointUrl
		{
			get { return m_issuerEndpointUrl; }
			set { m_issuerEndpointUrl = value; }
		}

		/// <summary>
		/// The SecurityPolicyUri.
		/// </summary>
		[DataMember(Name = "SecurityPolicyUri", IsRequired = false, Order = 5)]
		public string SecurityPolicyUri
		{
			get { return m_securityPolicyUri; }
			set { m_securityPolicyUri = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for UserTokenPolicy.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.UserTokenPolicy; } }

		/// <summary>
		/// The BinaryEncodingId for UserTokenPolicy.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.UserTokenPolicy_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for UserTokenPolicy.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.UserTokenPolicy_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Every push needs the PopNamespace at the end of this method, or later writes by the
			// caller would stay in this namespace.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Decode must read the fields in the same order they are written here, and the
			// DataMember Order values 1 to 5 follow that order too. Reordering only one side would
			// assign values to the wrong fields.
			encoder.WriteString("PolicyId", PolicyId);
			encoder.WriteEnumerated("TokenType", TokenType);
			encoder.WriteString("IssuedTokenType", IssuedTokenType);
			encoder.WriteString("IssuerEndpointUrl", IssuerEndpointUrl);
			encoder.WriteString("SecurityPolicyUri", SecurityPolicyUri);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			PolicyId = decoder.ReadString("PolicyId");
			// The decoder is given the enum type and returns a value that is then cast back to
			// UserTokenType.
			TokenType = (UserTokenType)decoder.ReadEnumerated("TokenType", typeof(UserTokenType));
			IssuedTokenType = decoder.ReadString("IssuedTokenType");
			IssuerEndpointUrl = decoder.ReadString("IssuerEndpointUrl");
			SecurityPolicyUri = decoder.ReadString("SecurityPolicyUri");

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

			// The as cast yields null for a null argument or an unrelated type, so IsEqual returns
			// false in those cases instead of throwing. An instance of a subclass passes the cast.
			UserTokenPolicy value = encodeable as UserTokenPolicy;

			if (value == null)
			{
				return false;
			}

			// Only these five fields are compared, and any subclass fields are not checked here.
			if (!TypeUtils.IsEqual(m_policyId, value.m_policyId)) return false;
			if (!TypeUtils.IsEqual(m_tokenType, value.m_tokenType)) return false;
			if (!TypeUtils.IsEqual(m_issuedTokenType, value.m_issuedTokenType)) return false;
			if (!TypeUtils.IsEqual(m_issuerEndpointUrl, value.m_issuerEndpointUrl)) return false;
			if (!TypeUtils.IsEqual(m_securityPolicyUri, value.m_securityPolicyUri)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone copies every field, including fields added by subclasses. The lines
			// below then overwrite the five known fields with their TypeUtils.Clone results.
			UserTokenPolicy clone = (UserTokenPolicy)this.MemberwiseClone();

			clone.m_policyId = (string)TypeUtils.Clone(m_policyId);
			clone.m_tokenType = (UserTokenType)TypeUtils.Clone(m_tokenType);
			clone.m_issuedTokenType = (string)TypeUtils.Clone(m_issuedTokenType);
			clone.m_issuerEndpointUrl = (string)TypeUtils.Clone(m_issuerEndpointUrl);
			clone.m_securityPolicyUri = (string)TypeUtils.Clone(m_securityPolicyUri);

			return clone;
		}
		#endregion

		#region Private Fields
		/// <summary>
		/// The properties pass values straight through with no checks, so null strings are allowed
		/// and are the defaults.
		/// </summary>
		private string m_policyId;
		private UserTokenType m_tokenType;
		private string m_issuedTokenType;
		private string m_issuerEndpointUrl;
		private string m_securityPolicyUri;
		#endregion
	}
	#endregion
}
