using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Domain.Enumerations;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// A message, alarm or annotation of a group as stored in the time-series index. Sequence keeps
    /// the file order of messages with the same timestamp; MessageTypeId is worked out from the
    /// annotation type, categories and alarm type when the message is written.
    /// </summary>
    public class MessageRecord : BaseRecord
    {
        public MessageRecord(string groupId, DateTime timestamp, string message, List<int> catList,
            XxxAlarmType alarmType, bool alarmActive, bool alarmAcknowledge, List<int> channelIds,
            AnnotationType annotationType)
        {
            GroupId = groupId;
            Timestamp = timestamp;
            Message = message;
            CatList = catList ?? new List<int>();
            AlarmType = alarmType;
            AlarmActive = alarmActive;
            AlarmAcknowledge = alarmAcknowledge;
            ChannelIds = channelIds ?? new List<int>();
            AnnotationType = annotationType;
        }

        [Keyword]
        public string GroupId { get; set; }

        [Date(Name = "@timestamp")]
        public DateTime Timestamp { get; set; }

        [Keyword]
        public string Message { get; set; }

        /// <summary>
        /// The message categories, as numbers of MessageCategories; the first decides the type.
        /// </summary>
        public List<int> CatList { get; set; }

        public XxxAlarmType AlarmType { get; set; }

        [Boolean]
        public bool AlarmActive { get; set; }

        [Boolean]
        public bool AlarmAcknowledge { get; set; }

        public List<int> ChannelIds { get; set; }

        public AnnotationType AnnotationType { get; set; }

        [Number(NumberType.Integer)]
        public int MessageTypeId { get; set; }

        [Number(NumberType.Integer)]
        public int Sequence { get; set; }

        /// <summary>
        /// For cluster files: "L" or "R" for the side, and "P" or "S" for the primary or standby
        /// recorder.
        /// </summary>
        [Keyword]
        public string Simplex { get; set; }

        [Keyword]
        public string RecStatus { get; set; }
    }
}
