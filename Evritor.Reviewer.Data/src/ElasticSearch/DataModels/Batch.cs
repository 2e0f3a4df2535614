/*
 * Batch is the Elasticsearch document of type "batch". The constructor fills the group, times,
 * action-by names, field lists, phases and completion flag, and every other property is set
 * afterwards through its setter. The attribute on each property sets its mapping: identifiers and
 * names become keyword fields, times become date fields and offsets become doubles. QueryField is
 * computed on every read by joining BatchName, InstrumentName and GroupName, and it is mapped as
 * standard-analyzed text so the three names can be searched as one field.
 */
using System.Collections.Generic;
using Evritor.Reviewer.Common.EsMigration;
using Evritor.Reviewer.Domain;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    [ElasticsearchType(RelationName = "batch")]
    public class Batch : BaseRecord
    {
        /// <summary>
        /// Constructor with group ID
        /// </summary>
        /// <param name="groupId">ID of the group associated with the batch</param>
        public Batch(string groupId = "", DateTime startTime = new DateTime(), DateTime endTime = new DateTime(),
            string startActionBy = "", string stopActionBy = "",
            List<string> fieldData = null, List<string> fieldDescriptor = null,
            List<BatchPhase> batchPhases = null, bool completed = false)
        {
            GroupId = groupId;
            // Start and end times left out of the call default to new DateTime(), which equals
            // DateTime.MinValue.
            StartTime = startTime;
            EndTime = endTime;
            StartActionBy = startActionBy;
            StopActionBy = stopActionBy;
            // Each list property starts as a new list, so it is non-null right after construction
            // even when its argument is null. Items are then added one at a time, so later changes
            // to the caller's list do not reach this batch.
            this.FieldData = new List<string>();
            if (fieldData != null)
                foreach (var fd in fieldData)
                    this.FieldData.Add(fd);

            this.FieldDescriptors = new List<string>();
            if (fieldDescriptor != null)
                foreach (var fd in fieldDescriptor)
                    this.FieldDescriptors.Add(fd);

            this.BatchPhases = new List<BatchPhase>();
            if (batchPhases != null)
                foreach (var bp in batchPhases)
                    this.BatchPhases.Add(bp);

            this.Completed = completed;
        }

        [Keyword]
        public string Id { get; set; }

        [Date(Name = "@timestamp")]
        public DateTime TimeStamp { get; set; }

        [Keyword]
        public string GroupId { get; set; }

        [Keyword]
        public string InstrumentName { get; set; }

        [Keyword]
        public string GroupName { get; set; }

        /// <summary>
        /// In C# concatenation a null part counts as an empty string: "B1", "I" and "G" give "B1 I
        /// G", while BatchName "B1" alone gives "B1" followed by two spaces.
        /// </summary>
        [Text(Analyzer = "standard", Fielddata = true)]
        public string QueryField => BatchName + " " + InstrumentName + " " + GroupName;

        [Keyword]
        public string MacAddr { get; set; }

        [Keyword]
        public string BatchName { get; set; }

        /// <summary>
        /// Nullable, so a batch may have no print time, unlike StartTime and EndTime, which always
        /// hold a value.
        /// </summary>
        [Date]
        public DateTime? Printed { get; set; }

        [Date]
        public DateTime StartTime { get; set; }

        [Date]
        public DateTime EndTime { get; set; }

        [Number(NumberType.Double)]
        public double StartTimeOffset { get; set; }

        [Number(NumberType.Double)]
        public double EndTimeOffset { get; set; }

        [Date]
        public DateTime LocalStartTime { get; set; }

        [Date]
        public DateTime LocalEndTime { get; set; }

        [Keyword]
        public string StartActionBy { get; set; }

        [Keyword]
        public string StopActionBy { get; set; }

        [Keyword]
        public string DaylightSavingsStart { get; set; }

        [Keyword]
        public string DaylightSavingsEnd { get; set; }

        [Boolean]
        public bool DaylightSavingsUse { get; set; }

        /// <summary>
        /// FieldData, FieldDescriptors and BatchPhases have no mapping attribute, so Nest infers
        /// their mapping.
        /// </summary>
        public List<string> FieldData { get; set; }

        public List<string> FieldDescriptors { get; set; }

        public List<BatchPhase> BatchPhases { get; set; }

        [Number(NumberType.Integer)]
        public int TimezoneOffset { get; set; }

        [Boolean]
        public bool Completed { get; set; }
        
        [Boolean]
        public bool DataPartialyRemoved { get; set; }

        [Date]
        public DateTime? DataPartialyRemovedBefore { get; set; }

        public List<BatchStatus> BatchStatuses { get; set; }
    }
}
