/*
 * Holds one segment's configuration as a flat record of settings: software version, two intervals,
 * trend units, locale, time-zone and daylight-saving settings, grid layout, and two sets of grid
 * span and zone limits. An instance is either copied from a SegmentRecord or built empty and then
 * filled by a decoder or a DataContract deserializer. It can be serialized in two ways. The
 * DataContract attributes give the properties an XML order of 1 to 27. Encode and Decode write and
 * read the same 27 fields, in that same order, inside one namespace. IsEqual and Clone walk the
 * same list, so a new field must be added to every one of these places together.
 */
using System;
using System.Runtime.Serialization;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using NormeTra.UaBase;

namespace Evritor.Reviewer
{
    /// <summary>
    /// A structure that holds segment configuration data.
    /// </summary>
    [DataContract(Namespace = "http://reviewer.example/Types.xsd")]
    public class ReviewerSegmentConfig : IEncodeable, System.ICloneable
    {
        #region Private Fields
        /// <summary>
        /// Each backing field is read and written directly by Initialize, Decode, IsEqual and
        /// Clone. The public properties are plain pass-throughs with no checks, so any value,
        /// including null strings, is stored as given.
        /// </summary>
        private string m_SWversion;
        private int m_IntervalA;
        private int m_IntervalB;
        private int m_TrendUnits;
        private string m_Language;
        private string m_Country;
        private string m_TzId;
        private int m_TzOffset;
        private string m_TzDstStart;
        private string m_TzDstEnd;
        private int m_GridType;
        private int m_GridDivsOrDecades;
        private int m_GridMinorDivs;
        private int m_GridScaleType;
        private double m_GridSpanLo;
        private double m_GridSpanHi;
        private double m_GridZoneLo;
        private double m_GridZoneHi;
        private double m_GridSpanLoB;
        private double m_GridSpanHiB;
        private double m_GridZoneLoB;
        private double m_GridZoneHiB;
        private string m_OtherMacAddr;
        private string m_OtherInstAddr;
        private string m_GridScaleTypeText;
        private string m_GridTypeText;
        private bool m_TzDstUse;
        #endregion

        /// <summary>
        /// Copies every one of the 27 fields from the record. It does not call Initialize, because
        /// nothing is left unset. A null segment throws at the first access. The record's values
        /// are read once, so later changes to the record do not reach this object.
        /// </summary>
        public ReviewerSegmentConfig(SegmentRecord segment)
        {
            Country = segment.Country;
            GridDivsOrDecades = segment.GridDivsOrDecades;
            GridMinorDivs = segment.GridMinorDivs;
            // The grid scale type is stored twice: as its integer value and as the text that
            // ToString gives. Both are taken from the same source value here, so they agree at
            // this point.
            GridScaleType = (int)segment.GridScaleType;
            GridScaleTypeText = segment.GridScaleType.ToString();
            GridSpanHi = segment.GridSpanHigh;
            GridSpanHiB = segment.GridSpanHighB;
            GridSpanLo = segment.GridSpanLow;
            GridSpanLoB = segment.GridSpanLowB;
            // The grid type is split into an integer and its text in the same way as the grid
            // scale type above.
            GridType = (int)segment.GridType;
            GridTypeText = segment.GridType.ToString();
            GridZoneHi = segment.GridZoneHigh;
            GridZoneHiB = segment.GridZoneHighB;
            GridZoneLo = segment.GridZoneLow;
            GridZoneLoB = segment.GridZoneLowB;
            IntervalA = segment.IntervalA;
            IntervalB = segment.IntervalB;
            Language = segment.Language;
            OtherInstAddr = segment.OtherInstAddr;
            OtherMacAddr = segment.OtherMacAddr;
            SWversion = segment.SWversion;
            TrendUnits = segment.TrendUnits;
            TzDstEnd = segment.TzDstEnd;
            TzDstStart = segment.TzDstStart;
            TzId = segment.TzId;
            TzOffset = segment.TzOffset;
            TzDstUse = segment.TzDstUse;
        }
        /// <summary>
        /// Used when the object is filled afterwards, for example by Decode or by the property
        /// setters. Initialize leaves every string null, every number zero and the flag false.
        /// </summary>
        public ReviewerSegmentConfig()
        {
            Initialize();
        }

