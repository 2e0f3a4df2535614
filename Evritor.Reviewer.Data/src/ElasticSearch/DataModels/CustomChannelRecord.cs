/*
 * Refers to one channel by parent group ID, type string and number, all mapped as keywords.
 */
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels;

public class CustomChannelRecord
{
    [Keyword]
    public string ParentGroupId { get; set; }

    [Keyword]
    public string ChannelType { get; set; }

    [Keyword]
    public int ChannelId { get; set; }
}
