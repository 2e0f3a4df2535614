/*
 * Defines three data types: a trend channel's configuration, a single channel sample and a
 * user-history event. Each can be written and read through the IEncoder/IDecoder interfaces and
 * through DataContract serialization. ReviewerChannelConfig can be built from a ChannelHeader,
 * which turns enum values into both an integer code and the enum's ToString text. ReviewerEvent
 * can be built from an ElasticUserHistory record. Every type encodes and decodes its fields in one
 * fixed order under the types' XML namespace, compares them field by field in IsEqual and copies
 * them in Clone. Collection fields are kept non-null by their property setters and by Initialize,
 * which also runs before DataContract deserialization.
 */
using System;
using System.Runtime.Serialization;

using AspNetCore.Identity.ElasticSearch;

using Evritor.Reviewer.Data.ElasticSearch.DataModels;

using NormeTra.UaBase;

namespace Evritor.Reviewer;

/// <summary>
/// Holds one channel's configuration. A new field must be added in the same position to the field
/// list, its property with the next DataMember Order, Initialize, Encode, Decode, IsEqual and
/// Clone, because Encode and Decode are matched by position.
/// </summary>
[DataContract(Namespace = "http://evritor.com/reviewer/Types.xsd")]
public class ReviewerChannelConfig : IEncodeable, ICloneable
{
    #region Private Fields

    private int m_ChanNo;
    private int m_ChanType;
    /// <summary>
    /// Never null once set: the AB_Pars setter and Initialize both put an empty collection here,
    /// and Encode calls ToArray on it without a null check.
    /// </summary>
    private ReviewerChannelABBlockCollection m_AB_Pars;
    private int m_PvRep;
    private double m_PvOffset;
    private int m_PvFmt;
    private int m_PvDecPl;
    private string m_Descriptor;
    private string m_Units;
    private string m_Active;
    private string m_Inactive;
    private int m_NumAlms;
    /// <summary>
    /// Integer alarm-type codes, kept non-null the same way as m_AB_Pars. NumAlms is a separate
    /// value copied from the header and is not derived from this count.
    /// </summary>
    private Int32Collection m_AlmTypes;
    private int m_ScaleDivsMinorA;
    private int m_ScaleDivsMinorB;
    private string m_Block;
    private string m_Field;
    private string m_Subfield;
    /// <summary>
    /// Neither m_PtType nor m_PvOffset is set by the ChannelHeader constructor, so both stay at 0
    /// on that path unless assigned later.
    /// </summary>
    private byte m_PtType;
    /// <summary>
    /// m_ChanTypeText, m_PvFmtText and m_PvRepText hold the enum names whose integer codes sit in
    /// m_ChanType, m_PvFmt and m_PvRep. Only the ChannelHeader constructor fills each pair
    /// together; the setters do not keep the pairs in step.
    /// </summary>
    private string m_ChanTypeText;
    private string m_PvFmtText;
    private string m_PvRepText;

    #endregion Private Fields


    #region Public Properties
    [DataMember(Name="ChanNo", IsRequired=false, Order=1)]
    public int ChanNo
    {
        get
        {
            return m_ChanNo;
        }

        set
        {
            m_ChanNo = value;
        }
    }

    [DataMember(Name="ChanType", IsRequired=false, Order=2)]
    public int ChanType
    {
        get
        {
            return m_ChanType;
        }

        set
        {
            m_ChanType = value;
        }
    }

    [DataMember(Name="AB_Pars", IsRequired=false, Order=3)]
    public ReviewerChannelABBlockCollection AB_Pars
    {
        get
        {
            return m_AB_Pars;
        }

        // Assigning null stores a new empty collection instead, so the getter never returns null
        // after any set. Decode assigns through this setter to get the same guarantee.
        set
        {
            m_AB_Pars = value;

            if (value == null)
            {
                m_AB_Pars = new ReviewerChannelABBlockCollection();
            }
        }
    }

    [DataMember(Name="PvRep", IsRequired=false, Order=4)]
    public int PvRep
    {
        get
        {
            return m_PvRep;
        }

        set
        {
            m_PvRep = value;
        }
    }

    [DataMember(Name="PvOffset", IsRequired=false, Order=5)]
    public double PvOffset
    {
        get
        {
            return m_PvOffset;
        }

        set
        {
            m_PvOffset = value;
        }
    }

