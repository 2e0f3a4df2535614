/*
 * Manages OPC UA service records, Modbus data sources and Modbus instrument infos stored in
 * ServicesDbContext, and keeps an in-memory list of LiveThread pollers for them, plus a
 * WatchDogThread built around the one service flagged IsAutomaticOne. Most public methods take a
 * queryId and answer by invoking a hub method on the inherited _hubConnection, so the caller gets
 * its reply through the hub rather than a return value. Most database work runs under the static
 * AppConstants.serviceEFLock semaphore, and entities are changed in place on the shared context
 * and then saved. RegisterToReviewerOPCUA creates the automatic service row on first use and
 * rebuilds the watchdog around it. Device plugin dlls are tracked by their signature timestamp and
 * must be approved through ValidModbusDll before GetModbusDevices loads them.
 */
using ReviewerServices.Client.InstrumentConfig;
using Serilog;
using NormeTra.UaBase;
using System.Collections.Generic;
using ReviewerServices.FtpServices;
using ReviewerServices.PushServices;
using System.Threading.Tasks;
using Reviewer.Modbus.Templates;
using System;
using ReviewerServices.Data;
using System.Linq;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.EntityFrameworkCore;
using Evritor.Reviewer.Common.ClientToApiService.ServicesAddon;
using Evritor.Reviewer.Common;
using Evritor.Reviewer;
using Newtonsoft.Json;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using System.IO;
using System.Reflection;
using AuthenticodeExaminer;
using Evritor.Reviewer.Common.ClientToApiService;
using ReviewerServices.ClientApi;

namespace ReviewerServices.Client.ModbusMaster
{
    /// <summary>
    /// Implements IModbusMasterService on top of ClientToApiServiceBase, whose _hubConnection
    /// carries every reply; methods that invoke it need that connection to be set before they are
    /// called.
    /// </summary>
    public class ModbusMasterService : ClientToApiServiceBase, IModbusMasterService
    {
        /// <summary>
        /// One context instance is used here and is also handed to every LiveThread and
        /// WatchDogThread created below, so they all work on the same tracked entities.
        /// </summary>
        private readonly ServicesDbContext _context;
        private readonly ITranslations _translations;
        private readonly IPushService _pushService;
        private readonly IInstrumentListService _instrumentListService;
        private readonly IErrorStoreService _errorStoreService;
        /// <summary>
        /// Registry of pollers, one looked up per data source by DatasourceId or per instrument
        /// info by InstrumentInfoId; the same list instance is passed to each WatchDogThread, so
        /// threads added here are visible to the watchdog.
        /// </summary>
        private List<LiveThread> _liveThreads;

        /// <summary>
        /// Stays null until a service row with IsAutomaticOne exists; it is created in the
        /// constructor, in StartRecordedInstruments or in RegisterToReviewerOPCUA, and is replaced
        /// by the latter.
        /// </summary>
        private WatchDogThread _watchDogThread;
        #region Constructor

        // Constructor with dependency injection
        public ModbusMasterService(ServicesDbContext context, IPushService pushService, ITranslations translations, 
            IInstrumentListService instrumentListService, IErrorStoreService errorStoreService)
        {
            _context = context;
            _translations = translations;
            _pushService = pushService;
            _instrumentListService = instrumentListService;
            _errorStoreService = errorStoreService;
            // In a freshly constructed instance the field is always null here, so a new empty list
            // is always created.
            if (_liveThreads == null)
            {
                _liveThreads = new List<LiveThread>();
            }
            //if modbus service is defined
            var modbusService = _context.ModbusService.FirstOrDefault(x=>x.IsAutomaticOne);
            // The watchdog is only built when an automatic service row already exists; it is not
            // given a hub connection here, which StartRecordedInstruments and
            // RegisterToReviewerOPCUA do later.
            if(modbusService != null)
            {
                _watchDogThread = new WatchDogThread(_liveThreads, modbusService, _errorStoreService, _translations, _context,this);
            }
        }
        #endregion
        #region Service & Datasource information
        #region Start
        /// <summary>
        /// Start all the recorded instruments
        /// </summary>
        /// <returns></returns>
        public async Task StartRecordedInstruments()
        {
            // The automatic service is looked up again because the constructor may have run before
            // that row existed.
            var modbusServices = _context.ModbusService.FirstOrDefault(x => x.IsAutomaticOne);
            if (modbusServices != null)
            {
                // Creates the watchdog thread if it doesn't exist        
                if (_watchDogThread == null)
                {
                    _watchDogThread = new WatchDogThread(_liveThreads, modbusServices, _errorStoreService, _translations, _context, this);
                }
                // The connection is handed over on every start, including when the watchdog was
                // built earlier by the constructor without one.
                _watchDogThread.SetConnection(_hubConnection); // Sets the client to api connection
            }
            // Every data source gets a LiveThread, enabled or not, so that AddDataSource and
            // StopDataSource can find a thread for it later; only enabled ones are started.
            foreach (var dataSource in _context.ModbusDataSource
                .Include(x => x.DataSourceValues)
                .Include(x=>x.Service))  // includes dependent models
            {
                var liveThread = new LiveThread(dataSource, _context); // creates a new live thread
                _liveThreads.Add(liveThread); // Adds the thread to the live thread collections
                if (dataSource.Enable)
                {
                    // Each start is waited on synchronously, so the threads come up one after
                    // another in query order.
                    liveThread.StartAsync(dataSource).GetAwaiter().GetResult(); // starts the live thread if it's enabled
                }
            }

            //Go through all the modbus instruments with RAF FTP Server included
            foreach (var instrumentInfo in _context.ModbusInstrumentInfo
                .Include(x=>x.ModbusGroupsInfo)
                .ThenInclude(x=>x.ModbusChannels)
                .ThenInclude(x=>x.Alarms)
                .Include(x=>x.DataSourceValues)
                .Include(x=>x.Service)
                .ToList()
                )          // includes dependent models
            {
                // Finds the FTP server group that holds an FTP server with UseModbus set and the
                // instrument's FtpServerId; an instrument with no such group, or whose group has
                // StopCollect, gets no LiveThread at all.
                var ftpServer = _context.FtpServerGroup.FirstOrDefault(x => x.FtpServers.Any(y=>y.UseModbus && y.Id == instrumentInfo.FtpServerId));
                if (ftpServer != null && !ftpServer.StopCollect) // checks if it can be collected. Meaning the group it's included is collected.
                {
                    var liveThread = new LiveThread(instrumentInfo, _context); // creates a new live thread
                    _liveThreads.Add(liveThread); // Adds the thread to the live thread collections
                    if (instrumentInfo.Enable) // checks if it's enabled
                    {
                        // Unlike data sources, only instruments that passed the group check are
                        // registered, and of those only enabled ones are started.
                        liveThread.StartAsync(instrumentInfo).GetAwaiter().GetResult(); // starts the live thread
                    }                   
                }
            }
        }
        #endregion
        #region Stop
        /// <summary>
        /// Stopping is delegated entirely to the watchdog's KillThreads; when no watchdog exists,
        /// nothing is stopped.
        /// </summary>
        public async Task StopModbusThreads()
        {
            if(_watchDogThread != null)
                await _watchDogThread.KillThreads();
        }
        #endregion
        #region Live Tree
        /// <summary>
        /// Stream the Live Tree
        /// </summary>
        /// <returns></returns>
        public async Task<LiveViewTree> GetLiveTree()
        {
            // Builds the tree from two sources: data sources read from the database and instrument
            // cards from IInstrumentListService.
            var result = new LiveViewTree();
            var models = _context.ModbusService
                .Include(x => x.DataSources)
                        .ThenInclude(x => x.DataSourceValues)
                .ToList();
            // All services are loaded, then filtered in memory, so only data sources that belong
            // to an IsAutomaticOne service appear in the tree.
            var datasources = models.Where(x=>x.IsAutomaticOne).SelectMany(x => x.DataSources).ToList();

            var instrumentCardList = await _instrumentListService.GetAllCards();

            result.DataSources = datasources;
            result.Instruments = instrumentCardList;

            return result;
        }

