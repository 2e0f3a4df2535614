using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Common.ClientToApiService.ServicesAddon;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using Serilog;

namespace ReviewerServices.FtpServices
{
    /// <summary>
    /// Keeps the error notifications in the settings database. A new error is also put on the
    /// notification queue on disk, from which the audit-log forwarder sends it to the web service.
    /// Notifications of one instrument that are not resolved form one group: acknowledging or
    /// resolving a notification does so for its whole group.
    /// </summary>
    public class ErrorStoreService : ClientToApiServiceBase, IErrorStoreService
    {
        private readonly ServicesDbContext context;
        private readonly string notificationQueuePath;
        private readonly ILogger logger;

        public ErrorStoreService(ServicesDbContext context, IOptions<AppConfiguration> configuration)
        {
            if (configuration is null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            this.context = context;
            // The same folder the audit-log forwarder reads.
            this.notificationQueuePath = Path.Combine(configuration.Value.DataPath, "Evritor", "Reviewer", "notificationQueue");
            this.logger = Log.Logger;
        }

        /// <summary>
        /// Callers hold AppConstants.serviceEFLock. FirstErrorTime, when not set, is that of the
        /// instrument's open group, or this error's time for a new group.
        /// </summary>
        public void AddErrorToDb(ErrorNotification error, ServicesDbContext localDbContext = null)
        {
            if (error == null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            var db = localDbContext ?? this.context;
            if (error.FirstErrorTime == default)
            {
                var first = db.ErrorNotification
                    .Where(x => !x.Resolved && x.InstrumentName == error.InstrumentName)
                    .OrderBy(x => x.Id)
                    .FirstOrDefault();
                error.FirstErrorTime = first != null ? first.FirstErrorTime : (error.AttemptCollectedTime ?? DateTime.UtcNow);
            }

            db.ErrorNotification.Add(error);
            db.SaveChanges();

            try
            {
                using (var queue = DiskQueue.PersistentQueue.WaitFor(this.notificationQueuePath, TimeSpan.FromSeconds(30)))
                using (var session = queue.OpenSession())
                {
                    session.Enqueue(Encoding.Default.GetBytes(JsonConvert.SerializeObject(error)));
                    session.Flush();
                }
            }
            catch (Exception e)
            {
                // The error is stored; only its forwarding to the web service is lost.
                this.logger.Error("Unable to queue notification " + error.Id + ": " + e.Message);
            }
        }

        public Task<IEnumerable<ErrorNotification>> GetNotAcknowledgeNotifications()
        {
            return this.ListAsync(x => !x.Acknowledged);
        }

        public Task<IEnumerable<ErrorNotification>> GetNotResolvedNotification()
        {
            return this.ListAsync(x => !x.Resolved);
        }

        public Task<IEnumerable<ErrorNotification>> GetNotResolvedNotAcknowledgeNotification()
        {
            return this.ListAsync(x => !x.Resolved && !x.Acknowledged);
        }

        /// <summary>
        /// Counts the notifications not resolved, acknowledged and not.
        /// </summary>
        public async Task<NotificationCountResponse> GetNotificationCountAsync()
        {
            var notResolved = await this.GetNotResolvedNotification().ConfigureAwait(false);
            return new NotificationCountResponse
            {
                Acknowleged = notResolved.Count(x => x.Acknowledged),
                NotAcknowleged = notResolved.Count(x => !x.Acknowledged)
            };
        }

        /// <summary>
        /// One entry per instrument with notifications not resolved; each entry's RecordNumber
        /// is the number of entries.
        /// </summary>
        public async Task<IEnumerable<ErrorNotificationResponse>> GetNotifications()
        {
            var notResolved = await this.GetNotResolvedNotification().ConfigureAwait(false);
            var groups = notResolved
                .GroupBy(x => x.InstrumentName)
                .Select(g => new ErrorNotificationResponse
                {
                    Notifications = g.OrderBy(x => x.Id).ToList(),
                    NotificationCount = g.Count(),
                    AckNotificationCount = g.Count(x => x.Acknowledged)
                })
                .ToList();
            foreach (var group in groups)
            {
                group.RecordNumber = groups.Count;
            }

            return groups;
        }

        public Task UpdateAcknowledgeNotificationStatus(int id, string userName)
        {
            return this.UpdateGroupAsync(id, userName, acknowledge: true);
        }

        public Task UpdateResolvedNotificationStatus(int id, string userName)
        {
            return this.UpdateGroupAsync(id, userName, acknowledge: false);
        }

        public Task ResolveAllNotifications(string userName)
        {
            return this.UpdateAllAsync(userName, acknowledge: false);
        }

        public Task AcknowledgeAllNotifications(string userName)
        {
            return this.UpdateAllAsync(userName, acknowledge: true);
        }

        private async Task<IEnumerable<ErrorNotification>> ListAsync(System.Linq.Expressions.Expression<Func<ErrorNotification, bool>> filter)
        {
            await AppConstants.serviceEFLock.WaitAsync().ConfigureAwait(false);
            try
            {
                return await this.context.ErrorNotification.AsNoTracking().Where(filter).ToListAsync().ConfigureAwait(false);
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
        }

        /// <summary>
        /// The notification with this id and the other notifications of its instrument that are
        /// not resolved.
        /// </summary>
        private async Task UpdateGroupAsync(int id, string userName, bool acknowledge)
        {
            await AppConstants.serviceEFLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var notification = await this.context.ErrorNotification.FirstOrDefaultAsync(x => x.Id == id).ConfigureAwait(false);
                if (notification == null)
                {
                    return;
                }

                var group = await this.context.ErrorNotification
                    .Where(x => x.Id == id || (!x.Resolved && x.InstrumentName == notification.InstrumentName))
                    .ToListAsync().ConfigureAwait(false);
                Mark(group, userName, acknowledge);
                await this.context.SaveChangesAsync().ConfigureAwait(false);
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }

            await this.RefreshWebServiceAsync().ConfigureAwait(false);
        }

        private async Task UpdateAllAsync(string userName, bool acknowledge)
        {
            await AppConstants.serviceEFLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var open = await this.context.ErrorNotification
                    .Where(x => acknowledge ? !x.Acknowledged : !x.Resolved)
                    .ToListAsync().ConfigureAwait(false);
                Mark(open, userName, acknowledge);
                await this.context.SaveChangesAsync().ConfigureAwait(false);
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }

            await this.RefreshWebServiceAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Resolving a notification acknowledges it as well; times already set are kept.
        /// </summary>
        private static void Mark(IEnumerable<ErrorNotification> notifications, string userName, bool acknowledge)
        {
            var now = DateTime.UtcNow;
            foreach (var notification in notifications)
            {
                if (!notification.Acknowledged)
                {
                    notification.Acknowledged = true;
                    notification.AcknowledgedTime = now;
                }

                if (!acknowledge && !notification.Resolved)
                {
                    notification.Resolved = true;
                    notification.ResolvedTime = now;
                }

                notification.UserName = userName;
            }
        }

        /// <summary>
        /// Tells the web service to reload its notification counts; nothing is sent before the
        /// connection is set, and a failed call is only logged.
        /// </summary>
        private async Task RefreshWebServiceAsync()
        {
            if (this._hubConnection == null)
            {
                return;
            }

            try
            {
                await this._hubConnection.InvokeCoreAsync("NotificationRefreshFeedBack", Array.Empty<object>()).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                this.logger.Warning("Unable to refresh the web service's notifications: " + e.Message);
            }
        }
    }
}