        /// <summary>
        /// DataContract deserialization does not run a constructor. This hook therefore calls
        /// Initialize before the members are read, so any member missing from the input keeps the
        /// reset value.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context) { Initialize(); }

        /// <summary>
        /// Resets all 27 fields. Decode does not call this method, because it overwrites every
        /// field itself.
        /// </summary>
        private void Initialize()
        {
            m_SWversion = null;
            m_IntervalA = 0;
            m_IntervalB = 0;
            m_TrendUnits = 0;
            m_Language = null;
            m_Country = null;
            m_TzId = null;
            m_TzOffset = 0;
            m_TzDstStart = null;
            m_TzDstEnd = null;
            m_GridType = 0;
            m_GridDivsOrDecades = 0;
            m_GridMinorDivs = 0;
            m_GridScaleType = 0;
            m_GridSpanLo = 0;
            m_GridSpanHi = 0;
            m_GridZoneLo = 0;
            m_GridZoneHi = 0;
            m_GridSpanLoB = 0;
            m_GridSpanHiB = 0;
            m_GridZoneLoB = 0;
            m_GridZoneHiB = 0;
            m_OtherMacAddr = null;
            m_OtherInstAddr = null;
            m_GridScaleTypeText = null;
            m_GridTypeText = null;
            m_TzDstUse = false;
        }

        /// <summary>
        /// Every property carries a DataMember with an explicit Name and an Order from 1 to 27.
        /// IsRequired is false on each, so a deserializer accepts input that omits any of them.
        /// Changing a Name or an Order changes the XML contract, so keep them matched with the
        /// names used in Encode and Decode.
        /// </summary>
        [DataMember(Name = "SWversion", IsRequired = false, Order = 1)]
        public string SWversion
        {
            get { return m_SWversion; }
            set { m_SWversion = value; }
        }

        [DataMember(Name = "IntervalA", IsRequired = false, Order = 2)]
        public int IntervalA
        {
            get { return m_IntervalA; }
            set { m_IntervalA = value; }
        }

        [DataMember(Name = "IntervalB", IsRequired = false, Order = 3)]
        public int IntervalB
        {
            get { return m_IntervalB; }
            set { m_IntervalB = value; }
        }

        [DataMember(Name = "TrendUnits", IsRequired = false, Order = 4)]
        public int TrendUnits
        {
            get { return m_TrendUnits; }
            set { m_TrendUnits = value; }
        }

        [DataMember(Name = "Language", IsRequired = false, Order = 5)]
        public string Language
        {
            get { return m_Language; }
            set { m_Language = value; }
        }

        [DataMember(Name = "Country", IsRequired = false, Order = 6)]
        public string Country
        {
            get { return m_Country; }
            set { m_Country = value; }
        }

        [DataMember(Name = "TzId", IsRequired = false, Order = 7)]
        public string TzId
        {
            get { return m_TzId; }
            set { m_TzId = value; }
        }

        /// <summary>
        /// The offset is a plain integer. Nothing here checks its range or relates it to TzId or to
        /// the daylight-saving fields.
        /// </summary>
        [DataMember(Name = "TzOffset", IsRequired = false, Order = 8)]
        public int TzOffset
        {
            get { return m_TzOffset; }
            set { m_TzOffset = value; }
        }

        [DataMember(Name = "TzDstStart", IsRequired = false, Order = 9)]
        public string TzDstStart
        {
            get { return m_TzDstStart; }
            set { m_TzDstStart = value; }
        }

        [DataMember(Name = "TzDstEnd", IsRequired = false, Order = 10)]
        public string TzDstEnd
        {
            get { return m_TzDstEnd; }
            set { m_TzDstEnd = value; }
        }

