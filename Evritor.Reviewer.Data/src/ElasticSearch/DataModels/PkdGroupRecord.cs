using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// A group recorded in PKD files, stored as a "group" document like UHH groups.
    /// </summary>
    [ElasticsearchType(RelationName = "group", IdProperty = "Id")]
    public class PkdGroupRecord : GroupRecord
    {
        /// <summary>
        /// A PKD file names its instrument and group but carries no MAC or instrument address, so
        /// those two names with the instrument type make the group.
        /// </summary>
        protected override string Stringified()
        {
            return string.Join(",",
                this.InstrType.ToStringOrEmpty(),
                this.GroupName,
                this.InstrumentName
            );
        }
    }
}
