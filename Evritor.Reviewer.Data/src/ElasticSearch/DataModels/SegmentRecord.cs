/*
 * Describes one recorded segment as an Elasticsearch document whose properties carry NEST mapping
 * attributes, and derives the document id from the record's own contents. A record is built empty,
 * from named optional values, or as a copy of another record. ToString joins the descriptive
 * fields in a fixed order and DocumentId hashes that text, so two records with equal fields get
 * the same id.
 */
namespace Evritor.Reviewer.Data.ElasticSearch.DataModels;

using Evritor.Data.Uhh.FileRecord;
using Evritor.Reviewer.Common.EsMigration;
using Nest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

[ElasticsearchType(RelationName = "segment")]
public class SegmentRecord : BaseRecord
{
    /// <summary>
    /// Leaves PointTypes and ChannelHeaders null. ToString, and with it DocumentId, reads both
    /// lists, so they must be assigned before either is used.
    /// </summary>
    public SegmentRecord()
    {
    }

    /// <summary>
    /// Every argument is optional, so callers can name only the values they have. Null lists become
    /// empty lists, which keeps ToString from failing on them.
    /// </summary>
    public SegmentRecord(
        string id = "",
        string groupId = "",
        string swVersion = "",
        int nameProperties = 0,
        string instrumentName = "",
        string groupName = "",
        List<PointType> pointTypes = null,
        int intervalA = 0,
        int intervalB = 0,
        int trendUnits = 0,
        string language = "",
        string country = "",
        string tzId = "",
        int tzOffset = 0,
        string tzDstStart = "",
        string tzDstEnd = "",
        bool tzDstUse = false,
        GridType uhhGridType = GridType.Over24HoursNoFrame,
        int gridDivsOrDecades = 0,
        int gridMinorDivs = 0, 
        GridScaleType gridScaleType = GridScaleType.Linear,
        double gridSpanLow = 0.0,
        double gridSpanHigh = 0.0,
        double gridZoneLow = 0.0,
        double gridZoneHigh = 0.0,
        double gridSpanLowB = 0.0,
        double gridSpanHighB = 0.0,
        double gridZoneLowB = 0.0,
        double gridZoneHighB = 0.0,
        string otherMacAdd = "",
        string otherInstAddr = "",
        List<ChannelHeader> channelHeaders = null)
    {
        // Id is stored but does not enter ToString, so it has no effect on DocumentId.
        this.Id = id;
        this.GroupId = groupId;
        this.SWversion = swVersion;
        this.NameProperties = nameProperties;
        this.InstrumentName = instrumentName;
        this.GroupName = groupName;
        // A fresh list is filled instead of keeping the caller's list, so adding to or removing
        // from the argument afterwards leaves this record unchanged. The elements themselves are
        // shared.
        this.PointTypes = new List<PointType>();
        if (pointTypes != null)
        {
            foreach (PointType pointType in pointTypes)
            {
                this.PointTypes.Add(pointType);
            }
        }
        this.IntervalA = intervalA;
        this.IntervalB = intervalB;
        this.TrendUnits = trendUnits;
        this.Language = language;
        this.Country = country;
        this.TzId = tzId;
        this.TzOffset = tzOffset;
        this.TzDstStart = tzDstStart;
        this.TzDstEnd = tzDstEnd;
        this.TzDstUse = tzDstUse;
        this.GridType = uhhGridType;
        this.GridDivsOrDecades = gridDivsOrDecades;
        this.GridMinorDivs = gridMinorDivs;
        this.GridScaleType = gridScaleType;
        this.GridSpanLow = gridSpanLow;
        this.GridSpanHigh = gridSpanHigh;
        this.GridZoneLow = gridZoneLow;
        this.GridZoneHigh = gridZoneHigh;
        this.GridSpanLowB = gridSpanLowB;
        this.GridSpanHighB = gridSpanHighB;
        this.GridZoneLowB = gridZoneLowB;
        this.GridZoneHighB = gridZoneHighB;
        this.OtherMacAddr = otherMacAdd;
        this.OtherInstAddr = otherInstAddr;
        // Channel headers are added as given rather than cloned as in the copy constructor, so
        // each header object passed here is shared with the caller.
        this.ChannelHeaders = new List<ChannelHeader>();
        if (channelHeaders != null)
        {
            foreach (ChannelHeader channelHeader in channelHeaders)
            {
                this.ChannelHeaders.Add(channelHeader);
            }
        }
    }

