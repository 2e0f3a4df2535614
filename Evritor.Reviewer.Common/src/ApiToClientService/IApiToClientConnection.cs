using System.Threading.Tasks;

namespace Evritor.Reviewer.Common.ApiToClientService
{
    /// <summary>
    /// The web service's link to one data-collection service: SetConnectionId picks the service,
    /// and SendAsync calls a method on it without waiting for an answer (answers come back through
    /// the hub). The picked connection stays until it is set again, so set it before each send.
    /// </summary>
    public interface IApiToClientConnection
    {
        void SetConnectionId(string connectionId);

        Task SendAsync(string methodName, params object[] args);
    }
}
