using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SessionlessInvokeResponseType Class
	/// <summary>
	/// The SessionlessInvokeResponseType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class SessionlessInvokeResponseType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SessionlessInvokeResponseType()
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
			m_namespaceUris = new StringCollection();
			m_serverUris = new StringCollection();
			m_serviceId = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The NamespaceUris.
		/// </summary>
		[DataMember(Name = "NamespaceUris", IsRequired = false, Order = 1)]
		public StringCollection NamespaceUris
		{
			get { return m_namespaceUris; }

			set
			{
				m_namespaceUris = value;

				if (value == null)
				{
					m_namespaceUris = new StringCollection();
				}
			}
		}

		/// <summary>
		/// The ServerUris.
		/// </summary>
		[DataMember(Name = "ServerUris", IsRequired = false, Order = 2)]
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
		/// The ServiceId.
		/// </summary>
		[DataMember(Name = "ServiceId", IsRequired = false, Order = 3)]
		public uint ServiceId
		{
			get { return m_serviceId; }
			set { m_serviceId = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for SessionlessInvokeResponseType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.SessionlessInvokeResponseType; } }

		/// <summary>
		/// The BinaryEncodingId for SessionlessInvokeResponseType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.SessionlessInvokeResponseType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for SessionlessInvokeResponseType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.SessionlessInvokeResponseType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteStringArray("NamespaceUris", NamespaceUris);
			encoder.WriteStringArray("ServerUris", ServerUris);
			encoder.WriteUInt32("ServiceId", ServiceId);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			NamespaceUris = decoder.ReadStringArray("NamespaceUris");
			ServerUris = decoder.ReadStringArray("ServerUris");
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

			SessionlessInvokeResponseType value = encodeable as SessionlessInvokeResponseType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_namespaceUris, value.m_namespaceUris)) return false;
			if (!TypeUtils.IsEqual(m_serverUris, value.m_serverUris)) return false;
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
			SessionlessInvokeResponseType clone = (SessionlessInvokeResponseType)this.MemberwiseClone();

			clone.m_namespaceUris = (StringCollection)TypeUtils.Clone(m_namespaceUris);
			clone.m_serverUris = (StringCollection)TypeUtils.Clone(m_serverUris);
			clone.m_serviceId = (uint)TypeUtils.Clone(m_serviceId);

			return clone;
		}
		#endregion

		#region Private Fields
		private StringCollection m_namespaceUris;
		private StringCollection m_serverUris;
		private uint m_serviceId;
		#endregion
	}
	#endregion
}
