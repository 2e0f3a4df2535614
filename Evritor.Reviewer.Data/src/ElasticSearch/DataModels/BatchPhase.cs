/*
 * Describes one phase of a batch as an Elasticsearch document of relation "batchPhase", holding
 * its number, name, start time and who started it, keyed by group ID; the constructor fills every
 * field except the timestamp.
 */
using Evritor.Reviewer.Common.EsMigration;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    [ElasticsearchType(RelationName = "batchPhase")]
    public class BatchPhase : BaseRecord
    {
        /// <summary>
        /// Constructor with group ID
        /// </summary>
        /// <param name="groupId">ID of the group associated with the batch</param>
        public BatchPhase(string groupId = "", DateTime phaseStartTime = new DateTime(), string actionBy = "",
            string phaseName = "", int phaseNo = 0)
        {
            GroupId = groupId;
            PhaseStartTime = phaseStartTime;
            ActionBy = actionBy;
            PhaseName = phaseName;
            PhaseNo = phaseNo;
        }

        [Date(Name = "@timestamp")]
        public DateTime TimeStamp { get; set; }

        [Keyword]
        public string GroupId { get; set; }

        [Date]
        public DateTime PhaseStartTime { get; set; }

        [Keyword]
        public string ActionBy { get; set; }

        [Keyword]
        public string PhaseName { get; set; }

        [Number(NumberType.Integer)]
        public int PhaseNo { get; set; }
    }
}
