/*
 * Extends the segment document with the time the segment belongs to, held in SegmentDateTime.
 * Neither constructor calls a SegmentRecord constructor. Instead each copies every base field
 * itself, so the base parameterless constructor runs first and its null lists are then replaced.
 * ToString is inherited unchanged and leaves out SegmentDateTime, so a record here gets the same
 * DocumentId as a SegmentRecord with equal fields.
 */
namespace Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Data.Uhh.FileRecord;
using System;
using System.Collections.Generic;

/// <summary>
/// This is a specialized version of the SegmentRecord that includes the segment time.
/// </summary>
public class SegmentRecordWithTime : SegmentRecord
{
    /// <summary>
    /// Builds from an existing record plus a time, and a null record throws ArgumentNullException.
    /// It repeats the base copy constructor, copying the point type list and cloning each channel
    /// header, so a new base field must be added here as well as there.
    /// </summary>
    public SegmentRecordWithTime(DateTime segmentDateTime, SegmentRecord segmentRecord)
    {
        if (segmentRecord == null) throw new ArgumentNullException(nameof(segmentRecord));
        this.SegmentDateTime = segmentDateTime;
        this.Id = segmentRecord.Id;
        this.GroupId = segmentRecord.GroupId;
        this.SWversion = segmentRecord.SWversion;
        this.NameProperties = segmentRecord.NameProperties;
        this.InstrumentName = segmentRecord.InstrumentName;
        this.GroupName = segmentRecord.GroupName;
        // The source's PointTypes must be non-null, because the List constructor throws
        // ArgumentNullException on a null collection.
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
            // Cloning each header keeps later edits on this object from reaching the source
            // record.
            this.ChannelHeaders.Add(new ChannelHeader(channelHeader));
        }
    }

    /// <summary>
    /// Parameters match the base class's optional-parameter constructor, except that
    /// segmentDateTime is inserted second. Callers passing positional arguments must allow for that
    /// shift.
    /// </summary>
    public SegmentRecordWithTime(string id="", 
                                 DateTime segmentDateTime=default, 
                                 string groupId="", 
                                 string swVersion="", 
                                 int nameProperties=0, 
                                 string instrumentName="", 
                                 string groupName = "", 
                                 List<PointType> pointTypes=null, 
                                 int intervalA=0,
                                 int intervalB = 0, 
                                 int trendUnits = 0, 
                                 string language="", 
                                 string country="",
                                 string tzId="", 
                                 int tzOffset = 0, 
                                 string tzDstStart="", 
                                 string tzDstEnd="", 
                                 bool tzDstUse = false, 
                                 GridType uhhGridType = GridType.Over24HoursNoFrame,
                                 int gridDivsOrDecades=0, 
                                 int gridMinorDivs = 0, 
                                 GridScaleType gridScaleType = GridScaleType.Linear, 
                                 double gridSpanLow=0.0,
                                 double gridSpanHigh = 0.0, 
                                 double gridZoneLow = 0.0, 
                                 double gridZoneHigh = 0.0, 
                                 double gridSpanLowB = 0.0, 
                                 double gridSpanHighB = 0.0, 
                                 double gridZoneLowB = 0.0,
                                 double gridZoneHighB = 0.0, 
                                 string otherMacAdd="", 
                                 string otherInstAddr="", 
                                 List<ChannelHeader> channelHeaders=null)
    {
        this.Id = id;
        // Rebuilding from Ticks keeps the clock value but resets Kind to Unspecified. A UTC input
        // of 10:00 stays 10:00 but no longer reports itself as UTC. With the default argument the
        // value is DateTime.MinValue, ticks 0.
        this.SegmentDateTime = new DateTime(segmentDateTime.Ticks);
        this.GroupId = groupId;
        this.SWversion = swVersion;
        this.NameProperties = nameProperties;
        this.InstrumentName = instrumentName;
        this.GroupName = groupName;
        // Null lists become empty ones so the inherited ToString can run. List elements, including
        // channel headers, are shared with the caller rather than cloned.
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
    /// Has no NEST mapping attribute and takes no part in ToString, so it never affects DocumentId.
    /// </summary>
    public DateTime SegmentDateTime { get; set; }
}
