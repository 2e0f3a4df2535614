using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaGds
{
	using NormeTra.UaBase;

	#region ApplicationRecordDataType Class
	/// <summary>
	/// A record of an application that a GDS holds in its directory.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/GDS/Types.xsd")]
	public class ApplicationRecordDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ApplicationRecordDataType()
		{
			// The constructor and the deserialization callback share one Initialize, so both paths
			// start from the same defaults: the three collections are empty, the references are
			// null and ApplicationType is zero.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer does not run constructors. Without this callback the
			// collection fields would stay null for any member missing from the payload.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// ApplicationId, ApplicationUri and ProductUri may be null. Only the three collections
			// are kept non-null.
			m_applicationId = null;
			m_applicationUri = null;
			m_applicationType = (ApplicationType)0;
			m_applicationNames = new LocalizedTextCollection();
			m_productUri = null;
			m_discoveryUrls = new StringCollection();
			m_serverCapabilities = new StringCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ApplicationId.
		/// </summary>
		[DataMember(Name = "ApplicationId", IsRequired = false, Order = 1)]
		public NodeId ApplicationId
		{
			get { return m_applicationId; }
			set { m_applicationId = value; }
		}

		/// <summary>
		/// The ApplicationUri.
		/// </summary>
		[DataMember(Name = "ApplicationUri", IsRequired = false, Order = 2)]
		public string ApplicationUri
		{
			get { return m_applicationUri; }
			set { m_applicationUri = value; }
		}

		/// <summary>
		/// The ApplicationType.
		/// </summary>
		[DataMember(Name = "ApplicationType", IsRequired = false, Order = 3)]
		public ApplicationType ApplicationType
		{
			get { return m_applicationType; }
			set { m_applicationType = value; }
		}

		/// <summary>
		/// The ApplicationNames.
		/// </summary>
		[DataMember(Name = "ApplicationNames", IsRequired = false, Order = 4)]
		public LocalizedTextCollection ApplicationNames
		{
			get { return m_applicationNames; }

			// Assigning null stores a fresh empty collection instead, so this getter never returns
			// null.
			set
			{
				m_applicationNames = value;

				if (value == null)
				{
					m_applicationNames = new LocalizedTextCollection();
				}
			}
		}

		/// <summary>
		/// The ProductUri.
		/// </summary>
		[DataMember(Name = "ProductUri", IsRequired = false, Order = 5)]
		public string ProductUri
		{
			get { return m_productUri; }
			set { m_productUri = value; }
		}

		/// <summary>
		/// The DiscoveryUrls.
		/// </summary>
		[DataMember(Name = "DiscoveryUrls", IsRequired = false, Order = 6)]
		public StringCollection DiscoveryUrls
		{
			get { return m_discoveryUrls; }

			set
			{
				m_discoveryUrls = value;

				if (value == null)
				{
					m_discoveryUrls = new StringCollection();
				}
			}
		}

		/// <summary>
		/// The ServerCapabilities.
		/// </summary>
		[DataMember(Name = "ServerCapabilities", IsRequired = false, Order = 7)]
		public StringCollection ServerCapabilities
		{
			get { return m_serverCapabilities; }

			set
			{
				m_serverCapabilities = value;

				if (value == null)
				{
					m_serverCapabilities = new StringCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ApplicationRecordDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ApplicationRecordDataType; } }

		/// <summary>
		/// The BinaryEncodingId for ApplicationRecordDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ApplicationRecordDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ApplicationRecordDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ApplicationRecordDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Decode reads the fields in this same order. Binary decoding is positional, so
			// reordering either method alone breaks round-tripping.
			encoder.PushNamespace("http://opcfoundation.org/UA/GDS/Types.xsd");

			encoder.WriteNodeId("ApplicationId", ApplicationId);
			encoder.WriteString("ApplicationUri", ApplicationUri);
			encoder.WriteEnumerated("ApplicationType", ApplicationType);
			encoder.WriteLocalizedTextArray("ApplicationNames", ApplicationNames);
			encoder.WriteString("ProductUri", ProductUri);
			encoder.WriteStringArray("DiscoveryUrls", DiscoveryUrls);
			encoder.WriteStringArray("ServerCapabilities", ServerCapabilities);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/GDS/Types.xsd");

			// Values go through the property setters, so a null array read here ends up as an
			// empty collection rather than null.
			ApplicationId = decoder.ReadNodeId("ApplicationId");
			ApplicationUri = decoder.ReadString("ApplicationUri");
			ApplicationType = (ApplicationType)decoder.ReadEnumerated("ApplicationType", typeof(ApplicationType));
			ApplicationNames = decoder.ReadLocalizedTextArray("ApplicationNames");
			ProductUri = decoder.ReadString("ProductUri");
			DiscoveryUrls = decoder.ReadStringArray("DiscoveryUrls");
			ServerCapabilities = decoder.ReadStringArray("ServerCapabilities");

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

			// A null argument or an object of another type gives null here, and the method returns
			// false. An instance of a derived type still passes this check.
			ApplicationRecordDataType value = encodeable as ApplicationRecordDataType;

			if (value == null)
			{
				return false;
			}

			// Every field is compared in turn. A field added to the class must also be added here,
			// in Encode, Decode and Clone.
			if (!TypeUtils.IsEqual(m_applicationId, value.m_applicationId)) return false;
			if (!TypeUtils.IsEqual(m_applicationUri, value.m_applicationUri)) return false;
			if (!TypeUtils.IsEqual(m_applicationType, value.m_applicationType)) return false;
			if (!TypeUtils.IsEqual(m_applicationNames, value.m_applicationNames)) return false;
			if (!TypeUtils.IsEqual(m_productUri, value.m_productUri)) return false;
			if (!TypeUtils.IsEqual(m_discoveryUrls, value.m_discoveryUrls)) return false;
			if (!TypeUtils.IsEqual(m_serverCapabilities, value.m_serverCapabilities)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone first copies every field by reference. Each field is then reassigned
			// from TypeUtils.Clone, so a field left out below would still hold the source's
			// reference.
			ApplicationRecordDataType clone = (ApplicationRecordDataType)this.MemberwiseClone();

			clone.m_applicationId = (NodeId)TypeUtils.Clone(m_applicationId);
			clone.m_applicationUri = (string)TypeUtils.Clone(m_applicationUri);
			clone.m_applicationType = (ApplicationType)TypeUtils.Clone(m_applicationType);
			clone.m_applicationNames = (LocalizedTextCollection)TypeUtils.Clone(m_applicationNames);
			clone.m_productUri = (string)TypeUtils.Clone(m_productUri);
			clone.m_discoveryUrls = (StringCollection)TypeUtils.Clone(m_discoveryUrls);
			clone.m_serverCapabilities = (StringCollection)TypeUtils.Clone(m_serverCapabilities);

			return clone;
		}
		#endregion

		#region Private Fields
		private NodeId m_applicationId;
		private string m_applicationUri;
		private ApplicationType m_applicationType;
		private LocalizedTextCollection m_applicationNames;
		private string m_productUri;
		private StringCollection m_discoveryUrls;
		private StringCollection m_serverCapabilities;
		#endregion
	}
	#endregion
}
