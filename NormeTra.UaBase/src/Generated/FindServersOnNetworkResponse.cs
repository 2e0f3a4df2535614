using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region FindServersOnNetworkResponse Class
	/// <summary>
	/// The FindServersOnNetworkResponse structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class FindServersOnNetworkResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public FindServersOnNetworkResponse()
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
			m_responseHeader = new ResponseHeader();
			m_lastCounterResetTime = DateTime.MinValue;
			m_servers = new ServerOnNetworkCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ResponseHeader.
		/// </summary>
		[DataMember(Name = "ResponseHeader", IsRequired = false, Order = 1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader; }
			set { m_responseHeader = value; }
		}

		/// <summary>
		/// The LastCounterResetTime.
		/// </summary>
		[DataMember(Name = "LastCounterResetTime", IsRequired = false, Order = 2)]
		public DateTime LastCounterResetTime
		{
			get { return m_lastCounterResetTime; }
			set { m_lastCounterResetTime = value; }
		}

		/// <summary>
		/// The Servers.
		/// </summary>
		[DataMember(Name = "Servers", IsRequired = false, Order = 3)]
		public ServerOnNetworkCollection Servers
		{
			get { return m_servers; }

			set
			{
				m_servers = value;

				if (value == null)
				{
					m_servers = new ServerOnNetworkCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for FindServersOnNetworkResponse.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.FindServersOnNetworkResponse; } }

		/// <summary>
		/// The BinaryEncodingId for FindServersOnNetworkResponse.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.FindServersOnNetworkResponse_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for FindServersOnNetworkResponse.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.FindServersOnNetworkResponse_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteDateTime("LastCounterResetTime", LastCounterResetTime);
			encoder.WriteEncodeableArray("Servers", Servers.ToArray(), typeof(ServerOnNetwork));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
			LastCounterResetTime = decoder.ReadDateTime("LastCounterResetTime");
			Servers = (ServerOnNetworkCollection)(ServerOnNetwork[])decoder.ReadEncodeableArray("Servers", typeof(ServerOnNetwork));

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

			FindServersOnNetworkResponse value = encodeable as FindServersOnNetworkResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_lastCounterResetTime, value.m_lastCounterResetTime)) return false;
			if (!TypeUtils.IsEqual(m_servers, value.m_servers)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			FindServersOnNetworkResponse clone = (FindServersOnNetworkResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
			clone.m_lastCounterResetTime = (DateTime)TypeUtils.Clone(m_lastCounterResetTime);
			clone.m_servers = (ServerOnNetworkCollection)TypeUtils.Clone(m_servers);

			return clone;
		}
		#endregion

		#region Private Fields
		private ResponseHeader m_responseHeader;
		private DateTime m_lastCounterResetTime;
		private ServerOnNetworkCollection m_servers;
		#endregion
	}
	#endregion
}