    [DataMember(Name="PvFmt", IsRequired=false, Order=6)]
    public int PvFmt
    {
        get
        {
            return m_PvFmt;
        }

        set
        {
            m_PvFmt = value;
        }
    }

    [DataMember(Name="PvDecPl", IsRequired=false, Order=7)]
    public int PvDecPl
    {
        get
        {
            return m_PvDecPl;
        }

        set
        {
            m_PvDecPl = value;
        }
    }

    [DataMember(Name="Descriptor", IsRequired=false, Order=8)]
    public string Descriptor
    {
        get
        {
            return m_Descriptor;
        }

        set
        {
            m_Descriptor = value;
        }
    }

    [DataMember(Name="Units", IsRequired=false, Order=9)]
    public string Units
    {
        get
        {
            return m_Units;
        }

        set
        {
            m_Units = value;
        }
    }

    [DataMember(Name="Active", IsRequired=false, Order=10)]
    public string Active
    {
        get
        {
            return m_Active;
        }

        set
        {
            m_Active = value;
        }
    }

    [DataMember(Name="Inactive", IsRequired=false, Order=11)]
    public string Inactive
    {
        get
        {
            return m_Inactive;
        }

        set
        {
            m_Inactive = value;
        }
    }

    [DataMember(Name="NumAlms", IsRequired=false, Order=12)]
    public int NumAlms
    {
        get
        {
            return m_NumAlms;
        }

        set
        {
            m_NumAlms = value;
        }
    }

    [DataMember(Name="AlmTypes", IsRequired=false, Order=13)]
    public Int32Collection AlmTypes
    {
        get
        {
            return m_AlmTypes;
        }

        // Same null-to-empty rule as AB_Pars. Decode also assigns through this setter, so a null
        // array read from the decoder still leaves an empty collection.
        set
        {
            m_AlmTypes = value;

            if (value == null)
            {
                m_AlmTypes = new Int32Collection();
            }
        }
    }

    [DataMember(Name="ScaleDivsMinorA", IsRequired=false, Order=14)]
    public int ScaleDivsMinorA
    {
        get
        {
            return m_ScaleDivsMinorA;
        }

        set
        {
            m_ScaleDivsMinorA = value;
        }
    }

    [DataMember(Name="ScaleDivsMinorB", IsRequired=false, Order=15)]
    public int ScaleDivsMinorB
    {
        get
        {
            return m_ScaleDivsMinorB;
        }

        set
        {
            m_ScaleDivsMinorB = value;
        }
    }

    [DataMember(Name="Block", IsRequired=false, Order=16)]
    public string Block
    {
        get
        {
            return m_Block;
        }

        set
        {
            m_Block = value;
        }
    }

    [DataMember(Name="Field", IsRequired=false, Order=17)]
    public string Field
    {
        get
        {
            return m_Field;
        }

        set
        {
            m_Field = value;
        }
    }

    [DataMember(Name="Subfield", IsRequired=false, Order=18)]
    public string Subfield
    {
        get
        {
            return m_Subfield;
        }

        set
        {
            m_Subfield = value;
        }
    }

    [DataMember(Name="PtType", IsRequired=false, Order=19)]
    public byte PtType
    {
        get
        {
            return m_PtType;
        }

        set
        {
            m_PtType = value;
        }
    }

    [DataMember(Name="ChanTypeText", IsRequired=false, Order=20)]
    public string ChanTypeText
    {
        get
        {
            return m_ChanTypeText;
        }

        set
        {
            m_ChanTypeText = value;
        }
    }

    [DataMember(Name="PvFmtText", IsRequired=false, Order=21)]
    public string PvFmtText
    {
        get
        {
            return m_PvFmtText;
        }

        set
        {
            m_PvFmtText = value;
        }
    }

    [DataMember(Name="PvRepText", IsRequired=false, Order=22)]
    public string PvRepText
    {
        get
        {
            return m_PvRepText;
        }

        set
        {
            m_PvRepText = value;
        }
    }
    #endregion