    /// <summary>
    /// Copies another record field by field, and a null argument throws ArgumentNullException. The
    /// source's PointTypes and ChannelHeaders must be non-null, because the list constructor and
    /// the loop below read them.
    /// </summary>
    public SegmentRecord(SegmentRecord segmentRecord)
    {
        if (segmentRecord == null) throw new ArgumentNullException(nameof(segmentRecord));
        this.Id = segmentRecord.Id;
        this.GroupId = segmentRecord.GroupId;
        this.SWversion = segmentRecord.SWversion;
        this.NameProperties = segmentRecord.NameProperties;
        this.InstrumentName = segmentRecord.InstrumentName;
        this.GroupName = segmentRecord.GroupName;
        // A new list with the same elements, so membership is independent of the source but the
        // elements are not copied.
        this.PointTypes = new List<PointType>(segmentRecord.PointTypes);
        this.IntervalA = segmentRecord.IntervalA;
        this.IntervalB = segmentRecord.IntervalB;
        this.TrendUnits = segmentRecord.TrendUnits;
        this.Language = segmentRecord.Language;
        this.Country = segmentRecord.Country;
        this.TzId = segmentRecord.TzId;
        this.TzOffset = segmentRecord.TzOffset;
        this.TzDstStart = segmentRecord.TzDstStart;
        this.TzDstEnd = segmentRecord.TzDstEnd;
        this.TzDstUse = segmentRecord.TzDstUse;
        this.GridType = segmentRecord.GridType;
        this.GridDivsOrDecades = segmentRecord.GridDivsOrDecades;
        this.GridMinorDivs = segmentRecord.GridMinorDivs;
        this.GridScaleType = segmentRecord.GridScaleType;
        this.GridSpanLow = segmentRecord.GridSpanLow;
        this.GridSpanHigh = segmentRecord.GridSpanHigh;
        this.GridZoneLow = segmentRecord.GridZoneLow;
        this.GridZoneHigh = segmentRecord.GridZoneHigh;
        this.GridSpanLowB = segmentRecord.GridSpanLowB;
        this.GridSpanHighB = segmentRecord.GridSpanHighB;
        this.GridZoneLowB = segmentRecord.GridZoneLowB;
        this.GridZoneHighB = segmentRecord.GridZoneHighB;
        this.OtherMacAddr = segmentRecord.OtherMacAddr;
        this.OtherInstAddr = segmentRecord.OtherInstAddr;
        this.ChannelHeaders = new List<ChannelHeader>();
        foreach (ChannelHeader channelHeader in segmentRecord.ChannelHeaders)
        {
            // Each header is rebuilt through its own copy constructor, so editing a header on the
            // copy leaves the source record's header untouched.
            this.ChannelHeaders.Add(new ChannelHeader(channelHeader));
        }
    }


    [Keyword]
    public string Id { get; set; }

    [Date(Name = "@timestamp")]
    public DateTime TimeStamp { get; set; }

    [Keyword]
    public string GroupId { get; set; }

    [Keyword]
    public string SWversion { get; set; }

    [Number(NumberType.Integer)]
    public int NameProperties { get; set; }

    [Keyword]
    public string InstrumentName { get; set; }

    [Keyword]
    public string GroupName { get; set; }

    public List<PointType> PointTypes { get; set; }

    [Number(NumberType.Integer)]
    public int IntervalA { get; set; }

    [Number(NumberType.Integer)]
    public int IntervalB { get; set; }

    [Number(NumberType.Integer)]
    public int TrendUnits { get; set; }

    [Keyword]
    public string Language { get; set; }

    [Keyword]
    public string Country { get; set; }

    [Keyword]
    public string TzId { get; set; }

