/*
 * Extends IClientToApiServiceBase with Start and Stop calls that take no arguments.
 */
using Evritor.Reviewer.Common.ClientToApiService.ServicesAddon;

namespace ReviewerServices.Client
{
    public interface IAuditLogService : IClientToApiServiceBase
    {
        void Start();

        void Stop();
    }
}
