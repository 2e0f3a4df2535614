/*
 * Declares notification handling: adding a message for a named instrument, and counting and paging
 * notifications for a uId. It also covers acknowledging one notification by its long id, or all of
 * them.
 */
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using Task = System.Threading.Tasks.Task;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface INotificationService
    {
        public Task AddNotification(string instrumentName, string message);
        public Task<NotificationCountResponse> GetNotificationsCount(string uId);
        public Task<PageableResult<ErrorNotificationResponse>> GetNotificationsList(string uId, int page, int pageSize);
        public Task AckNotification(string uId, long notificationId);
        public Task AckAll(string uId);
    }
}
