using Evritor.Data.Uhh.FileRecord;
using Evritor.Reviewer.Common.EsMigration;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// A recorded group (the channels one instrument records together) as stored in the time-series
    /// index, document type "group". UhhGroupRecord and PkdGroupRecord say which settings make the
    /// group the same group; StartTime and EndTime cover the data imported so far.
    /// </summary>
    [ElasticsearchType(RelationName = "group", IdProperty = "Id")]
    public class GroupRecord : BaseGroupRecord
    {
        [Date(Name = "@timestamp")]
        public DateTime TimeStamp { get; set; }

        [Keyword]
        public string GroupName { get; set; }

        [Keyword]
        public string InstrumentName { get; set; }

        [Keyword]
        public string MacAddr { get; set; }

        [Number(NumberType.Integer)]
        public int GroupNo { get; set; }

        public InstrumentModel InstrType { get; set; }

        [Keyword]
        public string InstrumentAddress { get; set; }

        [Keyword]
        public string UhhVersion { get; set; }

        [Date]
        public DateTime StartTime { get; set; }

        [Date]
        public DateTime EndTime { get; set; }

        [Number(NumberType.Integer)]
        public int TimezoneOffset { get; set; }

        [Keyword]
        public string DaylightSavingsStart { get; set; }

        [Keyword]
        public string DaylightSavingsEnd { get; set; }

        [Boolean]
        public bool DaylightSavingsUse { get; set; }

        /// <summary>
        /// The site the group is assigned to; empty while unassigned.
        /// </summary>
        [Keyword]
        public string SiteId { get; set; }

        /// <summary>
        /// Every channel the group has recorded, each once; Active marks those in the latest file.
        /// </summary>
        public List<GroupChannel> Channels { get; set; } = new List<GroupChannel>();

        public List<MisfiredReport> MisfiredReports { get; set; }

        public int EstimatedRawDataSampleInterval { get; set; }

        /// <summary>
        /// Card fields the group filter (GetGroupsWithFilters) passes on; the importers leave them
        /// as the data gives them.
        /// </summary>
        [Keyword]
        public string OriginalName { get; set; }

        [Keyword]
        public string OriginalUsername { get; set; }

        [Keyword]
        public string Username { get; set; }

        [Keyword]
        public string Title { get; set; }

        [Keyword]
        public string UploadedBy { get; set; }

        [Text]
        public string Description { get; set; }

        [Boolean]
        public bool EcgExists { get; set; }

        public string EcgThumbnail { get; set; }

        [Boolean]
        public bool EndTimeDefined { get; set; }

        [Text]
        public string EquationDescription { get; set; }

        [Number(NumberType.Integer)]
        public int? EventsConfigId { get; set; }

        [Boolean]
        public bool EventsExist { get; set; }

        [Keyword]
        public string ExternalIdentifier { get; set; }

        [Keyword]
        public string ExternalReference { get; set; }

        [Boolean]
        public bool GroupHasAlarms { get; set; }

        [Boolean]
        public bool IsRealtime { get; set; }

        [Date]
        public DateTime? LiveEndTime { get; set; }

        [Text]
        public string Notes { get; set; }

        [Boolean]
        public bool OpCompleteEvents { get; set; }

        [Boolean]
        public bool OpCompleteRecipes { get; set; }

        [Boolean]
        public bool OpCompleteCustomEvents { get; set; }

        [Boolean]
        public bool OpCompleteTotalizers { get; set; }

        [Boolean]
        public bool OpCompleteAlarms { get; set; }

        [Keyword]
        public string DateFormat { get; set; }

        [Boolean]
        public bool RawExists { get; set; }

        public string Thumbnail { get; set; }

        [Number(NumberType.Integer)]
        public int TimeMode { get; set; }

        [Number(NumberType.Integer)]
        public int NumberOfPages { get; set; }

        [Keyword]
        public string ReviewerGroupType { get; set; }

        public string ChannelViewData { get; set; }

        /// <summary>
        /// The text a group is known by, from which DocumentId is made.
        /// </summary>
        protected virtual string Stringified()
        {
            return string.Join(",", this.MacAddr, this.GroupName, this.InstrumentName);
        }

        /// <summary>
        /// The id a new group gets: the same identifying settings always give the same id.
        /// </summary>
        public string DocumentId => ElasticSearchExtentions.ToHash(Stringified());
    }
}
