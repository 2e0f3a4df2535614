/*
 * Describes one configured Modbus alarm (its number, enable state, type and set point, plus
 * display text for the enable state and the type) as an encodeable type that can also be
 * serialized as a data contract. The mapping constructor copies the numbers from the alarm model
 * and gets both texts from that model by passing the instrument family. Encode, Decode, IsEqual
 * and Clone all handle the same six members in one fixed order.
 */
namespace Evritor.Reviewer;
using System;
using System.Runtime.Serialization;
using NormeTra.UaBase;

using ReviewerServices.Data.Models;

[DataContract(Namespace = "http://reviewer.example/Types.xsd")]
public class ReviewerModbusAlarmConfig : IEncodeable, ICloneable
{
	private int m_AlarmNo;
	private int m_Enable;
	private int m_AlarmType;
	private string m_AlarmTypeText;
	private float m_AlarmSetPoint;
	private string m_EnableText;

	/// <summary>
	/// The instrument family is used only for the two text lookups; the numeric members are copied
	/// straight from the alarm.
	/// </summary>
	public ReviewerModbusAlarmConfig(ModbusAlarm alarm, InstrumentFamily instrumentFamily)
	{
		this.AlarmNo = alarm.AlarmNo;
		this.Enable = alarm.EnableStatus;
		this.EnableText = alarm.ModbusAlarmEnableStatusText(instrumentFamily);
		this.AlarmType= alarm.AlarmType;
		this.AlarmTypeText = alarm.ModbusAlarmTypeText(instrumentFamily);
		this.AlarmSetPoint = alarm.AlarmSetPoint;
	}

	public ReviewerModbusAlarmConfig()
	{
		Initialize();
	}

	/// <summary>
	/// Data-contract deserialization skips constructors, so this hook resets the members before
	/// values are read.
	/// </summary>
	[OnDeserializing]
	private void Initialize(StreamingContext context)
	{
		Initialize();
	}

	private void Initialize()
	{
		m_AlarmNo = 0;
		m_Enable = 0;
		m_AlarmType = 0;
		m_AlarmTypeText = null;
		m_AlarmSetPoint = 0;
		m_EnableText = null;
	}

	#region DataContract Properties
	[DataMember(Name = "AlarmNo", IsRequired = false, Order = 1)]
	public int AlarmNo
	{
		get
		{
			return m_AlarmNo;
		}

		set
		{
			m_AlarmNo = value;
		}
	}

	/// <summary>
	/// Holds the alarm's EnableStatus number; EnableText carries the display form obtained for the
	/// instrument family.
	/// </summary>
	[DataMember(Name = "Enable", IsRequired = false, Order = 2)]
	public int Enable
	{
		get
		{
			return m_Enable;
		}

		set
		{
			m_Enable= value;
		}
	}

	[DataMember(Name = "AlarmType", IsRequired = false, Order = 3)]
	public int AlarmType
	{
		get
		{
			return m_AlarmType;
		}

		set
		{
			m_AlarmType = value;
		}
	}

	[DataMember(Name = "AlarmTypeText", IsRequired = false, Order = 4)]
	public string AlarmTypeText
	{
		get
		{
			return m_AlarmTypeText;
		}

		set
		{
			m_AlarmTypeText = value;
		}
	}

	[DataMember(Name = "AlarmSetPoint", IsRequired = false, Order = 5)]
	public float AlarmSetPoint
	{
		get
		{
			return m_AlarmSetPoint;
		}

		set
		{
			m_AlarmSetPoint= value;
		}
	}
	/// <summary>
	/// Declared with Order 6 and written last by Encode, even though the constructor sets it
	/// second. The stream order follows Order, not the constructor.
	/// </summary>
	[DataMember(Name = "EnableText", IsRequired = false, Order = 6)]
	public string EnableText
	{
		get
		{
			return m_EnableText;
		}

		set
		{
			m_EnableText = value;
		}
	}
	#endregion

	#region IEncodeable Members
	public virtual ExpandedNodeId TypeId
	{
		get { return DataTypeIds.ReviewerModbusAlarmConfig; }
	}