        /// <summary>
        /// Sends the tree to a single requester, with the tree serialized to JSON under hub method
        /// "GetLiveViewTree".
        /// </summary>
        public async Task GetLiveTree(string queryId)
        {
            var model = await GetLiveTree();
            await _hubConnection.InvokeAsync("GetLiveViewTree", queryId, JsonConvert.SerializeObject(model));
        }
        /// <summary>
        /// Stream the Live Tree changed
        /// </summary>
        /// <returns></returns>
        public async Task UpdateOpcLiveTree()
        {
            // Broadcasts the current tree to all listeners; any failure in sending is swallowed,
            // so callers such as SaveService carry on after it.
            var model = await GetLiveTree();
            try
            {
                await _hubConnection.InvokeAsync("UpdateOpcTree", JsonConvert.SerializeObject(model));
            }
            catch
            {
                
            }
        }
        /// <summary>
        /// Update OPCUA Service information in OPCUA Module
        /// </summary>
        /// <param name="queryId"></param>
        /// <param name="reviewerUrl"></param>
        /// <returns></returns>
        public async Task UpdateModbusOpcua(string queryId, string reviewerUrl)
        {
            // The flag sent back is true when at least one stored service could be connected
            // during registration.
            bool result = await RegisterToReviewerOPCUA(reviewerUrl);
            await _hubConnection.InvokeAsync("UpdateModbusOpcua", queryId, result);
        }
        public async Task InitializeService()
        {
            // Registration only runs when the hub reports OPC UA as available.
            var result = await _hubConnection.InvokeAsync<bool>("CheckOpcUa");
            if (result)
            {
                var opcUsPort = await _hubConnection.InvokeAsync<int>("GetOpcUaPort");
                string reviewerUrl = "opc.tcp://localhost:" + opcUsPort;
                Log.Logger.Information("Setting OPCUA Service for Live Data at " + reviewerUrl);
                await RegisterToReviewerOPCUA(reviewerUrl);
            }

        }
        #endregion
        #region Services
        /// <summary>
        /// Get the list of configured Modbus services
        /// </summary>
        /// <returns></returns>
        public async Task GetServices(string queryId, string reviewerUrl)
        {
            List<ModbusServiceModel> services;
            // The read is done under the shared semaphore and mapped to ModbusServiceModel before
            // the lock is released.
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                services = _context.ModbusService
                .Include(x => x.DataSources)
                .ThenInclude(x=>x.DataSourceValues)
                .Select(x => new ModbusServiceModel(x)).ToList();
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
            // When no automatic service exists yet and the hub reports OPC UA as available,
            // registration is tried and the list is read again so the reply can include the newly
            // created row.
            if (!services.Any(x => x.IsAutomaticOne))
            {
                var check = await _hubConnection.InvokeAsync<bool>("CheckOpcUa");
                if (check)
                {
                    await RegisterToReviewerOPCUA(reviewerUrl);
                    services = _context.ModbusService
                        .Include(x => x.DataSources)
                        .ThenInclude(x => x.DataSourceValues)
                        .Select(x => new ModbusServiceModel(x)).ToList();
                }
            }
            // A failure in sending the reply is ignored and the method simply returns.
            try
            {
                await _hubConnection.InvokeAsync("GetModbusServices", queryId, JsonConvert.SerializeObject(services));
            }
            catch
            {
                return;
            }
        }

        public async Task SaveService(string queryId, string userName, ModbusServiceModel service)
        {
            // The model's EncryptedPassword is stored as Password as given, and the new service
            // starts with an empty data source list.
            var newService = new ModbusService(service);
            newService.Password = service.EncryptedPassword;
            newService.CreatedBy = userName;
            newService.CreationDate = DateTime.Now;
            newService.DataSources = new List<ModbusDataSource>();
            bool insertValid = true;
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                _context.ModbusService.Add(newService);
                await _context.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                // On a failed insert the exception message itself is the reply, and the flag below
                // skips the connection test.
                await _hubConnection.InvokeAsync("SaveModbusService", queryId, ex.Message);
                insertValid = false;
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
            // TestService takes serviceEFLock itself, so the test runs only after the finally
            // above has released it.
            if (insertValid)
            {
                // The reply is the string returned by the client's Connect call, which TestService
                // also stores as LastTestResult.
                var result = await TestService(newService.Id);
                await _hubConnection.InvokeAsync("SaveModbusService", queryId, result);
                await UpdateOpcLiveTree();
            }
        }

        /// <summary>
        /// Replies "OK" both when a row was removed and when no row had that id; "" is sent only
        /// when an exception occurs.
        /// </summary>
        public async Task DeleteService(string queryId, string userName, int serviceId)
        {
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                var deletedService = _context.ModbusService.FirstOrDefault(x => x.Id == serviceId);
                if (deletedService != null)
                {
                    _context.ModbusService.Remove(deletedService);
                    await _context.SaveChangesAsync();
                }
                await _hubConnection.InvokeAsync("DelModbusService", queryId, "OK");
                await UpdateOpcLiveTree();
            }
            catch
            {
                await _hubConnection.InvokeAsync("DelModbusService", queryId, "");
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
        }

        public async Task UpdateService(string queryId, string userName, ModbusServiceModel service)
        {
            var updated = true;
            // The entity is read before the semaphore is taken; the changes below are made on that
            // tracked instance.
            var updateService = _context.ModbusService
                .Where(x => x.Id == service.Id).FirstOrDefault();
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                updateService.Name = service.Name;
                updateService.NetAddress = service.NetAddress;
                updateService.NetPort = service.NetPort;
                updateService.OpcUaUser = service.OpcUaUser;
                updateService.BestSecureProfile = service.BestSecureProfile;
                // Password is only overwritten when the incoming encrypted value differs from the
                // stored one, so an unchanged password is not written again.
                if (updateService.EncryptedPassword != service.EncryptedPassword)
                {
                    updateService.Password = service.EncryptedPassword;
                }
                updateService.ServiceType = service.ServiceType;
                updateService.UpdatedBy = userName;
                updateService.UpdatedDate = DateTime.Now;
                // Namespaces are kept in the database as a JSON string of the model's collection.
                updateService.Namespaces = JsonConvert.SerializeObject(service.Namespaces);
                await _context.SaveChangesAsync();
            }
            catch
            {
                updated = false;
                // On failure the reply is "" and the flag below skips the connection test.
                await _hubConnection.InvokeAsync("UpdateModbusService", queryId, "");
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
            if (updated)
            {
                // The test runs after the release because TestService waits on the same semaphore.
                var result = await TestService(updateService.Id);
                await _hubConnection.InvokeAsync("UpdateModbusService", queryId, result);
                await UpdateOpcLiveTree();

            }
        }


