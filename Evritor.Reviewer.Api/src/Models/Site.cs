/*
 * Describes a site by its ids and name, together with its user, group and data-source membership
 * lists. Only Name carries a validation attribute.
 */
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Common;
using Microsoft.AspNetCore.Http.Features;
using Nest;
using System.Diagnostics.CodeAnalysis;

namespace Evritor.Reviewer.Api.Models;

[ExcludeFromCodeCoverage]
public class Site
{
    public string Id { get; set; }
    public string UId { get; set; }

    /// <summary>
    /// With AllowEmptyStrings false, Required rejects null, empty and whitespace-only names.
    /// </summary>
    [Required(AllowEmptyStrings = false)]
    public string Name { get; set; }

    public List<UserSite> Users { get; set; }

    public List<GroupSite> Groups { get; set; }

    public List<DatasourceSite> Datasources { get; set; }
}
