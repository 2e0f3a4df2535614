using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region RedundantServerDataType Class
	/// <summary>
	/// The RedundantServerDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class RedundantServerDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public RedundantServerDataType()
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
			m_serverId = null;
			m_serviceLevel = (byte)0;
			m_serverState = (ServerState)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ServerId.
		/// </summary>
		[DataMember(Name = "ServerId", IsRequired = false, Order = 1)]
		public string ServerId
		{
			get { return m_serverId; }
			set { m_serverId = value; }
		}

		/// <summary>
		/// The ServiceLevel.
		/// </summary>
		[DataMember(Name = "ServiceLevel", IsRequired = false, Order = 2)]
		public byte ServiceLevel
		{
			get { return m_serviceLevel; }
			set { m_serviceLevel = value; }
		}

		/// <summary>
		/// The ServerState.
		/// </summary>
		[DataMember(Name = "ServerState", IsRequired = false, Order = 3)]
		public ServerState ServerState
		{
			get { return m_serverState; }
			set { m_serverState = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for RedundantServerDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.RedundantServerDataType; } }

		/// <summary>
		/// The BinaryEncodingId for RedundantServerDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.RedundantServerDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for RedundantServerDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.RedundantServerDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteString("ServerId", ServerId);
			encoder.WriteByte("ServiceLevel", ServiceLevel);
			encoder.WriteEnumerated("ServerState", ServerState);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ServerId = decoder.ReadString("ServerId");
			ServiceLevel = decoder.ReadByte("ServiceLevel");
			ServerState = (ServerState)decoder.ReadEnumerated("ServerState", typeof(ServerState));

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

			RedundantServerDataType value = encodeable as RedundantServerDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_serverId, value.m_serverId)) return false;
			if (!TypeUtils.IsEqual(m_serviceLevel, value.m_serviceLevel)) return false;
			if (!TypeUtils.IsEqual(m_serverState, value.m_serverState)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			RedundantServerDataType clone = (RedundantServerDataType)this.MemberwiseClone();

			clone.m_serverId = (string)TypeUtils.Clone(m_serverId);
			clone.m_serviceLevel = (byte)TypeUtils.Clone(m_serviceLevel);
			clone.m_serverState = (ServerState)TypeUtils.Clone(m_serverState);

			return clone;
		}
		#endregion

		#region Private Fields
		private string m_serverId;
		private byte m_serviceLevel;
		private ServerState m_serverState;
		#endregion
	}
	#endregion
}
