/*
 * Keeps a SignalR connection from this service to the API's "PrintHub" and routes hub requests to
 * the printing, notification, instrument-config and Modbus services. Connect makes one attempt
 * through ConnectToServer. If that fails, a 10-second timer retries until Connected is set or
 * Disconnect sets _stopTimer. Each attempt rebuilds the hub connection, registers every handler
 * again, starts the hub and gives one ClientToApiSignalR wrapper to each service; only a
 * successful "Identify" call then sets Connected. A lost connection restarts the same timer
 * through ConnectionClosed. A separate 15-minute timer releases a shared semaphore when the inbox
 * size stays nonzero and unchanged between two ticks.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

using Microsoft.Extensions.Options;

using Serilog;
using Microsoft.AspNetCore.SignalR.Client;

using ReviewerServices.Data;
using Microsoft.AspNetCore.Http.Connections;
using ReviewerServices.Data.HttpHandler;
using ReviewerServices.Data.Models.ViewModels;

using ReviewerServices.PushServices;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Common.ClientToApiService;
using ReviewerServices.Client.Printing;
using ReviewerServices.Client.Notifications;
using ReviewerServices.FtpServices;
using ReviewerServices.Client.InstrumentConfig;
using ReviewerServices.Client.CollectData;
using ReviewerServices.Client.ModbusMaster;
using ReviewerServices.Data.Models;
using Evritor.Reviewer;

namespace ReviewerServices.Client
{
    /// <summary>
    /// Owns the hub connection and both timers; the services injected here only receive the
    /// connection wrapper after a hub start succeeds.
    /// </summary>
    public class ReviewerServiceClient : IConnectorService, IDisposable
    {
        /// <summary>
        /// Set by Dispose(bool) on its first call; later calls change nothing.
        /// </summary>
        bool disposedValue = false; // To detect redundant calls
        /// <summary>
        /// Given in seconds; timers take milliseconds, so reconnectTimeout * 1000.0 gives a 10000
        /// ms interval.
        /// </summary>
        const int reconnectTimeout = 10;
        /// <summary>
        /// Replaced on every attempt in ConnectToServer, which disposes the previous instance
        /// first.
        /// </summary>
        HubConnection hubConnection;
        /// <summary>
        /// Because it is static, every instance of this class shares it. Each failed Connect
        /// replaces it with a new timer, while ConnectionClosed restarts the existing one or
        /// creates one if none exists yet.
        /// </summary>
        static Timer connectionTimer;
        /// <summary>
        /// Fires every 900000 ms (15 minutes) from construction on, whether or not the hub is
        /// connected.
        /// </summary>
        Timer aliveTimer;
        /// <summary>
        /// Inbox size seen at the previous alive tick; it starts at 0, so the first tick can never
        /// match a nonzero size.
        /// </summary>
        long inboxFilesSize;

        // Globals kept as services

        private readonly IInstrumentService _instrumentService;
        /// <summary>
        /// The global Serilog logger as it is when the constructor runs.
        /// </summary>
        private readonly Serilog.ILogger _logger;
        /// <summary>
        /// Supplies protocol, domain and port for _apiUrl; UpdateConfig refreshes it before each
        /// timer retry.
        /// </summary>
        private readonly PushOptions _pushOptionsLocal;
        private readonly ServicesDbContext _context;
        private readonly IPrintingService _printingService;
        private readonly IFtpPullGroups _ftpPullGroups;
        private readonly INotificationService _notificationService;
        private readonly IErrorStoreService _errorStoreService;
        private readonly IInstrumentConfigService _instrumentConfigService;
        private readonly IFileStorageService _fileStorageService;
        private readonly IAuditLogService _auditLogService;
        private readonly IModbusMasterService _modbusMasterService;

        /// <summary>
        /// True after Disconnect, which stops the retry loop and makes ConnectionClosed skip
        /// reconnecting; a failed Connect sets it back to false.
        /// </summary>
        private bool _stopTimer;
        private string _apiUrl;

        /// <summary>
        /// Local event register variables
        /// </summary>
        private IDisposable _eventPrint;
        /// <summary>
        /// Each of these fields holds the registration returned by HubConnection.On.
        /// ConnectToServer disposes the old one before registering again, so each hub method is
        /// bound once per attempt.
        /// </summary>
        private IDisposable _eventGetPrinters;
        private IDisposable _eventGetNotficationsCount;
        private IDisposable _eventGetNotficationsList;
        private IDisposable _eventAckNotification;
        private IDisposable _eventResNotification;
        private IDisposable _eventAcknowledgeAll;
        private IDisposable _eventResolveAll;
        private IDisposable _eventAddNotification;
        private IDisposable _eventGetCards;
        private IDisposable _eventGetCardsCount;
        private IDisposable _eventCheckCredential;
        private IDisposable _eventCancelParse;
        private IDisposable _eventGetDirectories;
        private IDisposable _eventSaveCard;
        private IDisposable _eventDeleteCard;
        private IDisposable _eventGetFileList;
        private IDisposable _eventCollectFiles;
        private IDisposable _eventStopServer;
        private IDisposable _eventStartServer;
        private IDisposable _eventUpdateInstrumentName;
        private IDisposable _eventGetAllCards;
        private IDisposable _eventSetSiteDatasources;
        private IDisposable _eventUpdateModbusOpcua;
        private IDisposable _eventGetModbusServices;
        private IDisposable _eventGetLiveViewTree;
        private IDisposable _eventSaveModbusService;
        private IDisposable _eventTestModbusService;
        private IDisposable _eventDelModbusService;
        private IDisposable _eventUpdateModbusService;
        private IDisposable _eventTestModbusDataSource;
        private IDisposable _eventTestModbusValue;
        private IDisposable _eventTestEvritorModbusValue;
        private IDisposable _eventTestEvritorModbusValues;
        private IDisposable _eventSaveModbusDataSource;
        private IDisposable _eventDelModbusDataSource;
        private IDisposable _eventStartModbusDataSource;
        private IDisposable _eventStopModbusDataSource;
        private IDisposable _eventAckAlarm;
        private IDisposable _eventStartBatch;
        private IDisposable _eventStopBatch;
        private IDisposable _eventGetModbusDevices;
        private IDisposable _eventGetModbusDll;
        private IDisposable _eventValidModbusDll;
        private IDisposable _eventDeleteModbusDll;
        private IDisposable _eventSetSiteModbusDatasources;
        private IDisposable _eventDelSite;

        #region Properties

        /// <summary>
        /// Connected to reviewer office client
        /// </summary>
        public bool Connected { get; private set; }

        /// <summary>
        /// is pending when connection is in process
        /// </summary>
        bool ConnectionPending { get; set; }

        #endregion

        #region constructors
        /// <summary>
        /// Only sets up fields, the paper size map and the alive timer; no connection is opened
        /// until Connect is called.
        /// </summary>
        public ReviewerServiceClient(IInstrumentService instrumentService,
            IOptions<PushOptions> pushOptions,
            ServicesDbContext context,
            IPrintingService printingService,
            INotificationService notificationService,
            IErrorStoreService errorStoreService,
            IInstrumentConfigService instrumentConfigService,
            IFtpPullGroups ftpPullGroups,
            IFileStorageService fileStorageService,
            IAuditLogService auditLogService,
            IModbusMasterService modbusMasterService)
        {
            _instrumentService = instrumentService;
            _logger = Log.Logger;
            if (pushOptions != null)
            {
                _pushOptionsLocal = pushOptions.Value;
                // Refreshes the options before the first _apiUrl is built from them.
                _pushOptionsLocal.UpdateConfig();
            }

            _context = context;
            _printingService = printingService;
            _notificationService = notificationService;
            _errorStoreService = errorStoreService;
            _instrumentConfigService = instrumentConfigService;
            _ftpPullGroups = ftpPullGroups;
            _fileStorageService = fileStorageService;
            _auditLogService = auditLogService;
            _modbusMasterService = modbusMasterService;
            // Built once here and rebuilt on each timer retry, so changed options apply to the
            // next retry.
            _apiUrl = string.Format("{0}://{1}:{2}/", _pushOptionsLocal.Protocol, _pushOptionsLocal.Domain, _pushOptionsLocal.Port);
            // Runs before any "PrintDocument" handler can be registered, so the map is ready
            // before the first print request.
            _printingService.InitializePaperSizeMap();
            Log.Logger.Information("ConnectorService Initialized.");

            inboxFilesSize = 0;
            // 900000 ms is 15 minutes, which is the period the inbox size comparison in
            // AliveTimerElapsed relies on.
            aliveTimer = new Timer(900000);
            aliveTimer.Elapsed += new ElapsedEventHandler(AliveTimerElapsed);
            aliveTimer.Start();
        }
        #endregion constructors

        #region signalR call backs
        /// <summary>
        /// Connect to the signalr server
        /// </summary>
        /// <returns>task</returns>
        public async Task Connect()
        {
            // Returns at once when already connected, so a repeated call does not rebuild a
            // working connection.
            if (Connected)
            {
                return;
            }

            // One direct attempt; the timer below only starts if this attempt leaves Connected
            // false.
            await ConnectToServer();
            // if connected exit
            if (Connected)
            {
                return;
            }
            _logger.Information("Unable to connect. Starting connection timer");
            // A new timer on each failed Connect, firing after 10000 ms.
            connectionTimer = new Timer(reconnectTimeout * 1000.0);
            connectionTimer.Elapsed += new ElapsedEventHandler(ConnectionTimerElapsed);
            // Cleared so that a Connect after Disconnect can retry again.
            _stopTimer = false;
            connectionTimer.Start();
        }

        /// <summary>
        /// Called to start the server
        /// </summary>
        /// <returns>task</returns>
        async Task ConnectToServer()
        {
            // While this is true, timer ticks skip starting a second attempt that would overlap
            // this one.
            ConnectionPending = true;
            try
            {
                _logger.Information("Beginning connect...");
                // Stays false until "Identify" succeeds, so any earlier failure leaves the client
                // counted as disconnected.
                Connected = false;
                // Fetched before the hub is built; it is sent later in the "Identify" call.
                var servicesId = await _printingService.GetServerId();
                // setup and start hub
                if (hubConnection != null)
                {
                    // Disposes the previous connection before it is replaced, so two hubs are not
                    // open at the same time.
                    await hubConnection.DisposeAsync();
                }
                hubConnection = new HubConnectionBuilder()
                    .WithUrl(_apiUrl + "PrintHub", options =>
                    {
                        // Restricted to long polling, so no other transport is negotiated.
                        options.Transports = HttpTransportType.LongPolling;
                        // Every HTTP request of the hub goes through a ReviewerHttpHandler created
                        // with the API base URI.
                        options.HttpMessageHandlerFactory = h => new ReviewerHttpHandler(new Uri(_apiUrl), true, false);
                    })
                    .Build();
                // If no message reaches the client from the server for 2 minutes, SignalR closes
                // the connection, and the Closed handler then starts the reconnect timer.
                hubConnection.ServerTimeout = TimeSpan.FromMinutes(2);

                // Releases the handler registered on the previous connection before binding
                // "PrintDocument" again.
                DisposeIfNotNull(_eventPrint);
                // The six hub arguments arrive in this order and are passed unchanged to
                // PrintFile, including the file bytes and the page range string.
                _eventPrint = hubConnection.On<string, string, string, byte[],string, string>("PrintDocument",
                    async (jobName, printer, paper, fileBytes, orientation,pageRange) =>
                    {
                        await _printingService.PrintFile(jobName, printer, paper, fileBytes,orientation,pageRange);
                    });

                DisposeIfNotNull(_eventGetPrinters);
                // Notification, card and printer requests forward the requester's SignalR id,
                // services id and user name in the order the hub sends them.
                _eventGetPrinters = hubConnection.On<string, string, string>("GetPrinterList", async (requestSignalrId, servicesId, userName) =>
                {
                    await _printingService.GetPrinterList(requestSignalrId, servicesId, userName);
                });

                DisposeIfNotNull(_eventGetNotficationsCount);
                _eventGetNotficationsCount = hubConnection.On<string, string, string>("GetNotificationsCount", async (signalRId, servicesId, userName) =>
                {
                    await _notificationService.GetNotificationsCount(signalRId, servicesId, userName);
                });

                DisposeIfNotNull(_eventGetNotficationsList);
                // Paging values from the hub are passed through as they are, with no range check
                // here.
                _eventGetNotficationsList = hubConnection.On<string, string, string, int, int>("GetNotificationsList", async (signalRId, servicesId, userName, pageIndex, pageSize) =>
                {
                    await _notificationService.GetNotificationsList(signalRId, servicesId, userName, pageIndex, pageSize);
                });

                DisposeIfNotNull(_eventAckNotification);
                _eventAckNotification = hubConnection.On<string, string, string, int>("AckNotification", async (signalrId, servicesId, userName, notificationId) =>
                {
                    await _notificationService.AcknowledgeNotification(signalrId, servicesId, userName, notificationId);
                });

                DisposeIfNotNull(_eventResNotification);
                _eventResNotification = hubConnection.On<string, string, string, int>("ResNotification", async (signalrId, servicesId, userName, notificationId) =>
                {
                    await _notificationService.ResolvedNotification(signalrId, servicesId, userName, notificationId);
                });

                DisposeIfNotNull(_eventAcknowledgeAll);
                _eventAcknowledgeAll = hubConnection.On<string, string, string>("AcknowledgeAll", async (signalrId, servicesId, userName) =>
                {
                    await _notificationService.AcknowledgeAll(signalrId, servicesId, userName);
                });

                DisposeIfNotNull(_eventResolveAll);
                _eventResolveAll = hubConnection.On<string, string, string>("ResolveAll", async (signalrId, servicesId, userName) =>
                {
                    await _notificationService.ResolveAll(signalrId, servicesId, userName);
                });

                DisposeIfNotNull(_eventAddNotification);
                _eventAddNotification = hubConnection.On<string, string>("AddNotification", async (servicesId, userNotes) =>
                {
                    await _notificationService.AddNotification(servicesId, userNotes);
                });

                DisposeIfNotNull(_eventGetCards);
                _eventGetCards = hubConnection.On<string, string, string, int, int>("GetCardList", async (singalrId, servicesId, userName, pageIndex, pageSize) =>
                {
                    await _instrumentConfigService.GetCards(singalrId, servicesId, userName, pageIndex, pageSize);
                });

                DisposeIfNotNull(_eventGetCardsCount);
                _eventGetCardsCount = hubConnection.On<string, string, string>("GetCardCount", async (signalrId, servicesId, userName) =>
                {
                    await _instrumentConfigService.GetCardsCount(signalrId, servicesId, userName);
                });

                DisposeIfNotNull(_eventCheckCredential);
                _eventCheckCredential = hubConnection.On<string, string, string, InstrumentCardViewModel>("CheckCredential", async (signalrId, servicesId, userName, icView) =>
                {
                    await _instrumentConfigService.CheckCredential(signalrId, servicesId, userName, icView);
                });

                DisposeIfNotNull(_eventCancelParse);
                // Bound directly to the service method rather than wrapped in a lambda like the
                // handlers around it.
                _eventCancelParse = hubConnection.On<string, string, string>("CancelParse", _instrumentConfigService.CancelParse);

                DisposeIfNotNull(_eventGetDirectories);
                _eventGetDirectories = hubConnection.On<string, string, string, InstrumentCardViewModel>("GetDirectories", async (signalrId, servicesId, userName, icView) =>
                {
                    await _instrumentConfigService.GetDirectories(signalrId, servicesId, userName, icView);
                });

                DisposeIfNotNull(_eventSaveCard);
                _eventSaveCard = hubConnection.On<string, string, string, InstrumentCardViewModel>("SaveCard", async (signalrId, servicesId, userName, icView) =>
                {
                    await _instrumentConfigService.SaveCard(signalrId, servicesId, userName, icView);
                });

                DisposeIfNotNull(_eventDeleteCard);
                _eventDeleteCard = hubConnection.On<string, string, string, InstrumentCardViewModel>("DeleteCard", async (signalrId, servicesId, userName, icView) =>
                {
                    await _instrumentConfigService.DeleteCard(signalrId, servicesId, userName, icView);
                });

                DisposeIfNotNull(_eventGetFileList);
                // Takes the info-card model plus page index and page size, six arguments in total.
                _eventGetFileList = hubConnection.On<string, string, string, InstrumentInfoCardViewModel, int, int>("GetFilesInDirectory", async (signalrId, servicesId, userName, icView, pageIndex, pageSize) =>
                {
                    await _instrumentConfigService.GetFilesInDirectory(signalrId, servicesId, userName, icView, pageIndex, pageSize);
                });

                DisposeIfNotNull(_eventCollectFiles);
                _eventCollectFiles = hubConnection.On<string, string, string, InstrumentInfoCardViewModel>("CollectFiles", async (signalrId, servicesId, userName, icView) =>
                {
                    await _instrumentConfigService.CollectFiles(signalrId, servicesId, userName, icView);
                });

                DisposeIfNotNull(_eventStopServer);
                _eventStopServer = hubConnection.On<string, string, string, int>("StopServer", async (signalrId, servicesId, userName, instrumentId) =>
                {
                    await _instrumentConfigService.StopServer(signalrId, servicesId, userName, instrumentId);
                });

                DisposeIfNotNull(_eventStartServer);
                _eventStartServer = hubConnection.On<string, string, string, int>("StartServer", async (signalrId, servicesId, userName, instrumentId) =>
                {
                    await _instrumentConfigService.StartServer(signalrId, servicesId, userName, instrumentId);
                });

                DisposeIfNotNull(_eventUpdateInstrumentName);
                _eventUpdateInstrumentName = hubConnection.On<string, string, string>("UpdateInstrumentName", async (signalrId, servicesId, userName) =>
                {
                    await _instrumentConfigService.UpdateInstrumentName(signalrId, servicesId, userName);
                });

                DisposeIfNotNull(_eventGetAllCards);
                // From here on, handlers are expression lambdas that return the service call's
                // result. HubConnection.On has both Action and Func-returning-Task overloads, so
                // the service method's return type decides which one is used.
                _eventGetAllCards = hubConnection.On<string>("GetAllCardList", queryId => _instrumentConfigService.GetAllCards(queryId));
                DisposeIfNotNull(_eventSetSiteDatasources);
                _eventSetSiteDatasources = hubConnection.On<string, string, SiteModel>("SetSiteDatasources", (queryId, userName, model) => _instrumentConfigService.SetSiteDatasources(queryId, userName, model));

                // Modbus and live-view requests go to the Modbus master service.
                DisposeIfNotNull(_eventUpdateModbusOpcua);
                _eventUpdateModbusOpcua = hubConnection.On<string, string>("UpdateModbusOpcua", (queryId, reviewerUrl) => _modbusMasterService.UpdateModbusOpcua(queryId, reviewerUrl));
                DisposeIfNotNull(_eventGetModbusServices);
                _eventGetModbusServices = hubConnection.On<string, string>("GetModbusServices", (queryId, reviewerUrl) => _modbusMasterService.GetServices(queryId, reviewerUrl));
                DisposeIfNotNull(_eventGetLiveViewTree);
                // Takes only the query id, with no user name, as does "GetAllCardList".
                _eventGetLiveViewTree = hubConnection.On<string>("GetLiveViewTree", queryId => _modbusMasterService.GetLiveTree(queryId));
                DisposeIfNotNull(_eventSaveModbusService);
                _eventSaveModbusService = hubConnection.On<string, string, ModbusServiceModel>("SaveModbusService", (queryId, userName, service) => _modbusMasterService.SaveService(queryId, userName, service));
                DisposeIfNotNull(_eventTestModbusService);
                _eventTestModbusService = hubConnection.On<string, string, int>("TestModbusService", (queryId, userName, serviceId) => _modbusMasterService.TestOpcUa(queryId, userName, serviceId));
                DisposeIfNotNull(_eventDelModbusService);
                _eventDelModbusService = hubConnection.On<string, string, int>("DelModbusService", (queryId, userName, serviceId) => _modbusMasterService.DeleteService(queryId, userName, serviceId));
                DisposeIfNotNull(_eventUpdateModbusService);
                _eventUpdateModbusService = hubConnection.On<string, string, ModbusServiceModel>("UpdateModbusService", (queryId, userName, service) => _modbusMasterService.UpdateService(queryId, userName, service));
                DisposeIfNotNull(_eventTestModbusDataSource);
                _eventTestModbusDataSource = hubConnection.On<string, string, ModbusDataSourceModel>("TestModbusDataSource", (queryId, userName, dataSource) => _modbusMasterService.TestModbusDataSources(queryId, userName, dataSource));
                DisposeIfNotNull(_eventTestModbusValue);
                _eventTestModbusValue = hubConnection.On<string, string, ModbusDataSourceModel>("TestModbusValue", (queryId, userName, dataSource) => _modbusMasterService.TestModbusValue(queryId, userName, dataSource));
                DisposeIfNotNull(_eventTestEvritorModbusValue);
                _eventTestEvritorModbusValue = hubConnection.On<string, string, ModbusInstrumentInfo>("TestEvritorModbusValue", (queryId, userName, dataSource) => _modbusMasterService.TestEvritorModbusValue(queryId, userName, dataSource));
                DisposeIfNotNull(_eventTestEvritorModbusValues);
                _eventTestEvritorModbusValues = hubConnection.On<string, string, ModbusInstrumentInfo>("TestEvritorModbusValues", (queryId, userName, dataSource) => _modbusMasterService.TestEvritorModbusValues(queryId, userName, dataSource));
                DisposeIfNotNull(_eventSaveModbusDataSource);
                _eventSaveModbusDataSource = hubConnection.On<string, string, ModbusDataSourceModel>("SaveModbusDataSource", (queryId, userName, dataSource) => _modbusMasterService.AddDataSource(queryId, userName, dataSource));
                DisposeIfNotNull(_eventDelModbusDataSource);
                _eventDelModbusDataSource = hubConnection.On<string, string, ModbusDataSourceModel>("DelModbusDataSource", (queryId, userName, dataSource) => _modbusMasterService.DelDataSource(queryId, userName, dataSource));
                DisposeIfNotNull(_eventStartModbusDataSource);
                _eventStartModbusDataSource = hubConnection.On<string, string, ModbusDataSourceModel>("StartModbusDataSource", (queryId, userName, dataSource) => _modbusMasterService.StartDataSource(queryId, userName, dataSource));
                DisposeIfNotNull(_eventStopModbusDataSource);
                _eventStopModbusDataSource = hubConnection.On<string, string, ModbusDataSourceModel>("StopModbusDataSource", (queryId, userName, dataSource) => _modbusMasterService.StopDataSource(queryId, userName, dataSource));
                DisposeIfNotNull(_eventAckAlarm);
                // Takes four arguments: query id, user name, the instrument info and the alarm to
                // acknowledge.
                _eventAckAlarm = hubConnection.On<string, string, ModbusInstrumentInfo, ReviewerModbusAlarmResponse>("AckAlarm", (queryId, userName, dataSource, alarm) => _modbusMasterService.AckAlarm(queryId, userName, dataSource, alarm));
                DisposeIfNotNull(_eventStartBatch);
                // Passes the group number and the array of texts to the Modbus service;
                // "StopBatch" uses the same shape.
                _eventStartBatch = hubConnection.On<string, string, ModbusInstrumentInfo, int, string[]>("StartBatch", (queryId, userName, dataSource, groupNo, texts) => _modbusMasterService.StartBatch(queryId, userName, dataSource, groupNo, texts));
                DisposeIfNotNull(_eventStopBatch);
                _eventStopBatch = hubConnection.On<string, string, ModbusInstrumentInfo, int, string[]>("StopBatch", (queryId, userName, dataSource, groupNo, texts) => _modbusMasterService.StopBatch(queryId, userName, dataSource, groupNo, texts));
                DisposeIfNotNull(_eventGetModbusDevices);
                _eventGetModbusDevices = hubConnection.On<string, string>("GetModbusDevices", (queryId, userName) => _modbusMasterService.GetModbusDevices(queryId, userName));
                DisposeIfNotNull(_eventGetModbusDll);
                _eventGetModbusDll = hubConnection.On<string, string>("GetModbusDll", (queryId, userName) => _modbusMasterService.GetModbusDll(queryId, userName));
                DisposeIfNotNull(_eventValidModbusDll);
                _eventValidModbusDll = hubConnection.On<string, string, string>("ValidModbusDll", (queryId, userName, name) => _modbusMasterService.ValidModbusDll(queryId, userName, name));
                DisposeIfNotNull(_eventDeleteModbusDll);
                _eventDeleteModbusDll = hubConnection.On<string, string, string>("DeleteModbusDll", (queryId, userName, name) => _modbusMasterService.DeleteModbusDll(queryId, userName, name));
                DisposeIfNotNull(_eventSetSiteModbusDatasources);
                _eventSetSiteModbusDatasources = hubConnection.On<string, string, SiteModel>("SetSiteModbusDatasources", (queryId, userName, model) => _modbusMasterService.SetSiteModbusDatasources(queryId, userName, model));
                DisposeIfNotNull(_eventDelSite);
                _eventDelSite = hubConnection.On<string, string, string>("DelSite", (queryId, userName, siteId) => _modbusMasterService.DelSite(queryId, userName, siteId));

                // reconnect if the connection is lost
                hubConnection.Closed += ConnectionClosed;
                // If StartAsync throws, the services keep whatever connection they were given
                // before, and Connected stays false.
                try
                {
                    await hubConnection.StartAsync();
                    // One wrapper is shared by all seven services. It is handed over before
                    // "Identify", so the services hold the new connection even when "Identify"
                    // then fails.
                    var connection = new ClientToApiSignalR(hubConnection);
                    _printingService.SetConnection(connection);
                    _notificationService.SetConnection(connection);
                    _errorStoreService.SetConnection(connection);
                    _instrumentConfigService.SetConnection(connection);
                    _ftpPullGroups.SetConnection(connection);
                    _auditLogService.SetConnection(connection);
                    _modbusMasterService.SetConnection(connection);
                    _logger.Information("Hub connected. Attempting client connection...");
                    try
                    {
                        // The server id fetched at the start identifies this service to the hub;
                        // Connected becomes true only if this call returns.
                        await hubConnection.InvokeAsync("Identify", servicesId);
                        Connected = true;
                        _logger.Information("Client connection completed");
                    }
                    catch (Exception ex)
                    {
                        // The hub is started but Connected stays false, so the next retry disposes
                        // and rebuilds it.
                        _logger.Information("Failed to call Indentity method in Hub '" + _apiUrl + "'. Exception: {0}.", ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    // Covers a failed hub start; GetServerId and disposal errors are caught by the
                    // outer handler.
                    _logger.Information("Failed to connect to hub '" + _apiUrl + "'. Exception: {0}.", ex.Message);
                }
            }
            catch (Exception ex)
            {
                // A failure in GetServerId or DisposeAsync is logged here, so the reset of
                // ConnectionPending below still runs.
                _logger.Information("Exception thrown when attempting to connect. Exception: {0}. ", ex.Message);
            }
            // Reached after every attempt, so later timer attempts are not blocked.
            ConnectionPending = false;
        }

        /// <summary>
        /// Called when the connection timer elapses
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void ConnectionTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stopped first so the timer does not fire again while the attempt below is awaited.
            connectionTimer.Stop();
            // Reloads the options on each tick, so the next attempt uses the current protocol,
            // domain and port.
            _pushOptionsLocal.UpdateConfig();
            _apiUrl = string.Format("{0}://{1}:{2}/", _pushOptionsLocal.Protocol, _pushOptionsLocal.Domain, _pushOptionsLocal.Port);
            // Returning here leaves the timer stopped, which ends the retry loop until Connect or
            // ConnectionClosed starts it again.
            if (Connected || _stopTimer)
            {
                return;
            }
            // if connection is not pending restart it
            if (!ConnectionPending)
            {
                // Skipped while another attempt is running; the code below then treats the tick as
                // a failure and waits another interval.
                await ConnectToServer();
            }
            if (Connected)
            {
                connectionTimer.Stop();
                return;
            }
            _logger.Information("Connection failed - waiting another " + reconnectTimeout.ToString() + " seconds");
            // Schedules the next try in 10 seconds. For example, a hub that is unreachable for 35
            // seconds is retried at roughly 10, 20, 30 and 40 seconds.
            connectionTimer.Start();
        }

        /// <summary>
        /// Called when connection to server is closed - waits for timer to try reconnection.
        /// </summary>
        /// <param name="e"></param>
        /// <returns>task</returns>
        Task ConnectionClosed(Exception e)
        {
            // A running timer means a retry is already scheduled, so a second close event adds
            // nothing.
            if (connectionTimer != null && connectionTimer.Enabled)
            {
                return Task.CompletedTask;
            }
            // After Disconnect, a close is expected and no reconnect is scheduled.
            if (_stopTimer)
            {
                _logger.Information("Connection closed and service closed");
                return Task.CompletedTask;
            }

            _logger.Information("Connection closed by server. Attempting reconnect in " + reconnectTimeout.ToString() + " seconds...");
            // Cleared so that a later Connect call starts a fresh attempt instead of returning
            // early.
            Connected = false;
            if (connectionTimer != null)
            {
                // Reuses the timer left by an earlier failed Connect.
                connectionTimer.Start();
            }
            else
            {
                // Created here when the first Connect succeeded and so never built a timer.
                connectionTimer = new Timer(reconnectTimeout * 1000.0);
                connectionTimer.Elapsed += new ElapsedEventHandler(ConnectionTimerElapsed);
                connectionTimer.Start();
            }
            return Task.CompletedTask;
        }
        #endregion

        /// <summary>
        /// Disconnect
        /// </summary>
        /// <returns>task</returns>
        public async Task Disconnect()
        {
            // Set before the connection check so that a scheduled timer tick also stops when the
            // client was never connected.
            _stopTimer = true;
            if (!Connected)
            {
                return;
            }
            // Disposing stops the hub; any Closed callback then sees _stopTimer and does not
            // schedule a reconnect.
            await hubConnection.DisposeAsync();
            Connected = false;
        }

        /// <summary>
        /// Registration fields are null before the first attempt, so their first disposal is a
        /// no-op.
        /// </summary>
        private static void DisposeIfNotNull(IDisposable ob)
        {
            ob?.Dispose();
        }

        private void AliveTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Compares the inbox size with the value from the previous tick, 15 minutes earlier.
            // For example, 5000 then 5000 releases the semaphore, 5000 then 6000 does not, and 0
            // never does.
            var inboxSize = _fileStorageService.InboxItemSize();
            if (inboxSize != 0 && inboxSize == inboxFilesSize)
            {
                _logger.Error("Inbox size unchanged : releasing semaphore serviceEFLock");
                // Releases the shared semaphore AppConstants.serviceEFLock once per matching tick.
                AppConstants.serviceEFLock.Release();
            }
            // Stored on every tick, so the next tick compares against this value.
            inboxFilesSize = inboxSize;
        }

        /// <summary>
        /// Only records that disposal happened; the timers and the hub connection are left as they
        /// are.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        /// <summary>
        /// Calls Dispose(true) and then GC.SuppressFinalize, following the standard dispose
        /// pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
