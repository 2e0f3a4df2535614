/*
 * Relays request and response traffic between server code and remotely connected service clients
 * over SignalR. A client answers a query by calling one of the feedback hub methods, which stores
 * its payload in a static dictionary under the query id followed by the caller's connection id.
 * Server code then calls the matching static Get…Result method, which polls that dictionary
 * through GetResult until the entry appears or the wait runs out, then removes and returns it.
 * Other feedback methods pass events straight on to AlerterHub without storing anything.
 * OnConnectedAsync and OnDisconnectedAsync maintain a connection-to-user map used by
 * GetConnectionId and GetUId, and a few methods read or write the OPC UA configuration.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Evritor.Reviewer.Common;
using NextGen.LicenseManager.Api.Services;
using Serilog;
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.Services.Enumerations;
using Reviewer.Modbus.Templates;
using Printer = Evritor.Reviewer.Domain.Printer;
namespace Evritor.Reviewer.Services.Hubs
{
    /// <summary>
    /// Either the SharedSecret or the Bearer scheme can authenticate a connection; the
    /// name-identifier claim that OnConnectedAsync and Identify read comes from whichever scheme
    /// succeeded.
    /// </summary>
    [Authorize(AuthenticationSchemes = "SharedSecret,Bearer")]
    public class PrintHub : Hub
    {
        /// <summary>
        /// Counted in polling iterations, not milliseconds. GetResult sleeps 10 ms per iteration,
        /// so 9000 means a wait of at least about 90 seconds, and the 18000 passed by some readers
        /// means at least about 180 seconds.
        /// </summary>
        private const int TimeOut = 9000;
        private IPrinterData _printerData;
        private IServiceUser _serviceUser;
        private readonly ISyslogService _syslogService;
        private readonly IOpcUaService _opcUaService;
        private readonly IOpcUaConfigData _opcUaConfigData;
        #region datastorage
        /// <summary>
        /// Falls back to the literal "EPM" when the hub runs without a SignalR context, so every
        /// context-less instance shares that one key, both in _serviceList and in the result keys.
        /// </summary>
        private string _connectionId => Context?.ConnectionId ?? "EPM";

        /// <summary>
        /// Maps a connection id to the name-identifier claim value of the user who opened it. It is
        /// written on connect, removed on disconnect, and searched in both directions by
        /// GetConnectionId and GetUId. All stores are static because a hub instance lives only for
        /// one call, while replies and waiters span calls.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> _serviceList = new();
        /// <summary>
        /// Each result store holds one pending reply per key, the query id concatenated with the
        /// replying connection id. Feedback methods write through the indexer, so a repeated reply
        /// overwrites an unread earlier one. GetResult removes the entry when it reads it, and an
        /// entry that no reader asks for stays in the dictionary.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> _printerList = new();
        private static readonly ConcurrentDictionary<string, string> _notificationCount = new();
        private static readonly ConcurrentDictionary<string, string> _notificationList = new();
        private static readonly ConcurrentDictionary<string, string> _cardList = new();
        private static readonly ConcurrentDictionary<string, string> _allCardList = new();
        /// <summary>
        /// Holds the count as an int, so a timed-out read comes back as 0, the same value as a real
        /// count of zero.
        /// </summary>
        private static readonly ConcurrentDictionary<string, int> _cardCount = new();
        private static readonly ConcurrentDictionary<string, string> _checkCredential = new();
        private static readonly ConcurrentDictionary<string, string> _directoryList = new();
        private static readonly ConcurrentDictionary<string, string> _saveCard = new();
        private static readonly ConcurrentDictionary<string, string> _deleteCard = new();
        private static readonly ConcurrentDictionary<string, string> _fileList = new();

        /// <summary>
        /// Set to true by ParsingServerFeedback. When GetResult finds a true flag for the key it is
        /// waiting on, it consumes the flag and restarts its countdown.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> _updateTimeout = new();

        private static readonly ConcurrentDictionary<string, string> _modbusServicesList = new();
        private static readonly ConcurrentDictionary<string, string> _modbusLiveViewTree = new();
        /// <summary>
        /// Like the other bool stores, a timed-out read returns false, the same value as a false
        /// reply.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> _updateModbusOpcua = new();
        private static readonly ConcurrentDictionary<string, string> _setModbusService = new();
        private static readonly ConcurrentDictionary<string, string> _testModbusService = new();
        private static readonly ConcurrentDictionary<string, string> _delModbusService = new();
        private static readonly ConcurrentDictionary<string, string> _updateModbusService = new();
        private static readonly ConcurrentDictionary<string, string> _testModbusDataSources = new();
        /// <summary>
        /// Written by both TestModbusValue and TestEvritorModbusValue and read by three result
        /// methods, so any of those readers gets whichever reply was stored under the key it asks
        /// for.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> _testModbusValue = new();
        private static readonly ConcurrentDictionary<string, string> _testModbusValues = new();
        private static readonly ConcurrentDictionary<string, string> _setModbusDatasource = new();
        private static readonly ConcurrentDictionary<string, string> _delModbusDatasource = new();
        private static readonly ConcurrentDictionary<string, string> _startModbusDatasource = new();
        private static readonly ConcurrentDictionary<string, string> _stopModbusDatasource = new();

        /// <summary>
        /// The uint stores return 0 on timeout.
        /// </summary>
        private static readonly ConcurrentDictionary<string, uint> _ackAlarm = new();
        private static readonly ConcurrentDictionary<string, uint> _startBatch = new();
        private static readonly ConcurrentDictionary<string, uint> _stopBatch = new();

        /// <summary>
        /// Typed lists rather than JSON strings: the list received from the client is stored and
        /// handed back as is, without a deserialization step; a timed-out read returns null.
        /// </summary>
        private static readonly ConcurrentDictionary<string, List<ModbusDevice>> _modbusDevices = new();
        private static readonly ConcurrentDictionary<string, List<ModbusDeviceDll>> _modbusDeviceDll = new();
        private static readonly ConcurrentDictionary<string, bool> _modbusDevicesValid = new();
        private static readonly ConcurrentDictionary<string, bool> _modbusDevicesDelete = new();

        private static readonly ConcurrentDictionary<string, string> _setSiteDatasources = new();
        private static readonly ConcurrentDictionary<string, string> _setSiteModbusDatasources = new();
        private static readonly ConcurrentDictionary<string, string> _delSite = new();
        #endregion

        /// <summary>
        /// Instance dependencies last only as long as this hub instance; only the static
        /// dictionaries carry state between calls.
        /// </summary>
        public PrintHub(IPrinterData printerData, IServiceUser serviceUser, ISyslogService syslogService, IOpcUaService opcUaService, IOpcUaConfigData opcUaConfigData)
        {
            _printerData = printerData;
            _serviceUser = serviceUser;
            _syslogService = syslogService;
            _opcUaService = opcUaService;
            _opcUaConfigData = opcUaConfigData;
        }

        /// <summary>
        /// Finds the connection registered for uId by scanning the map values. If no value matches
        /// but some connection exists, it returns the first key in enumeration order, which
        /// ConcurrentDictionary does not define, so any connected service may be chosen. If the map
        /// is empty it throws BadHttpRequestException with status 500 and the translated
        /// not-started message.
        /// </summary>
        public static string GetConnectionId(string uId)
        {
            if (_serviceList != null)
            {
                foreach (var item in _serviceList)
                {
                    if (item.Value == uId)
                    {
                        return item.Key;
                    }
                }
                if (_serviceList.Count == 0) // Service not started
                {
                    // Reached only when nothing matched and the map is empty.
                    throw new Microsoft.AspNetCore.Http.BadHttpRequestException(new Translations().Translate(TranslationKey.ServicesNotStarted, "none"), 500);
                }
                // Service no available return first key.
                var firstItem = _serviceList.FirstOrDefault();
                return firstItem.Key;
            }
            throw new Microsoft.AspNetCore.Http.BadHttpRequestException(new Translations().Translate(TranslationKey.ServicesNotStarted, "none"), 500);
        }

        /// <summary>
        /// Returns an arbitrary registered connection id. On an empty map FirstOrDefault yields a
        /// default pair whose Key is null, so this returns null instead of throwing.
        /// </summary>
        public static string GetConnectionId()
        {
            if (_serviceList != null)
            {
                var firstItem = _serviceList.FirstOrDefault();
                return firstItem.Key;
            }
            throw new Microsoft.AspNetCore.Http.BadHttpRequestException(new Translations().Translate(TranslationKey.ServicesNotStarted, "none"), 500);
        }

        /// <summary>
        /// The reverse of GetConnectionId: returns the claim value stored for a connection, or null
        /// once that connection has disconnected or was never registered.
        /// </summary>
        public static string GetUId(string connectionId)
        {
            foreach (var item in _serviceList)
            {
                if (item.Key == connectionId)
                {
                    return item.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Whatever its name says, the argument is passed to GetResult as the lookup key, so the
        /// caller must supply the same query id plus connection id string that the feedback method
        /// stored; the same holds for every reader below. Returns null on timeout or on an empty
        /// reply.
        /// </summary>
        public static async Task<List<Printer>> GetPrinterListResult(string connectionId)
        {
            var result = await GetResult(connectionId, _printerList).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(result))
            {
                return JsonConvert.DeserializeObject<List<Printer>>(result);
            }
            return default;
        }

        /// <summary>
        /// Only a null result short-circuits here; an empty string still goes on to the
        /// deserializer.
        /// </summary>
        public static async Task<NotificationCountResponse> GetNotificationsCount(string connectionId)
        {
            var result = await GetResult(connectionId, _notificationCount).ConfigureAwait(false);
            return result == null ? null : JsonConvert.DeserializeObject<NotificationCountResponse>(result);
        }

        public static async Task<PageableResult<ErrorNotificationResponse>> GetNotificationListResult(string connectionId)
        {
            var result = await GetResult(connectionId, _notificationList).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(result))
            {
                return JsonConvert.DeserializeObject<PageableResult<ErrorNotificationResponse>>(result);
            }
            return default;
        }

        /// <summary>
        /// A timeout gives 0, the default of int.
        /// </summary>
        public static async Task<int> GetCardCount(string connectionId)
        {
            var result = await GetResult(connectionId, _cardCount).ConfigureAwait(false);
            return result;
        }

        public static async Task<PageableResult<InstrumentCardViewModel>> GetCardListResult(string connectionId)
        {
            var result = await GetResult(connectionId, _cardList).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(result))
            {
                return JsonConvert.DeserializeObject<PageableResult<InstrumentCardViewModel>>(result);
            }
            return default;
        }

        public static async Task<List<InstrumentCardViewModel>> GetAllCardListResult(string connectionId)
        {
            var result = await GetResult(connectionId, _allCardList).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(result))
            {
                return JsonConvert.DeserializeObject<List<InstrumentCardViewModel>>(result);
            }
            return default;
        }

        /// <summary>
        /// The string returned is the instrumentInfo argument of CheckCredentialFeedBack; its bool
        /// argument is not stored.
        /// </summary>
        public static async Task<string> GetCheckCredentialResult(string connectionId)
        {
            var result = await GetResult(connectionId, _checkCredential).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Directory and file listings wait 18000 iterations, twice the default.
        /// </summary>
        public static async Task<List<DirectoryListModel>> GetDirectoryList(string connectionId)
        {
            var result = await GetResult(connectionId, _directoryList, 18000).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(result))
            {
                return JsonConvert.DeserializeObject<List<DirectoryListModel>>(result);
            }
            return default;
        }

        public static async Task<string> GetSaveCardResult(string connectionId)
        {
            var result = await GetResult(connectionId, _saveCard).ConfigureAwait(false);
            return result;
        }

        public static async Task<string> GetDeleteCardResult(string connectionId)
        {
            var result = await GetResult(connectionId, _deleteCard).ConfigureAwait(false);
            return result;
        }

        public static async Task<PageableResult<InstrumentFileModel>> GetFileList(string connectionId)
        {
            var result = await GetResult(connectionId, _fileList, 18000).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(result))
            {
                return JsonConvert.DeserializeObject<PageableResult<InstrumentFileModel>>(result);
            }
            return default;
        }

        /// <summary>
        /// Returns false both on timeout and on a false reply from the client.
        /// </summary>
        public static async Task<bool> UpdateModbusOpcuaResult(string connectionId)
        {
            var result = await GetResult(connectionId, _updateModbusOpcua, 18000).ConfigureAwait(false);
            return result;
        }
        public static async Task<List<ModbusServiceModel>> GetModbusListResult(string connectionId)
        {
            var result = await GetResult(connectionId, _modbusServicesList, 18000).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(result))
            {
                return JsonConvert.DeserializeObject<List<ModbusServiceModel>>(result);
            }
            return default;
        }

        public static async Task<LiveViewTree> GetLiveViewTreeResult(string connectionId)
        {
            var result = await GetResult(connectionId, _modbusLiveViewTree, 18000).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(result))
            {
                return JsonConvert.DeserializeObject<LiveViewTree>(result);
            }
            return default;
        }

        public static async Task<string> SetModbusServiceResult(string connectionId)
        {
            var result = await GetResult(connectionId, _setModbusService).ConfigureAwait(false);
            return result;
        }

        public static async Task<string> GetTestModbusServiceResult(string connectionId)
        {
            var result = await GetResult(connectionId, _testModbusService).ConfigureAwait(false);
            return result;
        }

        public static async Task<string> GetDelModbusServiceResult(string connectionId)
        {
            var result = await GetResult(connectionId, _delModbusService).ConfigureAwait(false);
            return result;
        }

        public static async Task<string> UpdateModbusServiceResult(string connectionId)
        {
            var result = await GetResult(connectionId, _updateModbusService).ConfigureAwait(false);
            return result;

        }

        public static async Task<string> TestModbusDataSourceResult(string connectionId)
        {
            var result = await GetResult(connectionId, _testModbusDataSources).ConfigureAwait(false);
            return result;
        }

        public static async Task<string> TestModbusValueResult(string connectionId)
        {
            var result = await GetResult(connectionId, _testModbusValue).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Reads _testModbusValue, the same store read by TestModbusValueResult and
        /// TestModbusDatasourceResult, so only the key decides which reply comes back.
        /// </summary>
        public static async Task<string> TestEvritorModbusValueResult(string connectionId)
        {
            var result = await GetResult(connectionId, _testModbusValue).ConfigureAwait(false);
            return result;
        }

        public static async Task<string> TestEvritorModbusValuesResult(string connectionId)
        {
            var result = await GetResult(connectionId, _testModbusValues).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Despite its name, reads _testModbusValue, not _testModbusDataSources.
        /// </summary>
        public static async Task<string> TestModbusDatasourceResult(string connectionId)
        {
            var result = await GetResult(connectionId, _testModbusValue).ConfigureAwait(false);
            return result;

        }

        public static async Task<string> SetModbusDatasourceResult(string connectionId)
        {
            var result = await GetResult(connectionId, _setModbusDatasource).ConfigureAwait(false);
            return result;
        }

        public static async Task<string> DelModbusDatasourceResult(string connectionId)
        {
            var result = await GetResult(connectionId, _delModbusDatasource).ConfigureAwait(false);
            return result;
        }

        public static async Task<string> StartModbusDatasourceResult(string connectionId)
        {
            var result = await GetResult(connectionId, _startModbusDatasource).ConfigureAwait(false);
            return result;
        }

        public static async Task<string> StopModbusDatasourceResult(string connectionId)
        {
            var result = await GetResult(connectionId, _stopModbusDatasource).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// The batch and alarm readers return 0 on timeout.
        /// </summary>
        public static async Task<uint> AckAlarmResult(string connectionId)
        {
            var result = await GetResult(connectionId, _ackAlarm).ConfigureAwait(false);
            return result;
        }

        public static async Task<uint> StartBatchResult(string connectionId)
        {
            var result = await GetResult(connectionId, _startBatch).ConfigureAwait(false);
            return result;
        }

        public static async Task<uint> StopBatchResult(string connectionId)
        {
            var result = await GetResult(connectionId, _stopBatch).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// The list is returned as stored; null on timeout.
        /// </summary>
        public static async Task<List<ModbusDevice>> GetModbusDevicesResult(string connectionId)
        {
            var result = await GetResult(connectionId, _modbusDevices).ConfigureAwait(false);
            return result;
        }

        public static async Task<List<ModbusDeviceDll>> GetModbusDeviceDllResult(string connectionId)
        {
            var result = await GetResult(connectionId, _modbusDeviceDll).ConfigureAwait(false);
            return result;
        }
        public static async Task<bool> ValidModbusDeviceDllResult(string connectionId)
        {
            var result = await GetResult(connectionId, _modbusDevicesValid).ConfigureAwait(false);
            return result;
        }

        public static async Task<bool> DeleteModbusDeviceDllResult(string connectionId)
        {
            var result = await GetResult(connectionId, _modbusDevicesDelete).ConfigureAwait(false);
            return result;
        }

        public static async Task<string> SetSiteDatasourcesResult(string connectionId)
        {
            var result = await GetResult(connectionId, _setSiteDatasources).ConfigureAwait(false);
            return result;
        }

        public static async Task<string> SetSiteModbusDatasourcesResult(string connectionId)
        {
            var result = await GetResult(connectionId, _setSiteModbusDatasources).ConfigureAwait(false);
            return result;
        }

        public static async Task<string> DelSiteResult(string connectionId)
        {
            var result = await GetResult(connectionId, _delSite).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Waits for a reply by polling dataStore for key and blocking the calling thread for 10 ms
        /// between checks, then removes the entry and returns it. A null key or null store throws
        /// ArgumentNullException before any waiting starts.
        /// </summary>
        public static async Task<T> GetResult<T, TKey>(TKey key, ConcurrentDictionary<TKey, T> dataStore, int? timeout = null)
        {
            if (key == null || dataStore == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            if (!timeout.HasValue)
            {
                // The default allows 9000 iterations, roughly 90 seconds.
                timeout = TimeOut;
            }
            var counter = 0;
            // The loop ends when the reply arrives or the counter reaches the timeout. For
            // example, with the default 9000, a reply stored 30 seconds in is found after about
            // 3000 iterations.
            while (!dataStore.ContainsKey(key) && counter < timeout)
            {
                Thread.Sleep(10);
                counter++;
                // The flag is looked up with key.ToString(), so for string keys the flag that
                // ParsingServerFeedback sets under the same query id and connection id applies.
                // Each true flag is removed and resets the counter to 0, so progress messages
                // arriving less than about 90 seconds apart keep the wait open without limit.
                if (_updateTimeout.ContainsKey(key.ToString()))
                {
                    _ = _updateTimeout.TryRemove(key.ToString(), out var value);
                    if (value)
                    {
                        counter = 0;
                    }
                }
            }
            // Checked again after the loop, so a reply stored during the final sleep is still
            // returned.
            if (dataStore.ContainsKey(key))
            {
                T value = default;
                // Removal repeats while the key is present, so a reply rewritten during removal is
                // also consumed. The value returned is the last one removed, and nothing under
                // this key is left for a later reader.
                while (dataStore.ContainsKey(key))
                {
                    _ = dataStore.TryRemove(key, out value);
                }
                return value;
            }
            // Timed out: default of T, which is null for references, 0 for numbers and false for
            // bool.
            return default;
        }

        public override async Task OnConnectedAsync()
        {
            string uid;
            if (Context == null)
            {
                // Without a context the connection registers under "EPM", which is both the uid
                // and, through _connectionId, the key.
                uid = "EPM";
            }
            else
            {
                var nameid = Context.User.FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier");
                uid = nameid?.Value;
            }

            // Removes every earlier connection registered for the same uid before adding this one,
            // so a reconnecting service replaces its old entry and GetConnectionId(uid) finds the
            // newest connection.
            foreach (var item in _serviceList.Keys)
            {
                _ = _serviceList.TryGetValue(item, out var serviceUId);
                if (serviceUId == uid)
                {
                    _ = _serviceList.TryRemove(item, out _);
                }
            }
            if (uid != null)
            {
                _serviceList[_connectionId] = uid;
            }
            else
            {
                // Awaiting Task.FromException rethrows the exception, so a connection without a
                // name-identifier claim fails here and base.OnConnectedAsync is never reached.
                await Task.FromException(new Exception("No NameIdentifier Claim in User context for user : " + JsonConvert.SerializeObject(Context.User))).ConfigureAwait(false);
            }

            await base.OnConnectedAsync().ConfigureAwait(false);
        }

        public override async Task OnDisconnectedAsync(Exception exception)
        {
            if (exception != null)
            {
                Log.Logger.Error("Error on OnDisconnectedAsync : " + exception.Message);
            }
            if (_serviceList != null)
            {
                // Only the map entry for the closing connection is removed; replies it already
                // stored stay in their dictionaries until read.
                _ = _serviceList.TryRemove(_connectionId, out _);
            }

            await base.OnDisconnectedAsync(exception).ConfigureAwait(false);
        }

        /// <summary>
        /// Links the caller's name-identifier claim to serverId through the service-user store,
        /// then records this connection id for serverId in the printer data. A missing claim throws
        /// before the second step. Without a context the claim step is skipped and the connection
        /// is recorded as "EPM".
        /// </summary>
        public async Task Identify(string serverId)
        {
            if (Context != null)
            {
                var nameid = Context.User.FindFirst("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier");
                if (nameid != null)
                {
                    await _serviceUser.SetServiceUserServiceId(nameid.Value, serverId).ConfigureAwait(false);
                }
                else
                {
                    await Task.FromException(new Exception("No NameIdentifier Claim in User context for user : " + JsonConvert.SerializeObject(Context.User))).ConfigureAwait(false);
                }
            }
            await _printerData.UpdatePrintingServiceConnection(serverId, _connectionId).ConfigureAwait(false);
        }

        /// <summary>
        /// Called by the connected client to answer a query; the payload is stored under queryId
        /// plus the caller's connection id, where a waiting GetResult picks it up.
        /// </summary>
        public Task GetPrinterListFeedBack(string queryId, string printerList)
        {
            _printerList[queryId + _connectionId] = printerList;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Stores nothing: the print outcome goes straight to AlerterHub.PrintEvent for uId.
        /// </summary>
        public Task PrintFeedBack(string queryId, string uId, bool printed, string msg)
        {
            AlerterHub.PrintEvent(uId, printed, msg);
            return Task.CompletedTask;
        }

        public Task GetNotificationsCountFeedBack(string queryId, string notificationCount)
        {
            _notificationCount[queryId + _connectionId] = notificationCount;
            return Task.CompletedTask;
        }

        public Task GetNotificationsFeedBack(string queryId, string notificationList)
        {
            _notificationList[queryId + _connectionId] = notificationList;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null error before doing any logging or forwarding.
        /// </summary>
        public async Task NotificationFeedBack(ErrorNotification error)
        {
            if (error == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // When the licensed features include the auditor add-on code, the error message is
            // written to the system log as an authentication-failure entry, and that same check
            // result is passed into the entry.
            var defaultAuditorLicense = NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon);
            var authFailed = NextGen.LicenseManager.Api.Services.Brick.Features.Any(x => x.Code == ReviewerFeatures.AuditorAddon);
            if (authFailed)
            {
                await _syslogService.AddUserLog(null, null, AspNetCore.Identity.ElasticSearch.ElasticUserHistoryType.SystemLog, AspNetCore.Identity.ElasticSearch.Models.AuthenticationErrorType.AuthenticationFailed.ToString(), error.Message, defaultAuditorLicense, "").ConfigureAwait(false);
            }
            // The alert goes to the user whose connection sent it, found through _serviceList; uId
            // is null if the connection is not registered. The text is built as the instrument
            // name, " : ", and then the message.
            var uId = GetUId(_connectionId);
            AlerterHub.Notification(error.Acknowledged, error.InstrumentName + " : " + error.Message, uId, error);
        }

        public Task NotificationRefreshFeedBack()
        {
            // Uses the same connection-to-user lookup as NotificationFeedBack.
            AlerterHub.NotificationRefresh(GetUId(_connectionId));
            return Task.CompletedTask;
        }

        public Task GetCardsFeedBack(string queryId, string cardList)
        {
            _cardList[queryId + _connectionId] = cardList;
            return Task.CompletedTask;
        }

        public Task GetAllCardList(string queryId, string cardList)
        {
            _allCardList[queryId + _connectionId] = cardList;
            return Task.CompletedTask;
        }


        public Task GetCardsCountFeedBack(string queryId, int cardCount)
        {
            // Stores the int directly; GetCardCount reads it back as 0 if it never arrives.
            _cardCount[queryId + _connectionId] = cardCount;
            return Task.CompletedTask;
        }

        public Task CheckCredentialFeedBack(string queryId, bool result, string instrumentInfo)
        {
            // Only instrumentInfo is stored under the key.
            _checkCredential[queryId + _connectionId] = instrumentInfo;
            return Task.CompletedTask;
        }

        public Task GetDirectoriesFeedBack(string queryId, string directoryList)
        {
            _directoryList[queryId + _connectionId] = directoryList;
            return Task.CompletedTask;
        }

        public Task SaveCardFeedBack(string queryId, string message)
        {
            _saveCard[queryId + _connectionId] = message;
            return Task.CompletedTask;
        }

        public Task DeleteCardFeedBack(string queryId, string message)
        {
            _deleteCard[queryId + _connectionId] = message;
            return Task.CompletedTask;
        }

        public Task GetFilesInDirectoryFeedBack(string queryId, string fileList)
        {
            _fileList[queryId + _connectionId] = fileList;
            return Task.CompletedTask;
        }

        /// <summary>
        /// This method and the status methods after it push events to AlerterHub at once and store
        /// nothing, so no GetResult call waits on them.
        /// </summary>
        public Task CollectFilesFeedBack(InstrumentFileModel file)
        {
            AlerterHub.FileNotification(file);
            return Task.CompletedTask;
        }

        public Task InstrumentStatusFeedBack(int serverId, bool online)
        {
            AlerterHub.InstrumentStatus(serverId, online);
            return Task.CompletedTask;
        }

        public Task RedundantInstrumentStatusFeedBack(int serverId, bool online)
        {
            AlerterHub.RedundantInstrumentStatus(serverId, online);
            return Task.CompletedTask;
        }

        public Task RedundantIsPrimaryFeedBack(int serverId, bool isPrimary)
        {
            AlerterHub.RedundantIsPrimaryStatus(serverId, isPrimary);
            return Task.CompletedTask;
        }

        public Task ModbusStatusFeedBack(int datasourceId, bool onlymodbus, bool online)
        {
            AlerterHub.ModbusStatus(datasourceId, onlymodbus, online);
            return Task.CompletedTask;
        }

        public Task ParsingServerFeedback(int serverId, string queryId, string message)
        {
            // Marks the pending request with this queryId from this connection as still alive,
            // which restarts the countdown of a GetResult waiting on that same key; the message is
            // then forwarded as parsing status.
            _updateTimeout[queryId + _connectionId] = true;
            AlerterHub.ParsingServerStatus(serverId, message);
            return Task.CompletedTask;
        }

        public Task UpdateModbusOpcua(string queryId, bool result)
        {
            // Read by UpdateModbusOpcuaResult, which waits up to 18000 iterations.
            _updateModbusOpcua[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }


        public Task GetLiveViewTree(string queryId, string result)
        {
            _modbusLiveViewTree[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task GetModbusServices(string queryId, string result)
        {
            _modbusServicesList[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task SaveModbusService(string queryId, string result)
        {
            _setModbusService[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task TestModbusServiceFeedback(string queryId, string result)
        {
            _testModbusService[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task DelModbusService(string queryId, string result)
        {
            _delModbusService[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task UpdateModbusService(string queryId, string result)
        {
            _updateModbusService[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task TestModbusDataSource(string queryId, string result)
        {
            _testModbusDataSources[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task TestModbusValue(string queryId, string result)
        {
            // Shares _testModbusValue with TestEvritorModbusValue.
            _testModbusValue[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task TestEvritorModbusValue(string queryId, string result)
        {
            // Writes the same store as TestModbusValue.
            _testModbusValue[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task TestEvritorModbusValues(string queryId, string result)
        {
            _testModbusValues[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task SaveModbusDataSource(string queryId, string result)
        {
            _setModbusDatasource[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task DelModbusDataSource(string queryId, string result)
        {
            _delModbusDatasource[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task StartModbusDataSource(string queryId, string result)
        {
            _startModbusDatasource[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }
        public Task AckAlarm(string queryId, uint result)
        {
            _ackAlarm[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }
        public Task StartBatch(string queryId, uint result)
        {
            _startBatch[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }
        public Task StopBatch(string queryId, uint result)
        {
            _stopBatch[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task StopModbusDataSource(string queryId, string result)
        {
            _stopModbusDatasource[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task GetModbusDevices(string queryId, List<ModbusDevice> result)
        {
            // Stored as the list sent by the client, without any JSON step, and returned as is by
            // GetModbusDevicesResult.
            _modbusDevices[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task GetModbusDll(string queryId, List<ModbusDeviceDll> result)
        {
            _modbusDeviceDll[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task ValidModbusDll(string queryId, bool result)
        {
            _modbusDevicesValid[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task DeleteModbusDll(string queryId, bool result)
        {
            _modbusDevicesDelete[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task SetSiteDatasources(string queryId, string result)
        {
            _setSiteDatasources[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task SetSiteModbusDatasources(string queryId, string result)
        {
            _setSiteModbusDatasources[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }

        public Task Delsite(string queryId, string result)
        {
            // Read back by DelSiteResult under the same key.
            _delSite[queryId + _connectionId] = result;
            return Task.CompletedTask;
        }


        public Task UpdateOpcTree(string tree)
        {
            // Forwards the tree string to the OPC UA service; nothing is stored in the hub.
            _opcUaService.UpdateLiveTree(tree);
            return Task.CompletedTask;
        }

        public Task RegisterThumb(string thumbprint)
        {
            // Blocks on .Result and .Wait(), so the thumbprint is saved to the OPC UA config
            // before the service is asked to trust the certificate.
            var setting = _opcUaConfigData.GetOpcUaConfig().Result;
            setting.Thumbprint = thumbprint;
            _opcUaConfigData.SetOpcUaConfig(setting).Wait();

            _opcUaService.TrustCertificate(thumbprint);

            return Task.CompletedTask;
        }
        public async Task<bool> CheckOpcUa()
        {
            // Returns the Enable flag of the stored OPC UA config.
            return (await _opcUaConfigData.GetOpcUaConfig()).Enable;
        }

        public async Task<int> GetOpcUaPort()
        {
            // Returns the port of the stored OPC UA config.
            return (await _opcUaConfigData.GetOpcUaConfig()).Port;
        }
    }
}
