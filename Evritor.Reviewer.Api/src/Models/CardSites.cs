using System.Collections.Generic;
using AspNetCore.Identity.ElasticSearch;

namespace Evritor.Reviewer.Api.Models;

/// <summary>
/// The sites a group's card can be assigned to.
/// </summary>
public class CardSites
{
    public List<ElasticUserSite> Sites { get; set; }
}
