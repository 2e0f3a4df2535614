using Evritor.Data;
using Evritor.Reviewer.Common.EsMigration;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// A period in which one channel's samples were not good (Status other than Ok) or were drawn
    /// in the alternative colour or span (ColourB, SpanZoneScaleB). EndTime stays unset while the
    /// period is open.
    /// </summary>
    public class SampleStatus : BaseRecord
    {
        public SampleStatus(string groupId, string channelNumber, DateTime startTime, DateTime endTime,
            string fileId, StatusType status, bool colourB, bool spanZoneScaleB)
        {
            GroupId = groupId;
            ChannelNumber = channelNumber;
            StartTime = startTime;
            EndTime = endTime;
            FileId = fileId;
            Status = status;
            ColourB = colourB;
            SpanZoneScaleB = spanZoneScaleB;
        }

        [Keyword]
        public string GroupId { get; set; }

        /// <summary>
        /// The channel's field in the sample documents, for example "ch_007_r".
        /// </summary>
        [Keyword]
        public string ChannelNumber { get; set; }

        [Date]
        public DateTime StartTime { get; set; }

        [Date]
        public DateTime EndTime { get; set; }

        [Keyword]
        public string FileId { get; set; }

        public StatusType Status { get; set; }

        [Boolean]
        public bool ColourB { get; set; }

        [Boolean]
        public bool SpanZoneScaleB { get; set; }
    }
}
