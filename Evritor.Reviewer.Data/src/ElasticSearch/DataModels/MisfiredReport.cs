namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// A scheduled report that did not run while the service was down: the group and report, and
    /// the period it should have covered. Kept in the group's document.
    /// </summary>
    public class MisfiredReport
    {
        public string GroupId { get; set; }
        public string ReportId { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
}
