/*
 * Relays instrument card, Modbus, batch and site requests from the web side to a remote client and
 * waits for that client's answer. Nearly every method follows the same steps. It creates a GUID
 * query id, resolves a connection id through PrintHub.GetConnectionId and sets it on the shared
 * IApiToClientConnection. It then sends a named message that starts with the query id and awaits
 * the matching PrintHub result method, keyed by query id plus connection id. Many calls also
 * forward the current HTTP user's name-identifier claim and name, the card list methods attach
 * groups from IGroupData, and the OPC UA methods build a localhost endpoint from the stored OPC UA
 * port.
 */
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Common.ApiToClientService;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.OpcUa.Models;
using OpcUaConfig = Evritor.Reviewer.OpcUa.Models.OpcUaConfig;
using Evritor.Reviewer.Services.Hubs;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using Reviewer.Modbus.Templates;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// Keeps no request data in its own fields; the target connection lives in
    /// _apiToClientConnection, and each method overwrites it before sending.
    /// </summary>
    public class InstrumentConfigService : IInstrumentConfigService
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IGroupData _groupsData;
        private readonly IOpcUaConfigData _opcUaConfigData;
        private readonly IServiceUser _serviceUser;
        /// <summary>
        /// Every method changes the connection id held here through SetConnectionId, so that call
        /// has to come before SendAsync for the message to go to the connection resolved for the
        /// current call.
        /// </summary>
        private readonly IApiToClientConnection _apiToClientConnection;

        /// <summary>
        /// Only stores the injected services; nothing is sent or read when the service is built.
        /// </summary>
        public InstrumentConfigService(IHubContext<PrintHub> hubContext, IHttpContextAccessor httpContextAccessor,
            IGroupData groupsData, IOpcUaConfigData opcUaConfigData, IServiceUser serviceUser, IApiToClientConnection apiToClientConnection)
        {
            _httpContextAccessor = httpContextAccessor;
            _groupsData = groupsData;
            _opcUaConfigData = opcUaConfigData;
            _serviceUser = serviceUser;
            _apiToClientConnection = apiToClientConnection;
        }

        /// <summary>
        /// Asks the client how many cards it has. Two empty strings fill the slots where other
        /// methods send user data.
        /// </summary>
        public async Task<int> GetCardCount(string uId)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            await _apiToClientConnection.SendAsync("GetCardCount", queryId,string.Empty ,string.Empty).ConfigureAwait(false);
            // The reply is awaited under the query id and connection id joined together, so query
            // id "q1" sent to connection "c7" waits on key "q1c7".
            return await PrintHub.GetCardCount(queryId + connectionId).ConfigureAwait(false);
        }

        /// <summary>
        /// Reports whether the given MAC address belongs to a card that is both collecting and
        /// online on the first local service user's client. Any exception inside, including a
        /// failed request, yields false instead of being thrown to the caller.
        /// </summary>
        public async Task<bool> IsOnline(string macAddr)
        {
            try
            {
                var servers = await _serviceUser.GetServiceUsers().ConfigureAwait(false);
                // Only local service users are kept; if none remain, First throws
                // InvalidOperationException and the catch returns false.
                servers = servers.Where(x => x.IsLocal).ToList();
                var uId = servers.OrderByDescending(x => x.IsLocal).First().ServicesId;
                // Reads the count first and then requests page 0 with a page size equal to that
                // count, so a reported count of 12 asks for page 0 of size 12.
                var count = await GetCardCount(uId);
                var list = await GetCardList(uId, 0, count);
                // A card matches only when its instrument list is not null, one entry's MacAddr
                // equals the argument by exact, case-sensitive string comparison, and both
                // CollectIsRunning and IsOnline are true.
                return list.Data.Any(x => x.InstrumentsInfo != null && x.InstrumentsInfo.Any(y => y.MacAddr == macAddr) && x.CollectIsRunning && x.IsOnline);

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches one page of cards from the client and attaches matching groups to every
        /// instrument. Page and page size are forwarded unchanged. A null result, null Data or
        /// empty Data is returned as received, without reading groups.
        /// </summary>
        public async Task<PageableResult<InstrumentCardViewModel>> GetCardList(string uId,int page,int pageSize)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);

            await _apiToClientConnection.SendAsync("GetCardList", queryId, string.Empty, string.Empty, page, pageSize).ConfigureAwait(false);
            var result = await PrintHub.GetCardListResult(queryId + connectionId).ConfigureAwait(false);

            if (result != null && result.Data != null && result.Data.Count() > 0)
            {
                // Groups are read once per call, and only when there is at least one card; the
                // same list is then checked for every instrument.
                var groups = await _groupsData.GetGroups();

                foreach (var card in result.Data)
                {
                    // The encrypted protocol key pass phrase on every returned card is replaced
                    // with an empty string before the page reaches the caller.
                    card.EncryptedProtocolKeyPassPhrase = string.Empty;
                    if (card.InstrumentsInfo != null && card.InstrumentsInfo.Count > 0)
                    {
                        foreach (var instrument in card.InstrumentsInfo)
                        {
                            // A group matches on equal MAC address or, only on a card with
                            // R_Enable set, on equal instrument name plus a group MAC starting
                            // with "FFFFFF_". For example, instrument "Line2" with MAC "00AA"
                            // always matches a group with MAC "00AA", and matches a group named
                            // "Line2" with MAC "FFFFFF_3" only when R_Enable is true.
                            var instrumentGroups = groups.Where(x => x.Instrument.MacAddress == instrument.MacAddr || (card.R_Enable && x.Instrument.InstrumentName == instrument.InstrumentName && x.Instrument.MacAddress.StartsWith("FFFFFF_"))).ToList();
                            // Assigned even when no group matched, so every instrument with info
                            // ends up holding a list, possibly empty.
                            instrument.Groups = instrumentGroups;

                            if (instrumentGroups.Any())
                            {
                                // AnyGroupFound is only ever set to true here and never cleared.
                                // If no group matches, it keeps whatever value the client sent.
                                card.AnyGroupFound = true;
                            }
                        }
                    }

                }
            }
            return result;
        }

        /// <summary>
        /// Fetches every card in one request, with no paging. Unlike GetCardList, groups are
        /// matched by MAC address alone, so the R_Enable name rule is not applied.
        /// </summary>
        public async Task<List<InstrumentCardViewModel>> GetAllCardList(string uId)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);

            await _apiToClientConnection.SendAsync("GetAllCardList", queryId).ConfigureAwait(false);
            var result = await PrintHub.GetAllCardListResult(queryId + connectionId).ConfigureAwait(false);

            // A null or empty list is returned unchanged, and the groups are not read.
            if (result != null && result.Count() > 0)
            {
                var groups = await _groupsData.GetGroups();
                foreach (var card in result)
                {
                    if (card.InstrumentsInfo != null && card.InstrumentsInfo.Count > 0)
                    {
                        foreach (var instrument in card.InstrumentsInfo)
                        {
                            var instrumentGroups = groups.Where(x => x.Instrument.MacAddress == instrument.MacAddr).ToList();
                            instrument.Groups = instrumentGroups;

                            if (instrumentGroups.Any())
                            {
                                card.AnyGroupFound = true;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sends the card to the client for a credential check. The client's reply arrives as a
        /// JSON string and is deserialized into ModbusInstrumentInfo.
        /// </summary>
        public async Task<ModbusInstrumentInfo> CheckCredential(InstrumentCardViewModel instrument)
        {
            if (instrument is null)
            {
                // Rejected before any connection id is set or any message is sent.
                throw new ArgumentNullException("Missing argument");
            }

            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(instrument.Uid);
            _apiToClientConnection.SetConnectionId(connectionId);

            var user = _httpContextAccessor.HttpContext.User;

            // The name-identifier claim is read with First, so a user without that claim makes the
            // call throw InvalidOperationException before anything is sent.
            await _apiToClientConnection.SendAsync("CheckCredential", queryId,
                user.Claims.First(x => x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value,
                user.Identity.Name, instrument).ConfigureAwait(false);

            var result = await PrintHub.GetCheckCredentialResult(queryId + connectionId).ConfigureAwait(false);

            return JsonConvert.DeserializeObject<ModbusInstrumentInfo>(result);
        }

        /// <summary>
        /// Sends a cancel message using the caller's query id, not a fresh GUID. No reply is
        /// awaited, so the task completes once the message has been sent.
        /// </summary>
        public async Task CancelParse(string Uid, string queryId)
        {
            var connectionId = PrintHub.GetConnectionId(Uid);
            _apiToClientConnection.SetConnectionId(connectionId);

            var user = _httpContextAccessor.HttpContext.User;

            await _apiToClientConnection.SendAsync("CancelParse", queryId,
                user.Claims.First(x => x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value,
                user.Identity.Name).ConfigureAwait(false);

        }

        /// <summary>
        /// Asks the client for the directory list of the given card, sending the user's claim and
        /// name along with the card.
        /// </summary>
        public async Task<List<DirectoryListModel>> GetDirectories(InstrumentCardViewModel instrument)
        {
            if (instrument is null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(instrument.Uid);
            _apiToClientConnection.SetConnectionId(connectionId);

            var user = _httpContextAccessor.HttpContext.User;

            // The fresh query id is passed to AlerterHub.ParsingServerQueryId before the message
            // is sent; of the methods here, only this one does so.
            AlerterHub.ParsingServerQueryId(queryId);

            await _apiToClientConnection.SendAsync("GetDirectories", queryId,
                user.Claims.First(x => x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value,
                user.Identity.Name, instrument).ConfigureAwait(false);

           var data = await PrintHub.GetDirectoryList(queryId + connectionId).ConfigureAwait(false);
            return data;
        }

        /// <summary>
        /// Sends the card to the client to be saved and returns the client's string reply.
        /// </summary>
        public async Task<string> SaveCard(InstrumentCardViewModel instrument)
        {
            if (instrument is null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(instrument.Uid);
            _apiToClientConnection.SetConnectionId(connectionId);

            var user = _httpContextAccessor.HttpContext.User;
            var userId = user.Identity.Name;
            // Changes the caller's object: UserId is overwritten with the current user's name
            // before sending, whatever value the caller put there.
            instrument.UserId = userId;
            await _apiToClientConnection.SendAsync("SaveCard", queryId,
                user.Claims.First(x => x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value,
                user.Identity.Name, instrument).ConfigureAwait(false);

            var data = await PrintHub.GetSaveCardResult(queryId + connectionId).ConfigureAwait(false);
            return data;
        }

        /// <summary>
        /// Sends the card to the client for deletion together with the user's claim and name, and
        /// returns the client's string reply.
        /// </summary>
        public async Task<string> DeleteCard(InstrumentCardViewModel instrument)
        {
            if (instrument is null)
            {
                throw new ArgumentNullException("Missing argument");
            }

            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(instrument.Uid);
            _apiToClientConnection.SetConnectionId(connectionId);

            var user = _httpContextAccessor.HttpContext.User;

            await _apiToClientConnection.SendAsync("DeleteCard", queryId,
                user.Claims.First(x => x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value,
                user.Identity.Name, instrument).ConfigureAwait(false);

            var data = await PrintHub.GetDeleteCardResult(queryId + connectionId).ConfigureAwait(false);
            return data;
        }

        /// <summary>
        /// Works at the level of a single instrument, not a whole card. Page and page size are
        /// forwarded to the client, which returns one page of file entries.
        /// </summary>
        public async Task<PageableResult<InstrumentFileModel>> GetFilesInDirectory(InstrumentInfoCardViewModel instrument, int page, int pageSize)
        {
            if(instrument is null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(instrument.Uid);
            _apiToClientConnection.SetConnectionId(connectionId);

            var user = _httpContextAccessor.HttpContext.User;
            await _apiToClientConnection.SendAsync("GetFilesInDirectory", queryId,
                user.Claims.First(x => x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value, 
                user.Identity.Name, instrument, page, pageSize).ConfigureAwait(false);

            PageableResult<InstrumentFileModel> data = await PrintHub.GetFileList(queryId + connectionId).ConfigureAwait(false);
            return data;
        }

        /// <summary>
        /// Fire-and-forget: being async void, the caller cannot await it and gets control back at
        /// the first await. No reply is awaited, so whether collection finished is not reported
        /// here.
        /// </summary>
        public async void CollectFiles(InstrumentInfoCardViewModel instrument)
        {
            try
            {
                if (instrument is null)
                {
                    // Thrown inside the try block, so a null argument ends silently in the catch
                    // below instead of reaching the caller.
                    throw new ArgumentNullException("Missing argument");
                }

                var queryId = Guid.NewGuid().ToString();

                var connectionId = PrintHub.GetConnectionId(instrument.Uid);

                _apiToClientConnection.SetConnectionId(connectionId);
                // Reading the HTTP user here means a missing context or claim is also swallowed by
                // the catch.
                var user = _httpContextAccessor.HttpContext.User;

                await _apiToClientConnection.SendAsync("CollectFiles", queryId,
                    user.Claims.First(x => x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value, 
                    user.Identity.Name, instrument).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // An async void method has no caller to observe a failure, so it ends here.
            }

        }

        /// <summary>
        /// Sends a stop request for the given server id without waiting for a reply. Like
        /// CollectFiles, the caller cannot await it, and errors stop at the catch.
        /// </summary>
        public async void StopServer(string uId,int serverId)
        {
            try
            {
                var queryId = Guid.NewGuid().ToString();

                var connectionId = PrintHub.GetConnectionId(uId);
                _apiToClientConnection.SetConnectionId(connectionId);
                var user = _httpContextAccessor.HttpContext.User;

                await _apiToClientConnection.SendAsync("StopServer", queryId,
                    user.Claims.First(x => x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value,
                    user.Identity.Name,serverId).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // An async void method has no caller to observe a failure, so it ends here.
            }


        }

        /// <summary>
        /// Mirror of StopServer with the "StartServer" message: fire-and-forget, no reply is
        /// awaited, and every error is swallowed.
        /// </summary>
        public async void StartServer(string uId, int serverId)
        {
            try
            {
                var queryId = Guid.NewGuid().ToString();

                var connectionId = PrintHub.GetConnectionId(uId);
                _apiToClientConnection.SetConnectionId(connectionId);

                var user = _httpContextAccessor.HttpContext.User;

                await _apiToClientConnection.SendAsync("StartServer", queryId,
                    user.Claims.First(x => x.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier").Value,
                    user.Identity.Name, serverId).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // An async void method has no caller to observe a failure, so it ends here.
            }
        }

        /// <summary>
        /// Sends the local OPC UA endpoint to the client and returns the client's boolean reply.
        /// </summary>
        public async Task<bool> UpdateModbusopcua(string uId)
        {

            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);

           OpcUaConfig opcUaConfig = await _opcUaConfigData.GetOpcUaConfig();
            var opcuaEndpoint = "opc.tcp://localhost:" + opcUaConfig.Port.ToString();
            await _apiToClientConnection.SendAsync("UpdateModbusOpcua", queryId, opcuaEndpoint).ConfigureAwait(false);

            var result = await PrintHub.UpdateModbusOpcuaResult(queryId + connectionId).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Builds the same localhost OPC UA endpoint as UpdateModbusopcua and asks the client for
        /// its Modbus services.
        /// </summary>
        public async Task<List<ModbusServiceModel>> GetModbusServices(string uId)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);

            OpcUaConfig opcUaConfig = await _opcUaConfigData.GetOpcUaConfig();

            var opcuaEndpoint = "opc.tcp://localhost:" + opcUaConfig.Port.ToString();
            await _apiToClientConnection.SendAsync("GetModbusServices", queryId, opcuaEndpoint).ConfigureAwait(false);
            var result = await PrintHub.GetModbusListResult(queryId + connectionId).ConfigureAwait(false);
            return result;
        }
        /// <summary>
        /// Sends only the query id, with no user data, and returns the live view tree the client
        /// reports.
        /// </summary>
        public async Task<LiveViewTree> GetLiveViewTree(string uId)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);

            await _apiToClientConnection.SendAsync("GetLiveViewTree", queryId).ConfigureAwait(false);
            var result = await PrintHub.GetLiveViewTreeResult(queryId + connectionId).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// The Modbus service and data source calls forward only the user's name, not the
        /// name-identifier claim.
        /// </summary>
        public async Task<string> SetModbusServices(string uId, ModbusServiceModel service)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;
            // The message name is "SaveModbusService", not the method name, which matters when
            // looking for its handler on the receiving side.
            await _apiToClientConnection.SendAsync("SaveModbusService", queryId, user.Identity.Name, service).ConfigureAwait(false);

            var result = await PrintHub.SetModbusServiceResult(queryId + connectionId).ConfigureAwait(false);
            return result;
        }
        /// <summary>
        /// Sends only the service id to be tested and returns the client's string reply.
        /// </summary>
        public async Task<string> TestModbusServices(string uId, int serviceId)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;
            await _apiToClientConnection.SendAsync("TestModbusService", queryId, user.Identity.Name, serviceId).ConfigureAwait(false);

            var result = await PrintHub.GetTestModbusServiceResult(queryId + connectionId).ConfigureAwait(false);
            return result;
        }
        /// <summary>
        /// Sends the service id under the "DelModbusService" message and returns the client's
        /// string reply.
        /// </summary>
        public async Task<string> DelModbusServices(string uId, int serviceId)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;
            await _apiToClientConnection.SendAsync("DelModbusService", queryId, user.Identity.Name, serviceId).ConfigureAwait(false);

            var result = await PrintHub.GetDelModbusServiceResult(queryId + connectionId).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Sends the whole service model for update and returns the client's string reply.
        /// </summary>
        public async Task<string> UpdateModbusServices(string uId, ModbusServiceModel service)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;
            await _apiToClientConnection.SendAsync("UpdateModbusService", queryId, user.Identity.Name, service).ConfigureAwait(false);

            var result = await PrintHub.UpdateModbusServiceResult(queryId + connectionId).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Sends the data source model to the client for a connection test and returns the client's
        /// string reply.
        /// </summary>
        public async Task<string> TestModbusDatasource(string uId, ModbusDataSourceModel datasource)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;
            await _apiToClientConnection.SendAsync("TestModbusDataSource", queryId, user.Identity.Name, datasource).ConfigureAwait(false);

            var result = await PrintHub.TestModbusDataSourceResult(queryId + connectionId).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Like TestModbusDatasource, but sends the "TestModbusValue" message and reads a different
        /// result method.
        /// </summary>
        public async Task<string> TestModbusValue(string uId, ModbusDataSourceModel datasource)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;
            await _apiToClientConnection.SendAsync("TestModbusValue", queryId, user.Identity.Name, datasource).ConfigureAwait(false);

            var result = await PrintHub.TestModbusValueResult(queryId + connectionId).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Sends the instrument info under "TestEvritorModbusValue" and returns the raw string
        /// reply.
        /// </summary>
        public async Task<string> TestEvritorModbusValue(string uId, ModbusInstrumentInfo datasource)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;
            await _apiToClientConnection.SendAsync("TestEvritorModbusValue", queryId, user.Identity.Name, datasource).ConfigureAwait(false);

            var result = await PrintHub.TestEvritorModbusValueResult(queryId + connectionId).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Plural form of TestEvritorModbusValue: the reply is JSON and is deserialized into a
        /// response object.
        /// </summary>
        public async Task<ReviewerModbusInstrumentResponse> TestEvritorModbusValues(string uId, ModbusInstrumentInfo datasource)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;
            await _apiToClientConnection.SendAsync("TestEvritorModbusValues", queryId, user.Identity.Name, datasource).ConfigureAwait(false);

            var result = await PrintHub.TestEvritorModbusValuesResult(queryId + connectionId).ConfigureAwait(false);
            // A null or empty reply gives a new, default response instead of calling the
            // deserializer.
            if (string.IsNullOrEmpty(result))
                return new ReviewerModbusInstrumentResponse();
            return JsonConvert.DeserializeObject<ReviewerModbusInstrumentResponse>(result);
        }

        /// <summary>
        /// Sent as "SaveModbusDataSource", so the message name differs from the method name.
        /// </summary>
        public async Task<string> SetModbusDatasource(string uId, ModbusDataSourceModel datasource)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;
            await _apiToClientConnection.SendAsync("SaveModbusDataSource", queryId, user.Identity.Name, datasource).ConfigureAwait(false);

            var result = await PrintHub.SetModbusDatasourceResult(queryId + connectionId).ConfigureAwait(false);
            return result;
        }
        /// <summary>
        /// Sends the full data source model, not just an id, for deletion and returns the client's
        /// string reply.
        /// </summary>
        public async Task<string> DelModbusDatasource(string uId, ModbusDataSourceModel datasource)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;
            await _apiToClientConnection.SendAsync("DelModbusDataSource", queryId, user.Identity.Name, datasource).ConfigureAwait(false);

            var result = await PrintHub.DelModbusDatasourceResult(queryId + connectionId).ConfigureAwait(false);
            return result;
        }
        /// <summary>
        /// Sends the data source model under "StartModbusDataSource" and returns the client's
        /// string reply.
        /// </summary>
        public async Task<string> StartModbusDatasource(string uId, ModbusDataSourceModel datasource)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;
            await _apiToClientConnection.SendAsync("StartModbusDataSource", queryId, user.Identity.Name, datasource).ConfigureAwait(false);

            var result = await PrintHub.StartModbusDatasourceResult(queryId + connectionId).ConfigureAwait(false);
            return result;
        }
        /// <summary>
        /// Sends the data source model under "StopModbusDataSource" and returns the client's string
        /// reply.
        /// </summary>
        public async Task<string> StopModbusDatasource(string uId, ModbusDataSourceModel datasource)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;
            await _apiToClientConnection.SendAsync("StopModbusDataSource", queryId, user.Identity.Name, datasource).ConfigureAwait(false);

            var result = await PrintHub.StopModbusDatasourceResult(queryId + connectionId).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Takes no uId and uses the parameterless PrintHub.GetConnectionId overload. An empty
        /// string fills the slot where other methods send the user's name, and the reply is a uint.
        /// </summary>
        public async Task<uint> AckAlarm(ModbusInstrumentInfo datasource, ReviewerModbusAlarmResponse alarm)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId();
            _apiToClientConnection.SetConnectionId(connectionId);
            await _apiToClientConnection.SendAsync("AckAlarm", queryId, string.Empty, datasource, alarm).ConfigureAwait(false);

            var result = await PrintHub.AckAlarmResult(queryId + connectionId).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Same connection choice as AckAlarm. Sends the group number and texts with the instrument
        /// info and returns the client's uint reply.
        /// </summary>
        public async Task<uint> StartBatch(ModbusInstrumentInfo datasource,int groupNo,string[] texts)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId();
            _apiToClientConnection.SetConnectionId(connectionId);
            await _apiToClientConnection.SendAsync("StartBatch", queryId, string.Empty, datasource,groupNo,texts).ConfigureAwait(false);

            var result = await PrintHub.StartBatchResult(queryId + connectionId).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Counterpart of StartBatch with the same arguments and connection choice, using the
        /// "StopBatch" message.
        /// </summary>
        public async Task<uint> StopBatch(ModbusInstrumentInfo datasource, int groupNo, string[] texts)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId();
            _apiToClientConnection.SetConnectionId(connectionId);
            await _apiToClientConnection.SendAsync("StopBatch", queryId, string.Empty, datasource, groupNo, texts).ConfigureAwait(false);

            var result = await PrintHub.StopBatchResult(queryId + connectionId).ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Sends the user's name and returns the list of Modbus devices the client reports.
        /// </summary>
        public async Task<List<ModbusDevice>> GetModbusDevices(string uId)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;

            await _apiToClientConnection.SendAsync("GetModbusDevices", queryId, user.Identity.Name).ConfigureAwait(false);
            var list = await PrintHub.GetModbusDevicesResult(queryId + connectionId).ConfigureAwait(false);
            return list;
        }


        /// <summary>
        /// Sent as "GetModbusDll"; returns the device library list the client reports.
        /// </summary>
        public async Task<List<ModbusDeviceDll>> GetModbusDeviceDll(string uId)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;

            await _apiToClientConnection.SendAsync("GetModbusDll", queryId, user.Identity.Name).ConfigureAwait(false);
            var list = await PrintHub.GetModbusDeviceDllResult(queryId + connectionId).ConfigureAwait(false);
            return list;
        }

        /// <summary>
        /// Sends the library name under "ValidModbusDll" and returns the client's boolean verdict.
        /// </summary>
        public async Task<bool> ValidModbusDeviceDll(string uId,string name)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;

            await _apiToClientConnection.SendAsync("ValidModbusDll", queryId, user.Identity.Name,name).ConfigureAwait(false);
            var list = await PrintHub.ValidModbusDeviceDllResult(queryId + connectionId).ConfigureAwait(false);
            return list;

        }

        /// <summary>
        /// Sends the library name under "DeleteModbusDll" and returns the client's boolean reply.
        /// </summary>
        public async Task<bool> DeleteModbusDeviceDll(string uId,string name)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(uId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;

            await _apiToClientConnection.SendAsync("DeleteModbusDll", queryId, user.Identity.Name, name).ConfigureAwait(false);
            var list = await PrintHub.DeleteModbusDeviceDllResult(queryId + connectionId).ConfigureAwait(false);
            return list;
        }



        /// <summary>
        /// The connection is chosen from model.UId, so a null model throws NullReferenceException
        /// before anything is sent.
        /// </summary>
        public async Task<string> SetSiteDatasources(SiteModel model)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(model.UId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;

            await _apiToClientConnection.SendAsync("SetSiteDatasources", queryId, user.Identity.Name, model).ConfigureAwait(false);
            var list = await PrintHub.SetSiteDatasourcesResult(queryId + connectionId).ConfigureAwait(false);
            return list;
        }

        /// <summary>
        /// Same routing as SetSiteDatasources, with the "SetSiteModbusDatasources" message and its
        /// own result method.
        /// </summary>
        public async Task<string> SetSiteModbusDatasources(SiteModel model)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId(model.UId);
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;

            await _apiToClientConnection.SendAsync("SetSiteModbusDatasources", queryId, user.Identity.Name, model).ConfigureAwait(false);
            var list = await PrintHub.SetSiteModbusDatasourcesResult(queryId + connectionId).ConfigureAwait(false);
            return list;
        }

        /// <summary>
        /// Takes only a site id and uses the parameterless connection lookup, like the alarm and
        /// batch methods, then returns the client's string reply.
        /// </summary>
        public async Task<string> DelSite(string siteId)
        {
            var queryId = Guid.NewGuid().ToString();

            var connectionId = PrintHub.GetConnectionId();
            _apiToClientConnection.SetConnectionId(connectionId);
            var user = _httpContextAccessor.HttpContext.User;

            await _apiToClientConnection.SendAsync("DelSite", queryId, user.Identity.Name, siteId).ConfigureAwait(false);
            var list = await PrintHub.DelSiteResult(queryId + connectionId).ConfigureAwait(false);
            return list;
        }
    }
}
