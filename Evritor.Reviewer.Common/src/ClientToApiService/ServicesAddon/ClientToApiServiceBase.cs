using Evritor.Reviewer.Common.ClientToApiService;

namespace Evritor.Reviewer.Common.ClientToApiService.ServicesAddon
{
    /// <summary>
    /// Holds the link to the web service for the service built on it. The link is null until
    /// SetConnection is called.
    /// </summary>
    public abstract class ClientToApiServiceBase : IClientToApiServiceBase
    {
        protected IClientToApiConnection _hubConnection;

        public void SetConnection(IClientToApiConnection connection)
        {
            _hubConnection = connection;
        }
    }
}
