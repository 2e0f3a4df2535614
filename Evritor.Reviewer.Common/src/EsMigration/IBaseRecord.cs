namespace Evritor.Reviewer.Common.EsMigration
{
    /// <summary>
    /// A document kept in an Elasticsearch index that holds several kinds of document. DocType
    /// names the kind, so searches select one kind by it.
    /// </summary>
    public interface IBaseRecord
    {
        string DocType { get; }
    }
}