    #region IEncodeable Members
    /// <summary>
    /// Copies a ChannelHeader into the encodable form, assigning through the property setters.
    /// Initialize is not called here, so fields not assigned below (PvOffset, PtType) keep their
    /// language defaults of 0. A null channel, or a null AbPars or AlarmTypes, makes the code throw
    /// NullReferenceException.
    /// </summary>
    public ReviewerChannelConfig(ChannelHeader channel)
    {
        // The collection expression creates a new empty collection before the loop adds to it.
        // Without it the field would still be null, because this constructor skips Initialize.
        AB_Pars = [];
        foreach (var abPar in channel.AbPars)
        {
            // Each block is copied field by field, and ScaleType is stored twice: as its integer
            // value and as its enum member name. For example, a member with value 2 gives
            // ScaleType 2 and ScaleTypeText set to that member's name. The source SpanLo lands in
            // the property spelled Spanlo.
            AB_Pars.Add(new ReviewerChannelABBlock()
            {
                Colour = abPar.Colour,
                ScaleDivsMajor = abPar.ScaleDivsMajor,
                ScaleType = (int)abPar.ScaleType,
                ScaleTypeText = abPar.ScaleType.ToString(),
                SpanHi = abPar.SpanHi,
                Spanlo = abPar.SpanLo,
                ZoneHi = abPar.ZoneHi,
                ZoneLo = abPar.ZoneLo

            });
        }
        Active = channel.Active;
        // AlmTypes starts empty for the same reason as AB_Pars; only the integer code of each
        // alarm type is kept, not its name.
        AlmTypes =[];
        foreach (var alarmType in channel.AlarmTypes)
        {
            AlmTypes.Add((int)alarmType);
        }
        Block = channel.Block;
        ChanNo = channel.ChanNo;
        // ChanType and ChanTypeText come from the same enum value, so the code and text agree on
        // this path; PvFmt below follows the same pattern.
        ChanType = (int)channel.ChanType;
        ChanTypeText = channel.ChanType.ToString();
        Descriptor = channel.Descriptor;
        Field = channel.Field;
        Inactive = channel.Inactive;
        NumAlms = channel.NumAlms;
        PvDecPl = channel.PvDecPl;
        PvFmt = (int)channel.PvFmt;
        PvFmtText = channel.PvFmt.ToString();
        // The PV representation code comes from the nested ChannelDataValue of PvRepresentation,
        // not from a value on the header itself.
        PvRep = (int)channel.PvRepresentation.ChannelDataValue;
        PvRepText = channel.PvRepresentation.ChannelDataValue.ToString();
        ScaleDivsMinorA = channel.ScaleDivsMinorA;
        ScaleDivsMinorB = channel.ScaleDivsMinorB;
        Subfield = channel.Subfield;
        Units = channel.Units;
    }
    /// <summary>
    /// The parameterless constructor gives every field its default through Initialize: empty
    /// collections, zero numbers and null strings.
    /// </summary>
    public ReviewerChannelConfig()
    {
        Initialize();
    }

    /// <summary>
    /// The DataContract serializer does not run constructors, so this callback runs Initialize
    /// before members are read. Members missing from the input then keep these defaults, including
    /// non-null collections.
    /// </summary>
    [OnDeserializing]
    private void Initialize(StreamingContext context)
    {
        Initialize();
    }

    /// <summary>
    /// Resets all 22 fields. The two collections get new empty instances, which Encode and IsEqual
    /// rely on.
    /// </summary>
    private void Initialize()
    {
        m_ChanNo = 0;
        m_ChanType = 0;
        m_AB_Pars = [];
        m_PvRep = 0;
        m_PvOffset = 0;
        m_PvFmt = 0;
        m_PvDecPl = 0;
        m_Descriptor = null;
        m_Units = null;
        m_Active = null;
        m_Inactive = null;
        m_NumAlms = 0;
        m_AlmTypes =[];
        m_ScaleDivsMinorA = 0;
        m_ScaleDivsMinorB = 0;
        m_Block = null;
        m_Field = null;
        m_Subfield = null;
        m_PtType = 0;
        m_ChanTypeText = null;
        m_PvFmtText = null;
        m_PvRepText = null;
    }

    /// <summary>
    /// These three ids tie the class to its registered data type and to its binary and XML
    /// encodings, which the encoding layer uses to pick the class when it meets those ids.
    /// </summary>
    public virtual ExpandedNodeId TypeId
    {
        get { return DataTypeIds.ReviewerChannelConfig; }
    }

    public virtual ExpandedNodeId BinaryEncodingId
    {
        get { return ObjectIds.ReviewerChannelConfig_Encoding_DefaultBinary; }
    }

