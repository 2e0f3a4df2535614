/*
 * An Elasticsearch document that links a user id to a list of group ids. The constructor starts
 * that list empty rather than null.
 */
namespace Evritor.Reviewer.Data.ElasticSearch.DataModels;

using System.Collections.Generic;
using Evritor.Reviewer.Common.EsMigration;
using Nest;
using Nordemex.Bridge.Reviewer;

[ElasticsearchType(RelationName = "UserProfile")]
public class UserProfileData : BaseRecord
{
    public UserProfileData()
    {
        GroupIds = new List<string>();
    }

    [Keyword]
    public string UserId { get; set; }

    public List<string> GroupIds { get; set; }
}
