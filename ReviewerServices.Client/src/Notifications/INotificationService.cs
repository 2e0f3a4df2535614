/*
 * Describes notification handling for a user request: paged listing and counting, acknowledging or
 * resolving one notification by id or all at once, and taking a SignalR hub connection.
 */
using Microsoft.AspNetCore.SignalR.Client;
using System.Net.Http;
using System.Threading.Tasks;

namespace ReviewerServices.Client.Notifications
{
    public interface INotificationService
    {

        Task AcknowledgeAll(string queryId, string nameIdentifier, string userName);

        Task AcknowledgeNotification(string queryId, string nameIdentifier, string userName, int id);

        Task GetNotificationsList(string queryId,
            string nameIdentifier, string userName, int page, int pageSize);

        Task GetNotificationsCount(string queryId,
          string nameIdentifier, string userName);

        Task ResolveAll(string queryId, string nameIdentifier, string userName);

        Task ResolvedNotification(string queryId, string nameIdentifier, string userName, int id);

        void SetHubConnection(HubConnection hub);

        /// <summary>
        /// Unlike the other async calls, it takes no request identity, only an instrument name and
        /// message text.
        /// </summary>
        Task AddNotification(string instrumentName, string message);
    }
}