    public virtual ExpandedNodeId XmlEncodingId
    {
        get { return ObjectIds.ReviewerChannelConfig_Encoding_DefaultXml; }
    }

    /// <summary>
    /// Writes the fields in the same order as the DataMember Order values, inside a pushed
    /// namespace that PopNamespace must close. Decode must read in exactly this order; swapping any
    /// two writes would misread every field after them in a positional encoding.
    /// </summary>
    public virtual void Encode(IEncoder encoder)
    {
        encoder.PushNamespace("http://evritor.com/reviewer/Types.xsd");

        encoder.WriteInt32("ChanNo", m_ChanNo);

        encoder.WriteInt32("ChanType", m_ChanType);

        // ToArray snapshots the collection into an array of ReviewerChannelABBlock, with the
        // element type passed so each entry is written as that encodeable.
        encoder.WriteEncodeableArray("AB_Pars", m_AB_Pars.ToArray(), typeof(ReviewerChannelABBlock));

        encoder.WriteInt32("PvRep", m_PvRep);

        encoder.WriteDouble("PvOffset", m_PvOffset);

        encoder.WriteInt32("PvFmt", m_PvFmt);

        encoder.WriteInt32("PvDecPl", m_PvDecPl);

        encoder.WriteString("Descriptor", m_Descriptor);

        encoder.WriteString("Units", m_Units);

        encoder.WriteString("Active", m_Active);

        encoder.WriteString("Inactive", m_Inactive);

        encoder.WriteInt32("NumAlms", m_NumAlms);

        encoder.WriteInt32Array("AlmTypes", m_AlmTypes);

        encoder.WriteInt32("ScaleDivsMinorA", m_ScaleDivsMinorA);

        encoder.WriteInt32("ScaleDivsMinorB", m_ScaleDivsMinorB);

        encoder.WriteString("Block", m_Block);

        encoder.WriteString("Field", m_Field);

        encoder.WriteString("Subfield", m_Subfield);

        // PtType is the only byte-sized field, and Decode must read it with ReadByte at the same
        // position.
        encoder.WriteByte("PtType", m_PtType);

        encoder.WriteString("ChanTypeText", m_ChanTypeText);

        encoder.WriteString("PvFmtText", m_PvFmtText);

        encoder.WriteString("PvRepText", m_PvRepText);

        encoder.PopNamespace();
    }

    /// <summary>
    /// Reads the fields in the order Encode wrote them. Scalars go straight into the fields, while
    /// the two collections go through their setters so they can never end up null.
    /// </summary>
    public virtual void Decode(IDecoder decoder)
    {
        decoder.PushNamespace("http://evritor.com/reviewer/Types.xsd");

        m_ChanNo = decoder.ReadInt32("ChanNo");

        m_ChanType = decoder.ReadInt32("ChanType");

        // The inner cast views the decoded Array as ReviewerChannelABBlock[]. The outer cast
        // converts that array into the collection type, and assigning through AB_Pars applies the
        // null-to-empty rule.
        AB_Pars = (ReviewerChannelABBlockCollection)(ReviewerChannelABBlock[])decoder.ReadEncodeableArray("AB_Pars", typeof(ReviewerChannelABBlock));
        m_PvRep = decoder.ReadInt32("PvRep");

        m_PvOffset = decoder.ReadDouble("PvOffset");

        m_PvFmt = decoder.ReadInt32("PvFmt");

        m_PvDecPl = decoder.ReadInt32("PvDecPl");

        m_Descriptor = decoder.ReadString("Descriptor");

        m_Units = decoder.ReadString("Units");

        m_Active = decoder.ReadString("Active");

        m_Inactive = decoder.ReadString("Inactive");

        m_NumAlms = decoder.ReadInt32("NumAlms");

        AlmTypes = decoder.ReadInt32Array("AlmTypes");

        m_ScaleDivsMinorA = decoder.ReadInt32("ScaleDivsMinorA");

        m_ScaleDivsMinorB = decoder.ReadInt32("ScaleDivsMinorB");

        m_Block = decoder.ReadString("Block");

        m_Field = decoder.ReadString("Field");

        m_Subfield = decoder.ReadString("Subfield");

        m_PtType = decoder.ReadByte("PtType");

        m_ChanTypeText = decoder.ReadString("ChanTypeText");

        m_PvFmtText = decoder.ReadString("PvFmtText");

        m_PvRepText = decoder.ReadString("PvRepText");

        decoder.PopNamespace();
    }