        public async Task TestOpcUa(string queryId, string userName, int serviceId)
        {
            // TestService is awaited here, so the value serialized is the connect string.
            var result = await TestService(serviceId);
            await _hubConnection.InvokeAsync("TestModbusServiceFeedback", queryId, JsonConvert.SerializeObject(result));
        }
        /// <summary>
        /// Connects once to the stored endpoint, records the connect string as LastTestResult,
        /// refreshes the server details through OpcUaServerReviewerVersion and saves, all under the
        /// semaphore.
        /// </summary>
        private async Task<string> TestService(int serviceId)
        {
            var result = string.Empty;
            var service = _context.ModbusService.FirstOrDefault(x => x.Id == serviceId);
            if (service != null)
            {
                // BestSecureProfile chooses the BestSecure security selection, otherwise
                // Unsecured; the same rule is used in OpcUaServerReviewerVersion and
                // RegisterToReviewerOPCUA.
                var selection = service.BestSecureProfile ? NormeTra.UaClient.SecuritySelection.BestSecure : NormeTra.UaClient.SecuritySelection.Unsecured;
                var opc = new OpcUaClient(service.NetAddress + ":" + service.NetPort, selection, service.OpcUaUser, service.Password);
                result = opc.Connect();
                // A failed connection clears IsRunning; a successful one leaves IsRunning as it
                // was, since only RegisterToReviewerOPCUA sets it to true.
                if (opc.State != OpcUaClient.ClientState.Connected)
                {
                    service.IsRunning = false;
                }
            }
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                service.LastTestResult = result;
                // Opens a second client to refresh IsReviewer, ReviewerVersion and Namespaces, so
                // those changes are included in the single save that follows.
                await OpcUaServerReviewerVersion(service);
                await _context.SaveChangesAsync();
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
            return result;
        }
        /// <summary>
        /// Sets the server details on the passed entity without saving; the caller saves. A null
        /// service leaves everything unchanged.
        /// </summary>
        private async Task OpcUaServerReviewerVersion(ModbusService service)
        {
            string check = string.Empty;
            if (service != null)
            {
                var selection = service.BestSecureProfile ? NormeTra.UaClient.SecuritySelection.BestSecure : NormeTra.UaClient.SecuritySelection.Unsecured;
                var opc = new OpcUaClient(service.NetAddress + ":" + service.NetPort, selection, service.OpcUaUser, service.Password);
                // Success is judged by comparing Connect's return value to the text "Connected",
                // not by the client State used elsewhere in this class.
                if (opc.Connect() == "Connected")
                {
                    check = opc.IsReviewerOpcUaServer();
                    // A non-empty string from IsReviewerOpcUaServer is taken as the server's
                    // version and marks the service with IsReviewer; an empty one clears both.
                    // Namespaces are read from the client in every branch.
                    if (check != string.Empty)
                    {
                        service.IsReviewer = true;
                        service.ReviewerVersion = check;
                        service.Namespaces = opc.GetNameSpaces();
                    }
                    else
                    {
                        service.IsReviewer = false;
                        service.ReviewerVersion = string.Empty;
                        service.Namespaces = opc.GetNameSpaces();
                    }
                }
                else
                {
                    service.IsReviewer = false;
                    service.ReviewerVersion = string.Empty;
                    service.Namespaces = opc.GetNameSpaces();
                }
            }
        }
        /// <summary>
        /// Runs in two phases under the semaphore: first it creates the automatic service row if
        /// none exists, then it retests every stored service, rebuilding the watchdog around the
        /// automatic one. Returns true when any service connected.
        /// </summary>
        public async Task<bool> RegisterToReviewerOPCUA(string reviewerUrl)
        {
            // A null or empty URL returns false without touching the database or the semaphore.
            if (string.IsNullOrEmpty(reviewerUrl))
            {
                return false;
            }
            bool result = false;
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                // The automatic row is only created when no existing service has IsAutomaticOne,
                // so repeated calls do not add duplicates.
                if (!_context.ModbusService
                    .Include(x => x.DataSources)
                    .ThenInclude(x => x.DataSourceValues)
                    .Select(x => new ModbusServiceModel(x)).ToList().Any(x => x.IsAutomaticOne))
                {
                    // The thumbprint of this application's own certificate is what gets sent to
                    // the hub when the first connection attempt fails.
                    var thumb = ReviewerOPCUAApplication.OpcUaApplication().ApplicationCertificate.Thumbprint;
                    OpcUaClient opcUaClient = new OpcUaClient(reviewerUrl, NormeTra.UaClient.SecuritySelection.BestSecure, "", "");
                    opcUaClient.Connect();
                    // When the first attempt does not connect, the thumbprint is sent through
                    // "RegisterThumb" and the connection is tried once more.
                    if (opcUaClient.State != OpcUaClient.ClientState.Connected)
                    {
                        await _hubConnection.InvokeAsync("RegisterThumb", thumb);
                        opcUaClient.Connect();
                    }
                    if (opcUaClient.State == OpcUaClient.ClientState.Connected)
                    {
                        var isReviewer = opcUaClient.IsReviewerOpcUaServer();
                        // The row is created only when the server answers IsReviewerOpcUaServer
                        // with a non-empty value, which is then stored as ReviewerVersion.
                        if (isReviewer != string.Empty)
                        {
                            int localhostPort = 0;
                            if (int.TryParse(reviewerUrl.Split(":").LastOrDefault(), out localhostPort))
                            {
                                // The automatic row always points at localhost with the parsed
                                // port, uses the BestSecure profile, is created by "SYSTEM" and is
                                // marked OfflineOnly.
                                var reviewerOpcuaService = new ModbusService()
                                {
                                    BestSecureProfile = true,
                                    IsReviewer = true,
                                    Name = "Reviewer",
                                    NetAddress = "opc.tcp://localhost",
                                    NetPort = localhostPort,
                                    Namespaces = opcUaClient.GetNameSpaces(),
                                    CreatedBy = "SYSTEM",
                                    CreationDate = DateTime.Now,
                                    ServiceType = ModbusServiceType.OfflineOnly,
                                    ReviewerVersion = isReviewer,
                                    IsAutomaticOne = true
                                };
                                _context.ModbusService.Add(reviewerOpcuaService);
                                await _context.SaveChangesAsync();
                            }
                        }
                    }
                    opcUaClient = null;

                }

                // Second phase: every stored service, including any row just created, is connected
                // and has its state and namespaces refreshed.
                var services = _context.ModbusService.ToList();
                foreach (var service in services)
                {

                    // For the automatic service the port is updated from the current URL and the
                    // watchdog is replaced: the old one is stopped, and a new one is built for
                    // this service and given the hub connection.
                    if (service.IsAutomaticOne)
                    {
                        var portString = reviewerUrl.Split(":").LastOrDefault();
                        int localhostPort = 0;
                        if (int.TryParse(portString, out localhostPort))
                        {
                            service.NetPort = localhostPort;
                        }
                        if (_watchDogThread != null)
                        {
                            _watchDogThread.Stop();
                            _watchDogThread = null;
                        }
                        _watchDogThread = new WatchDogThread(_liveThreads, service, _errorStoreService, _translations, _context, this);
                        _watchDogThread.SetConnection(_hubConnection);
                    }
                    var selection = service.BestSecureProfile ? NormeTra.UaClient.SecuritySelection.BestSecure : NormeTra.UaClient.SecuritySelection.Unsecured;
                    var opc = new OpcUaClient(service.NetAddress + ":" + service.NetPort, selection, service.OpcUaUser, service.Password);

                    service.LastTestResult = opc.Connect();
                    // The thumbprint retry is limited to the automatic service; other services get
                    // a single connection attempt.
                    if (opc.State != OpcUaClient.ClientState.Connected && service.IsAutomaticOne == true)
                    {
                        var thumb = ReviewerOPCUAApplication.OpcUaApplication().ApplicationCertificate.Thumbprint;
                        await _hubConnection.InvokeAsync("RegisterThumb", thumb);
                        service.LastTestResult = opc.Connect();
                    }
                    // IsRunning is set both ways here, and namespaces are refreshed only when the
                    // client reports Connected.
                    if (opc.State != OpcUaClient.ClientState.Connected)
                    {
                        service.IsRunning = false;
                    }
                    else
                    {
                        service.IsRunning = true;
                        // One connected service is enough for the method to return true.
                        result = true;
                        service.Namespaces = opc.GetNameSpaces();
                    }
                    opc = null;
                }

                // All services' changes from the loop are written in a single save before the
                // semaphore is released.
                await _context.SaveChangesAsync();
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
            return result;
        }
        #endregion
        #region DataSources
        /// <summary>
        /// Get the list of configured Modbus data sources
        /// </summary>
        /// <returns></returns>
        public async Task GetDataSources(string queryId, string userName, int serviceId, int page, int pageSize)
        {
            // Pages are numbered from 1 and the newest ids come first, for example page 2 with
            // pageSize 20 skips the 20 newest rows and takes the next 20. Any error is swallowed
            // and no reply is sent.
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
               
                var services = _context.ModbusDataSource
                .Where(x => x.Service.Id == serviceId).OrderByDescending(x=>x.Id).Skip((page-1) *pageSize).Take(pageSize)
                .Select(x => new ModbusDataSourceModel(x)).ToList();
                await _hubConnection.InvokeAsync("GetModbusDataSources", queryId, JsonConvert.SerializeObject(services));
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
        /// Handles both insert and update: an existing row with the model's Id is updated and its
        /// poller restarted, otherwise a new data source is created with its own LiveThread.
        /// </summary>
        public async Task AddDataSource(string queryId, string userName, ModbusDataSourceModel dataSource)
        {
            
            // Stops the thread before editing
            var thread = _liveThreads.FirstOrDefault(x => x.DatasourceId.HasValue && x.DatasourceId.Value == dataSource.Id);
            // The poller is stopped before the row is changed so it does not read while the data
            // source and its values are being edited.
            if (thread != null)
            {
                // Stops the thread if it's live   
                await thread.StopAsync();                
            }
            bool saved = false;
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                var service = _context.ModbusService
                .FirstOrDefault(x => x.Id == dataSource.ServiceId);
                // A ServiceId that matches no service leads to a "" reply and nothing is saved.
                if (service != null)
                {
                    var updateDataSource = _context.ModbusDataSource.Where(x => x.Id == dataSource.Id).FirstOrDefault();
                    // Edit the datasource if needed
                    if (updateDataSource != null)
                    {                                              
                        updateDataSource.Name = dataSource.Name;
                        updateDataSource.NetAddress = dataSource.NetAddress;
                        updateDataSource.ModbusPort = dataSource.NetPort;
                        updateDataSource.SampleRate = dataSource.SampleRate;
                        updateDataSource.Service = service;
                        updateDataSource.ModbusSlaveAddr = dataSource.ModbusSlaveAddr;
                        updateDataSource.Enable = dataSource.Enable;
                        updateDataSource.InstrumentTimeStampAddress = dataSource.InstrumentTimeStampAddress;
                        updateDataSource.RecordingTimespan = dataSource.RecordingTimespan;
                        updateDataSource.UhhGroupName = dataSource.UhhGroupName;
                        updateDataSource.UhhGroupNumber = dataSource.UhhGroupNumber;
                        updateDataSource.EnableUhhRecording = dataSource.EnableUhhRecording;
                        updateDataSource.EnableInstrumentTimeStamp = dataSource.EnableInstrumentTimeStamp;
                        updateDataSource.ModbusDeviceName = dataSource.ModbusDeviceName;
                        updateDataSource.SiteId = dataSource.SiteId;    
                        // Incoming values are matched to stored ones by Id; a matched value is
                        // overwritten field by field and an unmatched one is added as a new
                        // ModbusDataSourceValue.
                        foreach (var newValue in dataSource.DataSourceValues)
                        {
                            var updateValue = updateDataSource.DataSourceValues.FirstOrDefault(x => x.Id == newValue.Id);
                            if (updateValue == null)
                            {
                                updateDataSource.DataSourceValues.Add(new ModbusDataSourceValue(newValue));
                            }
                            else
                            {
                                updateValue.Address = newValue.Address;
                                updateValue.DataSourceValueType = newValue.DataSourceValueType;
                                updateValue.DigitalPrecision = newValue.DigitalPrecision;
                                updateValue.Length = newValue.Length;
                                updateValue.Name = newValue.Name;
                                updateValue.Namespace = newValue.Namespace;
                                updateValue.NodeId = newValue.NodeId;
                                updateValue.FieldNo = newValue.FieldNo;
                                updateValue.InstanceNo = newValue.InstanceNo;
                                updateValue.ScaleHigh = newValue.ScaleHigh;
                                updateValue.ScaleLow = newValue.ScaleLow;
                                updateValue.Unit = newValue.Unit;
                                updateValue.WithHistory = newValue.WithHistory;
                                updateValue.BitPosition = newValue.BitPosition;
                                updateValue.Color = newValue.Color;

                            }
                        }

                        // Delete the missing values

                        List<int> deleted = new List<int>();
                        // A stored value whose Id is not among the incoming ids is collected for
                        // removal, for example stored ids 1, 2 and 3 with incoming ids 1 and 3
                        // remove the value with id 2.
                        var currentValues = dataSource.DataSourceValues.Select(x =>x.Id);
                        foreach (var value in updateDataSource.DataSourceValues)
                        {
                            if (!currentValues.Contains(value.Id))
                            {
                                deleted.Add(value.Id);
                            }
                        }

                        // Values are removed from the navigation list before the save, so the save
                        // applies the edits, additions and removals together.
                        updateDataSource.DataSourceValues.RemoveAll(x => deleted.Contains(x.Id));

                        // Inserts the edited datasource into the DB
                        await _context.SaveChangesAsync();

                        // Starts the thread if it's enabled
                        if (updateDataSource.Enable && thread != null)
                        {
                            await thread.StartAsync(updateDataSource);
                        }
                    }
                    else
                    {
                        // A new data source is attached through its service's list, so it gets the
                        // service relation when saved.
                        var newDataSource = new ModbusDataSource(dataSource);
                        if (service.DataSources == null)
                        {
                            service.DataSources = new List<ModbusDataSource>();
                        }
                        service.DataSources.Add(newDataSource);
                        
                        foreach (var value in dataSource.DataSourceValues)
                        {
                            newDataSource.DataSourceValues.Add(new ModbusDataSourceValue(value));
                        }
                        await _context.SaveChangesAsync();
                        // The poller is created after the save and added to the registry whether
                        // or not it is started, so later starts and stops can find it.
                        thread = new LiveThread(newDataSource, _context);
                        _liveThreads.Add(thread);
                        if (newDataSource.Enable)
                        {
                            await thread.StartAsync(newDataSource);
                        }
                    }
                    // "OK" is sent only after a successful save; the saved flag below then
                    // triggers a tree broadcast.
                    await _hubConnection.InvokeAsync("SaveModbusDataSource", queryId, "OK");
                    saved = true;
                }
                else
                {
                    await _hubConnection.InvokeAsync("SaveModbusDataSource", queryId, "");

                }

            }
            catch
            {
                await _hubConnection.InvokeAsync("SaveModbusDataSource", queryId, "");

            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
            // GetLiveTree takes serviceEFLock itself, so the tree is sent after the release above.
            if (saved)
            {
                await UpdateOpcLiveTree();
            }
        }

        public async Task DelDataSource(string queryId, string userName, ModbusDataSourceModel dataSource)
        {
            // The poller is stopped and every registry entry for this data source is removed
            // before the row is deleted, so no thread keeps reading a deleted source.
            var thread = _liveThreads.FirstOrDefault(x => x.DatasourceId.HasValue && x.DatasourceId.Value == dataSource.Id);
            if (thread != null)
            {
                await thread.StopAsync();
                _liveThreads.RemoveAll(x => x.DatasourceId.HasValue && x.DatasourceId.Value == dataSource.Id);

            }
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                var deletedDataSource = _context.ModbusDataSource.FirstOrDefault(x=>x.Id == dataSource.Id);
                if (deletedDataSource != null)
                {
                    _context.ModbusDataSource.Remove(deletedDataSource);
                    await _context.SaveChangesAsync();
                }
                // "OK" is sent both when a row was removed and when no row had that id.
                await _hubConnection.InvokeAsync("DelModbusDataSource", queryId, "OK");
                await UpdateOpcLiveTree();
            }
            catch
            {
                await _hubConnection.InvokeAsync("DelModbusDataSource", queryId, "");
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
        }

        /// <summary>
        /// Updates the data source and merges its values like AddDataSource, but does not change
        /// the parent service and neither stops nor restarts the poller.
        /// </summary>
        public async Task UpdateDataSource(string queryId, string userName, ModbusDataSourceModel dataSource)
        {

            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                var updateDataSource = _context.ModbusDataSource
                    .Include(x => x.DataSourceValues)
                    .Where(x => x.Id == dataSource.Id).FirstOrDefault();
                // When no row has the model's Id nothing is saved, yet the reply is still "OK".
                if (updateDataSource != null)
                {
                    updateDataSource.Enable = dataSource.Enable;
                    updateDataSource.Name = dataSource.Name;
                    updateDataSource.NetAddress = dataSource.NetAddress;
                    updateDataSource.ModbusPort = dataSource.NetPort;
                    updateDataSource.SampleRate = dataSource.SampleRate;
                    updateDataSource.ModbusSlaveAddr = dataSource.ModbusSlaveAddr;
                    // The stored values are loaded with the data source and merged below; the
                    // list is created only when none exists.
                    if (updateDataSource.DataSourceValues == null)
                        updateDataSource.DataSourceValues = new List<ModbusDataSourceValue>();
                    updateDataSource.InstrumentTimeStampAddress = dataSource.InstrumentTimeStampAddress;
                    updateDataSource.RecordingTimespan = dataSource.RecordingTimespan;
                    updateDataSource.UhhGroupName = dataSource.UhhGroupName;
                    updateDataSource.UhhGroupNumber = dataSource.UhhGroupNumber;
                    updateDataSource.EnableUhhRecording = dataSource.EnableUhhRecording;
                    updateDataSource.EnableInstrumentTimeStamp = dataSource.EnableInstrumentTimeStamp;
                    updateDataSource.ModbusDeviceName = dataSource.ModbusDeviceName;
                    updateDataSource.SiteId = dataSource.SiteId;

                    // Values are matched by Id: a matched value is overwritten field by field and
                    // an unmatched one is added as new.
                    foreach (var dataSourceValue in dataSource.DataSourceValues)
                    {
                        var updatedDataSourceValue = updateDataSource.DataSourceValues.FirstOrDefault(x => x.Id == dataSourceValue.Id);
                        if(updatedDataSourceValue != null)
                        {
                            updatedDataSourceValue.InstanceNo = dataSourceValue.InstanceNo;
                            updatedDataSourceValue.FieldNo = dataSourceValue.FieldNo;
                            updatedDataSourceValue.Length = dataSourceValue.Length;
                            updatedDataSourceValue.Name = dataSourceValue.Name;
                            updatedDataSourceValue.Address = dataSourceValue.Address;
                            updatedDataSourceValue.DataSourceValueType = dataSourceValue.DataSourceValueType;
                            updatedDataSourceValue.DigitalPrecision = dataSourceValue.DigitalPrecision;
                            updatedDataSourceValue.BitPosition = dataSourceValue.BitPosition;
                            updatedDataSourceValue.Namespace = dataSourceValue.Namespace;
                            updatedDataSourceValue.NodeId = dataSourceValue.NodeId;
                            updatedDataSourceValue.ScaleHigh = dataSourceValue.ScaleHigh;
                            updatedDataSourceValue.ScaleLow = dataSourceValue.ScaleLow;
                            updatedDataSourceValue.Color = dataSourceValue.Color;
                            updatedDataSourceValue.Unit = dataSourceValue.Unit;
                            updatedDataSourceValue.WithHistory = dataSourceValue.WithHistory;
                        }
                        else
                        {
                            updateDataSource.DataSourceValues.Add(new ModbusDataSourceValue(dataSourceValue));
                        }
                    }
                    
                    var dataSourceValuesToRemove = new List<ModbusDataSourceValue>();
                    // Any stored value whose Id is absent from the incoming list is collected for
                    // deletion.
                    foreach (var updatedDatasourceValue in updateDataSource.DataSourceValues)
                    {
                        // if the value wasn't found in the list of new values, remove it (i.e. delete it)
                        if(!dataSource.DataSourceValues.Any(x=>x.Id == updatedDatasourceValue.Id))
                        {
                            dataSourceValuesToRemove.Add(updatedDatasourceValue);
                        }
                    }
                    // remove all the ones outside of the new list, by checking in the list of collected ids
                    updateDataSource.DataSourceValues.RemoveAll(x =>
                    {
                        // Removal compares entity references, so only the instances collected
                        // above are taken out of the list.
                        return dataSourceValuesToRemove.Contains(x);

                    });
                    await _context.SaveChangesAsync();
                }
                await _hubConnection.InvokeAsync("UpdateModbusDataSource", queryId, "OK");
                await UpdateOpcLiveTree();

            }
            catch
            {
                await _hubConnection.InvokeAsync("UpdateModbusDataSource", queryId, "");
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
        }
        /// <summary>
        /// Opens a direct Modbus connection from the model's address, port and slave address and
        /// reads the vendor register, without touching the database or any poller.
        /// </summary>
        public async Task TestModbusDataSources(string queryId, string userName, ModbusDataSourceModel dataSource)
        {
            int? response = 0;
            using (ModbusClient modbusClient = new ModbusClient(dataSource.NetAddress, dataSource.NetPort, dataSource.ModbusSlaveAddr))
            {
                response = modbusClient.ReadVendorRegister();
            }
            // A null read is reported as "Error"; otherwise the register value itself is sent. The
            // client is disposed before the reply goes out.
            if (response.HasValue)
            {
                await _hubConnection.InvokeAsync("TestModbusDataSource", queryId, response);
            }
            else
            {
                await _hubConnection.InvokeAsync("TestModbusDataSource", queryId, "Error");
            }
        }
        /// <summary>
        /// Start the live thread assocaited with it
        /// </summary>
        /// <returns></returns>
        public async Task StartDataSource(string queryId, string userName, ModbusDataSourceModel dataSource)
        {
            // Enable is saved before the thread starts, so the flag is already stored when polling
            // begins. The reply is "OK" even when no row has that id.
            var updateDataSource = _context.ModbusDataSource
                .Where(x => x.Id == dataSource.Id).FirstOrDefault();
            if (updateDataSource != null)
            {
                var thread = _liveThreads.FirstOrDefault(x => x.DatasourceId.HasValue && x.DatasourceId.Value == dataSource.Id);
                if (thread == null)
                {
                    thread = new LiveThread(updateDataSource, _context);
                }
                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    updateDataSource.Enable = true;
                    await _context.SaveChangesAsync();
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }
                await thread.StartAsync(updateDataSource);
            }
            await _hubConnection.InvokeAsync("StartModbusDataSource", queryId, "OK");
        }
        /// <summary>
        /// Stop the live thread associated with it
        /// </summary>
        /// <returns></returns>
        public async Task StopDataSource(string queryId, string userName, ModbusDataSourceModel dataSource)
        {
            // Enable is only cleared in the database when a registered poller was found; without
            // one, the method just replies "OK".
            var thread = _liveThreads.FirstOrDefault(x => x.DatasourceId.HasValue && x.DatasourceId.Value == dataSource.Id);
            if (thread != null)
            {
                await thread.StopAsync();
                await AppConstants.serviceEFLock.WaitAsync();
                try
                {
                    var updateDataSource = _context.ModbusDataSource
                        .Where(x => x.Id == dataSource.Id).FirstOrDefault();
                    if (updateDataSource != null)
                    {
                        updateDataSource.Enable = false;
                        await _context.SaveChangesAsync();
                    }
                }
                finally
                {
                    AppConstants.serviceEFLock.Release();
                }
            }

            await _hubConnection.InvokeAsync("StopModbusDataSource", queryId, "OK");
        }
        #endregion
        #region Instrument Information
        /// <summary>
        /// Hub-facing overload: starts the poller and then always replies "OK".
        /// </summary>
        public async Task StartInstrumentInfo(string queryId, string userName, ModbusInstrumentInfo instrumentInfo)
        {
            await StartInstrumentInfo(instrumentInfo);
            await _hubConnection.InvokeAsync("StartInstrumentInfo", queryId, "OK");
        }
        /// <summary>
        /// Reuses the registered poller for this instrument or registers a new one, then starts it
        /// with the instance that was passed in.
        /// </summary>
        public async Task StartInstrumentInfo(ModbusInstrumentInfo instrumentInfo)
        {
            var thread = _liveThreads.FirstOrDefault(x => x.InstrumentInfoId.HasValue && x.InstrumentInfoId.Value == instrumentInfo.Id);
            if (thread == null)
            {
                thread = new LiveThread(instrumentInfo, _context);
                _liveThreads.Add(thread);
            }
            if (thread != null)
            {
                await thread.StartAsync(instrumentInfo);
            }
        }
        /// <summary>
        /// Hub-facing overload: stops the poller and then always replies "OK".
        /// </summary>
        public async Task StopInstrumentInfo(string queryId, string userName, ModbusInstrumentInfo instrumentInfo)
        {
            await StopInstrumentInfo(instrumentInfo);
            await _hubConnection.InvokeAsync("StopInstrumentInfo", queryId, "OK");
        }
        /// <summary>
        /// The stopped poller stays in the registry, so a later StartInstrumentInfo reuses it
        /// instead of creating another.
        /// </summary>
        public async Task StopInstrumentInfo(ModbusInstrumentInfo instrumentInfo)
        {
            if(_liveThreads != null && instrumentInfo != null)
            {
                var thread = _liveThreads.FirstOrDefault(x => x.InstrumentInfoId.HasValue &&
                    x.InstrumentInfoId.Value == instrumentInfo.Id);
                if (thread != null)
                {
                    await thread.StopAsync();
                }
            }
            
        }
        #endregion
        #region Modbus Test
        /// <summary>
        /// Reads one value straight from the device and replies with its text, the exception
        /// message on failure, or "Error" when the read returns no value.
        /// </summary>
        public async Task TestModbusValue(string queryId, string userName, ModbusDataSourceModel dataSource)
        {
            string returnValue = "Error";
            ModbusDataSourceValueModel modbusDataSourceValueModel = null;
            // A TestedValue of -1 tests the instrument timestamp register, read as
            // HoldingRegistry_UInt16Swap; any other number is an index into DataSourceValues, for
            // example 2 selects the third value.
            if (dataSource.TestedValue ==-1)
            {
                modbusDataSourceValueModel = new ModbusDataSourceValueModel
                {
                    Address = dataSource.InstrumentTimeStampAddress,
                    DataSourceValueType = ModbusDataSourceValueType.HoldingRegistry_UInt16Swap,

                } ;
            }   
            else
            {
                modbusDataSourceValueModel = dataSource.DataSourceValues[dataSource.TestedValue];

            }
            using (ModbusClient modbusClient = new ModbusClient(dataSource.NetAddress, dataSource.NetPort, dataSource.ModbusSlaveAddr))
            {
                try
                {
                    var result = modbusClient.Read(new ModbusDataSourceValue(modbusDataSourceValueModel));
                    if(result.Value != null)
                    {
                        returnValue = result.Value.ToString();
                    }
                }
                catch(Exception ex)
                {
                    returnValue = ex.Message;
                }
            }
            await _hubConnection.InvokeAsync("TestModbusValue", queryId, returnValue);
        }

