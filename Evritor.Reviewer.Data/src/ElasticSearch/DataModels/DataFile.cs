/*
 * Records one data file of a group as an Elasticsearch document of relation "dataFile", holding
 * its time range, trailer time, sequence and time-segment numbers and alarm statuses; the
 * constructor fills the identity and timing fields.
 */
using Evritor.Reviewer.Common.EsMigration;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    [ElasticsearchType(RelationName = "dataFile")]
    public class DataFile : BaseRecord
    {
        public DataFile(string id = "", string groupId = "", string segmentId = "", DateTime startTime = new DateTime(),
            DateTime endTime = new DateTime(), DateTime trailerTime = new DateTime(), int seqNo = 0, int timeSeg = 0)
        {
            // String arguments default to empty strings, while FilePath and both alarm status
            // fields are not set here and stay null.
            Id = id;
            GroupId = groupId;
            SegmentId = segmentId;
            StartTime = startTime;
            EndTime = endTime;
            TrailerTime = trailerTime;
            // If no trailer time is given, the end time is used instead when set. If both are
            // default, the trailer time stays at DateTime.MinValue.
            if (trailerTime == default)
            {
                if (endTime != default)
                {
                    // For example, with no trailer time and an end time of 10:00, the trailer time
                    // becomes 10:00; a trailer time that is passed in is kept even when it differs
                    // from the end time.
                    TrailerTime = endTime;
                }
            }

            Seqno = seqNo;
            TimeSeg = timeSeg;
        }

        [Keyword]
        public string Id { get; set; }

        [Date(Name = "@timestamp")]
        public DateTime TimeStamp { get; set; }

        [Keyword]
        public string GroupId { get; set; }  //group ID

        [Keyword]
        public string SegmentId { get; set; }

        [Keyword]
        public string FilePath { get; set; }

        [Date]
        public DateTime StartTime { get; set; }

        [Date]
        public DateTime EndTime { get; set; }

        [Date]
        public DateTime TrailerTime { get; set; }

        [Number(NumberType.Integer)]
        public int Seqno { get; set; }

        [Number(NumberType.Integer)]
        public int TimeSeg { get; set; }

        [Keyword]
        public string PkdFirstAlarmStatus { get; set; }

        [Keyword]
        public string PkdLastAlarmStatus { get; set; }
    }
}
