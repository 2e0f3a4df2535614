using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;

namespace Evritor.Reviewer.Common.ApiToClientService
{
    /// <summary>
    /// The link over the hub THub (the web service's PrintHub): a send goes to the hub client
    /// whose connection id was set last.
    /// </summary>
    public class ApiToClientSignalR<THub> : IApiToClientConnection where THub : Hub
    {
        private readonly IHubContext<THub> _hubContext;
        private string _connectionId;

        public ApiToClientSignalR(IHubContext<THub> hubContext)
        {
            _hubContext = hubContext;
        }

        public void SetConnectionId(string connectionId)
        {
            _connectionId = connectionId;
        }

        public Task SendAsync(string methodName, params object[] args)
        {
            // Before any data-collection service has connected there is no client to send to: the
            // send completes as one to a service that is no longer connected.
            return _connectionId == null ? Task.CompletedTask : _hubContext.Clients.Client(_connectionId).SendCoreAsync(methodName, args);
        }
    }
}
