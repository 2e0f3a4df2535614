namespace Evritor.Reviewer.Data.ElasticSearch.DataModels;

using System;
using Evritor.Reviewer.Common.EsMigration;
using Nest;
using Nordemex.Bridge.Reviewer;

[ElasticsearchType(RelationName = "userImage")]
public class UserImage : BaseRecord
{
    /// <summary>
    /// Timestamp defaults to the creation time in UTC. Deserialized documents overwrite it with
    /// their stored value.
    /// </summary>
    public UserImage()
    {
        Timestamp = DateTime.UtcNow;
    }

    [Keyword]
    public string UserName { get; set; }

    /// <summary>
    /// Data is mapped as a keyword that is neither indexed nor kept in doc values, so it is only stored in the source.
    /// </summary>
    [Keyword(Index = false, DocValues = false)]
    public string Data { get; set; }

    [Date]
    public DateTime Timestamp { get; set; }
}
