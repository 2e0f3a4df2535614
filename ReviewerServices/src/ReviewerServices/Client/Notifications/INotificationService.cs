/*
 * Notification operations keyed by queryId, nameIdentifier and userName cover listing pages,
 * counting, and acknowledging or resolving one notification by id or all at once. AddNotification
 * alone takes no caller identity, only an instrument name and a message.
 */
using Evritor.Reviewer.Common.ClientToApiService.ServicesAddon;
using System.Threading.Tasks;

namespace ReviewerServices.Client.Notifications
{
	public interface INotificationService : IClientToApiServiceBase
	{
		Task AcknowledgeAll(string queryId, string nameIdentifier, string userName);
		Task AcknowledgeNotification(string queryId, string nameIdentifier, string userName, int id);
		Task GetNotificationsList(string queryId, string nameIdentifier, string userName, int page, int pageSize);

		Task GetNotificationsCount(string queryId, string nameIdentifier, string userName);

		Task ResolveAll(string queryId, string nameIdentifier, string userName);

		Task ResolvedNotification(string queryId, string nameIdentifier, string userName, int id);

		Task AddNotification(string instrumentName, string message);
	}
}