        /// <summary>
        /// Replies with one channel's reading as text; the reply is an empty string when the
        /// instrument or channel is missing or the fresh read fails.
        /// </summary>
        public async Task TestEvritorModbusValue(string queryId, string userName, ModbusInstrumentInfo dataSource)
        {
            string returnValue = string.Empty;

            // TestedChannelNo is used as an index into DataSourceValues.
            if (dataSource != null && dataSource.DataSourceValues != null &&
                dataSource.DataSourceValues[dataSource.TestedChannelNo] != null)//use ModbusClient
            {
                var literalThread = _liveThreads.FirstOrDefault(x => x.InstrumentInfoId.HasValue && x.InstrumentInfoId.Value == dataSource.Id);
                
                var modbusDataSourceValue = dataSource.DataSourceValues[dataSource.TestedChannelNo];
                // if the thread is started, get the last readings if it exists. Otherwise, run a new read
                if (!dataSource.ForceTest && literalThread != null && literalThread.Started &&
                    literalThread.LastResponse != null && literalThread.LastResponse.ContainsKey(modbusDataSourceValue.Id))
                {
                    // The cached reading is keyed by the value's Id and is used only when
                    // ForceTest is off and the poller is running and holds a reading for that Id.
                    var res = literalThread.LastResponse[modbusDataSourceValue.Id];
                    returnValue = res.Value.ToString();
                }
                else
                {
                    //otherwise test the connection
                    using (ModbusClient modbusClient = new ModbusClient(dataSource.NetAddr, dataSource.NetPort, dataSource.ModbusSlaveAddr))
                    {
                        modbusDataSourceValue = dataSource.DataSourceValues[dataSource.TestedChannelNo];
                        try
                        {
                            // The read failure is swallowed, leaving the empty reply.
                            returnValue = modbusClient.Read(modbusDataSourceValue).Value.ToString();
                        }
                        catch {}
                    }
                }
            }
            await _hubConnection.InvokeAsync("TestEvritorModbusValue", queryId, returnValue);
        }
        /// <summary>
        /// Sends the running poller's last full instrument response when one exists; otherwise
        /// reads a fresh response through a temporary ModbusInstrumentAdapter and sends it, or
        /// "Error" when it is null.
        /// </summary>
        public async Task TestEvritorModbusValues(string queryId, string userName, ModbusInstrumentInfo dataSource)
        {
            var literalThread = _liveThreads.FirstOrDefault(x => x.InstrumentInfoId.HasValue && x.InstrumentInfoId.Value == dataSource.Id);
            if (literalThread != null && literalThread.Started && literalThread.LastEvritorResponse != null)
            {
                await _hubConnection.InvokeAsync("TestEvritorModbusValue", queryId, JsonConvert.SerializeObject(literalThread.LastEvritorResponse));
            }
            else
            {
                using (ModbusInstrumentAdapter adapter = new ModbusInstrumentAdapter(dataSource))//use ModbusClient
                {
                    var readings = adapter.GetInstrumentResponse();
                    if(readings != null)
                    {
                        await _hubConnection.InvokeAsync("TestEvritorModbusValues", queryId, JsonConvert.SerializeObject(readings));
                    }
                    else
                    {
                        await _hubConnection.InvokeAsync("TestEvritorModbusValues", queryId, "Error");
                    }
                   
                }
            }
           
        }
        /// <summary>
        /// The alarm is acknowledged through a temporary adapter that is disposed before the reply;
        /// a failure in sending the reply is ignored.
        /// </summary>
        public async Task AckAlarm(string queryId, string userName, ModbusInstrumentInfo dataSource, ReviewerModbusAlarmResponse alarm)
        {
            bool result = false;

            using (ModbusInstrumentAdapter adapter = new ModbusInstrumentAdapter(dataSource))
            {

                result = adapter.AckAlarm(alarm);
            }
            try
            {
                await _hubConnection.InvokeAsync("AckAlarm", queryId, result);

            }
            catch { }

        }
        /// <summary>
        /// Starts a batch on the given group through a temporary adapter and sends the adapter's
        /// numeric result; send failures are ignored.
        /// </summary>
        public async Task StartBatch(string queryId, string userName, ModbusInstrumentInfo dataSource, int groupNo, string[] texts)
        {
            // The initial status value is replaced by the adapter's return before the reply is
            // sent.
            uint result = 0x80750000;

            using (ModbusInstrumentAdapter adapter = new ModbusInstrumentAdapter(dataSource))
            {

                result = adapter.StartBatch(groupNo, texts);
            }
            try
            {

                await _hubConnection.InvokeAsync("StartBatch", queryId, result);

            }
            catch { }

        }