	public virtual ExpandedNodeId BinaryEncodingId
	{
		get { return ObjectIds.ReviewerModbusAlarmConfig_Encoding_DefaultBinary; }
	}

	public virtual ExpandedNodeId XmlEncodingId
	{
		get { return ObjectIds.ReviewerModbusAlarmConfig_Encoding_DefaultXml; }
	}

	/// <summary>
	/// Writes six members in a fixed order with no presence mask, and the set point goes out as a
	/// single-precision float. Decode must read the same names in the same order.
	/// </summary>
	public virtual void Encode(IEncoder encoder)
	{
		encoder.PushNamespace("http://reviewer.example/Types.xsd");

		encoder.WriteInt32("AlarmNo", m_AlarmNo);
		encoder.WriteInt32("Enable", m_Enable);
		encoder.WriteInt32("AlarmType", m_AlarmType);
		encoder.WriteString("AlarmTypeText", m_AlarmTypeText);
		encoder.WriteFloat("AlarmSetPoint", m_AlarmSetPoint);
		encoder.WriteString("EnableText", m_EnableText);
		encoder.PopNamespace();
	}
	/// <summary>
	/// All six members are overwritten, so decoding into a used instance leaves no earlier values
	/// behind.
	/// </summary>
	public virtual void Decode(IDecoder decoder)
	{
		decoder.PushNamespace("http://reviewer.example/Types.xsd");

		m_AlarmNo = decoder.ReadInt32("AlarmNo");
		m_Enable = decoder.ReadInt32("Enable");
		m_AlarmType = decoder.ReadInt32("AlarmType");
		m_AlarmTypeText = decoder.ReadString("AlarmTypeText");
		m_AlarmSetPoint = decoder.ReadFloat("AlarmSetPoint");
		m_EnableText = decoder.ReadString("EnableText");
		decoder.PopNamespace();
	}
	/// <summary>
	/// Stops at the first differing member. An argument that is not a ReviewerModbusAlarmConfig,
	/// including null, is unequal. The text members are compared too, so the same numbers with
	/// different text count as unequal.
	/// </summary>
	public virtual bool IsEqual(IEncodeable encodeable)
	{
		if (Object.ReferenceEquals(this, encodeable))
		{
			return true;
		}
		ReviewerModbusAlarmConfig value = encodeable as ReviewerModbusAlarmConfig;

		if (value == null)
		{
			return false;
		}

		if (!TypeUtils.IsEqual(m_AlarmNo, value.m_AlarmNo))
		{
			return false;
		}

		if (!TypeUtils.IsEqual(m_Enable, value.m_Enable))
		{
			return false;
		}

		if (!TypeUtils.IsEqual(m_AlarmType, value.m_AlarmType))
		{
			return false;
		}

		if (!TypeUtils.IsEqual(m_AlarmTypeText, value.m_AlarmTypeText))
		{
			return false;
		}

		if (!TypeUtils.IsEqual(m_AlarmSetPoint, value.m_AlarmSetPoint))
		{
			return false;
		}

		if (!TypeUtils.IsEqual(m_EnableText, value.m_EnableText))
		{
			return false;
		}

		return true;
	}
	/// <summary>
	/// Makes a memberwise copy, then reassigns each member from TypeUtils.Clone, casting the
	/// returned object back to the member's type.
	/// </summary>
	public virtual object Clone()
	{
		var clone = (ReviewerModbusAlarmConfig)this.MemberwiseClone();

		clone.m_AlarmNo = (int)TypeUtils.Clone(m_AlarmNo);
		clone.m_Enable = (int)TypeUtils.Clone(m_Enable);
		clone.m_AlarmType = (int)TypeUtils.Clone(m_AlarmType);
		clone.m_AlarmTypeText = (string)TypeUtils.Clone(m_AlarmTypeText);
		clone.m_AlarmSetPoint = (float)TypeUtils.Clone(m_AlarmSetPoint);
		clone.m_EnableText = (string)TypeUtils.Clone(m_EnableText);

		return clone;
	}
	#endregion
}
