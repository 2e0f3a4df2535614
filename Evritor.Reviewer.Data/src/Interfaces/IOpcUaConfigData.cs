/*
 * Declares an asynchronous get and set pair for the OPC UA configuration, which is read without
 * any key.
 */
using Evritor.Reviewer.OpcUa.Models;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.Interfaces
{
    public interface IOpcUaConfigData
    {
        Task<OpcUaConfig> GetOpcUaConfig();
        Task SetOpcUaConfig(OpcUaConfig opcUaConfig);
    }
}