        /// <summary>
        /// Same flow as StartBatch, but it calls the adapter's StopBatch and sends its result under
        /// "StopBatch".
        /// </summary>
        public async Task StopBatch(string queryId, string userName, ModbusInstrumentInfo dataSource, int groupNo, string[] texts)
        {
            // As in StartBatch, this initial value is overwritten by the adapter's return.
            uint result = 0x80750000;

            using (ModbusInstrumentAdapter adapter = new ModbusInstrumentAdapter(dataSource))
            {

                result = adapter.StopBatch(groupNo, texts);

            }
            try
            {

                await _hubConnection.InvokeAsync("StopBatch", queryId, result);

            }
            catch { }

        }
        #endregion
        #region Modbus Device List

        /// <summary>
        /// Syncs the ModbusDeviceDll table with the dll files found under the ModbusDevices folder,
        /// recording each file's signature state and timestamp, and then sends the whole table.
        /// </summary>
        public async Task GetModbusDll(string queryId, string userName)
        {
            string ModbusDeviceDir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ModbusDevices");
            var ext = new List<string> { "dll" };
            // The search includes subfolders and the extension test ignores case, for example
            // "Device.DLL" yields "dll" and matches. The query is lazy, so the folder is
            // enumerated again wherever myFiles is used.
            var myFiles = Directory.EnumerateFiles(ModbusDeviceDir, "*.*", SearchOption.AllDirectories).Where(s => ext.Contains(Path.GetExtension(s).TrimStart('.').ToLowerInvariant()));

           // knownDlls is the DbSet itself, so each Any and First below runs as a database query,
           // and Add and RemoveRange mark changes for the save.
           var knownDlls = _context.ModbusDeviceDll;
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                foreach (var file in myFiles)
                {
                    var fi = new FileInspector(file);

                    try
                    {
                        // The first signature's first countersignature timestamp serves as the
                        // file's identity. Any missing part, or a signature that does not verify,
                        // throws, and the catch below treats the file as unsigned.
                        var modifiedTime = fi.GetSignatures().First().TimestampSignatures.First().TimestampDateTime.Value.UtcDateTime.Ticks;
                        if (fi.Validate(RevocationChecking.None) != SignatureCheckResult.Valid)
                        {
                            throw new InvalidDataException(file);
                        }
                        // A known file whose timestamp changed loses approval (IsValid false) and
                        // must be approved again; an unchanged timestamp keeps its current state.
                        if (knownDlls.Any(x => x.Name == Path.GetFileName(file)))
                        {
                            var existing = knownDlls.First(x => x.Name == Path.GetFileName(file));
                            if (existing.DllTimestamp != modifiedTime)
                            {
                                existing.IsValid = false;
                            }
                        }
                        else
                        {
                            // A newly found signed dll is recorded as signed but not yet valid, so
                            // it is not loaded until ValidModbusDll approves it.
                            knownDlls.Add(new ModbusDeviceDll() { IsValid = false, IsSigned = true, Name = Path.GetFileName(file), DllTimestamp = modifiedTime });
                        }

                    }
                    catch
                    {
                        // A file that failed signature reading or checking is recorded, or
                        // updated, as unsigned and not valid.
                        if (!knownDlls.Any(x => x.Name == Path.GetFileName(file)))
                        {
                            knownDlls.Add(new ModbusDeviceDll() { IsValid = false, IsSigned = false, Name = Path.GetFileName(file) });
                        }
                        else
                        {
                            knownDlls.First(x => x.Name == Path.GetFileName(file)).IsSigned = false;
                            knownDlls.First(x => x.Name == Path.GetFileName(file)).IsValid = false;
                        }
                    }
                }
                var toremove = new List<ModbusDeviceDll>();
                foreach (var knownDll in knownDlls)
                {
                    // Rows whose file name is no longer in the folder are removed. Matching is by
                    // file name only, so files with the same name in different subfolders map to
                    // one row.
                    if (!myFiles.Any(x => Path.GetFileName(x) == knownDll.Name))
                    {
                        toremove.Add(knownDll);
                    }
                }
                knownDlls.RemoveRange(toremove);
                await _context.SaveChangesAsync();

            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
            // The reply is read from the table after the save and after the semaphore is released.
            await _hubConnection.InvokeAsync("GetModbusDll", queryId, knownDlls.ToList());

        }
        /// <summary>
        /// Approves a dll by name, but only when it is recorded as signed; the reply is true in
        /// every case.
        /// </summary>
        public async Task ValidModbusDll(string queryId, string userName, string name)
        {
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                var modbusDevice = _context.ModbusDeviceDll.FirstOrDefault(x => x.Name == name);
                if (modbusDevice != null && modbusDevice.IsSigned)
                {
                    modbusDevice.IsValid = true;
                    await _context.SaveChangesAsync();

                }
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
            await _hubConnection.InvokeAsync("ValidModbusDll", queryId, true);
        }

