/*
 * Has the same fields as GroupRecord, stored under the Elasticsearch type name deletedGroup.
 */
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    [ElasticsearchType(RelationName = "deletedGroup")]
    public class DeletedGroupRecord : GroupRecord
    {
    }
}
