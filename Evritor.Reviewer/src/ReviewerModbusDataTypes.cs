/*
 * Holds two serializable records: a Modbus channel configuration built from a ModbusChannel model,
 * and a per-channel reading response with a value, status, time stamps, identifiers and an alarm
 * list. Each record supports two serialization paths. DataContract serialization uses the
 * DataMember attributes, and an OnDeserializing hook resets fields first. The IEncodeable
 * Encode/Decode pair writes and reads named fields in one fixed order inside a pushed namespace.
 * IsEqual compares the records field by field, and Clone starts from MemberwiseClone and then
 * reassigns each field. The response uses a configuration instance to format its value: ValueText
 * takes the decimal places from it, and CompressDataPoint joins ticks, value and display text into
 * one comma-separated string.
 */
using System;
using System.Runtime.Serialization;

using NormeTra.UaBase;
using NormeTra.UaServer;

using Evritor.Reviewer;
using ReviewerServices.Data.Models;

namespace Evritor.Reviewer
{
    #region ReviewerModbusChannelConfig Class

    /// <summary>
    /// Stores an instance of the ReviewerModbusChannelConfig Structure.
    /// </summary>
    [DataContract(Namespace = "http://vendor.example/reviewer/Types.xsd")]
    public class ReviewerModbusChannelConfig : IEncodeable, ICloneable
    {
        /// <summary>
        /// Channel number kept as a double; the model constructor copies it from
        /// ModbusChannel.ChannelNo, and Encode/Decode carry it with WriteDouble/ReadDouble.
        /// </summary>
        private double m_ChanlNo;
        private int m_ChanType;
        private int m_ChanColor;
        private string m_ChanColorRGB;
        private string m_ChanUnit;
        /// <summary>
        /// Decimal places used by ReviewerModbusChannelResponse.ValueText to build a fixed-point
        /// format string, e.g. 2 gives "F2".
        /// </summary>
        private int m_ChanDP;
        private string m_ChanTypeText;

        #region Constructors

        /// <summary>
        /// Copies every field from the model, so Initialize is not needed here. ChanTypeText is not
        /// stored on the model; it is produced by ModbusChannelTypeText for the given instrument
        /// family, so the same channel can yield different text for different families.
        /// </summary>
        public ReviewerModbusChannelConfig(ModbusChannel channel, InstrumentFamily instrumentFamily)
        {
            ChanlNo = channel.ChannelNo;
            ChanType = channel.ChannelType;
            ChanTypeText = channel.ModbusChannelTypeText(instrumentFamily);
            ChanColor = channel.Color;
            ChanColorRGB = channel.RgbColor;
            ChanUnit = channel.Unit;
            ChanDP = channel.DP;
        }

        /// <summary>
        /// Parameterless form used by serializers and decoders; all fields start at zero or null
        /// until Decode or the setters fill them.
        /// </summary>
        public ReviewerModbusChannelConfig()
        {
            Initialize();
        }

        /// <summary>
        /// DataContract deserialization does not run constructors, so this hook sets the defaults
        /// before member values are read; members missing from the stream (none are required) keep
        /// these defaults.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Shared by the parameterless constructor and the deserializing hook so both start from
        /// the same zero/null state.
        /// </summary>
        private void Initialize()
        {
            m_ChanlNo = 0d;
            m_ChanType = 0;
            m_ChanColor = 0;
            m_ChanColorRGB = null;
            m_ChanUnit = null;
            m_ChanDP = 0;
            m_ChanTypeText = null;
        }
        #endregion

        #region Properties

        /// <summary>
        /// The Order values 1 to 7 follow the same sequence that Encode writes, so DataContract XML
        /// and the UA encoding list fields alike.
        /// </summary>
        [DataMember(Name = "ChanlNo", IsRequired = false, Order = 1)]
        public double ChanlNo
        {
            get { return m_ChanlNo; }
            set { m_ChanlNo = value; }
        }

        [DataMember(Name = "ChanType", IsRequired = false, Order = 2)]
        public int ChanType
        {
            get { return m_ChanType; }
            set { m_ChanType = value; }
        }

