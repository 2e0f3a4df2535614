using Microsoft.AspNetCore.SignalR.Client;
using System.Linq;
using System.Threading.Tasks;

namespace ReviewerServices.Client
{
    /// <summary>
    /// Connection to the server.
    /// </summary>
    public interface IConnectorService
    {
        /// <summary>
        /// Connects to the server.
        /// </summary>
        /// <returns>An awaitable <see cref="Task"/>.</returns>
        Task Connect();

        /// <summary>
        /// Disconnects from the server.
        /// </summary>
        /// <returns>An awaitable <see cref="Task"/>.</returns>
        Task Disconnect();

        /// <summary>
        /// Gets a <see cref="bool"/> indicating if the service is connected.
        /// </summary>
        bool Connected { get; }
    }
}
