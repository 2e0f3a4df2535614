using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region RegisteredServer Class
	/// <summary>
	/// The RegisteredServer structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class RegisteredServer : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public RegisteredServer()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer does not run constructors, so this hook gives a deserialized
			// instance its empty collections.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// String fields start null, not empty. Any that are never set reach the encoder as
			// null.
			m_serverUri = null;
			m_productUri = null;
			m_serverNames = new LocalizedTextCollection();
			// The default is whatever ApplicationType member has the value 0, not a member chosen
			// by name.
			m_serverType = (ApplicationType)0;
			m_gatewayServerUri = null;
			m_discoveryUrls = new StringCollection();
			m_semaphoreFilePath = null;
			m_isOnline = false;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ServerUri.
		/// </summary>
		[DataMember(Name = "ServerUri", IsRequired = false, Order = 1)]
		public string ServerUri
		{
			get { return m_serverUri; }
			set { m_serverUri = value; }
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
		/// The ServerNames.
		/// </summary>
		[DataMember(Name = "ServerNames", IsRequired = false, Order = 3)]
		public LocalizedTextCollection ServerNames
		{
			get { return m_serverNames; }

			set
			{
				m_serverNames = value;

				// Decode assigns ReadLocalizedTextArray's result directly. This guard is what
				// turns a null result into an empty collection.
				if (value == null)
				{
					m_serverNames = new LocalizedTextCollection();
				}
			}
		}

		/// <summary>
		/// The ServerType.
		/// </summary>
		[DataMember(Name = "ServerType", IsRequired = false, Order = 4)]
		public ApplicationType ServerType
		{
			get { return m_serverType; }
			set { m_serverType = value; }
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
		/// The DiscoveryUrls.
		/// </summary>
		[DataMember(Name = "DiscoveryUrls", IsRequired = false, Order = 6)]
		public StringCollection DiscoveryUrls
		{
			get { return m_discoveryUrls; }

			set
			{
				m_discoveryUrls = value;

				// The same guard keeps DiscoveryUrls non-null for readers and for Decode's direct
				// assignment.
				if (value == null)
				{
					m_discoveryUrls = new StringCollection();
				}
			}
		}

		/// <summary>
		/// The SemaphoreFilePath.
		/// </summary>
		[DataMember(Name = "SemaphoreFilePath", IsRequired = false, Order = 7)]
		public string SemaphoreFilePath
		{
			get { return m_semaphoreFilePath; }
			set { m_semaphoreFilePath = value; }
		}

		/// <summary>
		/// The IsOnline.
		/// </summary>
		[DataMember(Name = "IsOnline", IsRequired = false, Order = 8)]
		public bool IsOnline
		{
			get { return m_isOnline; }
			set { m_isOnline = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for RegisteredServer.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.RegisteredServer; } }

		/// <summary>
		/// The BinaryEncodingId for RegisteredServer.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.RegisteredServer_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for RegisteredServer.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.RegisteredServer_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The write order must match Decode field for field. A binary stream carries values by
			// position.
			encoder.WriteString("ServerUri", ServerUri);
			encoder.WriteString("ProductUri", ProductUri);
			encoder.WriteLocalizedTextArray("ServerNames", ServerNames);
			// The enum is written with WriteEnumerated and read back with ReadEnumerated plus a
			// cast. Changing ServerType's type means changing both sides.
			encoder.WriteEnumerated("ServerType", ServerType);
			encoder.WriteString("GatewayServerUri", GatewayServerUri);
			encoder.WriteStringArray("DiscoveryUrls", DiscoveryUrls);
			encoder.WriteString("SemaphoreFilePath", SemaphoreFilePath);
			encoder.WriteBoolean("IsOnline", IsOnline);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ServerUri = decoder.ReadString("ServerUri");
			ProductUri = decoder.ReadString("ProductUri");
			ServerNames = decoder.ReadLocalizedTextArray("ServerNames");
			// ReadEnumerated is given the enum type, and its result must be cast back to
			// ApplicationType.
			ServerType = (ApplicationType)decoder.ReadEnumerated("ServerType", typeof(ApplicationType));
			GatewayServerUri = decoder.ReadString("GatewayServerUri");
			DiscoveryUrls = decoder.ReadStringArray("DiscoveryUrls");
			SemaphoreFilePath = decoder.ReadString("SemaphoreFilePath");
			IsOnline = decoder.ReadBoolean("IsOnline");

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

			// A null argument or an unrelated type compares unequal. A subclass passes and is
			// compared on these eight fields only.
			RegisteredServer value = encodeable as RegisteredServer;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_serverUri, value.m_serverUri)) return false;
			if (!TypeUtils.IsEqual(m_productUri, value.m_productUri)) return false;
			if (!TypeUtils.IsEqual(m_serverNames, value.m_serverNames)) return false;
			if (!TypeUtils.IsEqual(m_serverType, value.m_serverType)) return false;
			if (!TypeUtils.IsEqual(m_gatewayServerUri, value.m_gatewayServerUri)) return false;
			if (!TypeUtils.IsEqual(m_discoveryUrls, value.m_discoveryUrls)) return false;
			if (!TypeUtils.IsEqual(m_semaphoreFilePath, value.m_semaphoreFilePath)) return false;
			if (!TypeUtils.IsEqual(m_isOnline, value.m_isOnline)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone copies everything, then each field is replaced by its own clone. A
			// field added later must be cloned here as well, or the copy shares it with the
			// original.
			RegisteredServer clone = (RegisteredServer)this.MemberwiseClone();

			clone.m_serverUri = (string)TypeUtils.Clone(m_serverUri);
			clone.m_productUri = (string)TypeUtils.Clone(m_productUri);
			clone.m_serverNames = (LocalizedTextCollection)TypeUtils.Clone(m_serverNames);
			clone.m_serverType = (ApplicationType)TypeUtils.Clone(m_serverType);
			clone.m_gatewayServerUri = (string)TypeUtils.Clone(m_gatewayServerUri);
			clone.m_discoveryUrls = (StringCollection)TypeUtils.Clone(m_discoveryUrls);
			clone.m_semaphoreFilePath = (string)TypeUtils.Clone(m_semaphoreFilePath);
			clone.m_isOnline = (bool)TypeUtils.Clone(m_isOnline);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_serverUri;
		private string m_productUri;
		private LocalizedTextCollection m_serverNames;
		private ApplicationType m_serverType;
		private string m_gatewayServerUri;
		private StringCollection m_discoveryUrls;
		private string m_semaphoreFilePath;
		private bool m_isOnline;
		#endregion
	}
	#endregion
}