        /// <summary>
        /// Removes the row and then deletes the file by that name directly in the ModbusDevices
        /// folder; the reply is true whether or not a row was found.
        /// </summary>
        public async Task DeleteModbusDll(string queryId, string userName, string name)
        {
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                var modbusDevice = _context.ModbusDeviceDll.FirstOrDefault(x => x.Name == name);
                if (modbusDevice != null)
                {
                    _context.ModbusDeviceDll.Remove(modbusDevice);
                    await _context.SaveChangesAsync();
                    File.Delete(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ModbusDevices", name));

                }
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
            await _hubConnection.InvokeAsync("DeleteModbusDll", queryId, true);
        }

        /// <summary>
        /// Collects device templates from loaded assemblies in the Evritor.ModbusDevices namespace,
        /// plus plugin dlls that are signed, approved and whose timestamp still matches the stored
        /// one.
        /// </summary>
        public async Task GetModbusDevices(string queryId, string userName)
        {
            List<ModbusDevice> returnList = new List<ModbusDevice>();



            Type type = typeof(IModbusDevice);

            // Built-in devices are every type in any loaded assembly that sits in the hard-coded
            // namespace and implements IModbusDevice, each created through its parameterless
            // constructor.
            foreach (var instrumentTypeInterface in
                AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(s => s.GetTypes())
                .Where(p => p.Namespace == "Evritor.ModbusDevices")
                .Where(p => type.IsAssignableFrom(p))
            )
            {

                IModbusDevice myTypeInstance = (IModbusDevice)Activator.CreateInstance(instrumentTypeInterface);
                var device = myTypeInstance.Device;
                // The device description is given the instance's Fields before being added, so the
                // reply carries both in one object.
                device.Fields = myTypeInstance.Fields;
                returnList.Add(device);
            }

            string ModbusDeviceDir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ModbusDevices");
            var ext = new List<string> { "dll" };
            var myFiles = Directory.EnumerateFiles(ModbusDeviceDir, "*.*", SearchOption.AllDirectories).Where(s => ext.Contains(Path.GetExtension(s).TrimStart('.').ToLowerInvariant()));

            // Only rows that are both signed and approved are candidates for loading.
            var knownDlls = _context.ModbusDeviceDll.Where(x => x.IsSigned && x.IsValid);

            foreach (var file in myFiles)
            {
                var fi = new FileInspector(file);
                try
                {
                    var modifiedTime = fi.GetSignatures().First().TimestampSignatures.First().TimestampDateTime.Value.UtcDateTime.Ticks;
                    var existing = knownDlls.FirstOrDefault(x => x.Name == Path.GetFileName(file));
                    // A timestamp mismatch skips the file, so a replaced dll is not loaded until
                    // it is approved again; a signature that does not verify skips it too.
                    if (existing != null && existing.DllTimestamp == modifiedTime && fi.Validate(RevocationChecking.None) == SignatureCheckResult.Valid)
                    {
                        // The assembly is loaded from its bytes, and every type in it that
                        // implements IModbusDevice is instantiated.
                        var dllBytes = File.ReadAllBytes(file);

                        // Load the dll.
                        var allTypes = Assembly.Load(dllBytes).GetTypes().Where(p => type.IsAssignableFrom(p));
                        foreach (var instrumentTypeInterface in allTypes)
                        {

                            IModbusDevice myTypeInstance = (IModbusDevice)Activator.CreateInstance(instrumentTypeInterface);
                            var device = myTypeInstance.Device;
                            device.Fields = myTypeInstance.Fields;
                            returnList.Add(device);
                        }

                    }
                }
                catch
                {

                }

            }

            await _hubConnection.InvokeAsync("GetModbusDevices", queryId, returnList);
        }
        #endregion
        #region Site
        /// <summary>
        /// Assigns or unassigns each listed data source to the site: a selected one gets this
        /// site's Id, and an unselected one is cleared only when it currently points at this site,
        /// so links to other sites stay.
        /// </summary>
        public async Task SetSiteModbusDatasources(string queryId, string userName, SiteModel model)
        {
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                foreach (var datasource in model.Datasources)
                {
                    var dbDatasource = _context.ModbusDataSource.FirstOrDefault(x => x.Id == datasource.Id);
                    if (datasource.Selected)
                    {
                        dbDatasource.SiteId = model.Id;
                    }
                    else
                    {
                        if(dbDatasource.SiteId == model.Id && !datasource.Selected)
                        {
                            dbDatasource.SiteId = string.Empty;
                        }
                    }
                }
                await _context.SaveChangesAsync();

            }
            catch (Exception ex)
            {
                // On error the message is logged and the context is refreshed through RefreshAll;
                // the reply is still "OK".
                Log.Logger.Error("Err in SetSiteDatasources : " + ex.Message);
                _context.RefreshAll();
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
            try
            {
                await _hubConnection.InvokeAsync("SetSiteModbusDatasources", queryId, "OK");
            }
            catch
            {
            }
        }
        /// <summary>
        /// Detaches every Modbus data source and FTP server from the site by setting SiteId to an
        /// empty string, in one save; the reply is "OK" and send failures are ignored.
        /// </summary>
        public async Task DelSite(string queryId, string userName, string siteId)
        {
            await AppConstants.serviceEFLock.WaitAsync();
            try
            {
                foreach (var dbDatasource in _context.ModbusDataSource.Where(x => x.SiteId == siteId))
                {
                    dbDatasource.SiteId = string.Empty;
                }
                foreach (var dbDatasource in _context.FtpServer.Where(x => x.SiteId == siteId))
                {
                    dbDatasource.SiteId = string.Empty;
                }
                await _context.SaveChangesAsync();
            }
            finally
            {
                AppConstants.serviceEFLock.Release();
            }
            try
            {
                await _hubConnection.InvokeAsync("DelSite", queryId, "OK");
            }
            catch
            {
            }
        }
        #endregion
    }
    #endregion
}
