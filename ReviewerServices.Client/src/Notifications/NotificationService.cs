/*
 * Records instrument error notifications and answers paging, counting and status-change requests,
 * replying over the SignalR hub connection inherited from the base class. AddNotification stamps a
 * new record with the current UTC time and hands it to the error store while holding the shared
 * AppConstants.serviceEFLock semaphore. GetNotificationsList takes the same lock, but only while
 * it assembles the response. The read methods reply by invoking a named feedback hub method with
 * the caller's queryId and a JSON payload, while the acknowledge and resolve methods only update
 * the store and send nothing back. Exceptions are swallowed throughout, so callers never see a
 * failure.
 */
using ReviewerServices.Data;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using ReviewerServices.FtpServices;
using Serilog;
using System;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Services.Enumerations;

namespace ReviewerServices.Client.Notifications
{
    public class NotificationService : SignalrServiceBase, INotificationService
    {
        private readonly IErrorStoreService _errorStoreService;

        public NotificationService(IErrorStoreService errorStoreService)
        {
            _errorStoreService = errorStoreService;
        }

        /// <summary>
        /// The semaphore is released in finally, so a throw from AddErrorToDb still frees it for
        /// every other user of the shared lock.
        /// </summary>
        public async Task AddNotification(string instrumentName, string message)
        {
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {

                var notif = new ErrorNotification
                {
                    InstrumentName = instrumentName,
                    AttemptCollectedTime = DateTime.UtcNow,
                    Message = message
                };
                _errorStoreService.AddErrorToDb(notif, null);
            }
            catch
            {
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
        }

        /// <summary>
        /// Pages are numbered from 1, and notifications are ordered newest Id first before paging.
        /// </summary>
        public async Task GetNotificationsList(string queryId, string nameIdentifier, string userName, int page, int pageSize)
        {
            var result = new PageableResult<ErrorNotificationResponse>();

            try
            {
                var allnotifications = await _errorStoreService.GetNotifications();
                // For page 3 and pageSize 20 this skips 40 rows and takes rows 41 to 60. The query
                // is deferred, so it is only enumerated when the result is serialized further
                // down.
                var notifications = allnotifications
                    .OrderByDescending(x => x.Id)
                    .Skip((page - 1) * pageSize)
                    .Take(pageSize);
                // The acknowledged and not-acknowledged counts in the response are both taken from
                // this second collection, not from the paged list.
                var notificationsCount = await _errorStoreService.GetNotResolvedNotification();
                int total = 0;
                // The total is read from RecordNumber on the first fetched row rather than counted
                // here, and an empty list leaves it at 0.
                if (allnotifications.Any())
                {
                    total = allnotifications.First().RecordNumber;
                }

                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    var resnot = new NotificationCountResponse
                    {
                        Acknowleged = notificationsCount.Count(x => x.Acknowledged == true),
                        NotAcknowleged = notificationsCount.Count(x => x.Acknowledged == false)
                    };

                    var ack = resnot.Acknowleged;
                    var notAck = resnot.NotAcknowleged;

                    // If anything above throws, result stays the empty PageableResult created at
                    // the top, and that empty result is still sent below.
                    result = new PageableResult<ErrorNotificationResponse>
                    {
                        Total = total,
                        Data = notifications,
                        Acknowleged = ack,
                        NotAcknowleged = notAck
                    };
                }
                catch(Exception e)
                {
                    Log.Logger.Information("Error while getting notif 1 : "+e.Message +" ("+e.InnerException);
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }
            }
            catch(Exception e)
            {
                Log.Logger.Information("Error while getting notif 2,: " + e.Message + " (" + e.InnerException);
            }

            // The reply is sent whether or not the fetch succeeded, so the client always gets an
            // answer for its queryId unless the hub call itself fails.
            try
            {
                await _hubConnection.InvokeAsync(
                                         "GetNotificationsFeedBack"
                                         , queryId
                                         , JsonConvert.SerializeObject(result));
            }
            catch
            {

            }
        }

        public async Task GetNotificationsCount(string queryId, string nameIdentifier, string userName)
        {
            try
            {
                // The store's count object is serialized unchanged as the payload for
                // GetNotificationsCountFeedBack.
                var notificationCount = await _errorStoreService.GetNotificationCountAsync();

                try
                {
                    await _hubConnection.InvokeAsync(
                         "GetNotificationsCountFeedBack"
                        , queryId
                        , JsonConvert.SerializeObject(notificationCount));
                }
                catch
                {

                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Only id and userName are used. No feedback is sent, so the client has to request the
        /// list or count again to see the change.
        /// </summary>
        public async Task AcknowledgeNotification(string queryId, string nameIdentifier, string userName, int id)
        {
            try
            {
                await _errorStoreService.UpdateAcknowledgeNotificationStatus(id, userName);
            }
            catch
            {

            }
        }

        public async Task ResolvedNotification(string queryId, string nameIdentifier, string userName, int id)
        {
            try
            {
                await _errorStoreService.UpdateResolvedNotificationStatus(id, userName);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Applies to every notification in the store at once and records userName against the
        /// change.
        /// </summary>
        public async Task AcknowledgeAll(string queryId, string nameIdentifier, string userName)
        {
            try
            {
                await _errorStoreService.AcknowledgeAllNotifications(userName);
            }
            catch
            {

            }
        }

        public async Task ResolveAll(string queryId, string nameIdentifier, string userName)
        {
            try
            {
                await _errorStoreService.ResolveAllNotifications(userName);
            }
            catch
            {

            }
        }
    }
}
