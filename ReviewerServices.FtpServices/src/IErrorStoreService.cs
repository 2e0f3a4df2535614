/*
 * Declares the store for error notifications, extending IClientToApiServiceBase. Errors are added,
 * optionally through a ServicesDbContext supplied by the caller. They are then read in filtered
 * views (not acknowledged, not resolved, or neither) and counted. Acknowledgement and resolution
 * are recorded for one notification id or for all at once, each with the acting user's name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evritor.Reviewer.Common.ClientToApiService.ServicesAddon;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;

namespace ReviewerServices.FtpServices
{
    public interface IErrorStoreService : IClientToApiServiceBase
    {
        void AddErrorToDb(ErrorNotification error, ServicesDbContext localDbContext = null);

        Task<IEnumerable<ErrorNotification>> GetNotAcknowledgeNotifications();

        Task<IEnumerable<ErrorNotification>> GetNotResolvedNotification();

        Task<NotificationCountResponse> GetNotificationCountAsync();

        Task<IEnumerable<ErrorNotificationResponse>> GetNotifications();

        Task UpdateAcknowledgeNotificationStatus(int id, string userName);

        Task UpdateResolvedNotificationStatus(int id, string userName);

        Task  ResolveAllNotifications(string userName);

        Task  AcknowledgeAllNotifications(string userName);

        Task<IEnumerable<ErrorNotification>> GetNotResolvedNotAcknowledgeNotification();
    }
}
