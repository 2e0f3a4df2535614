/*
 * Describes an audit log service that takes a SignalR hub connection and can be started and
 * stopped.
 */
using Microsoft.AspNetCore.SignalR.Client;

namespace ReviewerServices.Client
{
    public interface IAuditLogService 
    {
        public void SetHubConnection(HubConnection hub);
        public void Start();
        public void Stop();

    }
}
