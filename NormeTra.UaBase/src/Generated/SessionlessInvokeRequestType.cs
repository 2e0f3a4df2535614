using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SessionlessInvokeRequestType Class
	/// <summary>
	/// The SessionlessInvokeRequestType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class SessionlessInvokeRequestType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SessionlessInvokeRequestType()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer skips the constructor, so the three collections are created
			// here. Without this, members missing from the stream would leave them null.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// UrisVersion and ServiceId default to zero, and the collections start empty, never
			// null.
			m_urisVersion = (uint)0;
			m_namespaceUris = new StringCollection();
			m_serverUris = new StringCollection();
			m_localeIds = new StringCollection();
			m_serviceId = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The UrisVersion.
		/// </summary>
		[DataMember(Name = "UrisVersion", IsRequired = false, Order = 1)]
		public uint UrisVersion
		{
			get { return m_urisVersion; }
			set { m_urisVersion = value; }
		}

		/// <summary>
		/// The NamespaceUris.
		/// </summary>
		[DataMember(Name = "NamespaceUris", IsRequired = false, Order = 2)]
		public StringCollection NamespaceUris
		{
			get { return m_namespaceUris; }

			set
			{
				m_namespaceUris = value;

				// Null becomes an empty collection, so NamespaceUris is never null for Encode,
				// IsEqual or callers.
				if (value == null)
				{
					m_namespaceUris = new StringCollection();
				}
			}
		}

		/// <summary>
		/// The ServerUris.
		/// </summary>
		[DataMember(Name = "ServerUris", IsRequired = false, Order = 3)]
		public StringCollection ServerUris
		{
			get { return m_serverUris; }

			set
			{
				m_serverUris = value;

				if (value == null)
				{
					m_serverUris = new StringCollection();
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

				if (value == null)
				{
					m_localeIds = new StringCollection();
				}
			}
		}

		/// <summary>
		/// The ServiceId.
		/// </summary>
		[DataMember(Name = "ServiceId", IsRequired = false, Order = 5)]
		public uint ServiceId
		{
			get { return m_serviceId; }
			set { m_serviceId = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for SessionlessInvokeRequestType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.SessionlessInvokeRequestType; } }

		/// <summary>
		/// The BinaryEncodingId for SessionlessInvokeRequestType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.SessionlessInvokeRequestType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for SessionlessInvokeRequestType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.SessionlessInvokeRequestType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Field order here must match Decode and the DataMember Order values, since the binary
			// encoding carries no field names. Keep Push and Pop paired.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("UrisVersion", UrisVersion);
			encoder.WriteStringArray("NamespaceUris", NamespaceUris);
			encoder.WriteStringArray("ServerUris", ServerUris);
			encoder.WriteStringArray("LocaleIds", LocaleIds);
			encoder.WriteUInt32("ServiceId", ServiceId);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Reads run in the same order as Encode writes. The collection setters turn a null
			// array into an empty one.
			UrisVersion = decoder.ReadUInt32("UrisVersion");
			NamespaceUris = decoder.ReadStringArray("NamespaceUris");
			ServerUris = decoder.ReadStringArray("ServerUris");
			LocaleIds = decoder.ReadStringArray("LocaleIds");
			ServiceId = decoder.ReadUInt32("ServiceId");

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

			// A null argument or another type gives null here and so compares unequal.
			SessionlessInvokeRequestType value = encodeable as SessionlessInvokeRequestType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_urisVersion, value.m_urisVersion)) return false;
			if (!TypeUtils.IsEqual(m_namespaceUris, value.m_namespaceUris)) return false;
			if (!TypeUtils.IsEqual(m_serverUris, value.m_serverUris)) return false;
			if (!TypeUtils.IsEqual(m_localeIds, value.m_localeIds)) return false;
			if (!TypeUtils.IsEqual(m_serviceId, value.m_serviceId)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone would share the three collections with this instance, so they are
			// reassigned from TypeUtils.Clone. The uint fields are already copied by value.
			SessionlessInvokeRequestType clone = (SessionlessInvokeRequestType)this.MemberwiseClone();

			clone.m_urisVersion = (uint)TypeUtils.Clone(m_urisVersion);
			clone.m_namespaceUris = (StringCollection)TypeUtils.Clone(m_namespaceUris);
			clone.m_serverUris = (StringCollection)TypeUtils.Clone(m_serverUris);
			clone.m_localeIds = (StringCollection)TypeUtils.Clone(m_localeIds);
			clone.m_serviceId = (uint)TypeUtils.Clone(m_serviceId);

			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_urisVersion;
		private StringCollection m_namespaceUris;
		private StringCollection m_serverUris;
		private StringCollection m_localeIds;
		private uint m_serviceId;
		#endregion
	}
	#endregion
}
