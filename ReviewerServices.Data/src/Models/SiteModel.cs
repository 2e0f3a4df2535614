/*
 * Describes a site by Id, UId and name, with its data sources, each reduced to an integer Id and a
 * Selected flag.
 */
using System.Collections.Generic;

namespace ReviewerServices.Data.Models;

public class SiteModel
{
    public string Id { get; set; }
    public string UId { get; set; }
    public string Name { get; set; }
    public List<DatasourceSite> Datasources { get; set; }
}

public class DatasourceSite
{
    public int Id { get; set; }
    public bool Selected { get; set; }
}