    [Number(NumberType.Integer)]
    public int TzOffset { get; set; }

    [Keyword]
    public string TzDstStart { get; set; }

    [Keyword]
    public string TzDstEnd { get; set; }

    [Boolean]
    public bool TzDstUse { get; set; }

    public GridType GridType { get; set; }

    [Number(NumberType.Integer)]
    public int GridDivsOrDecades { get; set; }

    [Number(NumberType.Integer)]
    public int GridMinorDivs { get; set; }

    public GridScaleType GridScaleType { get; set; }

    [Number(NumberType.Double)]
    public double GridSpanLow { get; set; }

    [Number(NumberType.Double)]
    public double GridSpanHigh { get; set; }

    [Number(NumberType.Double)]
    public double GridZoneLow { get; set; }

    [Number(NumberType.Double)]
    public double GridZoneHigh { get; set; }

    [Number(NumberType.Double)]
    public double GridSpanLowB { get; set; }

    [Number(NumberType.Double)]
    public double GridSpanHighB { get; set; }

    [Number(NumberType.Double)]
    public double GridZoneLowB { get; set; }

    [Number(NumberType.Double)]
    public double GridZoneHighB { get; set; }

    [Keyword]
    public string OtherMacAddr { get; set; }

    [Keyword]
    public string OtherInstAddr { get; set; }

    /// <summary>
    /// StartTime and EndTime, like TimeStamp, are absent from ToString, so two records that differ
    /// only in these times share a DocumentId.
    /// </summary>
    [Date]
    public DateTime StartTime { get; set; }

    [Date]
    public DateTime EndTime { get; set; }

    public List<ChannelHeader> ChannelHeaders { get; set; }

    /// <summary>
    /// Computed on every read from the current field values, so any change to a field that ToString
    /// includes yields a different id.
    /// </summary>
    public string DocumentId => ElasticSearchExtentions.ToHash(ToString());

    /// <summary>
    /// Order matters: moving, adding or removing a field here changes DocumentId for every record.
    /// Both lists are flattened with the same comma as the other fields, so two point types add two
    /// fields while an empty list adds one empty field. The field count therefore varies with list
    /// length.
    /// </summary>
    public override string ToString()
    {
        return string.Join(
            ",",
            this.GroupId.ToStringOrEmpty(),
            this.SWversion.ToStringOrEmpty(),
            this.NameProperties.ToStringOrEmpty(),
            this.InstrumentName.ToStringOrEmpty(),
            this.GroupName.ToStringOrEmpty(), 
            string.Join(",", this.PointTypes.Select(p => p.ToStringOrEmpty())),
            this.IntervalA.ToStringOrEmpty(),
            this.IntervalB.ToStringOrEmpty(),
            this.TrendUnits.ToStringOrEmpty(),
            this.Language.ToStringOrEmpty(),
            this.Country.ToStringOrEmpty(),
            this.TzId.ToStringOrEmpty(),
            this.TzOffset.ToStringOrEmpty(),
            this.TzDstStart.ToStringOrEmpty(),
            this.TzDstEnd.ToStringOrEmpty(),
            this.TzDstUse.ToStringOrEmpty(),
            this.GridType.ToStringOrEmpty(),
            this.GridDivsOrDecades.ToStringOrEmpty(),
            this.GridMinorDivs.ToStringOrEmpty(),
            this.GridScaleType.ToStringOrEmpty(),
            this.GridSpanLow.ToStringOrEmpty(),
            this.GridSpanHigh.ToStringOrEmpty(),
            this.GridZoneLow.ToStringOrEmpty(),
            this.GridZoneHigh.ToStringOrEmpty(),
            this.GridSpanLowB.ToStringOrEmpty(),
            this.GridSpanHighB.ToStringOrEmpty(),
            this.GridZoneLowB.ToStringOrEmpty(),
            this.GridZoneHighB.ToStringOrEmpty(),
            this.OtherMacAddr.ToStringOrEmpty(),
            this.OtherInstAddr.ToStringOrEmpty(),
            string.Join(",", this.ChannelHeaders.Select(ch => ch.ToString()))
        );
    }

}
