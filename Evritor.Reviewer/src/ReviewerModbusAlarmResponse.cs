using System;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace Evritor.Reviewer
{
	/// <summary>
	/// The state of one alarm of a Modbus instrument channel, as read from the instrument. It travels
	/// inside ReviewerModbusChannelResponse.Alarms and is handed back to the instrument to acknowledge it.
	/// </summary>
	[DataContract(Namespace="http://evritor.com/reviewer/Types.xsd")]
	public class ReviewerModbusAlarmResponse : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReviewerModbusAlarmResponse()
		{
			Initialize();
		}

		/// <summary>
		/// DataContract deserialization skips constructors, so the defaults are set here.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			Initialize();
		}

		private void Initialize()
		{
			m_ChannelNo = 0;
			m_ChannelType = 0;
			m_AlarmNo = 0;
			m_Active = false;
			m_Inactive = false;
			m_Unacknoledged = false;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The instrument channel the alarm belongs to.
		/// </summary>
		[DataMember(Name = "ChannelNo", IsRequired = false, Order = 1)]
		public int ChannelNo
		{
			get { return m_ChannelNo; }
			set { m_ChannelNo = value; }
		}

		/// <summary>
		/// The instrument's own channel type code of that channel.
		/// </summary>
		[DataMember(Name = "ChannelType", IsRequired = false, Order = 2)]
		public int ChannelType
		{
			get { return m_ChannelType; }
			set { m_ChannelType = value; }
		}

		/// <summary>
		/// The alarm number on the channel, as the instrument numbers it.
		/// </summary>
		[DataMember(Name = "AlarmNo", IsRequired = false, Order = 3)]
		public int AlarmNo
		{
			get { return m_AlarmNo; }
			set { m_AlarmNo = value; }
		}

		/// <summary>
		/// True while the alarm condition is present.
		/// </summary>
		[DataMember(Name = "Active", IsRequired = false, Order = 4)]
		public bool Active
		{
			get { return m_Active; }
			set { m_Active = value; }
		}

		/// <summary>
		/// True while the alarm condition is absent.
		/// </summary>
		[DataMember(Name = "Inactive", IsRequired = false, Order = 5)]
		public bool Inactive
		{
			get { return m_Inactive; }
			set { m_Inactive = value; }
		}

		/// <summary>
		/// True until the alarm has been acknowledged.
		/// </summary>
		[DataMember(Name = "Unacknoledged", IsRequired = false, Order = 6)]
		public bool Unacknoledged
		{
			get { return m_Unacknoledged; }
			set { m_Unacknoledged = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The data type id of the structure.
		/// </summary>
		public virtual ExpandedNodeId TypeId
		{
			get { return DataTypeIds.ReviewerModbusAlarmResponse; }
		}

		/// <summary>
		/// The binary encoding id of the structure.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId
		{
			get { return ObjectIds.ReviewerModbusAlarmResponse_Encoding_DefaultBinary; }
		}

		/// <summary>
		/// The XML encoding id of the structure.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId
		{
			get { return ObjectIds.ReviewerModbusAlarmResponse_Encoding_DefaultXml; }
		}

		/// <summary>
		/// Writes the fields in their DataMember order; Decode reads them back in the same order.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://evritor.com/reviewer/Types.xsd");
			encoder.WriteInt32("ChannelNo", ChannelNo);
			encoder.WriteInt32("ChannelType", ChannelType);
			encoder.WriteInt32("AlarmNo", AlarmNo);
			encoder.WriteBoolean("Active", Active);
			encoder.WriteBoolean("Inactive", Inactive);
			encoder.WriteBoolean("Unacknoledged", Unacknoledged);
			encoder.PopNamespace();
		}

		/// <summary>
		/// Reads the fields in the order Encode writes them.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://evritor.com/reviewer/Types.xsd");
			ChannelNo = decoder.ReadInt32("ChannelNo");
			ChannelType = decoder.ReadInt32("ChannelType");
			AlarmNo = decoder.ReadInt32("AlarmNo");
			Active = decoder.ReadBoolean("Active");
			Inactive = decoder.ReadBoolean("Inactive");
			Unacknoledged = decoder.ReadBoolean("Unacknoledged");
			decoder.PopNamespace();
		}

		/// <summary>
		/// Returns true if the objects are equal.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			ReviewerModbusAlarmResponse value = encodeable as ReviewerModbusAlarmResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_ChannelNo, value.m_ChannelNo)) return false;
			if (!TypeUtils.IsEqual(m_ChannelType, value.m_ChannelType)) return false;
			if (!TypeUtils.IsEqual(m_AlarmNo, value.m_AlarmNo)) return false;
			if (!TypeUtils.IsEqual(m_Active, value.m_Active)) return false;
			if (!TypeUtils.IsEqual(m_Inactive, value.m_Inactive)) return false;
			if (!TypeUtils.IsEqual(m_Unacknoledged, value.m_Unacknoledged)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Makes a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			ReviewerModbusAlarmResponse clone = (ReviewerModbusAlarmResponse)this.MemberwiseClone();

			clone.m_ChannelNo = (int)TypeUtils.Clone(m_ChannelNo);
			clone.m_ChannelType = (int)TypeUtils.Clone(m_ChannelType);
			clone.m_AlarmNo = (int)TypeUtils.Clone(m_AlarmNo);
			clone.m_Active = (bool)TypeUtils.Clone(m_Active);
			clone.m_Inactive = (bool)TypeUtils.Clone(m_Inactive);
			clone.m_Unacknoledged = (bool)TypeUtils.Clone(m_Unacknoledged);

			return clone;
		}
		#endregion

		#region Private Fields
		private int m_ChannelNo;
		private int m_ChannelType;
		private int m_AlarmNo;
		private bool m_Active;
		private bool m_Inactive;
		private bool m_Unacknoledged;
		#endregion
	}
}
