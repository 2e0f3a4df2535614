using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;

namespace Evritor.Reviewer.Common.ClientToApiService
{
    /// <summary>
    /// The link over a SignalR hub connection (the web service's /PrintHub). Whoever owns the
    /// connection starts and stops it; a call made while it is not connected fails.
    /// </summary>
    public class ClientToApiSignalR : IClientToApiConnection
    {
        private readonly HubConnection _connection;

        public ClientToApiSignalR(HubConnection connection)
        {
            _connection = connection;
        }

        public Task InvokeCoreAsync(string methodName, object[] args, CancellationToken cancellationToken = default)
        {
            return _connection.InvokeCoreAsync(methodName, args, cancellationToken);
        }

        public Task<TResult> InvokeCoreAsync<TResult>(string methodName, object[] args, CancellationToken cancellationToken = default)
        {
            return _connection.InvokeCoreAsync<TResult>(methodName, args, cancellationToken);
        }
    }
}
