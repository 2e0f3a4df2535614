using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PubSubKeyPushTargetDataType Class
	/// <summary>
	/// The PubSubKeyPushTargetDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class PubSubKeyPushTargetDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PubSubKeyPushTargetDataType()
		{
			// Every construction path ends in Initialize, so the collection fields start non-null
			// before any encode.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer does not run constructors. This hook restores the same
			// defaults before member values are applied.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_applicationUri = null;
			m_pushTargetFolder = new StringCollection();
			m_endpointUrl = null;
			m_securityPolicyUri = null;
			// UserTokenType starts as a new UserTokenPolicy. Its setter, unlike the collection
			// setters, keeps a null as null.
			m_userTokenType = new UserTokenPolicy();
			// RequestedKeyCount is a ushort written with WriteUInt16, so it can carry at most
			// 65535 requested keys.
			m_requestedKeyCount = (ushort)0;
			m_retryInterval = (double)0;
			m_pushTargetProperties = new KeyValuePairCollection();
			m_securityGroups = new StringCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ApplicationUri.
		/// </summary>
		[DataMember(Name = "ApplicationUri", IsRequired = false, Order = 1)]
		public string ApplicationUri
		{
			get { return m_applicationUri; }
			set { m_applicationUri = value; }
		}

		/// <summary>
		/// The PushTargetFolder.
		/// </summary>
		[DataMember(Name = "PushTargetFolder", IsRequired = false, Order = 2)]
		public StringCollection PushTargetFolder
		{
			get { return m_pushTargetFolder; }

			set
			{
				// A null assignment becomes an empty collection, so the getter and
				// WriteStringArray never see null from this property.
				m_pushTargetFolder = value;

				if (value == null)
				{
					m_pushTargetFolder = new StringCollection();
				}
			}
		}

		/// <summary>
		/// The EndpointUrl.
		/// </summary>
		[DataMember(Name = "EndpointUrl", IsRequired = false, Order = 3)]
		public string EndpointUrl
		{
			get { return m_endpointUrl; }
			set { m_endpointUrl = value; }
		}

		/// <summary>
		/// The SecurityPolicyUri.
		/// </summary>
		[DataMember(Name = "SecurityPolicyUri", IsRequired = false, Order = 4)]
		public string SecurityPolicyUri
		{
			get { return m_securityPolicyUri; }
			set { m_securityPolicyUri = value; }
		}

		/// <summary>
		/// The UserTokenType.
		/// </summary>
		[DataMember(Name = "UserTokenType", IsRequired = false, Order = 5)]
		public UserTokenPolicy UserTokenType
		{
			get { return m_userTokenType; }
			// There is no null replacement here. After a null assignment or decode, Encode passes
			// null to WriteEncodeable.
			set { m_userTokenType = value; }
		}

		/// <summary>
		/// The RequestedKeyCount.
		/// </summary>
		[DataMember(Name = "RequestedKeyCount", IsRequired = false, Order = 6)]
		public ushort RequestedKeyCount
		{
			get { return m_requestedKeyCount; }
			set { m_requestedKeyCount = value; }
		}

		/// <summary>
		/// The RetryInterval.
		/// </summary>
		[DataMember(Name = "RetryInterval", IsRequired = false, Order = 7)]
		public double RetryInterval
		{
			get { return m_retryInterval; }
			set { m_retryInterval = value; }
		}

		/// <summary>
		/// The PushTargetProperties.
		/// </summary>
		[DataMember(Name = "PushTargetProperties", IsRequired = false, Order = 8)]
		public KeyValuePairCollection PushTargetProperties
		{
			get { return m_pushTargetProperties; }

			set
			{
				m_pushTargetProperties = value;

				if (value == null)
				{
					m_pushTargetProperties = new KeyValuePairCollection();
				}
			}
		}

		/// <summary>
		/// The SecurityGroups.
		/// </summary>
		[DataMember(Name = "SecurityGroups", IsRequired = false, Order = 9)]
		public StringCollection SecurityGroups
		{
			get { return m_securityGroups; }

			set
			{
				m_securityGroups = value;

				if (value == null)
				{
					m_securityGroups = new StringCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for PubSubKeyPushTargetDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.PubSubKeyPushTargetDataType; } }

		/// <summary>
		/// The BinaryEncodingId for PubSubKeyPushTargetDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.PubSubKeyPushTargetDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for PubSubKeyPushTargetDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.PubSubKeyPushTargetDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// The namespace push and pop must stay paired. Fields go out in DataMember Order. The
			// binary form is positional, so Decode must read them in this same sequence.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("ApplicationUri", ApplicationUri);
			// String collections go straight to WriteStringArray. Only the KeyValuePair list needs
			// ToArray and an element type.
			encoder.WriteStringArray("PushTargetFolder", PushTargetFolder);
			encoder.WriteString("EndpointUrl", EndpointUrl);
			encoder.WriteString("SecurityPolicyUri", SecurityPolicyUri);
			// The type passed here must match the type Decode asks for, or the two sides disagree
			// on the body.
			encoder.WriteEncodeable("UserTokenType", UserTokenType, typeof(UserTokenPolicy));
			encoder.WriteUInt16("RequestedKeyCount", RequestedKeyCount);
			encoder.WriteDouble("RetryInterval", RetryInterval);
			encoder.WriteEncodeableArray("PushTargetProperties", PushTargetProperties.ToArray(), typeof(KeyValuePair));
			encoder.WriteStringArray("SecurityGroups", SecurityGroups);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ApplicationUri = decoder.ReadString("ApplicationUri");
			// The result goes through the setter, so a null array becomes an empty collection.
			PushTargetFolder = decoder.ReadStringArray("PushTargetFolder");
			EndpointUrl = decoder.ReadString("EndpointUrl");
			SecurityPolicyUri = decoder.ReadString("SecurityPolicyUri");
			// The decoded object is cast and stored as is. A null result is not replaced with a
			// default.
			UserTokenType = (UserTokenPolicy)decoder.ReadEncodeable("UserTokenType", typeof(UserTokenPolicy));
			RequestedKeyCount = decoder.ReadUInt16("RequestedKeyCount");
			RetryInterval = decoder.ReadDouble("RetryInterval");
			PushTargetProperties = (KeyValuePairCollection)(KeyValuePair[])decoder.ReadEncodeableArray("PushTargetProperties", typeof(KeyValuePair));
			SecurityGroups = decoder.ReadStringArray("SecurityGroups");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// The same reference is equal at once. A null or other type fails the as-cast and
			// returns false.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			PubSubKeyPushTargetDataType value = encodeable as PubSubKeyPushTargetDataType;

			if (value == null)
			{
				return false;
			}

			// Backing fields are compared in declaration order, and the first mismatch returns
			// false.
			if (!TypeUtils.IsEqual(m_applicationUri, value.m_applicationUri)) return false;
			if (!TypeUtils.IsEqual(m_pushTargetFolder, value.m_pushTargetFolder)) return false;
			if (!TypeUtils.IsEqual(m_endpointUrl, value.m_endpointUrl)) return false;
			if (!TypeUtils.IsEqual(m_securityPolicyUri, value.m_securityPolicyUri)) return false;
			if (!TypeUtils.IsEqual(m_userTokenType, value.m_userTokenType)) return false;
			if (!TypeUtils.IsEqual(m_requestedKeyCount, value.m_requestedKeyCount)) return false;
			if (!TypeUtils.IsEqual(m_retryInterval, value.m_retryInterval)) return false;
			if (!TypeUtils.IsEqual(m_pushTargetProperties, value.m_pushTargetProperties)) return false;
			if (!TypeUtils.IsEqual(m_securityGroups, value.m_securityGroups)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone shares reference fields with the original, so each one is reassigned
			// from TypeUtils.Clone. Direct field writes here skip the setters' null replacement.
			PubSubKeyPushTargetDataType clone = (PubSubKeyPushTargetDataType)this.MemberwiseClone();

			clone.m_applicationUri = (string)TypeUtils.Clone(m_applicationUri);
			clone.m_pushTargetFolder = (StringCollection)TypeUtils.Clone(m_pushTargetFolder);
			clone.m_endpointUrl = (string)TypeUtils.Clone(m_endpointUrl);
			clone.m_securityPolicyUri = (string)TypeUtils.Clone(m_securityPolicyUri);
			clone.m_userTokenType = (UserTokenPolicy)TypeUtils.Clone(m_userTokenType);
			clone.m_requestedKeyCount = (ushort)TypeUtils.Clone(m_requestedKeyCount);
			clone.m_retryInterval = (double)TypeUtils.Clone(m_retryInterval);
			clone.m_pushTargetProperties = (KeyValuePairCollection)TypeUtils.Clone(m_pushTargetProperties);
			clone.m_securityGroups = (StringCollection)TypeUtils.Clone(m_securityGroups);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_applicationUri;
		private StringCollection m_pushTargetFolder;
		private string m_endpointUrl;
		private string m_securityPolicyUri;
		private UserTokenPolicy m_userTokenType;
		private ushort m_requestedKeyCount;
		private double m_retryInterval;
		private KeyValuePairCollection m_pushTargetProperties;
		private StringCollection m_securityGroups;
		#endregion
	}
	#endregion
}
