/*
 * Hosts the reviewer client as a Windows service or as a hosted service. The constructor registers
 * the OPC UA license and the event source, then builds a dependency-injection container from
 * appsettings.json; this sets up Serilog, the SQLite folder, and either a SignalR hub connection
 * or a connection supplied by the caller. OnStart resolves four services and starts them in turn:
 * the connector, the audit log, the collect scheduler and the push thread. OnStop stops the audit
 * log, then stops the other three in parallel and waits for all of them. StartAsync and StopAsync
 * run these same two methods on the thread pool, and TestOnStartAndOnStop drives them from the
 * console.
 */
using ReviewerServices.Client.CollectData;
using ReviewerServices.Client.InstrumentConfig;
using CoreFtp;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Common.ClientToApiService;
using Evritor.Reviewer.Services;
using Evritor.Reviewer.Services.Interfaces;
using ReviewerServices.Client.ModbusMaster;
using ReviewerServices.Client.Notifications;
using ReviewerServices.Client.Printing;
using ReviewerServices.ClientApi;
using ReviewerServices.Data;
using ReviewerServices.Data.HttpHandler;
using ReviewerServices.Data.Models;
using ReviewerServices.FtpServices;
using ReviewerServices.Logging;
using ReviewerServices.PushServices;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Serilog;
using Serilog.Events;
using Serilog.Sinks.SystemConsole.Themes;
using NormeTra.UaClient;
using Microsoft.Extensions.Options;
using NormeTra.UaBase;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace ReviewerServices.Client
{
    public sealed class WindowService : ServiceBase, IHostedService
    {
        private EventLog _eventLog;
        private const string MyServiceName = "ReviewerServices.Client";

        public WindowService(bool fromEPM, IClientToApiConnection interThreadService = null)
        {
            // The OPC UA license is registered before anything else so that later use of the
            // NormeTra client in this process runs licensed.
            ApplicationLicenseManager.AddProcessLicenses(PlatformUtils.GetAssembly(typeof(ReviewerOPCUAApplication)), "License.lic");

            // Creating an event source needs administrative rights, so a first run without them
            // throws here, before any logging is set up. The event log is Windows-only: elsewhere
            // there is none and its entries are skipped.
            if (OperatingSystem.IsWindows() && !EventLog.SourceExists(MyServiceName))
            {
                EventLog.CreateEventSource(MyServiceName, "Application");
            }

            // Null off Windows, which is why each entry below is written with ?. and skipped
            // there.
            _eventLog = OperatingSystem.IsWindows() ? new EventLog("Application") { Source = MyServiceName } : null;

            ServiceName = MyServiceName;
            AutoLog = true;
            CanStop = true;
            CanPauseAndContinue = false;
            CanHandlePowerEvent = false;
            try
            {
                // A failure here is written to the event log with its stack trace and then
                // rethrown, so the service object is never built with a half-configured container.
                ConfigureServices(fromEPM, interThreadService);
            }
            catch (Exception ex)
            {
                _eventLog?.WriteEntry("Exception occurred in configuration. Message: " + ex.Message);
                _eventLog?.WriteEntry("Stack trace: " + ex.StackTrace);
                throw;
            }
        }

        private IServiceProvider ServiceProvider { get; set; }
        private IConfigurationRoot Configuration { get; set; }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void ConfigureServices(bool fromEPM, IClientToApiConnection interThreadService = null)
        {
            // Process-wide defaults for Json.NET calls that pass no settings of their own: output
            // is indented, and reference loops are skipped rather than throwing.
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };

            // The folder of the program's assembly; Uri.LocalPath below gives it as a local path.
            string serviceInstallDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Stops here rather than building configuration paths from a null folder.
            if (serviceInstallDir == null)
            {
                throw new Exception("Unable to determine the path to the service installation.");
            }

            string executablePath = new Uri(serviceInstallDir).LocalPath;

            // optional is false, so a missing appsettings.json throws; reloadOnChange is true, so
            // edits to the file update Configuration while the service runs.
            IConfigurationBuilder confBuilder = new ConfigurationBuilder()
                .AddJsonFile(Path.Combine(executablePath, "appsettings.json"), false, true);

            Configuration = confBuilder.Build();

            // Configure the logging (log folder is configured in appsettings.json)

            string dataFolderRoot = Configuration["AppConfiguration:DataPath"];
            // The log folder is fixed below DataPath; a DataPath of C:\Data gives
            // C:\Data\Evritor\Reviewer\Logs\ and the trailing separator is needed because the file
            // name is appended by string concatenation.
            string LogDir = Path.Combine(dataFolderRoot, "Evritor", "Reviewer", "Logs") + Path.DirectorySeparatorChar;

            // Two sinks at Verbose: the console, and a file that rolls daily with the date added
            // to its name and keeps the 31 newest files. Size rolling is not enabled, so writes
            // past the 1 GB cap are dropped until the next day's file.
            Log.Logger = new LoggerConfiguration()
                .WriteTo.Console(LogEventLevel.Verbose, 
                outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}", 
                theme: AnsiConsoleTheme.Code)
                .WriteTo.File(
                    LogDir + "ReviewerLog.txt",
                    LogEventLevel.Verbose,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    fileSizeLimitBytes: 1073741824, // 1 GB
                    retainedFileCountLimit: 31,
                    rollingInterval: RollingInterval.Day
                )
                .CreateLogger();

            Log.Logger.Information("Configuring Service");

            string sqlliteFolderPath = Configuration["SQLite:SubFolder"];
            string sqlliteFilename = Configuration["SQLite:Filename"];

            // The database sits under DataPath like the logs: with DataPath C:\Data, SubFolder Db
            // and Filename reviewer.db, the file is C:\Data\Db\reviewer.db.
            var folderPath = Path.Combine(dataFolderRoot, sqlliteFolderPath);
            var fileName = Path.Combine(folderPath, sqlliteFilename);

            // SQLite can create the database file but not a missing folder, so the folder is made
            // here first.
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            var services = new ServiceCollection();

            // dispose true lets the logging provider close and flush the Serilog logger when the
            // container is disposed.
            services.AddLogging(builder => builder.AddSerilog(dispose: true));

            services.AddOptions();

            // Outside EPM the client talks to the API through a SignalR hub. From EPM the caller's
            // connection object is registered as it is, including null when none was passed.
            if (!fromEPM)
            {
                var options = new PushOptions();
                Configuration.GetSection(nameof(PushOptions)).Bind(options);
                // UpdateConfig runs on the bound values before the URL below is built from them.
                options.UpdateConfig();

                string _apiUrl = $"{options.Protocol}://{options.Domain}:{options.Port}/";
                var connection = new HubConnectionBuilder()
                    .WithUrl(_apiUrl + "PrintHub", (HttpConnectionOptions options) =>
                    {
                        // Long polling is the only transport allowed. The handler factory ignores
                        // the default handler it is given and uses a ReviewerHttpHandler built for
                        // the API base URL instead.
                        options.Transports = HttpTransportType.LongPolling;
                        options.HttpMessageHandlerFactory = (h) => new ReviewerHttpHandler(new Uri(_apiUrl), errorExpected: true, noAuth: false);
                    })
                    .Build();
                // The client treats the connection as lost if the server sends nothing for two
                // minutes, instead of SignalR's 30-second default.
                connection.ServerTimeout = TimeSpan.FromMinutes(2);
                var hubConnection = new ClientToApiSignalR(connection);
                // The factory returns the one instance built above, so every resolve shares a
                // single hub connection.
                services.AddSingleton<IClientToApiConnection>((ctx) => hubConnection);
            }
            else
            {
                services.AddSingleton<IClientToApiConnection>((ctx) => interThreadService);
            }

            services.AddTransient<IInstrumentListService, InstrumentListService>();
            services.AddTransient<IInstrumentService, InstrumentService>();
            // Resolving PushOptions directly builds it through its constructor. The values bound
            // from the PushOptions section reach consumers through IOptions<PushOptions>.
            services.AddTransient<PushOptions>();
            services.AddSingleton<IConnectorService, ReviewerServiceClient>();
            services.AddSingleton<IPrintingService, PrintingService>();
            services.Configure<AppConfiguration>(Configuration.GetSection(nameof(AppConfiguration)));
            // The web service's port and protocol where the registry holds none.
            services.Configure<PushOptions>(Configuration.GetSection(nameof(PushOptions)));
            services.AddSingleton<IAuditLogService, AuditLogService>();

            services.AddTransient<ICommonServerService, CommonServerService>();
            services.AddScoped<INetworkUtilities, NetworkUtilities>();
            services.AddScoped<FtpServerService>();
            services.AddScoped<SFtpServerService>();
            // Picks the FTP or SFTP implementation by an exact, case-sensitive key. Any other
            // string, such as ftp, throws KeyNotFoundException.
            services.AddScoped<Func<string, IFtpServerService>>(serviceProvider => key =>
            {
                switch (key)
                {
                    case "FTP":
                        return serviceProvider.GetService<FtpServerService>();
                    case "SFTP":
                        return serviceProvider.GetService<SFtpServerService>();
                    default:
                        throw new KeyNotFoundException();
                }
            });

            // One context for the whole process, built the first time it is resolved.
            services.AddSingleton<ServicesDbContext>(serviceProvider =>
            {
                // ReadWriteCreate makes SQLite create the database file if it is missing.
                var builder = new SqliteConnectionStringBuilder
                {
                    Mode = SqliteOpenMode.ReadWriteCreate,
                    DataSource = fileName
                };

                using (var connection = new SqliteConnection(builder.ToString()))
                {
                    connection.Open();
                    var serverVersion = connection.ServerVersion;

                    // EF Core looks for migrations in the ReviewerServices.Data assembly rather
                    // than in the assembly that holds the context.
                    var options = new DbContextOptionsBuilder<ServicesDbContext>()
                        .UseSqlite(connection, b => b.MigrationsAssembly("ReviewerServices.Data")).Options;

                    return new ServicesDbContext(options);
                }
            });

            services.AddMemoryCache();
            services.AddTransient<IFtpServerGroupService, FtpServerGroupService>();
            services.AddTransient<IUhhFileService, UhhFileService>();
            services.AddScoped<IFtpClient, FtpClient>();
            services.AddScoped<IReviewerSftpClient, ReviewerSftpClient>();
            services.AddTransient<IFileStorageService, FileStorageService>();
            services.AddSingleton<ICollectDataScheduler, CollectDataScheduler>();
            services.AddSingleton<IFtpPullGroups, FtpPullGroups>();
            services.AddSingleton<IInstrumentIdCache, InstrumentIdCache>();
            services.AddTransient<IUhhFilename, UhhFilename>();
            services.AddSingleton<IErrorStoreService, ErrorStoreService>();

            services.AddTransient<ITranslations, Translations>();
            services.AddSingleton<IPushService, PushService>();
            services.AddTransient<IHttpUploadService, HttpUploadService>();
            services.AddSingleton<Push.IPushFilesToReviewer, Push.PushFilesToReviewer>();
            services.AddTransient<Notifications.INotificationService, Notifications.NotificationService>();
            services.AddSingleton<InstrumentConfig.IInstrumentConfigService, InstrumentConfig.InstrumentConfigService>();
            
            // The choice is made once, when the container is built; ModbusMasterDisabled fills the
            // interface when live view is off.
            if(AppConstants.LiveViewEnabled)
                services.AddSingleton<IModbusMasterService, ModbusMasterService>();
            else
                services.AddSingleton<IModbusMasterService, ModbusMasterDisabled>();

            // Every later resolve goes through this root provider. Scoped registrations resolved
            // from it outside a scope live as long as the provider does.
            ServiceProvider = services.BuildServiceProvider();
        }

        /// <summary>
        /// Starts the four services one after another on the calling thread and logs each step to
        /// the event log where there is one. A Start that throws keeps the services after it from
        /// starting.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            _eventLog?.WriteEntry("Starting Printing Service");
            ServiceProvider.GetService<IConnectorService>().Connect();

            _eventLog?.WriteEntry("Starting Audit log Service");
            ServiceProvider.GetService<IAuditLogService>().Start();

            _eventLog?.WriteEntry("Starting Collect service");
            ServiceProvider.GetRequiredService<ICollectDataScheduler>().Start(CollectDataScheduler.TimerPeriod, CollectDataScheduler.TimerPeriod);

            _eventLog?.WriteEntry("Starting PushFilesToReview service");
            ServiceProvider.GetRequiredService<Push.IPushFilesToReviewer>().Start();

            base.OnStart(args);
        }

        /// <summary>
        /// Console harness that runs OnStart, then reads keys until q or Q. The n key adds one test
        /// error and x adds 30,000, each under serviceEFLock. After quitting it waits for Enter and
        /// then runs OnStop.
        /// </summary>
        public async Task TestOnStartAndOnStop(string[] args)
        {
            OnStart(args);

            Log.Logger.Information("Service Started in Interactive mode. Hit <Q> to quit.");
            while (true)
            {
                var k = Console.ReadKey();
                if (k.KeyChar == 'q' || k.KeyChar == 'Q')
                {
                    break;
                }
                if(k.KeyChar == 'n' || k.KeyChar == 'N')
                {
                    var errorService = ServiceProvider.GetRequiredService<IErrorStoreService>();

                    // Holding the shared lock keeps this database write from overlapping others
                    // that take it; the finally releases the lock even if the write throws.
                    await AppConstants.serviceEFLock.WaitAsync();
                    try
                    {
                        errorService.AddErrorToDb(new ErrorNotification
                        {
                            InstrumentName = "Manual Check",
                            Message = "This is a test error",
                            AttemptCollectedTime = DateTime.UtcNow
                        }, null);
                    }
                    finally
                    {
                        AppConstants.serviceEFLock.Release();
                    }
                }
                if (k.KeyChar == 'x' || k.KeyChar == 'X')
                {
                    Log.Logger.Information("Starting feed.");
                    var errorService = ServiceProvider.GetRequiredService<IErrorStoreService>();
                    await AppConstants.serviceEFLock.WaitAsync();
                    try
                    {
                        // The lock is held for the whole feed, so other holders wait until all
                        // 30,000 rows are added.
                        AddErrors(errorService);
                    }
                    finally
                    {
                        AppConstants.serviceEFLock.Release();
                    }
                    Log.Logger.Information("Feed done.");
                }
            }

            Console.ReadLine();
            OnStop();
        }

        /// <summary>
        /// Adds 30,000 numbered test errors, Manual feed 0 to Manual feed 29999, through the error
        /// store.
        /// </summary>
        private void AddErrors(IErrorStoreService errorStoreService)
        {
            for (int i = 0; i < 30000; i++)
            {
                errorStoreService.AddErrorToDb(new ErrorNotification
                {
                    InstrumentName = "Manual feed " + i.ToString(),
                    Message = "This is a test error" + i.ToString(),
                    AttemptCollectedTime = DateTime.UtcNow
                }, null);

                // Logs progress at i = 0, 100, …, 29900, which is 300 lines.
                if(i % 100 == 0)
                {
                    Log.Logger.Information("Feed : " + i.ToString());
                }
            }
        }

        /// <summary>
        /// The audit log stops first, on the calling thread; the connector, collector and push
        /// thread are then stopped in parallel. If any of the three tasks throws, WaitAll throws an
        /// AggregateException and base.OnStop is not reached.
        /// </summary>
        protected override void OnStop()
        {
            ServiceProvider.GetService<IAuditLogService>().Stop();
            // Task.Run unwraps the task of the async lambda, so WaitAll waits for Disconnect to
            // finish.
            Task t0 = Task.Run(async () =>
            {
                _eventLog?.WriteEntry("Stopping Printing Service");
                var connector = ServiceProvider.GetService<IConnectorService>();
                if (connector != null)
                {
                    await connector.Disconnect();
                }
            });

            Task t1 = Task.Factory.StartNew(() =>
            {
                _eventLog?.WriteEntry("Stopping Collect service");
                var collectDataScheduler = ServiceProvider.GetRequiredService<ICollectDataScheduler>();
                if (collectDataScheduler != null)
                {
                    collectDataScheduler.Stop();
                }
            });

            Task t2 = Task.Factory.StartNew(() =>
            {
                _eventLog?.WriteEntry("Stoping PushFilesToReview service");
                var pushFilesToReviewer = ServiceProvider.GetRequiredService<Push.IPushFilesToReviewer>();
                if (pushFilesToReviewer != null)
                {
                    // PushFilesToReviewer.Stop only raises the abort flag and stops the push
                    // service; it does not wait for the push thread to end.
                    pushFilesToReviewer.Stop();
                }
            });

            Task.WaitAll(t0, t1, t2);
            base.OnStop();
        }

        public Task StartAsync(System.Threading.CancellationToken cancellationToken)
        {
            // The cancellation token is not passed on; the returned task completes when OnStart
            // returns.
            return Task.Run(() => OnStart(null));
        }

        public Task StopAsync(System.Threading.CancellationToken cancellationToken)
        {
            // Completes once OnStop's WaitAll has returned, with all three stop tasks finished.
            return Task.Run(() => OnStop());
        }
    }
}
