/*
 * Adds a keyword-mapped string Id that Nest uses as the document id for derived records.
 */
using Evritor.Reviewer.Common.EsMigration;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    [ElasticsearchType(IdProperty = "Id")]
    public class BaseGroupRecord : BaseRecord
    {
        #region Id

        [Keyword]
        public string Id { get; set; }

        #endregion
    }
}
