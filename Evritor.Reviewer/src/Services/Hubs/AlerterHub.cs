/*
 * Pushes server-side status, import, job and messaging events to SignalR clients, and keeps a map
 * from connection ids to user names. The static senders use a hub context stored when the hub is
 * constructed, and each one does nothing while that context is still null. A client registers its
 * connection by calling Identify with a token, and its entry is removed by Logout or on
 * disconnect. PrintEvent, SendMessage and CloseSession use that map to reach only certain users'
 * connections, while the other senders broadcast to every connected client.
 */
#region Using Directives

using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Security.Claims;
using System.Threading.Tasks;
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Services.Scheduler.Data;
using Microsoft.AspNetCore.SignalR;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using ElasticStats = Evritor.Reviewer.Data.ElasticSearch.DataModels.ElasticStats;

#endregion

namespace Evritor.Reviewer.Services.Hubs
{
    public class AlerterHub : Hub
    {
        /// <summary>
        /// Static and shared by all hub instances; the constructor overwrites it each time the
        /// framework creates a hub, so static callers can send without holding a hub instance.
        /// </summary>
        private static IHubContext<AlerterHub> _hubcontext;
        public AlerterHub(IHubContext<AlerterHub> hubContext)
        {
            _hubcontext = hubContext;
        }

        /// <summary>
        /// Maps a connection id to the Name claim given in Identify. One user may have several
        /// connections, so a search by value can return many entries. Connections that never called
        /// Identify are absent and are skipped by every targeted send.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> _userList = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Sends only to the connections registered under uId; if that user has no registered
        /// connection, nothing is sent.
        /// </summary>
        public static async void PrintEvent(string uId, bool status, string message)
        {
            if(_hubcontext != null)
            {
                // Trigger the gui update on the owner of the request only
                var connections = _userList.Where(c => c.Value == uId);
                foreach (var connection in connections)
                {
                    // Each send is awaited before the next, so connections are reached one at a
                    // time in enumeration order.
                    await _hubcontext.Clients.Client(connection.Key).SendAsync("printEvent", status, message).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Broadcasts to all clients; uId travels in the payload and does not limit who receives
        /// it.
        /// </summary>
        public static async void Notification(bool status, string message, string uId, ErrorNotification error)
        {
            if(_hubcontext != null)
                await _hubcontext.Clients.All.SendAsync("notification", status, message, uId, error).ConfigureAwait(false);
        }

        public static async void NotificationRefresh(string uId)
        {
            if(_hubcontext != null)
                await _hubcontext.Clients.All.SendAsync("notificationRefresh", uId).ConfigureAwait(false);
        }

        public static async void FileNotification(InstrumentFileModel file)
        {
            if(_hubcontext != null)
                await _hubcontext.Clients.All.SendAsync("fileNotification", file).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns a Task, unlike most senders here, so the caller can await the broadcast and see
        /// any failure it raises.
        /// </summary>
        public static async Task NewDataImported(string groupId, DateTimeOffset startTime, DateTimeOffset endTime)
        {
            if(_hubcontext != null)
                await _hubcontext.Clients.All.SendAsync("newDataImported", groupId, startTime, endTime).ConfigureAwait(false);
        }

        public static async Task NewLiveDataImported(string groupId, DateTimeOffset startTime, DateTimeOffset endTime)
        {
            if(_hubcontext != null)
                await _hubcontext.Clients.All.SendAsync("newLiveDataImported", groupId, startTime, endTime).ConfigureAwait(false);
        }

        public static async void InstrumentStatus(int serverId, bool online)
        {
            if(_hubcontext != null)
                await _hubcontext.Clients.All.SendAsync("instrumentStatus", serverId, online).ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the r_ prefix so clients can tell this event apart from the plain instrumentStatus
        /// event.
        /// </summary>
        public static async void RedundantInstrumentStatus(int serverId, bool online)
        {
            // r_ means redundant
            if(_hubcontext != null)
                await _hubcontext.Clients.All.SendAsync("r_instrumentStatus", serverId, online).ConfigureAwait(false);
        }

        public static async void RedundantIsPrimaryStatus(int serverId, bool isPrimary)
        {
            // r_ means redundant
            if(_hubcontext != null)
                await _hubcontext.Clients.All.SendAsync("r_isPrimary", serverId, isPrimary).ConfigureAwait(false);
        }
        /// <summary>
        /// Sends one anonymous object, so clients get a single payload with three named fields
        /// instead of three positional arguments.
        /// </summary>
        public static async void ModbusStatus(int datasourceId, bool onlyModbus, bool online)
        {
            if(_hubcontext != null)
                await _hubcontext.Clients.All.SendAsync("modbusStatus", new { datasourceId, onlyModbus, online }).ConfigureAwait(false);
        }

        public static async void ParsingServerStatus(int serverId, string message)
        {
            if(_hubcontext != null)
                await _hubcontext.Clients.All.SendAsync("parsingServerStatus", serverId, message).ConfigureAwait(false);
            
        }

        public static async void ParsingServerQueryId(string queryId)
        {
            if(_hubcontext != null)
                await _hubcontext.Clients.All.SendAsync("parsingServerQueryId", queryId).ConfigureAwait(false);
        }

        public static async void CheckStatus(ElasticStats status)
        {
            if(_hubcontext != null)
                await _hubcontext.Clients.All.SendAsync("checkStatus", status).ConfigureAwait(false);
        }

        public static async void CheckMustSignMustAuthStatus()
        {
            if(_hubcontext != null)
                await _hubcontext.Clients.All.SendAsync("checkMustSignMustAuthStatus").ConfigureAwait(false);
        }

        public static async void UpdateCleanupJob(CleanUpJobUpdateModel job)
        {
            if(_hubcontext != null)
                await _hubcontext.Clients.All.SendAsync("updateCleanupJob", job).ConfigureAwait(false);
        }

        public static async void UpdateScheduledReportJob(ScheduledReportJobUpdateModel job)
        {
            if(_hubcontext != null)
                await _hubcontext.Clients.All.SendAsync("updateScheduledReportJob", job).ConfigureAwait(false);
        }

        /// <summary>
        /// An empty userName sends to every registered connection except those of userFrom;
        /// otherwise it sends only to userName's connections. For example, with {c1:u1, c2:u2,
        /// c3:u3}, ("", "u1") reaches c2 and c3, while ("u3", "u1") reaches c3. Returns false when
        /// the context is null or any send throws, and connections after the failing one are not
        /// tried.
        /// </summary>
        public static async Task<bool> SendMessage(string userName, string userFrom, string message, DateTime date)
        {
            if(_hubcontext != null)
            {
                try
                {
                    if (userName == string.Empty)
                    {
                        foreach (var connection in _userList.Where(x => x.Value != userFrom))
                        {
                            // Send messae to clients
                            await _hubcontext.Clients.Client(connection.Key).SendAsync("adminMessage", new { message, userFrom, date }).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        foreach (var connection in _userList.Where(x => x.Value == userName))
                        {
                            // Send message to selected client
                            await _hubcontext.Clients.Client(connection.Key).SendAsync("adminMessage", new { message, userFrom, date }).ConfigureAwait(false);
                        }
                    }

                    // True even when no connection matched and nothing was sent.
                    return true;
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Chooses recipients the same way as SendMessage but sends the closeSession event with
        /// only the message; it returns true or false under the same rules.
        /// </summary>
        public static async Task<bool> CloseSession(string userName, string userFrom, string message)
        {
            if(_hubcontext != null)
            {
                try
                {
                    if (userName == string.Empty)
                    {
                        foreach (var connection in _userList.Where(x => x.Value != userFrom))
                        {
                            // Send messae to clients
                            await _hubcontext.Clients.Client(connection.Key).SendAsync("closeSession", message).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        foreach (var connection in _userList.Where(x => x.Value == userName))
                        {
                            // Send message to selected client
                            await _hubcontext.Clients.Client(connection.Key).SendAsync("closeSession", message).ConfigureAwait(false);
                        }
                    }

                    return true;
                }
                catch
                {
                    return false;
                }
            }

            return false;
        }
        /// <summary>
        /// Broadcasts the instrument response to all clients under the LiveUpdate event name.
        /// </summary>
        public static async void LiveUpdate(ReviewerModbusInstrumentResponse instrumentResponse) {
            if(_hubcontext != null)
                await _hubcontext.Clients.All
                    .SendAsync("LiveUpdate", instrumentResponse);
        }
        /// <summary>
        /// Does not register the connection; it only appears in the user map after a successful
        /// Identify.
        /// </summary>
        public override Task OnConnectedAsync()
        {
            return base.OnConnectedAsync();
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            // Removes only this connection's entry, so the same user's other connections stay
            // registered. If the connection never identified, TryRemove finds nothing and changes
            // nothing.
            if (_userList != null)
                _userList.TryRemove(Context.ConnectionId, out _);

            return base.OnDisconnectedAsync(exception);
        }

        /// <summary>
        /// Turns the token into a principal and rejects it when none is produced or its exp claim
        /// has passed. Failures come back as a faulted task rather than a thrown exception, so the
        /// calling client receives an error.
        /// </summary>
        public Task Identify(string token)
        {
            var tokenClaim = token.GetPrincipalFromExpiredToken();

            if (tokenClaim is null || IsExpired(tokenClaim))
                return Task.FromException(new Exception("No credential."));

            var userClaim = tokenClaim.FindFirst(ClaimTypes.Name);

            if (userClaim is not null)
            {
                // We connect a new client
                _userList[Context.ConnectionId] = userClaim.Value;
                return Task.CompletedTask;
            }

            return Task.FromException(new Exception("No credential."));
        }

        /// <summary>
        /// A missing or non-numeric exp claim counts as expired. Otherwise exp is read as Unix
        /// seconds; for example, exp "0" is the epoch and is expired. A value equal to the current
        /// time also counts as expired.
        /// </summary>
        private static bool IsExpired(ClaimsPrincipal principal)
        {
            var exp = principal.FindFirst("exp")?.Value;
            if (exp is null || !long.TryParse(exp, out var seconds))
                return true;

            return DateTimeOffset.FromUnixTimeSeconds(seconds) <= DateTimeOffset.UtcNow;
        }

        /// <summary>
        /// Checks only that the token carries a NameIdentifier claim; its value is not compared
        /// with the stored name and no expiry check is made. Only the calling connection's entry is
        /// removed.
        /// </summary>
        public Task Logout(string token)
        {
            var tokenClaim = token.GetPrincipalFromExpiredToken();
            var userClaim = tokenClaim?.FindFirst(ClaimTypes.NameIdentifier);
            if (userClaim is not null)
            {
                // We disconnect a client
                _userList.TryRemove(Context.ConnectionId, out _);
                return Task.CompletedTask;
            }

            return Task.FromException(new Exception("No credential."));
        }
    }
}
