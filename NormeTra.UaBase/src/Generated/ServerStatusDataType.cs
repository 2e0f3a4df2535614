using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ServerStatusDataType Class
	/// <summary>
	/// The ServerStatusDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ServerStatusDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ServerStatusDataType()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer does not run constructors, so this hook gives deserialized
			// instances the same defaults as new ones, including a non-null BuildInfo.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_startTime = DateTime.MinValue;
			m_currentTime = DateTime.MinValue;
			m_state = (ServerState)0;
			// BuildInfo starts as an instance while ShutdownReason starts null. The setters accept
			// null, so this holds only until a caller assigns.
			m_buildInfo = new BuildInfo();
			m_secondsTillShutdown = (uint)0;
			m_shutdownReason = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The StartTime.
		/// </summary>
		[DataMember(Name = "StartTime", IsRequired = false, Order = 1)]
		public DateTime StartTime
		{
			get { return m_startTime; }
			set { m_startTime = value; }
		}

		/// <summary>
		/// The CurrentTime.
		/// </summary>
		[DataMember(Name = "CurrentTime", IsRequired = false, Order = 2)]
		public DateTime CurrentTime
		{
			get { return m_currentTime; }
			set { m_currentTime = value; }
		}

		/// <summary>
		/// The State.
		/// </summary>
		[DataMember(Name = "State", IsRequired = false, Order = 3)]
		public ServerState State
		{
			get { return m_state; }
			set { m_state = value; }
		}

		/// <summary>
		/// The BuildInfo.
		/// </summary>
		[DataMember(Name = "BuildInfo", IsRequired = false, Order = 4)]
		public BuildInfo BuildInfo
		{
			get { return m_buildInfo; }
			set { m_buildInfo = value; }
		}

		/// <summary>
		/// The SecondsTillShutdown.
		/// </summary>
		[DataMember(Name = "SecondsTillShutdown", IsRequired = false, Order = 5)]
		public uint SecondsTillShutdown
		{
			get { return m_secondsTillShutdown; }
			set { m_secondsTillShutdown = value; }
		}

		/// <summary>
		/// The ShutdownReason.
		/// </summary>
		[DataMember(Name = "ShutdownReason", IsRequired = false, Order = 6)]
		public LocalizedText ShutdownReason
		{
			get { return m_shutdownReason; }
			set { m_shutdownReason = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ServerStatusDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ServerStatusDataType; } }

		/// <summary>
		/// The BinaryEncodingId for ServerStatusDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ServerStatusDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ServerStatusDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ServerStatusDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// The write order and names must match Decode and the DataMember Order values 1 to 6.
			// Binary streams are read by position, so reordering one side breaks round trips.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteDateTime("StartTime", StartTime);
			encoder.WriteDateTime("CurrentTime", CurrentTime);
			encoder.WriteEnumerated("State", State);
			encoder.WriteEncodeable("BuildInfo", BuildInfo, typeof(BuildInfo));
			encoder.WriteUInt32("SecondsTillShutdown", SecondsTillShutdown);
			encoder.WriteLocalizedText("ShutdownReason", ShutdownReason);

			// This pairs with the PushNamespace above so the encoder's namespace stack is balanced
			// for the enclosing structure.
			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			StartTime = decoder.ReadDateTime("StartTime");
			CurrentTime = decoder.ReadDateTime("CurrentTime");
			// The enum cast does not by itself restrict the value to defined ServerState members.
			State = (ServerState)decoder.ReadEnumerated("State", typeof(ServerState));
			BuildInfo = (BuildInfo)decoder.ReadEncodeable("BuildInfo", typeof(BuildInfo));
			SecondsTillShutdown = decoder.ReadUInt32("SecondsTillShutdown");
			ShutdownReason = decoder.ReadLocalizedText("ShutdownReason");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// Derived types pass the cast below and are compared on these six fields only. A null
			// argument fails the cast and the method returns false.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ServerStatusDataType value = encodeable as ServerStatusDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_startTime, value.m_startTime)) return false;
			if (!TypeUtils.IsEqual(m_currentTime, value.m_currentTime)) return false;
			if (!TypeUtils.IsEqual(m_state, value.m_state)) return false;
			if (!TypeUtils.IsEqual(m_buildInfo, value.m_buildInfo)) return false;
			if (!TypeUtils.IsEqual(m_secondsTillShutdown, value.m_secondsTillShutdown)) return false;
			if (!TypeUtils.IsEqual(m_shutdownReason, value.m_shutdownReason)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone keeps the runtime type and copies every field, then each field is
			// replaced by what TypeUtils.Clone returns. For DateTime, the enum and uint the
			// reassignment yields the same value.
			ServerStatusDataType clone = (ServerStatusDataType)this.MemberwiseClone();

			clone.m_startTime = (DateTime)TypeUtils.Clone(m_startTime);
			clone.m_currentTime = (DateTime)TypeUtils.Clone(m_currentTime);
			clone.m_state = (ServerState)TypeUtils.Clone(m_state);
			clone.m_buildInfo = (BuildInfo)TypeUtils.Clone(m_buildInfo);
			clone.m_secondsTillShutdown = (uint)TypeUtils.Clone(m_secondsTillShutdown);
			clone.m_shutdownReason = (LocalizedText)TypeUtils.Clone(m_shutdownReason);

			return clone;
		}
		#endregion

		#region Private Fields
		private DateTime m_startTime;
		private DateTime m_currentTime;
		private ServerState m_state;
		private BuildInfo m_buildInfo;
		private uint m_secondsTillShutdown;
		private LocalizedText m_shutdownReason;
		#endregion
	}
	#endregion
}
