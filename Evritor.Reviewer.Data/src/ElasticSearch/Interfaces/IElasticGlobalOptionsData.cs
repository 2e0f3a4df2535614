/*
 * Declares an awaitable get and set pair for a single GlobalOptions object.
 */
using System.Threading.Tasks;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;

namespace Evritor.Reviewer.Data.ElasticSearch.Interfaces
{
    using GlobalOptions = Evritor.Reviewer.Data.ElasticSearch.DataModels.GlobalOptions;

    public interface IElasticGlobalOptionsData
    {
        Task<GlobalOptions> GetGlobalOptions();
        Task SetGlobalOptions(GlobalOptions globalOptions);
    }
}
