using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region EndpointConfiguration Class
	/// <summary>
	/// The EndpointConfiguration structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class EndpointConfiguration : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EndpointConfiguration()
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
			m_operationTimeout = (int)0;
			m_useBinaryEncoding = false;
			m_maxStringLength = (int)0;
			m_maxByteStringLength = (int)0;
			m_maxArrayLength = (int)0;
			m_maxMessageSize = (int)0;
			m_maxBufferSize = (int)0;
			m_channelLifetime = (int)0;
			m_securityTokenLifetime = (int)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The OperationTimeout.
		/// </summary>
		[DataMember(Name = "OperationTimeout", IsRequired = false, Order = 1)]
		public int OperationTimeout
		{
			get { return m_operationTimeout; }
			set { m_operationTimeout = value; }
		}

		/// <summary>
		/// The UseBinaryEncoding.
		/// </summary>
		[DataMember(Name = "UseBinaryEncoding", IsRequired = false, Order = 2)]
		public bool UseBinaryEncoding
		{
			get { return m_useBinaryEncoding; }
			set { m_useBinaryEncoding = value; }
		}

		/// <summary>
		/// The MaxStringLength.
		/// </summary>
		[DataMember(Name = "MaxStringLength", IsRequired = false, Order = 3)]
		public int MaxStringLength
		{
			get { return m_maxStringLength; }
			set { m_maxStringLength = value; }
		}

		/// <summary>
		/// The MaxByteStringLength.
		/// </summary>
		[DataMember(Name = "MaxByteStringLength", IsRequired = false, Order = 4)]
		public int MaxByteStringLength
		{
			get { return m_maxByteStringLength; }
			set { m_maxByteStringLength = value; }
		}

		/// <summary>
		/// The MaxArrayLength.
		/// </summary>
		[DataMember(Name = "MaxArrayLength", IsRequired = false, Order = 5)]
		public int MaxArrayLength
		{
			get { return m_maxArrayLength; }
			set { m_maxArrayLength = value; }
		}

		/// <summary>
		/// The MaxMessageSize.
		/// </summary>
		[DataMember(Name = "MaxMessageSize", IsRequired = false, Order = 6)]
		public int MaxMessageSize
		{
			get { return m_maxMessageSize; }
			set { m_maxMessageSize = value; }
		}

		/// <summary>
		/// The MaxBufferSize.
		/// </summary>
		[DataMember(Name = "MaxBufferSize", IsRequired = false, Order = 7)]
		public int MaxBufferSize
		{
			get { return m_maxBufferSize; }
			set { m_maxBufferSize = value; }
		}

		/// <summary>
		/// The ChannelLifetime.
		/// </summary>
		[DataMember(Name = "ChannelLifetime", IsRequired = false, Order = 8)]
		public int ChannelLifetime
		{
			get { return m_channelLifetime; }
			set { m_channelLifetime = value; }
		}

		/// <summary>
		/// The SecurityTokenLifetime.
		/// </summary>
		[DataMember(Name = "SecurityTokenLifetime", IsRequired = false, Order = 9)]
		public int SecurityTokenLifetime
		{
			get { return m_securityTokenLifetime; }
			set { m_securityTokenLifetime = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for EndpointConfiguration.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.EndpointConfiguration; } }

		/// <summary>
		/// The BinaryEncodingId for EndpointConfiguration.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.EndpointConfiguration_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for EndpointConfiguration.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.EndpointConfiguration_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteInt32("OperationTimeout", OperationTimeout);
			encoder.WriteBoolean("UseBinaryEncoding", UseBinaryEncoding);
			encoder.WriteInt32("MaxStringLength", MaxStringLength);
			encoder.WriteInt32("MaxByteStringLength", MaxByteStringLength);
			encoder.WriteInt32("MaxArrayLength", MaxArrayLength);
			encoder.WriteInt32("MaxMessageSize", MaxMessageSize);
			encoder.WriteInt32("MaxBufferSize", MaxBufferSize);
			encoder.WriteInt32("ChannelLifetime", ChannelLifetime);
			encoder.WriteInt32("SecurityTokenLifetime", SecurityTokenLifetime);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			OperationTimeout = decoder.ReadInt32("OperationTimeout");
			UseBinaryEncoding = decoder.ReadBoolean("UseBinaryEncoding");
			MaxStringLength = decoder.ReadInt32("MaxStringLength");
			MaxByteStringLength = decoder.ReadInt32("MaxByteStringLength");
			MaxArrayLength = decoder.ReadInt32("MaxArrayLength");
			MaxMessageSize = decoder.ReadInt32("MaxMessageSize");
			MaxBufferSize = decoder.ReadInt32("MaxBufferSize");
			ChannelLifetime = decoder.ReadInt32("ChannelLifetime");
			SecurityTokenLifetime = decoder.ReadInt32("SecurityTokenLifetime");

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

			EndpointConfiguration value = encodeable as EndpointConfiguration;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_operationTimeout, value.m_operationTimeout)) return false;
			if (!TypeUtils.IsEqual(m_useBinaryEncoding, value.m_useBinaryEncoding)) return false;
			if (!TypeUtils.IsEqual(m_maxStringLength, value.m_maxStringLength)) return false;
			if (!TypeUtils.IsEqual(m_maxByteStringLength, value.m_maxByteStringLength)) return false;
			if (!TypeUtils.IsEqual(m_maxArrayLength, value.m_maxArrayLength)) return false;
			if (!TypeUtils.IsEqual(m_maxMessageSize, value.m_maxMessageSize)) return false;
			if (!TypeUtils.IsEqual(m_maxBufferSize, value.m_maxBufferSize)) return false;
			if (!TypeUtils.IsEqual(m_channelLifetime, value.m_channelLifetime)) return false;
			if (!TypeUtils.IsEqual(m_securityTokenLifetime, value.m_securityTokenLifetime)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			EndpointConfiguration clone = (EndpointConfiguration)this.MemberwiseClone();

			clone.m_operationTimeout = (int)TypeUtils.Clone(m_operationTimeout);
			clone.m_useBinaryEncoding = (bool)TypeUtils.Clone(m_useBinaryEncoding);
			clone.m_maxStringLength = (int)TypeUtils.Clone(m_maxStringLength);
			clone.m_maxByteStringLength = (int)TypeUtils.Clone(m_maxByteStringLength);
			clone.m_maxArrayLength = (int)TypeUtils.Clone(m_maxArrayLength);
			clone.m_maxMessageSize = (int)TypeUtils.Clone(m_maxMessageSize);
			clone.m_maxBufferSize = (int)TypeUtils.Clone(m_maxBufferSize);
			clone.m_channelLifetime = (int)TypeUtils.Clone(m_channelLifetime);
			clone.m_securityTokenLifetime = (int)TypeUtils.Clone(m_securityTokenLifetime);

			return clone;
		}
		#endregion

		#region Transport Settings
		/// <summary>
		/// Creates a copy of another configuration.
		/// </summary>
		public EndpointConfiguration(EndpointConfiguration template)
		{
			Initialize();

			if (template != null)
			{
				m_operationTimeout = template.m_operationTimeout;
				m_useBinaryEncoding = template.m_useBinaryEncoding;
				m_maxStringLength = template.m_maxStringLength;
				m_maxByteStringLength = template.m_maxByteStringLength;
				m_maxArrayLength = template.m_maxArrayLength;
				m_maxMessageSize = template.m_maxMessageSize;
				m_maxBufferSize = template.m_maxBufferSize;
				m_channelLifetime = template.m_channelLifetime;
				m_securityTokenLifetime = template.m_securityTokenLifetime;
				InactiveChannelLifetime = template.InactiveChannelLifetime;
				MaxChannelCount = template.MaxChannelCount;
				MaxChunkCount = template.MaxChunkCount;
			}
		}

		/// <summary>
		/// The time in milliseconds after which a channel that has no session is closed; it is not encoded.
		/// </summary>
		public int InactiveChannelLifetime { get; set; }

		/// <summary>
		/// The largest number of channels a listener accepts at once; it is not encoded.
		/// </summary>
		public int MaxChannelCount { get; set; }

		/// <summary>
		/// The largest number of chunks in one message; it is not encoded.
		/// </summary>
		public int MaxChunkCount { get; set; }

		/// <summary>
		/// Sets the defaults of the application's transport settings, with the binary encoding.
		/// </summary>
		public void SetDefaults()
		{
			m_useBinaryEncoding = true;
			Update(new NormeTra.UaSchema.TransportSettings());
		}

		/// <summary>
		/// Takes the limits and lifetimes of the application's transport settings.
		/// </summary>
		public void Update(NormeTra.UaSchema.TransportSettings settings)
		{
			if (settings == null)
			{
				return;
			}

			m_operationTimeout = (int)settings.OperationTimeout;
			m_maxStringLength = (int)settings.MaxStringLength;
			m_maxByteStringLength = (int)settings.MaxByteStringLength;
			m_maxArrayLength = (int)settings.MaxArrayLength;
			m_maxMessageSize = (int)settings.MaxMessageSize;
			m_maxBufferSize = (int)settings.MaxBufferSize;
			m_channelLifetime = (int)settings.ChannelLifetime;
			m_securityTokenLifetime = (int)settings.SecurityTokenLifetime;
			InactiveChannelLifetime = (int)settings.InactiveChannelLifetime;
			MaxChannelCount = (int)settings.MaxChannelCount;
			MaxChunkCount = (int)settings.MaxChunkCount;
		}
		#endregion

		#region Private Fields
		private int m_operationTimeout;
		private bool m_useBinaryEncoding;
		private int m_maxStringLength;
		private int m_maxByteStringLength;
		private int m_maxArrayLength;
		private int m_maxMessageSize;
		private int m_maxBufferSize;
		private int m_channelLifetime;
		private int m_securityTokenLifetime;
		#endregion
	}
	#endregion
}
