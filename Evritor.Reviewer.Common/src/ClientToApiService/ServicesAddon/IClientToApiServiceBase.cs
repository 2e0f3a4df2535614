using Evritor.Reviewer.Common.ClientToApiService;

namespace Evritor.Reviewer.Common.ClientToApiService.ServicesAddon
{
    /// <summary>
    /// A service of the data-collection program that answers the web service over the link it is
    /// given.
    /// </summary>
    public interface IClientToApiServiceBase
    {
        /// <summary>
        /// Gives the service the link it sends its answers over.
        /// </summary>
        void SetConnection(IClientToApiConnection connection);
    }
}
