/*
 * One instrument of a custom group, mapped as keywords. QueryField joins InstrumentName and
 * GroupName with a space: "Oven1" in "Plant" gives "Oven1 Plant".
 */
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels;

public class CustomInstrumentRecord
{
    [Keyword]
    public string GroupId { get; set; }

    [Keyword]
    public string GroupName { get; set; }

    [Keyword]
    public string InstrumentName { get; set; }

    [Keyword]
    public string MacAddr { get; set; }

    [Text(Analyzer = "standard", Fielddata = true)]
    public string QueryField => InstrumentName + " " + GroupName;
}
