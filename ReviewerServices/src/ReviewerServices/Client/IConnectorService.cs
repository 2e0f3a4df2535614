/*
 * Asynchronous Connect and Disconnect, plus a Connected property for the state.
 */
using System.Threading.Tasks;

namespace ReviewerServices.Client
{
    public interface IConnectorService
    {
        Task Connect();
        Task Disconnect();
        bool Connected { get; }
    }
}
