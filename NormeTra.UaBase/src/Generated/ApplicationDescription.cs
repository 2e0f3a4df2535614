using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ApplicationDescription Class
	/// <summary>
	/// The ApplicationDescription structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ApplicationDescription : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ApplicationDescription()
		{
			// Defaults live in Initialize so the constructor and the deserialization hook start
			// from the same values.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContract deserialization does not run the constructor, so this hook sets the
			// defaults first. Without it, DiscoveryUrls would stay null when the input lacks that
			// member.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_applicationUri = null;
			m_productUri = null;
			m_applicationName = null;
			// The cast to zero gives the enum's zero value, whichever member that is.
			m_applicationType = (ApplicationType)0;
			m_gatewayServerUri = null;
			m_discoveryProfileUri = null;
			// DiscoveryUrls starts as an empty collection rather than null, so callers can add to
			// it at once.
			m_discoveryUrls = new StringCollection();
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
		/// The ProductUri.
		/// </summary>
		[DataMember(Name = "ProductUri", IsRequired = false, Order = 2)]
		public string ProductUri
		{
			get { return m_productUri; }
			set { m_productUri = value; }
		}

		/// <summary>
		/// The ApplicationName.
		/// </summary>
		[DataMember(Name = "ApplicationName", IsRequired = false, Order = 3)]
		public LocalizedText ApplicationName
		{
			get { return m_applicationName; }
			set { m_applicationName = value; }
		}

		/// <summary>
		/// The ApplicationType.
		/// </summary>
		[DataMember(Name = "ApplicationType", IsRequired = false, Order = 4)]
		public ApplicationType ApplicationType
		{
			get { return m_applicationType; }
			set { m_applicationType = value; }
		}

		/// <summary>
		/// The GatewayServerUri.
		/// </summary>
		[DataMember(Name = "GatewayServerUri", IsRequired = false, Order = 5)]
		public string GatewayServerUri
		{
			get { return m_gatewayServerUri; }
			set { m_gatewayServerUri = value; }
		}

		/// <summary>
		/// The DiscoveryProfileUri.
		/// </summary>
		[DataMember(Name = "DiscoveryProfileUri", IsRequired = false, Order = 6)]
		public string DiscoveryProfileUri
		{
			get { return m_discoveryProfileUri; }
			set { m_discoveryProfileUri = value; }
		}

		/// <summary>
		/// The DiscoveryUrls.
		/// </summary>
		[DataMember(Name = "DiscoveryUrls", IsRequired = false, Order = 7)]
		public StringCollection DiscoveryUrls
		{
			get { return m_discoveryUrls; }

			set
			{
				// A null assignment is swapped for an empty collection, so the property never
				// returns null.
				m_discoveryUrls = value;

				if (value == null)
				{
					m_discoveryUrls = new StringCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ApplicationDescription.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ApplicationDescription; } }

		/// <summary>
		/// The BinaryEncodingId for ApplicationDescription.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ApplicationDescription_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ApplicationDescription.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ApplicationDescription_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Fields must be written in the same order that Decode reads them. Reordering either
			// side breaks round-tripping between the two.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("ApplicationUri", ApplicationUri);
			encoder.WriteString("ProductUri", ProductUri);
			encoder.WriteLocalizedText("ApplicationName", ApplicationName);
			encoder.WriteEnumerated("ApplicationType", ApplicationType);
			encoder.WriteString("GatewayServerUri", GatewayServerUri);
			encoder.WriteString("DiscoveryProfileUri", DiscoveryProfileUri);
			encoder.WriteStringArray("DiscoveryUrls", DiscoveryUrls);

			// This pairs with the PushNamespace above and restores the caller's namespace.
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Reads follow the write order in Encode exactly.
			ApplicationUri = decoder.ReadString("ApplicationUri");
			ProductUri = decoder.ReadString("ProductUri");
			ApplicationName = decoder.ReadLocalizedText("ApplicationName");
			ApplicationType = (ApplicationType)decoder.ReadEnumerated("ApplicationType", typeof(ApplicationType));
			GatewayServerUri = decoder.ReadString("GatewayServerUri");
			DiscoveryProfileUri = decoder.ReadString("DiscoveryProfileUri");
			// This goes through the property setter, so a null result from the decoder ends up as
			// an empty collection.
			DiscoveryUrls = decoder.ReadStringArray("DiscoveryUrls");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// The same instance is equal without any field comparison.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// A null argument or one of another type gives null here and compares unequal. An
			// instance of a derived type passes and is compared on these fields only.
			ApplicationDescription value = encodeable as ApplicationDescription;

			if (value == null)
			{
				return false;
			}

			// Fields are compared in declaration order, and the first mismatch returns false.
			if (!TypeUtils.IsEqual(m_applicationUri, value.m_applicationUri)) return false;
			if (!TypeUtils.IsEqual(m_productUri, value.m_productUri)) return false;
			if (!TypeUtils.IsEqual(m_applicationName, value.m_applicationName)) return false;
			if (!TypeUtils.IsEqual(m_applicationType, value.m_applicationType)) return false;
			if (!TypeUtils.IsEqual(m_gatewayServerUri, value.m_gatewayServerUri)) return false;
			if (!TypeUtils.IsEqual(m_discoveryProfileUri, value.m_discoveryProfileUri)) return false;
			if (!TypeUtils.IsEqual(m_discoveryUrls, value.m_discoveryUrls)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone keeps the runtime type, so a derived instance clones as its own
			// type. Each field is then reassigned from TypeUtils.Clone instead of keeping the
			// value copied here.
			ApplicationDescription clone = (ApplicationDescription)this.MemberwiseClone();

			clone.m_applicationUri = (string)TypeUtils.Clone(m_applicationUri);
			clone.m_productUri = (string)TypeUtils.Clone(m_productUri);
			clone.m_applicationName = (LocalizedText)TypeUtils.Clone(m_applicationName);
			clone.m_applicationType = (ApplicationType)TypeUtils.Clone(m_applicationType);
			clone.m_gatewayServerUri = (string)TypeUtils.Clone(m_gatewayServerUri);
			clone.m_discoveryProfileUri = (string)TypeUtils.Clone(m_discoveryProfileUri);
			clone.m_discoveryUrls = (StringCollection)TypeUtils.Clone(m_discoveryUrls);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_applicationUri;
		private string m_productUri;
		private LocalizedText m_applicationName;
		private ApplicationType m_applicationType;
		private string m_gatewayServerUri;
		private string m_discoveryProfileUri;
		private StringCollection m_discoveryUrls;
		#endregion
	}
	#endregion
}