        [DataMember(Name = "ChanColor", IsRequired = false, Order = 3)]
        public int ChanColor
        {
            get { return m_ChanColor; }
            set { m_ChanColor = value; }
        }

        [DataMember(Name = "ChanColorRGB", IsRequired = false, Order = 4)]
        public string ChanColorRGB
        {
            get { return m_ChanColorRGB; }
            set { m_ChanColorRGB = value; }
        }

        [DataMember(Name = "ChanUnit", IsRequired = false, Order = 5)]
        public string ChanUnit
        {
            get { return m_ChanUnit; }
            set { m_ChanUnit = value; }
        }

        [DataMember(Name = "ChanDP", IsRequired = false, Order = 6)]
        public int ChanDP
        {
            get { return m_ChanDP; }
            set { m_ChanDP = value; }
        }

        [DataMember(Name = "ChanTypeText", IsRequired = false, Order = 7)]
        public string ChanTypeText
        {
            get { return m_ChanTypeText; }
            set { m_ChanTypeText = value; }
        }
        #endregion

        #region IEncodeable Members

        /// <summary>
        /// TypeId and the two encoding ids tell the UA stack which data type this object is and
        /// which encoding node applies when it is sent as binary or XML.
        /// </summary>
        public virtual ExpandedNodeId TypeId
        {
            get { return DataTypeIds.ReviewerModbusChannelConfig; }
        }

        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.ReviewerModbusChannelConfig_Encoding_DefaultBinary; }
        }

        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.ReviewerModbusChannelConfig_Encoding_DefaultXml; }
        }

        /// <summary>
        /// Fields are written in a fixed order under fixed names; Decode reads the same names in
        /// the same order, and a binary decoder matches fields by position, so any reordering or
        /// new field must be made in both methods.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            // The push/pop pair brackets the writes so field names belong to this type's
            // namespace, and the encoder's previous namespace is restored afterwards.
            encoder.PushNamespace("http://vendor.example/reviewer/Types.xsd");

            encoder.WriteDouble("ChanlNo", ChanlNo);
            encoder.WriteInt32("ChanType", ChanType);
            encoder.WriteInt32("ChanColor", ChanColor);
            encoder.WriteString("ChanColorRGB", ChanColorRGB);
            encoder.WriteString("ChanUnit", ChanUnit);
            encoder.WriteInt32("ChanDP", ChanDP);
            encoder.WriteString("ChanTypeText", ChanTypeText);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace("http://vendor.example/reviewer/Types.xsd");

            // Values are assigned through the properties in the order Encode wrote them.
            ChanlNo = decoder.ReadDouble("ChanlNo");
            ChanType = decoder.ReadInt32("ChanType");
            ChanColor = decoder.ReadInt32("ChanColor");
            ChanColorRGB = decoder.ReadString("ChanColorRGB");
            ChanUnit = decoder.ReadString("ChanUnit");
            ChanDP = decoder.ReadInt32("ChanDP");
            ChanTypeText = decoder.ReadString("ChanTypeText");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Returns true for the same reference, false when the argument is null or not this type
        /// (the "as" cast yields null), and otherwise compares all seven fields with
        /// TypeUtils.IsEqual.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ReviewerModbusChannelConfig other = encodeable as ReviewerModbusChannelConfig;

            if (other == null)
            {
                return false;
            }

            return TypeUtils.IsEqual(m_ChanlNo, other.m_ChanlNo)
                && TypeUtils.IsEqual(m_ChanType, other.m_ChanType)
                && TypeUtils.IsEqual(m_ChanColor, other.m_ChanColor)
                && TypeUtils.IsEqual(m_ChanColorRGB, other.m_ChanColorRGB)
                && TypeUtils.IsEqual(m_ChanUnit, other.m_ChanUnit)
                && TypeUtils.IsEqual(m_ChanDP, other.m_ChanDP)
                && TypeUtils.IsEqual(m_ChanTypeText, other.m_ChanTypeText);
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone copies every field first; each field is then replaced with the result of
        /// TypeUtils.Clone of the source field.
        /// </summary>
        public virtual object Clone()
        {
            ReviewerModbusChannelConfig copy = (ReviewerModbusChannelConfig)this.MemberwiseClone();

            copy.m_ChanlNo = (double)TypeUtils.Clone(this.m_ChanlNo);
            copy.m_ChanType = (int)TypeUtils.Clone(this.m_ChanType);
            copy.m_ChanColor = (int)TypeUtils.Clone(this.m_ChanColor);
            copy.m_ChanColorRGB = (string)TypeUtils.Clone(this.m_ChanColorRGB);
            copy.m_ChanUnit = (string)TypeUtils.Clone(this.m_ChanUnit);
            copy.m_ChanDP = (int)TypeUtils.Clone(this.m_ChanDP);
            copy.m_ChanTypeText = (string)TypeUtils.Clone(this.m_ChanTypeText);

            return copy;
        }
        #endregion
    }
    /// <summary>
    /// The reviewer modbus channel response.
    /// </summary>
    [DataContract(Namespace = "http://vendor.example/reviewer/Types.xsd")]
    public class ReviewerModbusChannelResponse : IEncodeable, ICloneable
    {
        /// <summary>
        /// Time of the reading; defaults to DateTime.MinValue and is the first field in
        /// CompressDataPoint, written as ticks.
        /// </summary>
        private DateTime m_TimeStamp;
        /// <summary>
        /// Start and end server times default to DateTime.MinValue; this type only stores, encodes
        /// and compares them.
        /// </summary>
        private DateTime m_StartServerDateTime;
        private DateTime m_EndServerDateTime;
        private int m_ChannelNo;
        /// <summary>
        /// Process value; ValueText formats it only while Status is 0.
        /// </summary>
        private double m_PVData;
        /// <summary>
        /// Zero marks a usable value in ValueText; any other number is shown as its
        /// Evritor.Data.StatusType name.
        /// </summary>
        private int m_Status;
        private string m_StatusText;
        /// <summary>
        /// Never null after construction or deserialization: Initialize creates an empty collection
        /// and the setter replaces null with one.
        /// </summary>
        private ReviewerModbusAlarmResponseCollection m_Alarms;
        private int m_ReviewerChannelNo;
        private string m_ChannelUniqueId;
        private string m_ChannelName;
        /// <summary>
        /// Stored as an int and cast to the domain ChannelType enum in GetChannelSuffix.
        /// </summary>
        private int m_ReviewerChannelType;
        private string m_RgbColor;
        private int m_ChannelType;
        private string m_ChannelUnit;

        /// <summary>
        /// Gets the channel suffix.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string GetChannelSuffix()
        {
            // Stays empty for any value outside the four cases below, including ints that are not
            // defined enum members. Example: a ReviewerChannelType equal to ChannelType.Digital
            // gives "_d".
            string suffix = string.Empty;
            switch ((Evritor.Reviewer.Domain.Enumerations.ChannelType)this.ReviewerChannelType)
            {
                case Evritor.Reviewer.Domain.Enumerations.ChannelType.Reading:
                    suffix = "_r";
                    break;
                case Evritor.Reviewer.Domain.Enumerations.ChannelType.Digital:
                    suffix = "_d";
                    break;
                case Evritor.Reviewer.Domain.Enumerations.ChannelType.Text:
                    suffix = "_t";
                    break;
                case Evritor.Reviewer.Domain.Enumerations.ChannelType.Computed:
                    suffix = "_c";
                    break;
            }
            return suffix;
        }

        /// <summary>
        /// The value text.
        /// </summary>
        /// <param name="channelConfig">
        /// The channel config.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string ValueText(ReviewerModbusChannelConfig channelConfig)
        {
            // Status 0 takes the numeric branch; only this branch reads channelConfig, so a
            // non-zero status never touches the config.
            if (Status == 0)
            {
                // Fixed-point with ChanDP decimals in the current culture: PVData 3.14159 with
                // ChanDP 2 gives "3.14", or "3,14" under a comma-decimal culture.
                return this.PVData.ToString("F" + channelConfig.ChanDP.ToString());
            }
            else
            {
                // Enum ToString gives the member name, or the plain number as text when Status is
                // not a defined StatusType value.
                return ((Evritor.Data.StatusType)Status).ToString();
            }
        }

        /// <summary>
        /// The compress data point.
        /// </summary>
        /// <param name="channelConfig">
        /// The channel config.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public string CompressDataPoint(ReviewerModbusChannelConfig channelConfig)
        {
            this.PVData.ToString("F" + channelConfig.ChanDP.ToString());

            // Joins five parts with commas: timestamp ticks, a literal 0, PVData in invariant
            // culture, false rendered as "False", and ValueText. Example: Status 0, PVData 12.5,
            // ChanDP 1 gives "<ticks>,0,12.5,False,12.5".
            return string.Join(",", this.TimeStamp.Ticks, 0, this.PVData.ToString(System.Globalization.CultureInfo.InvariantCulture), false, this.ValueText(channelConfig));
        }

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ReviewerModbusChannelResponse"/> class.
        /// </summary>
        public ReviewerModbusChannelResponse()
        {
            // Sets defaults through Initialize, which also creates the empty Alarms collection.
            Initialize();
        }

        /// <summary>
        /// Same pattern as the configuration type: DataContract deserialization skips constructors,
        /// so this hook sets defaults, including a non-null Alarms collection, before members are
        /// read.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_TimeStamp = DateTime.MinValue;
            m_StartServerDateTime = DateTime.MinValue;
            m_EndServerDateTime = DateTime.MinValue;
            m_ChannelNo = 0;
            m_PVData = 0d;
            m_Status = 0;
            m_StatusText = null;
            // Creates a fresh collection so Encode, IsEqual and Clone never meet a null Alarms.
            m_Alarms = new ReviewerModbusAlarmResponseCollection();
            m_ReviewerChannelNo = 0;
            m_ChannelUniqueId = null;
            m_ChannelName = null;
            m_ReviewerChannelType = 0;
            m_RgbColor = null;
            m_ChannelType = 0;
            m_ChannelUnit = null;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Order values 1 to 15 follow the sequence in which Encode writes the fields.
        /// </summary>
        [DataMember(Name = "TimeStamp", IsRequired = false, Order = 1)]
        public DateTime TimeStamp
        {
            get { return m_TimeStamp; }
            set { m_TimeStamp = value; }
        }

        [DataMember(Name = "StartServerDateTime", IsRequired = false, Order = 2)]
        public DateTime StartServerDateTime
        {
            get { return m_StartServerDateTime; }
            set { m_StartServerDateTime = value; }
        }

        [DataMember(Name = "EndServerDateTime", IsRequired = false, Order = 3)]
        public DateTime EndServerDateTime
        {
            get { return m_EndServerDateTime; }
            set { m_EndServerDateTime = value; }
        }

        [DataMember(Name = "ChannelNo", IsRequired = false, Order = 4)]
        public int ChannelNo
        {
            get { return m_ChannelNo; }
            set { m_ChannelNo = value; }
        }

        [DataMember(Name = "PVData", IsRequired = false, Order = 5)]
        public double PVData
        {
            get { return m_PVData; }
            set { m_PVData = value; }
        }

        [DataMember(Name = "Status", IsRequired = false, Order = 6)]
        public int Status
        {
            get { return m_Status; }
            set { m_Status = value; }
        }

        [DataMember(Name = "StatusText", IsRequired = false, Order = 7)]
        public string StatusText
        {
            get { return m_StatusText; }
            set { m_StatusText = value; }
        }

        [DataMember(Name = "Alarms", IsRequired = false, Order = 8)]
        public ReviewerModbusAlarmResponseCollection Alarms
        {
            get
            {
                return m_Alarms;
            }
            // Assigns first, then swaps in an empty collection for null, so callers and Decode can
            // pass null without breaking the non-null rule.
            set
            {
                m_Alarms = value;

                if (value == null)
                {
                    m_Alarms = new ReviewerModbusAlarmResponseCollection();
                }
            }
        }

        [DataMember(Name = "ReviewerChannelNo", IsRequired = false, Order = 9)]
        public int ReviewerChannelNo
        {
            get { return m_ReviewerChannelNo; }
            set { m_ReviewerChannelNo = value; }
        }

        [DataMember(Name = "ChannelUniqueId", IsRequired = false, Order = 10)]
        public string ChannelUniqueId
        {
            get { return m_ChannelUniqueId; }
            set { m_ChannelUniqueId = value; }
        }

        [DataMember(Name = "ChannelName", IsRequired = false, Order = 11)]
        public string ChannelName
        {
            get { return m_ChannelName; }
            set { m_ChannelName = value; }
        }

        [DataMember(Name = "ReviewerChannelType", IsRequired = false, Order = 12)]
        public int ReviewerChannelType
        {
            get { return m_ReviewerChannelType; }
            set { m_ReviewerChannelType = value; }
        }

        [DataMember(Name = "RgbColor", IsRequired = false, Order = 13)]
        public string RgbColor
        {
            get { return m_RgbColor; }
            set { m_RgbColor = value; }
        }

        [DataMember(Name = "ChannelType", IsRequired = false, Order = 14)]
        public int ChannelType
        {
            get { return m_ChannelType; }
            set { m_ChannelType = value; }
        }

        [DataMember(Name = "ChannelUnit", IsRequired = false, Order = 15)]
        public string ChannelUnit
        {
            get { return m_ChannelUnit; }
            set { m_ChannelUnit = value; }
        }
        #endregion

        #region IEncodeable Members

        public virtual ExpandedNodeId TypeId
        {
            get { return DataTypeIds.ReviewerModbusChannelResponse; }
        }

        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.ReviewerModbusChannelResponse_Encoding_DefaultBinary; }
        }

        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.ReviewerModbusChannelResponse_Encoding_DefaultXml; }
        }

        public virtual void Encode(IEncoder encoder)
        {
            // All fifteen fields are written under this type's namespace in one fixed order that
            // Decode mirrors; changing one side alone breaks binary round-trips.
            encoder.PushNamespace("http://vendor.example/reviewer/Types.xsd");

            encoder.WriteDateTime("TimeStamp", TimeStamp);
            encoder.WriteDateTime("StartServerDateTime", StartServerDateTime);
            encoder.WriteDateTime("EndServerDateTime", EndServerDateTime);
            encoder.WriteInt32("ChannelNo", ChannelNo);
            encoder.WriteDouble("PVData", PVData);
            encoder.WriteInt32("Status", Status);
            encoder.WriteString("StatusText", StatusText);
            // Alarms is sent as an array of ReviewerModbusAlarmResponse encodeables; ToArray
            // depends on the collection never being null.
            encoder.WriteEncodeableArray("Alarms", Alarms.ToArray(), typeof(ReviewerModbusAlarmResponse));
            encoder.WriteInt32("ReviewerChannelNo", ReviewerChannelNo);
            encoder.WriteString("ChannelUniqueId", ChannelUniqueId);
            encoder.WriteString("ChannelName", ChannelName);
            encoder.WriteInt32("ReviewerChannelType", ReviewerChannelType);
            encoder.WriteString("RgbColor", RgbColor);
            encoder.WriteInt32("ChannelType", ChannelType);
            encoder.WriteString("ChannelUnit", ChannelUnit);

            encoder.PopNamespace();
        }

        public virtual void Decode(IDecoder decoder)
        {
            // Reads fields in exactly the order Encode writes them.
            decoder.PushNamespace("http://vendor.example/reviewer/Types.xsd");

            TimeStamp = decoder.ReadDateTime("TimeStamp");
            StartServerDateTime = decoder.ReadDateTime("StartServerDateTime");
            EndServerDateTime = decoder.ReadDateTime("EndServerDateTime");
            ChannelNo = decoder.ReadInt32("ChannelNo");
            PVData = decoder.ReadDouble("PVData");
            Status = decoder.ReadInt32("Status");
            StatusText = decoder.ReadString("StatusText");
            // The decoded array is cast to the element array type, converted to the collection
            // type and assigned through the Alarms setter, which turns a null into an empty
            // collection.
            Alarms = (ReviewerModbusAlarmResponseCollection)(ReviewerModbusAlarmResponse[])decoder.ReadEncodeableArray("Alarms", typeof(ReviewerModbusAlarmResponse));
            ReviewerChannelNo = decoder.ReadInt32("ReviewerChannelNo");
            ChannelUniqueId = decoder.ReadString("ChannelUniqueId");
            ChannelName = decoder.ReadString("ChannelName");
            ReviewerChannelType = decoder.ReadInt32("ReviewerChannelType");
            RgbColor = decoder.ReadString("RgbColor");
            ChannelType = decoder.ReadInt32("ChannelType");
            ChannelUnit = decoder.ReadString("ChannelUnit");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Returns true for the same reference and false for null or another type; otherwise all
        /// fifteen fields are compared with TypeUtils.IsEqual, including the Alarms collection.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            ReviewerModbusChannelResponse other = encodeable as ReviewerModbusChannelResponse;

            if (other == null)
            {
                return false;
            }

            return TypeUtils.IsEqual(m_TimeStamp, other.m_TimeStamp)
                && TypeUtils.IsEqual(m_StartServerDateTime, other.m_StartServerDateTime)
                && TypeUtils.IsEqual(m_EndServerDateTime, other.m_EndServerDateTime)
                && TypeUtils.IsEqual(m_ChannelNo, other.m_ChannelNo)
                && TypeUtils.IsEqual(m_PVData, other.m_PVData)
                && TypeUtils.IsEqual(m_Status, other.m_Status)
                && TypeUtils.IsEqual(m_StatusText, other.m_StatusText)
                && TypeUtils.IsEqual(m_Alarms, other.m_Alarms)
                && TypeUtils.IsEqual(m_ReviewerChannelNo, other.m_ReviewerChannelNo)
                && TypeUtils.IsEqual(m_ChannelUniqueId, other.m_ChannelUniqueId)
                && TypeUtils.IsEqual(m_ChannelName, other.m_ChannelName)
                && TypeUtils.IsEqual(m_ReviewerChannelType, other.m_ReviewerChannelType)
                && TypeUtils.IsEqual(m_RgbColor, other.m_RgbColor)
                && TypeUtils.IsEqual(m_ChannelType, other.m_ChannelType)
                && TypeUtils.IsEqual(m_ChannelUnit, other.m_ChannelUnit);
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Starts from MemberwiseClone, then replaces each of the fifteen fields with
        /// TypeUtils.Clone of the source field, including the Alarms collection.
        /// </summary>
        public virtual object Clone()
        {
            ReviewerModbusChannelResponse copy = (ReviewerModbusChannelResponse)this.MemberwiseClone();

            copy.m_TimeStamp = (DateTime)TypeUtils.Clone(this.m_TimeStamp);
            copy.m_StartServerDateTime = (DateTime)TypeUtils.Clone(this.m_StartServerDateTime);
            copy.m_EndServerDateTime = (DateTime)TypeUtils.Clone(this.m_EndServerDateTime);
            copy.m_ChannelNo = (int)TypeUtils.Clone(this.m_ChannelNo);
            copy.m_PVData = (double)TypeUtils.Clone(this.m_PVData);
            copy.m_Status = (int)TypeUtils.Clone(this.m_Status);
            copy.m_StatusText = (string)TypeUtils.Clone(this.m_StatusText);
            copy.m_Alarms = (ReviewerModbusAlarmResponseCollection)TypeUtils.Clone(this.m_Alarms);
            copy.m_ReviewerChannelNo = (int)TypeUtils.Clone(this.m_ReviewerChannelNo);
            copy.m_ChannelUniqueId = (string)TypeUtils.Clone(this.m_ChannelUniqueId);
            copy.m_ChannelName = (string)TypeUtils.Clone(this.m_ChannelName);
            copy.m_ReviewerChannelType = (int)TypeUtils.Clone(this.m_ReviewerChannelType);
            copy.m_RgbColor = (string)TypeUtils.Clone(this.m_RgbColor);
            copy.m_ChannelType = (int)TypeUtils.Clone(this.m_ChannelType);
            copy.m_ChannelUnit = (string)TypeUtils.Clone(this.m_ChannelUnit);

            return copy;
        }
        #endregion
    }

    #endregion
}
