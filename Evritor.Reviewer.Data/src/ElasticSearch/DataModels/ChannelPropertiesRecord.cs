/*
 * Holds one channel's display settings as an Elasticsearch document of relation
 * "channelProperties": deviation markers, span, zone, colours and log scale, each paired with an
 * Enable flag, plus display limits, units and a date range. The constructor sets the group IDs,
 * the channel identity and the flagged settings, and leaves the remaining fields for the caller to
 * assign. Keys are mapped as keywords for exact matching, numbers and flags by their own types,
 * and style and colour strings as analysed text.
 */
using Evritor.Data.Uhh.FileRecord;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    [ElasticsearchType(RelationName = "channelProperties")]
    public class ChannelPropertiesRecord : BaseGroupRecord
    {
        /// <summary>
        /// All arguments are optional, and ShowDeviationMarkers takes its value from
        /// enablePointPropsDeviationMarkers. By default the zone is 0 to 100 and every override
        /// flag is off.
        /// </summary>
        public ChannelPropertiesRecord(
            string groupId = null,
            string parentGroupId = null,
            ChannelHeaderType channelHeaderType = ChannelHeaderType.Pv,
            int chanNo = 0,
            bool enablePointPropsDeviationMarkers = false,
            double deviationMarker1 = 0.0,
            double deviationMarker2 = 0.0,
            string deviationMarkerStyle = "1,1",
            string deviationMarkerWidth = "1",
            bool enablePointPropsDeviationMarkerColor = false,
            string deviationMarkerColor = null,
            bool enablePointPropsChangeSpan = false,
            double pointPropsSpanHigh = 0.0,
            double pointPropsSpanLow = 0.0,
            bool enablePointPropsChangeZone = false,
            double pointPropsZoneHigh = 100.0,
            double pointPropsZoneLow = 0.0,
            bool enablePointPropsChangeColor = false,
            string pointPropsColorA = null,
            string pointPropsColorB = null,
            bool enablePointPropsChangeScaleType = false,
            bool pointPropsIsLogarithmic = false
            )
        {
            // Both group IDs default to null, so a record built without arguments has no group
            // keys at all.
            GroupId = groupId;
            ParentGroupId = parentGroupId;
            ChannelHeaderType = channelHeaderType;
            ChanNo = chanNo;
            ShowDeviationMarkers = enablePointPropsDeviationMarkers;
            DeviationMarker1 = deviationMarker1;
            DeviationMarker2 = deviationMarker2;
            // Marker style and width are kept as strings, default "1,1" and "1", and are mapped as
            // analysed text rather than keywords.
            DeviationMarkerStyle = deviationMarkerStyle;
            DeviationMarkerWidth = deviationMarkerWidth;
            EnablePointPropsDeviationMarkerColor = enablePointPropsDeviationMarkerColor;
            DeviationMarkerColor = deviationMarkerColor;
            // Each Enable flag and its values are stored independently, and nothing here checks
            // that High exceeds Low: with the defaults, the span is 0 to 0 while the zone is 0 to
            // 100.
            EnablePointPropsChangeSpan = enablePointPropsChangeSpan;
            PointPropsSpanHigh = pointPropsSpanHigh;
            PointPropsSpanLow = pointPropsSpanLow;
            EnablePointPropsChangeZone = enablePointPropsChangeZone;
            PointPropsZoneHigh = pointPropsZoneHigh;
            PointPropsZoneLow = pointPropsZoneLow;
            EnablePointPropsChangeColor = enablePointPropsChangeColor;
            PointPropsColorA = pointPropsColorA;
            PointPropsColorB = pointPropsColorB;
            EnablePointPropsChangeScaleType = enablePointPropsChangeScaleType;
            PointPropsIsLogarithmic = pointPropsIsLogarithmic;
        }

        [Keyword]
        public string GroupId { get; set; }

        [Keyword]
        public string ParentGroupId { get; set; }

        /// <summary>
        /// ChannelHeaderType and ChanNo carry no mapping attribute, so their index types come from
        /// the client's inference rather than from an explicit declaration.
        /// </summary>
        public ChannelHeaderType ChannelHeaderType { get; set; }

        public int ChanNo { get; set; }

        [Boolean]
        public bool ShowDeviationMarkers { get; set; }

        [Number(NumberType.Double)]
        public double DeviationMarker1 { get; set; }

        [Number(NumberType.Double)]
        public double DeviationMarker2 { get; set; }

        [Text]
        public string DeviationMarkerStyle { get; set; }

        [Text]
        public string DeviationMarkerWidth { get; set; }
        
        [Boolean]
        public bool EnablePointPropsDeviationMarkerColor { get; set; }

        /// <summary>
        /// Mapped as text, so the colour is analysed into tokens like the marker style and width,
        /// rather than being stored as one exact keyword like GroupId.
        /// </summary>
        [Text]
        public string DeviationMarkerColor { get; set; }
        
        [Boolean]
        public bool EnablePointPropsChangeSpan { get; set; }

        [Number(NumberType.Double)]
        public double PointPropsSpanHigh { get; set; }

        [Number(NumberType.Double)]
        public double PointPropsSpanLow { get; set; }
        
        [Boolean]
        public bool EnablePointPropsChangeZone { get; set; }

        [Number(NumberType.Double)]
        public double PointPropsZoneHigh { get; set; }

        [Number(NumberType.Double)]
        public double PointPropsZoneLow { get; set; }
        
        [Boolean]
        public bool EnablePointPropsChangeColor { get; set; }

        /// <summary>
        /// Both colours are mapped as analysed text as well, so an exact-value lookup on them does
        /// not behave as it would on a keyword field.
        /// </summary>
        [Text]
        public string PointPropsColorA { get; set; }

        [Text]
        public string PointPropsColorB { get; set; }
        
        [Boolean]
        public bool EnablePointPropsChangeScaleType { get; set; }

        [Boolean]
        public bool PointPropsIsLogarithmic { get; set; }

        /// <summary>
        /// This property and every one below it are not set by the constructor, so they start at
        /// their defaults: DateTime.MinValue for the dates, 0 for the numbers, false for IsRealtime
        /// and null for Units.
        /// </summary>
        [Date]
        public DateTime StartChannelDate { get; set; }

        [Date]
        public DateTime EndChannelDate { get; set; }

        [Number(NumberType.Double)]
        public double LowerDisplayScale { get; set; }

        [Number(NumberType.Double)]
        public double UpperDisplayScale { get; set; }

        [Number(NumberType.Double)]
        public double HardMin { get; set; }

        [Number(NumberType.Double)]
        public double HardMax { get; set; }

        [Keyword]
        public string Units { get; set; }

        /// <summary>
        /// Both integer codes are stored exactly as given, with no range check in this class.
        /// </summary>
        [Number(NumberType.Integer)]
        public int ResolutionMode { get; set; }

        [Number(NumberType.Integer)]
        public int EquationStatus { get; set; }

        [Boolean]
        public bool IsRealtime { get; set; }
    }
}