        /// <summary>
        /// Any integer is accepted here. Setting it does not update GridTypeText, so after a direct
        /// assignment the two can disagree.
        /// </summary>
        [DataMember(Name = "GridType", IsRequired = false, Order = 11)]
        public int GridType
        {
            get { return m_GridType; }
            set { m_GridType = value; }
        }

        [DataMember(Name = "GridDivsOrDecades", IsRequired = false, Order = 12)]
        public int GridDivsOrDecades
        {
            get { return m_GridDivsOrDecades; }
            set { m_GridDivsOrDecades = value; }
        }

        [DataMember(Name = "GridMinorDivs", IsRequired = false, Order = 13)]
        public int GridMinorDivs
        {
            get { return m_GridMinorDivs; }
            set { m_GridMinorDivs = value; }
        }

        /// <summary>
        /// Setting this property does not change GridScaleTypeText. Callers who change one must
        /// also set the other if they need both to match.
        /// </summary>
        [DataMember(Name = "GridScaleType", IsRequired = false, Order = 14)]
        public int GridScaleType
        {
            get { return m_GridScaleType; }
            set { m_GridScaleType = value; }
        }

        /// <summary>
        /// No code in this class checks that the Lo limits are below the Hi limits, for either the
        /// span or the zone pair. The B set of limits is stored and compared independently of the
        /// first set.
        /// </summary>
        [DataMember(Name = "GridSpanLo", IsRequired = false, Order = 15)]
        public double GridSpanLo
        {
            get { return m_GridSpanLo; }
            set { m_GridSpanLo = value; }
        }

        [DataMember(Name = "GridSpanHi", IsRequired = false, Order = 16)]
        public double GridSpanHi
        {
            get { return m_GridSpanHi; }
            set { m_GridSpanHi = value; }
        }

        [DataMember(Name = "GridZoneLo", IsRequired = false, Order = 17)]
        public double GridZoneLo
        {
            get { return m_GridZoneLo; }
            set { m_GridZoneLo = value; }
        }

        [DataMember(Name = "GridZoneHi", IsRequired = false, Order = 18)]
        public double GridZoneHi
        {
            get { return m_GridZoneHi; }
            set { m_GridZoneHi = value; }
        }

        [DataMember(Name = "GridSpanLoB", IsRequired = false, Order = 19)]
        public double GridSpanLoB
        {
            get { return m_GridSpanLoB; }
            set { m_GridSpanLoB = value; }
        }

        [DataMember(Name = "GridSpanHiB", IsRequired = false, Order = 20)]
        public double GridSpanHiB
        {
            get { return m_GridSpanHiB; }
            set { m_GridSpanHiB = value; }
        }

        [DataMember(Name = "GridZoneLoB", IsRequired = false, Order = 21)]
        public double GridZoneLoB
        {
            get { return m_GridZoneLoB; }
            set { m_GridZoneLoB = value; }
        }

        [DataMember(Name = "GridZoneHiB", IsRequired = false, Order = 22)]
        public double GridZoneHiB
        {
            get { return m_GridZoneHiB; }
            set { m_GridZoneHiB = value; }
        }

        [DataMember(Name = "OtherMacAddr", IsRequired = false, Order = 23)]
        public string OtherMacAddr
        {
            get { return m_OtherMacAddr; }
            set { m_OtherMacAddr = value; }
        }

        [DataMember(Name = "OtherInstAddr", IsRequired = false, Order = 24)]
        public string OtherInstAddr
        {
            get { return m_OtherInstAddr; }
            set { m_OtherInstAddr = value; }
        }

        /// <summary>
        /// Only the constructor that takes a SegmentRecord derives this text. Decode and the setter
        /// store whatever string they are given.
        /// </summary>
        [DataMember(Name = "GridScaleTypeText", IsRequired = false, Order = 25)]
        public string GridScaleTypeText
        {
            get { return m_GridScaleTypeText; }
            set { m_GridScaleTypeText = value; }
        }

        [DataMember(Name = "GridTypeText", IsRequired = false, Order = 26)]
        public string GridTypeText
        {
            get { return m_GridTypeText; }
            set { m_GridTypeText = value; }
        }