    /// <summary>
    /// Returns true for the same reference and false for null or any other type. Otherwise it
    /// compares all 22 fields in declaration order and stops at the first mismatch. Two configs
    /// that differ only in Units pass every earlier check and return false at the Units comparison.
    /// </summary>
    public virtual bool IsEqual(IEncodeable encodeable)
    {
        if (object.ReferenceEquals(this, encodeable))
        {
            return true;
        }

        var value = encodeable as ReviewerChannelConfig;

        if (value == null)
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_ChanNo, value.m_ChanNo))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_ChanType, value.m_ChanType))
        {
            return false;
        }

        // The collections are compared by TypeUtils.IsEqual rather than by reference, so two
        // separately built configs can still count as equal.
        if (!TypeUtils.IsEqual(m_AB_Pars, value.m_AB_Pars))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_PvRep, value.m_PvRep))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_PvOffset, value.m_PvOffset))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_PvFmt, value.m_PvFmt))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_PvDecPl, value.m_PvDecPl))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_Descriptor, value.m_Descriptor))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_Units, value.m_Units))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_Active, value.m_Active))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_Inactive, value.m_Inactive))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_NumAlms, value.m_NumAlms))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_AlmTypes, value.m_AlmTypes))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_ScaleDivsMinorA, value.m_ScaleDivsMinorA))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_ScaleDivsMinorB, value.m_ScaleDivsMinorB))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_Block, value.m_Block))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_Field, value.m_Field))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_Subfield, value.m_Subfield))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_PtType, value.m_PtType))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_ChanTypeText, value.m_ChanTypeText))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_PvFmtText, value.m_PvFmtText))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_PvRepText, value.m_PvRepText))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// MemberwiseClone first gives a shallow copy that shares the original's collection objects.
    /// Each field is then reassigned from TypeUtils.Clone; every cast must match the field's type,
    /// or the unboxing or reference cast throws InvalidCastException.
    /// </summary>
    public virtual object Clone()
    {
        var clone = (ReviewerChannelConfig)this.MemberwiseClone();

        clone.m_ChanNo = (int)TypeUtils.Clone(m_ChanNo);

        clone.m_ChanType = (int)TypeUtils.Clone(m_ChanType);

        // This replaces the shared collection reference from MemberwiseClone with the result of
        // TypeUtils.Clone, cast back to the collection type.
        clone.m_AB_Pars = (ReviewerChannelABBlockCollection)TypeUtils.Clone(m_AB_Pars);

        clone.m_PvRep = (int)TypeUtils.Clone(m_PvRep);

        clone.m_PvOffset = (double)TypeUtils.Clone(m_PvOffset);

        clone.m_PvFmt = (int)TypeUtils.Clone(m_PvFmt);

        clone.m_PvDecPl = (int)TypeUtils.Clone(m_PvDecPl);

        clone.m_Descriptor = (string)TypeUtils.Clone(m_Descriptor);

        clone.m_Units = (string)TypeUtils.Clone(m_Units);

        clone.m_Active = (string)TypeUtils.Clone(m_Active);

        clone.m_Inactive = (string)TypeUtils.Clone(m_Inactive);

        clone.m_NumAlms = (int)TypeUtils.Clone(m_NumAlms);

        clone.m_AlmTypes = (Int32Collection)TypeUtils.Clone(m_AlmTypes);

        clone.m_ScaleDivsMinorA = (int)TypeUtils.Clone(m_ScaleDivsMinorA);

        clone.m_ScaleDivsMinorB = (int)TypeUtils.Clone(m_ScaleDivsMinorB);

        clone.m_Block = (string)TypeUtils.Clone(m_Block);

        clone.m_Field = (string)TypeUtils.Clone(m_Field);

        clone.m_Subfield = (string)TypeUtils.Clone(m_Subfield);

        clone.m_PtType = (byte)TypeUtils.Clone(m_PtType);

        clone.m_ChanTypeText = (string)TypeUtils.Clone(m_ChanTypeText);

        clone.m_PvFmtText = (string)TypeUtils.Clone(m_PvFmtText);

        clone.m_PvRepText = (string)TypeUtils.Clone(m_PvRepText);

        return clone;
    }
    #endregion
}

