/*
 * Supplies the comma-joined identity text of a Uhh group record.
 */
namespace Evritor.Reviewer.Data.ElasticSearch.DataModels;

using System.Linq;
using System.Security.Cryptography;
using Nest;

[ElasticsearchType(RelationName = "group")]
public class UhhGroupRecord : GroupRecord
{
    /// <summary>
    /// GroupName and InstrumentName skip ToStringOrEmpty. string.Join writes a null element as
    /// empty, so the field count stays fixed.
    /// </summary>
    protected override string Stringified()
    {
        //leave out startime and endtime as options for the same group.
        return string.Join(",",
            this.UhhVersion.ToStringOrEmpty(),
            this.InstrType.ToStringOrEmpty(),
            this.MacAddr.ToStringOrEmpty(),
            this.GroupNo.ToStringOrEmpty(),
            this.InstrumentAddress.ToStringOrEmpty(),
            this.GroupName,
            this.InstrumentName
        );
    }
}
