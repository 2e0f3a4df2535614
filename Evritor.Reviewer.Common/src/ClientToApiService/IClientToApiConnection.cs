using System.Threading;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Common.ClientToApiService
{
    /// <summary>
    /// The data-collection service's link to the web service's hub: it calls a hub method by name
    /// and waits for the hub's answer. ClientToApiExtensions gives the InvokeAsync forms.
    /// </summary>
    public interface IClientToApiConnection
    {
        /// <summary>
        /// Calls the hub method with these arguments and completes when the hub has run it.
        /// </summary>
        Task InvokeCoreAsync(string methodName, object[] args, CancellationToken cancellationToken = default);

        /// <summary>
        /// Calls the hub method and returns the value it answers with.
        /// </summary>
        Task<TResult> InvokeCoreAsync<TResult>(string methodName, object[] args, CancellationToken cancellationToken = default);
    }
}