/// <summary>
/// Holds one time-stamped channel value with its status and two flags. It follows the same encode,
/// decode, compare and clone pattern as the config type, over six fields in DataMember order.
/// </summary>
[DataContract(Namespace = "http://evritor.com/reviewer/Types.xsd")]
public class ReviewerChannelSample : IEncodeable, ICloneable
{
    #region Private Fields

    private bool m_ColorB;
    private double m_PVData;
    private int m_Status;
    /// <summary>
    /// Initialize defaults this to DateTime.MinValue, so a sample whose Time was never set encodes
    /// and compares with that value.
    /// </summary>
    private DateTime m_Time;
    private string m_StatusText;
    private bool m_SpanZoneScaleB;

    #endregion Private Fields

    #region Public Properties

    [DataMember(Name="ColorB", IsRequired=false, Order=1)]
    public bool ColorB
    {
        get
        {
            return m_ColorB;
        }

        set
        {
            m_ColorB = value;
        }
    }

    [DataMember(Name="PVData", IsRequired=false, Order=2)]
    public double PVData
    {
        get
        {
            return m_PVData;
        }

        set
        {
            m_PVData = value;
        }
    }

    [DataMember(Name="Status", IsRequired=false, Order=3)]
    public int Status
    {
        get
        {
            return m_Status;
        }

        set
        {
            m_Status = value;
        }
    }

    [DataMember(Name="Time", IsRequired=false, Order=4)]
    public DateTime Time
    {
        get
        {
            return m_Time;
        }

        set
        {
            m_Time = value;
        }
    }

    [DataMember(Name="StatusText", IsRequired=false, Order=5)]
    public string StatusText
    {
        get
        {
            return m_StatusText;
        }

        set
        {
            m_StatusText = value;
        }
    }

    [DataMember(Name="SpanZoneScaleB", IsRequired=false, Order=6)]
    public bool SpanZoneScaleB
    {
        get
        {
            return m_SpanZoneScaleB;
        }

        set
        {
            m_SpanZoneScaleB = value;
        }
    }
    #endregion

    #region IEncodeable Members
    /// <summary>
    /// Sets the defaults through Initialize: false flags, zero value and status, DateTime.MinValue
    /// time and a null status text.
    /// </summary>
    public ReviewerChannelSample()
    {
        Initialize();
    }

    /// <summary>
    /// Runs Initialize before DataContract deserialization, because that serializer does not run
    /// constructors; members absent from the input keep these defaults.
    /// </summary>
    [OnDeserializing]
    private void Initialize(StreamingContext context)
    {
        Initialize();
    }

    /// <summary>
    /// Resets all six fields; any field added to this type needs a default here.
    /// </summary>
    private void Initialize()
    {
        m_ColorB = false;
        m_PVData = 0;
        m_Status = 0;
        m_Time = DateTime.MinValue;
        m_StatusText = null;
        m_SpanZoneScaleB = false;
    }

    public virtual ExpandedNodeId TypeId
    {
        get { return DataTypeIds.ReviewerChannelSample; }
    }

    public virtual ExpandedNodeId BinaryEncodingId
    {
        get { return ObjectIds.ReviewerChannelSample_Encoding_DefaultBinary; }
    }

    public virtual ExpandedNodeId XmlEncodingId
    {
        get { return ObjectIds.ReviewerChannelSample_Encoding_DefaultXml; }
    }

    /// <summary>
    /// Writes the six fields in DataMember order inside the pushed namespace. Decode reads them
    /// back in the same sequence, so the two methods must change together.
    /// </summary>
    public virtual void Encode(IEncoder encoder)
    {
        encoder.PushNamespace("http://evritor.com/reviewer/Types.xsd");

        encoder.WriteBoolean("ColorB", m_ColorB);

        encoder.WriteDouble("PVData", m_PVData);

        encoder.WriteInt32("Status", m_Status);

        // The timestamp is written as a DateTime value; Decode reads it back with ReadDateTime at
        // the same position.
        encoder.WriteDateTime("Time", m_Time);

        encoder.WriteString("StatusText", m_StatusText);

        encoder.WriteBoolean("SpanZoneScaleB", m_SpanZoneScaleB);

        encoder.PopNamespace();
    }

