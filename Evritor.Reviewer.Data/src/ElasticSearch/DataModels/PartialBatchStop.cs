namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// The end of a batch, written over the batch found by group and start time; only these fields
    /// of the batch document change.
    /// </summary>
    public class PartialBatchStop
    {
        public string GroupId { get; set; }
        public DateTime EndTime { get; set; }
        public DateTime LocalEndTime { get; set; }
        public double EndTimeOffset { get; set; }
        public string StopActionBy { get; set; }
        public bool Completed { get; set; }
        public string DaylightSavingsStart { get; set; }
        public string DaylightSavingsEnd { get; set; }
        public bool DaylightSavingsUse { get; set; }
        public int TimezoneOffset { get; set; }
    }
}
