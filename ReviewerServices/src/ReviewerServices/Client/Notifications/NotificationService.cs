/*
 * Records instrument errors as notifications and answers paged, counted and status-changing
 * requests about them, replying over the hub connection inherited from ClientToApiServiceBase. The
 * write in AddNotification and the acknowledged/not-acknowledged counting run under the shared
 * AppConstants.serviceEFLock semaphore, so they are serialized with other holders of that lock,
 * and each WaitAsync is paired with a Release in a finally block. Every reply is tagged with the
 * caller's queryId. Errors from storage and hub calls are swallowed or only logged.
 */
using Newtonsoft.Json;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using ReviewerServices.FtpServices;
using ReviewerServices.Logging;
using Microsoft.EntityFrameworkCore;
using Serilog;
using ILogger = Serilog.ILogger;
using Evritor.Reviewer.Common.ClientToApiService.ServicesAddon;
using Evritor.Reviewer.Common.ClientToApiService;
using Evritor.Reviewer.Common;

namespace ReviewerServices.Client.Notifications;

public class NotificationService : ClientToApiServiceBase,INotificationService
{
    private readonly IErrorStoreService _errorStoreService;
    public NotificationService(IErrorStoreService errorStoreService)
    {
        _errorStoreService = errorStoreService;
    }
    public async Task AddNotification(string instrumentName, string message)
    {
        // The lock is taken before the try, so the Release in finally runs only after it has been
        // acquired.
        await AppConstants.serviceEFLock.WaitAsync();
        try
        {
            _errorStoreService.AddErrorToDb(new ErrorNotification()
            {
                InstrumentName = instrumentName,
                AttemptCollectedTime = DateTime.UtcNow,
                Message = message,
            });
        }
        catch
        {
        }
        finally
        {
            AppConstants.serviceEFLock.Release();
        }
    }
    public async Task GetNotificationsList(string queryId, string nameIdentifier, string userName, int page, int pageSize)
    {
        PageableResult<ErrorNotificationResponse> result = new PageableResult<ErrorNotificationResponse>();
        try
        {
            var allnotifications = await _errorStoreService.GetNotifications();
            // Pages are 1-based and newest first by Id: page 3 with pageSize 20 skips 40 rows and
            // takes up to 20. A page of 0 or less gives a negative Skip, which LINQ treats as
            // zero.
            var notifications = allnotifications.OrderByDescending(x => x.Id).Skip((page - 1) * pageSize).Take(pageSize);
            var notificationsCount = await _errorStoreService.GetNotResolvedNotification();
            int total = 0;
            if (allnotifications.Any())
            {
                // The total comes from RecordNumber on the first row rather than from counting
                // rows; an empty list leaves it at 0.
                total = allnotifications.First().RecordNumber;
            }
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                var Acknowleged = notificationsCount.Count(x => x.Acknowledged);
                var NotAcknowleged = notificationsCount.Count(x => !x.Acknowledged);
                result.Total = total;
                // Data receives the deferred Skip/Take sequence, which is only enumerated when the
                // result is serialized for the reply.
                result.Data = notifications;
                result.Acknowleged = Acknowleged;
                result.NotAcknowleged = NotAcknowleged;
            }
            catch (Exception e)
            {
                Log.Logger.Information("Error while getting notif 1 : " + e.Message + " ("+e.InnerException);
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }


        }
        catch (Exception e)
        {
            Log.Logger.Information("Error while getting notif 2,: " + e.Message + " (" + e.InnerException);
        }
        try
        {
            // The reply is sent even after an error, in which case it carries whatever fields of
            // the PageableResult were set before the failure.
            await _hubConnection.InvokeAsync("GetNotificationsFeedBack", queryId, JsonConvert.SerializeObject(result));
        }
        catch { }
    }
   
    public async Task GetNotificationsCount(string queryId, string nameIdentifier, string userName)
    {
        try
        {
            var result =await _errorStoreService.GetNotificationCountAsync();

            try
            {
                await _hubConnection.InvokeAsync("GetNotificationsCountFeedBack", queryId, JsonConvert.SerializeObject(result));
            }
            catch { }
        }
        catch
        {
        }
    }
    /// <summary>
    /// Only the stored status is updated; neither this method nor the other status-changing methods
    /// below send a reply on the hub.
    /// </summary>
    public async Task AcknowledgeNotification(string queryId, string nameIdentifier, string userName, int id)
    {
        try
        {
            await _errorStoreService.UpdateAcknowledgeNotificationStatus(id,userName);
        }
        catch
        {
        }
    }
    public async Task ResolvedNotification(string queryId, string nameIdentifier, string userName,int id)
    {
        try
        {
            await _errorStoreService.UpdateResolvedNotificationStatus(id, userName);
        }
        catch
        {
        }
    }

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