    /// <summary>
    /// Reads the six fields in the order Encode wrote them, then pops the namespace it pushed. This
    /// type has no collection fields, so every value goes straight into its field.
    /// </summary>
    public virtual void Decode(IDecoder decoder)
    {
        decoder.PushNamespace("http://evritor.com/reviewer/Types.xsd");

        m_ColorB = decoder.ReadBoolean("ColorB");

        m_PVData = decoder.ReadDouble("PVData");

        m_Status = decoder.ReadInt32("Status");

        m_Time = decoder.ReadDateTime("Time");

        m_StatusText = decoder.ReadString("StatusText");

        m_SpanZoneScaleB = decoder.ReadBoolean("SpanZoneScaleB");

        decoder.PopNamespace();
    }

    /// <summary>
    /// Same reference means equal; null or another type means not equal. Otherwise it compares the
    /// six fields in order and returns false at the first difference.
    /// </summary>
    public virtual bool IsEqual(IEncodeable encodeable)
    {
        if (object.ReferenceEquals(this, encodeable))
        {
            return true;
        }

        var value = encodeable as ReviewerChannelSample;

        if (value == null)
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_ColorB, value.m_ColorB))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_PVData, value.m_PVData))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_Status, value.m_Status))
        {
            return false;
        }

        // The timestamps are compared through TypeUtils.IsEqual, so two samples differing only in
        // Time are unequal.
        if (!TypeUtils.IsEqual(m_Time, value.m_Time))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_StatusText, value.m_StatusText))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_SpanZoneScaleB, value.m_SpanZoneScaleB))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Starts from a shallow MemberwiseClone, then reassigns each field from TypeUtils.Clone with
    /// an unboxing or reference cast matching the field type.
    /// </summary>
    public virtual object Clone()
    {
        var clone = (ReviewerChannelSample)this.MemberwiseClone();

        clone.m_ColorB = (bool)TypeUtils.Clone(m_ColorB);

        clone.m_PVData = (double)TypeUtils.Clone(m_PVData);

        clone.m_Status = (int)TypeUtils.Clone(m_Status);

        clone.m_Time = (DateTime)TypeUtils.Clone(m_Time);

        clone.m_StatusText = (string)TypeUtils.Clone(m_StatusText);

        clone.m_SpanZoneScaleB = (bool)TypeUtils.Clone(m_SpanZoneScaleB);

        return clone;
    }
    #endregion
}

/// <summary>
/// Holds one user-history entry as six strings. It follows the same encoding pattern as the other
/// types and can also be built from an ElasticUserHistory record.
/// </summary>
[DataContract(Namespace = "http://evritor.com/reviewer/Types.xsd")]
public class ReviewerEvent : IEncodeable, ICloneable
{
    /// <summary>
    /// Copies the six values from the log record through the properties. Initialize is not called,
    /// but every field is assigned here. The source property ReasonDiff lands in ReasonDif. A null
    /// log throws NullReferenceException.
    /// </summary>
    public ReviewerEvent(ElasticUserHistory log)
    {
        UserId = log.UserId;
        LogType = log.LogType;
        Result = log.Result;
        Description = log.Description;
        ReasonDif = log.ReasonDiff;
        IpFrom = log.IpFrom;
    }
    #region Private Fields

    private string m_UserId;
    private string m_LogType;
    private string m_Result;
    private string m_Description;
    private string m_ReasonDif;
    private string m_IpFrom;

    #endregion Private Fields

    #region Public Properties

    [DataMember(Name="UserId", IsRequired=false, Order=1)]
    public string UserId
    {
        get
        {
            return m_UserId;
        }

        set
        {
            m_UserId = value;
        }
    }

    [DataMember(Name="LogType", IsRequired=false, Order=2)]
    public string LogType
    {
        get
        {
            return m_LogType;
        }

        set
        {
            m_LogType = value;
        }
    }

    [DataMember(Name="Result", IsRequired=false, Order=3)]
    public string Result
    {
        get
        {
            return m_Result;
        }

        set
        {
            m_Result = value;
        }
    }

    [DataMember(Name="Description", IsRequired=false, Order=4)]
    public string Description
    {
        get
        {
            return m_Description;
        }

        set
        {
            m_Description = value;
        }
    }

    [DataMember(Name="ReasonDif", IsRequired=false, Order=5)]
    public string ReasonDif
    {
        get
        {
            return m_ReasonDif;
        }

        set
        {
            m_ReasonDif = value;
        }
    }

