/*
 * Per-channel chart display settings for one channel, identified by group, parent group, channel
 * number, header type and names. Each setting area (deviation markers, span, zone, colours, scale
 * type) has an Enable flag beside its values, and span, zone and log scale also keep a Default
 * copy of each value.
 */
using Evritor.Data.Uhh.FileRecord;

namespace Evritor.Reviewer.Domain
{
    public class PointProperties
    {
        public string GroupId { get; set; } = null!;
        public string ParentGroupId { get; set; } = null!;
        public int ChanNo { get; set; }
        public ChannelHeaderType ChannelType { get; set; }
        public string GroupName { get; set; } = null!;
        public string ChannelName { get; set; } = null!;

        //Trend threshold markers 
        public bool EnablePointPropsDeviationMarkers { get; set; }
        /// <summary>
        /// Two marker positions; nothing here orders them or checks them against the span.
        /// </summary>
        public double PointPropsDeviationMarker1 { get; set; }
        public double PointPropsDeviationMarker2 { get; set; }
        public string PointPropsDeviationMarkerStyle { get; set; } = null!;
        public string PointPropsDeviationMarkerWidth { get; set; } = null!;
        public string PointPropsDeviationMarkerColor { get; set; } = null!;
        public bool EnablePointPropsDeviationMarkerColor { get; set; }


        //Change Range

        public bool EnablePointPropsChangeSpan { get; set; }
        public double PointPropsSpanHigh { get; set; }
        public double PointPropsSpanLow { get; set; }
        public double PointPropsSpanHighDefault { get; set; }
        public double PointPropsSpanLowDefault { get; set; }

        //Change Zone
        public bool EnablePointPropsChangeZone { get; set; }
        /// <summary>
        /// High and low are independent doubles; no check keeps low below high.
        /// </summary>
        public double PointPropsZoneHigh { get; set; }
        public double PointPropsZoneLow { get; set; }
        public double PointPropsZoneHighDefault { get; set; }
        public double PointPropsZoneLowDefault { get; set; }

        //Colours
        public bool EnablePointPropsChangeColor { get; set; }
        /// <summary>
        /// Colours are plain strings, kept in whatever format the writer used.
        /// </summary>
        public string PointPropsColorA { get; set; } = null!;
        public string PointPropsColorB { get; set; } = null!;

        //scale type
        public bool EnablePointPropsChangeScaleType { get; set; }
        public bool PointPropsIsLogarithmic { get; set; }
        public bool PointPropsIsLogarithmicDefault { get; set; }
    }
}
