using System.Threading;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Common.ClientToApiService
{
    /// <summary>
    /// Hub calls with one argument per parameter, as SignalR's own InvokeAsync takes them, so an
    /// array argument is sent as one value rather than spread over several.
    /// </summary>
    public static class ClientToApiExtensions
    {
        public static Task InvokeAsync(this IClientToApiConnection connection, string methodName, object arg1, CancellationToken cancellationToken = default)
        {
            // The array is typed object[], so an array passed as arg1 travels as one argument.
            return connection.InvokeCoreAsync(methodName, new[] { arg1 }, cancellationToken);
        }

        public static Task InvokeAsync(this IClientToApiConnection connection, string methodName, object arg1, object arg2, CancellationToken cancellationToken = default)
        {
            return connection.InvokeCoreAsync(methodName, new[] { arg1, arg2 }, cancellationToken);
        }

        public static Task InvokeAsync(this IClientToApiConnection connection, string methodName, object arg1, object arg2, object arg3, CancellationToken cancellationToken = default)
        {
            return connection.InvokeCoreAsync(methodName, new[] { arg1, arg2, arg3 }, cancellationToken);
        }

        public static Task InvokeAsync(this IClientToApiConnection connection, string methodName, object arg1, object arg2, object arg3, object arg4, CancellationToken cancellationToken = default)
        {
            return connection.InvokeCoreAsync(methodName, new[] { arg1, arg2, arg3, arg4 }, cancellationToken);
        }

        /// <summary>
        /// With no arguments, an empty array is passed rather than null.
        /// </summary>
        public static Task<TResult> InvokeAsync<TResult>(this IClientToApiConnection connection, string methodName, CancellationToken cancellationToken = default)
        {
            return connection.InvokeCoreAsync<TResult>(methodName, System.Array.Empty<object>(), cancellationToken);
        }
    }
}