        [DataMember(Name = "TzDstUse", IsRequired = false, Order = 27)]
        public bool TzDstUse
        {
            get { return m_TzDstUse; }
            set { m_TzDstUse = value; }
        }
        #region IEncodeable Members
        /// <summary>
        /// TypeId and the two encoding ids return constants from DataTypeIds and ObjectIds. The
        /// encoding framework uses them to identify this type and its binary and XML encodings, so
        /// they must stay unique to this class.
        /// </summary>
        public virtual ExpandedNodeId TypeId
        {
            get { return DataTypeIds.ReviewerSegmentConfig; }
        }

        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.ReviewerSegmentConfig_Encoding_DefaultBinary; }
        }

        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.ReviewerSegmentConfig_Encoding_DefaultXml; }
        }

        /// <summary>
        /// The namespace is pushed first so that the field names below are qualified by it.
        /// PopNamespace must follow, or later writes by the caller would stay in this namespace.
        /// The 27 writes use the same names and order as Decode and the DataMember attributes.
        /// Reordering or renaming one list alone would make data written by one side unreadable or
        /// misassigned on the other.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace("http://reviewer.example/Types.xsd");

            // Strings are passed as they are, so a null SWversion or other null string goes to the
            // encoder unchanged.
            encoder.WriteString("SWversion", SWversion);
            encoder.WriteInt32("IntervalA", IntervalA);
            encoder.WriteInt32("IntervalB", IntervalB);
            encoder.WriteInt32("TrendUnits", TrendUnits);
            encoder.WriteString("Language", Language);
            encoder.WriteString("Country", Country);
            encoder.WriteString("TzId", TzId);
            encoder.WriteInt32("TzOffset", TzOffset);
            encoder.WriteString("TzDstStart", TzDstStart);
            encoder.WriteString("TzDstEnd", TzDstEnd);
            encoder.WriteInt32("GridType", GridType);
            encoder.WriteInt32("GridDivsOrDecades", GridDivsOrDecades);
            encoder.WriteInt32("GridMinorDivs", GridMinorDivs);
            encoder.WriteInt32("GridScaleType", GridScaleType);
            encoder.WriteDouble("GridSpanLo", GridSpanLo);
            encoder.WriteDouble("GridSpanHi", GridSpanHi);
            encoder.WriteDouble("GridZoneLo", GridZoneLo);
            encoder.WriteDouble("GridZoneHi", GridZoneHi);
            encoder.WriteDouble("GridSpanLoB", GridSpanLoB);
            encoder.WriteDouble("GridSpanHiB", GridSpanHiB);
            encoder.WriteDouble("GridZoneLoB", GridZoneLoB);
            encoder.WriteDouble("GridZoneHiB", GridZoneHiB);
            encoder.WriteString("OtherMacAddr", OtherMacAddr);
            encoder.WriteString("OtherInstAddr", OtherInstAddr);
            encoder.WriteString("GridScaleTypeText", GridScaleTypeText);
            encoder.WriteString("GridTypeText", GridTypeText);
            encoder.WriteBoolean("TzDstUse", TzDstUse);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Reads the fields in exactly the order Encode wrote them, assigning the backing fields
        /// directly. Every field is overwritten, so no earlier value survives a decode. The
        /// namespace is popped at the end to balance the push, as in Encode.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace("http://reviewer.example/Types.xsd");

            m_SWversion = decoder.ReadString("SWversion");
            m_IntervalA = decoder.ReadInt32("IntervalA");
            m_IntervalB = decoder.ReadInt32("IntervalB");
            m_TrendUnits = decoder.ReadInt32("TrendUnits");
            m_Language = decoder.ReadString("Language");
            m_Country = decoder.ReadString("Country");
            m_TzId = decoder.ReadString("TzId");
            m_TzOffset = decoder.ReadInt32("TzOffset");
            m_TzDstStart = decoder.ReadString("TzDstStart");
            m_TzDstEnd = decoder.ReadString("TzDstEnd");
            m_GridType = decoder.ReadInt32("GridType");
            m_GridDivsOrDecades = decoder.ReadInt32("GridDivsOrDecades");
            m_GridMinorDivs = decoder.ReadInt32("GridMinorDivs");
            m_GridScaleType = decoder.ReadInt32("GridScaleType");
            m_GridSpanLo = decoder.ReadDouble("GridSpanLo");
            m_GridSpanHi = decoder.ReadDouble("GridSpanHi");
            m_GridZoneLo = decoder.ReadDouble("GridZoneLo");
            m_GridZoneHi = decoder.ReadDouble("GridZoneHi");
            m_GridSpanLoB = decoder.ReadDouble("GridSpanLoB");
            m_GridSpanHiB = decoder.ReadDouble("GridSpanHiB");
            m_GridZoneLoB = decoder.ReadDouble("GridZoneLoB");
            m_GridZoneHiB = decoder.ReadDouble("GridZoneHiB");
            m_OtherMacAddr = decoder.ReadString("OtherMacAddr");
            m_OtherInstAddr = decoder.ReadString("OtherInstAddr");
            m_GridScaleTypeText = decoder.ReadString("GridScaleTypeText");
            m_GridTypeText = decoder.ReadString("GridTypeText");
            m_TzDstUse = decoder.ReadBoolean("TzDstUse");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Returns true at once when both references are the same object. Next, the `as` cast
        /// yields null for a null argument or a different type, and the method returns false.
        /// Otherwise it compares all 27 fields in declaration order and returns false at the first
        /// difference.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // Because `as` also accepts derived types, a subclass instance whose base fields match
            // compares as equal from this side.
            ReviewerSegmentConfig value = encodeable as ReviewerSegmentConfig;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_SWversion, value.m_SWversion)) return false;
            if (!TypeUtils.IsEqual(m_IntervalA, value.m_IntervalA)) return false;
            if (!TypeUtils.IsEqual(m_IntervalB, value.m_IntervalB)) return false;
            if (!TypeUtils.IsEqual(m_TrendUnits, value.m_TrendUnits)) return false;
            if (!TypeUtils.IsEqual(m_Language, value.m_Language)) return false;
            if (!TypeUtils.IsEqual(m_Country, value.m_Country)) return false;
            if (!TypeUtils.IsEqual(m_TzId, value.m_TzId)) return false;
            if (!TypeUtils.IsEqual(m_TzOffset, value.m_TzOffset)) return false;
            if (!TypeUtils.IsEqual(m_TzDstStart, value.m_TzDstStart)) return false;
            if (!TypeUtils.IsEqual(m_TzDstEnd, value.m_TzDstEnd)) return false;
            if (!TypeUtils.IsEqual(m_GridType, value.m_GridType)) return false;
            if (!TypeUtils.IsEqual(m_GridDivsOrDecades, value.m_GridDivsOrDecades)) return false;
            if (!TypeUtils.IsEqual(m_GridMinorDivs, value.m_GridMinorDivs)) return false;
            if (!TypeUtils.IsEqual(m_GridScaleType, value.m_GridScaleType)) return false;
            // The double fields go through TypeUtils.IsEqual like the others, so whatever rule it
            // applies to doubles decides equality here, with no tolerance added by this class.
            if (!TypeUtils.IsEqual(m_GridSpanLo, value.m_GridSpanLo)) return false;
            if (!TypeUtils.IsEqual(m_GridSpanHi, value.m_GridSpanHi)) return false;
            if (!TypeUtils.IsEqual(m_GridZoneLo, value.m_GridZoneLo)) return false;
            if (!TypeUtils.IsEqual(m_GridZoneHi, value.m_GridZoneHi)) return false;
            if (!TypeUtils.IsEqual(m_GridSpanLoB, value.m_GridSpanLoB)) return false;
            if (!TypeUtils.IsEqual(m_GridSpanHiB, value.m_GridSpanHiB)) return false;
            if (!TypeUtils.IsEqual(m_GridZoneLoB, value.m_GridZoneLoB)) return false;
            if (!TypeUtils.IsEqual(m_GridZoneHiB, value.m_GridZoneHiB)) return false;
            if (!TypeUtils.IsEqual(m_OtherMacAddr, value.m_OtherMacAddr)) return false;
            if (!TypeUtils.IsEqual(m_OtherInstAddr, value.m_OtherInstAddr)) return false;
            if (!TypeUtils.IsEqual(m_GridScaleTypeText, value.m_GridScaleTypeText)) return false;
            if (!TypeUtils.IsEqual(m_GridTypeText, value.m_GridTypeText)) return false;
            if (!TypeUtils.IsEqual(m_TzDstUse, value.m_TzDstUse)) return false;

            return true;
        }

        /// <summary>
        /// Produces a copy whose fields hold the same values as this object. Changing a field of
        /// the clone through its setters then leaves the original untouched, and the reverse holds
        /// too.
        /// </summary>
        public virtual object Clone()
        {
            // MemberwiseClone keeps the runtime type, so cloning a subclass yields that subclass.
            // It also copies every field before the reassignments below.
            ReviewerSegmentConfig clone = (ReviewerSegmentConfig)base.MemberwiseClone();

            clone.m_SWversion = (string)TypeUtils.Clone(this.m_SWversion);
            // The value-type fields are boxed into TypeUtils.Clone and unboxed by these casts.
            // Each cast must name the field's exact type, or the unboxing throws.
            clone.m_IntervalA = (int)TypeUtils.Clone(this.m_IntervalA);
            clone.m_IntervalB = (int)TypeUtils.Clone(this.m_IntervalB);
            clone.m_TrendUnits = (int)TypeUtils.Clone(this.m_TrendUnits);
            clone.m_Language = (string)TypeUtils.Clone(this.m_Language);
            clone.m_Country = (string)TypeUtils.Clone(this.m_Country);
            clone.m_TzId = (string)TypeUtils.Clone(this.m_TzId);
            clone.m_TzOffset = (int)TypeUtils.Clone(this.m_TzOffset);
            clone.m_TzDstStart = (string)TypeUtils.Clone(this.m_TzDstStart);
            clone.m_TzDstEnd = (string)TypeUtils.Clone(this.m_TzDstEnd);
            clone.m_GridType = (int)TypeUtils.Clone(this.m_GridType);
            clone.m_GridDivsOrDecades = (int)TypeUtils.Clone(this.m_GridDivsOrDecades);
            clone.m_GridMinorDivs = (int)TypeUtils.Clone(this.m_GridMinorDivs);
            clone.m_GridScaleType = (int)TypeUtils.Clone(this.m_GridScaleType);
            clone.m_GridSpanLo = (double)TypeUtils.Clone(this.m_GridSpanLo);
            clone.m_GridSpanHi = (double)TypeUtils.Clone(this.m_GridSpanHi);
            clone.m_GridZoneLo = (double)TypeUtils.Clone(this.m_GridZoneLo);
            clone.m_GridZoneHi = (double)TypeUtils.Clone(this.m_GridZoneHi);
            clone.m_GridSpanLoB = (double)TypeUtils.Clone(this.m_GridSpanLoB);
            clone.m_GridSpanHiB = (double)TypeUtils.Clone(this.m_GridSpanHiB);
            clone.m_GridZoneLoB = (double)TypeUtils.Clone(this.m_GridZoneLoB);
            clone.m_GridZoneHiB = (double)TypeUtils.Clone(this.m_GridZoneHiB);
            clone.m_OtherMacAddr = (string)TypeUtils.Clone(this.m_OtherMacAddr);
            clone.m_OtherInstAddr = (string)TypeUtils.Clone(this.m_OtherInstAddr);
            clone.m_GridScaleTypeText = (string)TypeUtils.Clone(this.m_GridScaleTypeText);
            clone.m_GridTypeText = (string)TypeUtils.Clone(this.m_GridTypeText);
            clone.m_TzDstUse = (bool)TypeUtils.Clone(this.m_TzDstUse);

            return clone;
        }
        #endregion
    }
}
