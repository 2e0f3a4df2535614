/*
 * Relays notification requests for the current user to a client over a shared API-to-client
 * connection. Each method asks PrintHub for a connection id, sets it on the connection and then
 * sends a named message, so SetConnectionId must always run before SendAsync. The count and list
 * calls then wait on PrintHub for a reply matched by the query id plus the connection id. The
 * acknowledge calls send only and read nothing back. All methods except AddNotification pass the
 * caller's name-identifier claim and identity name.
 */
using System;
using System.Dynamic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Evritor.Reviewer.Common.ApiToClientService;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Services.Hubs;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using Serilog;

namespace Evritor.Reviewer.Services
{
    public class NotificationService : INotificationService
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IApiToClientConnection _apiToClientConnection;

        public NotificationService(IHttpContextAccessor httpContextAccessor, IApiToClientConnection apiToClientConnection)
        {
            _httpContextAccessor = httpContextAccessor;
            _apiToClientConnection = apiToClientConnection;
        }

        public async Task AddNotification(string instrumentName, string message)
        {
            // This method sends no user claims and asks for the connection with an empty id rather
            // than a caller-supplied uId.
            var connectionId = PrintHub.GetConnectionId(string.Empty);
            _apiToClientConnection.SetConnectionId(connectionId);
            await _apiToClientConnection.SendAsync("AddNotification", instrumentName, message)
                                        .ConfigureAwait(false);
        }

        public async Task<NotificationCountResponse> GetNotificationsCount(string uId)
        {
            // A new GUID for each call makes the reply key built on the last line unique to this
            // request.
            var queryId = Guid.NewGuid().ToString();
            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;
            // First throws InvalidOperationException when the user has no name-identifier claim,
            // so nothing is sent in that case.
            await _apiToClientConnection.SendAsync("GetNotificationsCount", queryId, user.Claims.First(x => x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value, user.Identity.Name)
                                        .ConfigureAwait(false);
            // The key is the query id with the connection id appended: for example, query "q1" and
            // connection "c7" give "q1c7". It must match the values used above.
            return await PrintHub.GetNotificationsCount(queryId + connectionId).ConfigureAwait(false);
        }

        public async Task<PageableResult<ErrorNotificationResponse>> GetNotificationsList(string uId, int page, int pageSize)
        {
            var queryId = Guid.NewGuid().ToString();
            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;
            await _apiToClientConnection.SendAsync("GetNotificationsList", queryId, user.Claims.First(x => x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value, user.Identity.Name, page, pageSize)
                                        .ConfigureAwait(false);
            // This uses the same key scheme as GetNotificationsCount, and the page and pageSize
            // values are forwarded unchanged.
            return await PrintHub.GetNotificationListResult(queryId + connectionId).ConfigureAwait(false);
        }

        public async Task AckNotification(string uId, long notificationId)
        {
            var queryId = Guid.NewGuid().ToString();
            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;
            // No result is read back, so completion only means the send finished.
            await _apiToClientConnection.SendAsync("ResNotification", queryId, user.Claims.First(x => x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value, user.Identity.Name, notificationId)
                                        .ConfigureAwait(false);
        }

        public async Task AckAll(string uId)
        {
            var queryId = Guid.NewGuid().ToString();
            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;
            // Like AckNotification, this waits for no reply.
            await _apiToClientConnection.SendAsync("ResolveAll", queryId, user.Claims.First(x => x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value, user.Identity.Name)
                                        .ConfigureAwait(false);
        }
    }
}