    [DataMember(Name="IpFrom", IsRequired=false, Order=6)]
    public string IpFrom
    {
        get
        {
            return m_IpFrom;
        }

        set
        {
            m_IpFrom = value;
        }
    }
    #endregion

    #region IEncodeable Members

    /// <summary>
    /// The parameterless constructor leaves all six strings null through Initialize.
    /// </summary>
    public ReviewerEvent()
    {
        Initialize();
    }

    /// <summary>
    /// Runs Initialize before DataContract deserialization, because that serializer does not run
    /// constructors; strings absent from the input stay null.
    /// </summary>
    [OnDeserializing]
    private void Initialize(StreamingContext context)
    {
        Initialize();
    }

    /// <summary>
    /// Every field is a string, so the reset state is all null; Encode passes these nulls to
    /// WriteString unchanged.
    /// </summary>
    private void Initialize()
    {
        m_UserId = null;
        m_LogType = null;
        m_Result = null;
        m_Description = null;
        m_ReasonDif = null;
        m_IpFrom = null;
    }

    public virtual ExpandedNodeId TypeId
    {
        get { return DataTypeIds.ReviewerEvent; }
    }

    public virtual ExpandedNodeId BinaryEncodingId
    {
        get { return ObjectIds.ReviewerEvent_Encoding_DefaultBinary; }
    }

    public virtual ExpandedNodeId XmlEncodingId
    {
        get { return ObjectIds.ReviewerEvent_Encoding_DefaultXml; }
    }

    /// <summary>
    /// Writes the six strings in DataMember order inside the pushed namespace; Decode must read
    /// them back in the same sequence.
    /// </summary>
    public virtual void Encode(IEncoder encoder)
    {
        encoder.PushNamespace("http://evritor.com/reviewer/Types.xsd");

        encoder.WriteString("UserId", m_UserId);

        encoder.WriteString("LogType", m_LogType);

        encoder.WriteString("Result", m_Result);

        encoder.WriteString("Description", m_Description);

        encoder.WriteString("ReasonDif", m_ReasonDif);

        encoder.WriteString("IpFrom", m_IpFrom);

        encoder.PopNamespace();
    }

    /// <summary>
    /// Reads the six strings in the order Encode wrote them and stores them directly, with no null
    /// substitution.
    /// </summary>
    public virtual void Decode(IDecoder decoder)
    {
        decoder.PushNamespace("http://evritor.com/reviewer/Types.xsd");

        m_UserId = decoder.ReadString("UserId");

        m_LogType = decoder.ReadString("LogType");

        m_Result = decoder.ReadString("Result");

        m_Description = decoder.ReadString("Description");

        m_ReasonDif = decoder.ReadString("ReasonDif");

        m_IpFrom = decoder.ReadString("IpFrom");

        decoder.PopNamespace();
    }

    /// <summary>
    /// Same reference means equal; null or another type means not equal. Otherwise it compares the
    /// six strings in order through TypeUtils.IsEqual and returns false at the first difference.
    /// </summary>
    public virtual bool IsEqual(IEncodeable encodeable)
    {
        if (object.ReferenceEquals(this, encodeable))
        {
            return true;
        }

        var value = encodeable as ReviewerEvent;

        if (value == null)
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_UserId, value.m_UserId))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_LogType, value.m_LogType))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_Result, value.m_Result))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_Description, value.m_Description))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_ReasonDif, value.m_ReasonDif))
        {
            return false;
        }

        if (!TypeUtils.IsEqual(m_IpFrom, value.m_IpFrom))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Starts from a shallow MemberwiseClone and reassigns each string from TypeUtils.Clone, so the
    /// result has the same six values as this instance.
    /// </summary>
    public virtual object Clone()
    {
        var clone = (ReviewerEvent)this.MemberwiseClone();

        clone.m_UserId = (string)TypeUtils.Clone(m_UserId);

        clone.m_LogType = (string)TypeUtils.Clone(m_LogType);

        clone.m_Result = (string)TypeUtils.Clone(m_Result);

        clone.m_Description = (string)TypeUtils.Clone(m_Description);

        clone.m_ReasonDif = (string)TypeUtils.Clone(m_ReasonDif);

        clone.m_IpFrom = (string)TypeUtils.Clone(m_IpFrom);

        return clone;
    }
    #endregion
}
