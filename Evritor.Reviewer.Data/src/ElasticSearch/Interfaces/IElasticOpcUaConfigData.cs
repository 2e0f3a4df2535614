/*
 * Declares an awaitable get and set pair for a single OPC UA configuration object.
 */
using System.Threading.Tasks;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;

namespace Evritor.Reviewer.Data.ElasticSearch.Interfaces
{
    public interface IElasticOpcUaConfigData
    {
        Task<OpcUaConfig> GetOpcUaConfig();
        Task SetOpcUaConfig(OpcUaConfig opcUaConfig);
    }
}
