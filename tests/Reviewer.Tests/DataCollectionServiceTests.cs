/*
 * Exercises the data-collection side without passing its licence check: each test runs the
 * program's private ConfigureServices on a WindowService whose constructor never ran, against an
 * appsettings.json rewritten to point DataPath at a fresh temporary folder, then resolves, builds
 * or starts services from the resulting container. Devices are played by an in-process Modbus TCP
 * slave over a shared register array, a pure-ftpd process, an OPC UA test server or the web
 * service. Hub replies are captured as text by a recording connection. Dispose undoes the shared
 * state the setup touches, in an order where stopping comes before disposing and file handles are
 * released before the folder is deleted.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using Evritor.Reviewer;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Common.ClientToApiService;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Reviewer.Modbus.Templates;
using ReviewerServices.Client;
using ReviewerServices.Client.CollectData;
using ReviewerServices.Client.InstrumentConfig;
using ReviewerServices.Client.ModbusMaster;
using ReviewerServices.Client.ModbusMaster.Evritor6000_Series;
using ReviewerServices.Client.ModbusMaster.Nanodac;
using ReviewerServices.Client.Notifications;
using ReviewerServices.Client.Printing;
using ReviewerServices.Client.Push;
using ReviewerServices.Data;
using ReviewerServices.Data.Models;
using ReviewerServices.Data.Models.ViewModels;
using ReviewerServices.FtpServices;
using ReviewerServices.PushServices;
using Xunit;

namespace Reviewer.Tests;

/// <summary>
/// The data-collection service (ReviewerServices). Its constructor stops at the OPC UA licence check (no
/// License.lic), and ConfigureServices is private and only called from there, so the tests begin
/// behind that check: they run the program's own ConfigureServices on an instance whose
/// constructor has not run, with appsettings.json (read beside the program) pointing DataPath at
/// a temporary folder (and, where the test runs the web service too, PushOptions at its port).
/// </summary>
[Collection("web service")]
public class DataCollectionServiceTests : IDisposable
{
    /// <summary>
    /// xUnit builds one instance per test, so each test's database, logs and pulled files land in
    /// their own folder, which Dispose deletes.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("reviewer-service-").FullName;
    /// <summary>
    /// The program reads appsettings.json from beside its own assembly, so this is the one file
    /// every test overwrites; the collection keeps the classes that share it from running at the
    /// same time.
    /// </summary>
    private readonly string _settingsFile = Path.Combine(Path.GetDirectoryName(typeof(WindowService).Assembly.Location), "appsettings.json");
    /// <summary>
    /// Null when no settings file existed before the test; Dispose then leaves the test's file in
    /// place and restores nothing.
    /// </summary>
    private readonly string _originalSettings;
    /// <summary>
    /// Captured before the program's setup runs, so Dispose can put the global Newtonsoft defaults
    /// back for later tests.
    /// </summary>
    private readonly Func<JsonSerializerSettings> _originalJsonDefaults = JsonConvert.DefaultSettings;
    /// <summary>
    /// Kept so Dispose can dispose the container; stays null in a test that never configures.
    /// </summary>
    private IServiceProvider _services;
    private WindowService _service;
    /// <summary>
    /// Set only once the hosted service's StartAsync has returned, so Dispose does not stop a
    /// service that never started.
    /// </summary>
    private bool _started;

    public DataCollectionServiceTests()
    {
        // Read before any test rewrites the file, since the constructor runs before each test
        // method.
        _originalSettings = File.Exists(_settingsFile) ? File.ReadAllText(_settingsFile) : null;
    }

    /// <summary>The service's settings name the web service's port (none: the default applies).</summary>
    private IServiceProvider ConfigureServices(int webPort = 0)
    {
        // Rewrites the settings before configuring: DataPath and the SQLite section put the
        // database at _folder/<SubFolder>/ReviewerServices.db, and a port of 0 lets the default
        // apply. Each call replaces what the previous test wrote.
        File.WriteAllText(_settingsFile, JsonConvert.SerializeObject(new
        {
            AppConfiguration = new { DataPath = _folder, Version = "1.0.0" },
            PushOptions = new { Protocol = "http", Port = webPort },
            SQLite = new { SubFolder = "Evritor/Reviewer", Filename = "ReviewerServices.db" }
        }));
        // GetUninitializedObject skips WindowService's constructor and with it the licence check;
        // field initialisers do not run either, so only what ConfigureServices sets up exists on
        // the instance.
        _service = (WindowService)RuntimeHelpers.GetUninitializedObject(typeof(WindowService));
        // ConfigureServices is private, so it is found and invoked by reflection with the two
        // arguments it takes; an exception inside it arrives wrapped in a
        // TargetInvocationException.
        typeof(WindowService).GetMethod("ConfigureServices", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(_service, new object[] { false, null });
        // The container is reachable only through the private ServiceProvider property that
        // ConfigureServices fills.
        _services = (IServiceProvider)typeof(WindowService).GetProperty("ServiceProvider", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(_service);
        return _services;
    }

    /// <summary>The service started (OnStart) against the web service.</summary>
    private async Task<IServiceProvider> StartAsync(WebService web)
    {
        // The push settings name the web service's port, so the started service talks to this
        // test's instance rather than a default port.
        var services = ConfigureServices(web.Port);
        // Runs the start-up the host would run, through the hosted-service interface;
        // ConfigureServices must have run first, since it builds what start uses.
        await ((IHostedService)_service).StartAsync(default);
        // Marked only after start succeeded, so a failed start is not stopped again in Dispose.
        _started = true;
        return services;
    }

    /// <summary>
    /// Resolving each interface throws when the container cannot build it, so a missing or broken
    /// registration fails here rather than at run time.
    /// </summary>
    [Fact]
    public void ConfigureServicesResolvesTheServicesOnAMigratedSettingsDatabase()
    {
        var services = ConfigureServices();

        foreach (var type in new[] { typeof(IConnectorService), typeof(IAuditLogService), typeof(ICollectDataScheduler),
            typeof(IFtpPullGroups), typeof(IPushFilesToReviewer), typeof(INotificationService), typeof(IInstrumentConfigService),
            typeof(IPrintingService), typeof(IModbusMasterService), typeof(IErrorStoreService), typeof(IPushService) })
        {
            Assert.NotNull(services.GetRequiredService(type));
        }
        // The FTP server service comes from a factory keyed by protocol name, so it is checked by
        // calling the factory with "FTP".
        Assert.IsType<FtpServerService>(services.GetRequiredService<Func<string, IFtpServerService>>()("FTP"));

        var context = services.GetRequiredService<ServicesDbContext>();
        Assert.True(File.Exists(Path.Combine(_folder, "Evritor", "Reviewer", "ReviewerServices.db")));
        // Guards the next check: with no migrations at all, the applied list would equal the empty
        // list trivially.
        Assert.NotEmpty(context.Database.GetMigrations());
        Assert.Equal(context.Database.GetMigrations(), context.Database.GetAppliedMigrations());
    }

    [Fact]
    public async Task TestModbusValueReadsTheScaledRegisterFromTheInstrumentAndRepliesToTheHub()
    {
        // Port 0 lets the system pick a free loopback port; the data source reads it back from
        // LocalEndpoint.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var registers = new ushort[10];
        registers[5] = 1234;
        // Register 6 holds 32767 for the "no value" case; registers 7 and 8 together form
        // 0xFFFFFFFE.
        registers[6] = (ushort)short.MaxValue;
        registers[7] = 0xFFFF;
        registers[8] = 0xFFFE;
        // The slave runs in the background for the whole test; stopping the listener in finally
        // makes its pending accept throw, ending the discarded task.
        _ = ServeHoldingRegisters(listener, registers);
        try
        {
            // Builds a fresh ModbusMasterService, taking its constructor arguments from the
            // configured container.
            var modbus = ActivatorUtilities.CreateInstance<ModbusMasterService>(ConfigureServices());
            var hub = new RecordingConnection();
            // Replies meant for the hub are recorded as text such as "TestModbusValue(q1, 123.4)".
            modbus.SetConnection(hub);
            var dataSource = new ModbusDataSourceModel
            {
                NetAddress = "127.0.0.1",
                NetPort = ((IPEndPoint)listener.LocalEndpoint).Port,
                ModbusSlaveAddr = 1,
                TestedValue = 0,
                DataSourceValues = new List<ModbusDataSourceValueModel>
                {
                    new ModbusDataSourceValueModel { Address = 5, DataSourceValueType = ModbusDataSourceValueType.Int16, DigitalPrecision = 1 }
                }
            };

            // Register 5 holds 1234; as an Int16 with DigitalPrecision 1 it is reported as 123.4.
            await modbus.TestModbusValue("q1", "me", dataSource);
            // 32767 is the instrument's "no value", so the reading stays "Error".
            dataSource.DataSourceValues[0].Address = 6;
            await modbus.TestModbusValue("q2", "me", dataSource);
            // A SignedInt32 spans registers 7 and 8, high word first: 0xFFFF then 0xFFFE gives
            // 0xFFFFFFFE, which is -2; the other word order would give -65537.
            dataSource.DataSourceValues[0] = new ModbusDataSourceValueModel { Address = 7, DataSourceValueType = ModbusDataSourceValueType.SignedInt32 };
            await modbus.TestModbusValue("q3", "me", dataSource);

            // All three replies arrive in call order on the one recording connection.
            Assert.Equal(new[] { "TestModbusValue(q1, 123.4)", "TestModbusValue(q2, Error)", "TestModbusValue(q3, -2)" }, hub.Calls);
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public async Task AScheduledPullFetchesTheFtpFilesRecordsAWrongPasswordAndSkipsAnEmptyHost()
    {
        // Debian's pure-ftpd (installed by .ci/run) on a free port, one virtual user "inst".
        string ftpFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "reviewer-ftp-" + Guid.NewGuid().ToString("N"))).FullName;
        // pure-pw's -d below makes home the user's root, so the instruments' FTP path /data/unit1
        // is this folder.
        Directory.CreateDirectory(Path.Combine(ftpFolder, "home", "data", "unit1"));
        // Both names carry 0a1b2c, the instrument id below written in hex; random content makes
        // the byte comparison at the end prove the transfer.
        var files = new Dictionary<string, byte[]> { ["Line1~0a1b2c0101000001.uhh"] = new byte[5000], ["Line1~0a1b2c0101000002.uhh"] = new byte[7000] };
        foreach (var file in files)
        {
            Random.Shared.NextBytes(file.Value);
            File.WriteAllBytes(Path.Combine(ftpFolder, "home", "data", "unit1", file.Key), file.Value);
        }
        // Creates the virtual user with uid and gid 65534 and, with -m, writes its puredb file;
        // pure-pw reads the password twice from standard input, hence the redirected input.
        using var passwd = Process.Start(new ProcessStartInfo("/usr/bin/pure-pw", $"useradd inst -u 65534 -g 65534 -d {ftpFolder}/home -f {ftpFolder}/passwd -m -F {ftpFolder}/ftp.pdb") { RedirectStandardInput = true });
        passwd.StandardInput.Write("secret\nsecret\n");
        passwd.StandardInput.Close();
        passwd.WaitForExit();
        // Binds port 0 to learn a free port, then releases it so pure-ftpd can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // -S binds pure-ftpd to the loopback port, and -l authenticates log-ins against the puredb
        // file built above.
        using var ftpServer = Process.Start("/usr/sbin/pure-ftpd", $"-S 127.0.0.1,{port} -l puredb:{ftpFolder}/ftp.pdb -E -H");
        try
        {
            var services = ConfigureServices();
            var context = services.GetRequiredService<ServicesDbContext>();
            // Each group has one server and one instrument whose directory holds the files; all
            // groups reach the same pure-ftpd and differ only in host or password.
            FtpServerGroup Group(string name, string host, string password) => new FtpServerGroup
            {
                Name = name,
                FtpPullInterval = TimeSpan.FromMinutes(10),
                // The wait outlasts pure-ftpd's delay before it refuses a log-in.
                FtpServers = new List<FtpServer> { new FtpServer { NetAddress = host, NetPort = port, FtpUser = "inst", Password = password, Timeout = 10000 } },
                Instruments = new List<Instrument> { new Instrument { Name = name, InstrumentId = 0x0a1b2c, Directory = "/data/unit1" } },
            };
            // Only these two are expected online; the empty-host group is stored too but left out
            // of the wait.
            var reachable = new[] { Group("good", "127.0.0.1", "secret"), Group("wrong password", "127.0.0.1", "wrong") };
            context.FtpServerGroup.AddRange(reachable.Append(Group("no host", "", "secret")));
            context.SaveChanges();
            // Each later check counts only pulls and records made after this moment.
            var started = DateTime.UtcNow;

            // The scheduler as OnStart starts it; its two timers' first ticks are run at once: the
            // server status round, which marks the servers online, then the collect round.
            var scheduler = (CollectDataScheduler)services.GetRequiredService<ICollectDataScheduler>();
            // Started as OnStart starts it, so the scheduler's state exists; the timers' own first
            // ticks are not waited for.
            scheduler.Start(CollectDataScheduler.TimerPeriod, CollectDataScheduler.TimerPeriod);
            // Invokes a private timer callback directly, passing the scheduler's private
            // ftpPullState field as its state argument.
            void Tick(string timer) => typeof(CollectDataScheduler).GetMethod(timer, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(scheduler, new[] { typeof(CollectDataScheduler).GetField("ftpPullState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scheduler) });
            Tick("OnServerStatusTimer");
            // Waits up to 10 seconds (100 × 100 ms) for the status round to mark both reachable
            // servers online before the collect round runs.
            for (int i = 0; i < 100 && !reachable.All(g => g.FtpServers[0].IsOnline); i++)
            {
                await Task.Delay(100);
            }
            Tick("OnTimer");
            // The collect threads share the context under the collector's lock.
            async Task<T> Read<T>(Func<T> query)
            {
                // Takes the same semaphore the collector uses, so the test's queries never run on
                // the shared DbContext alongside a collect thread; releasing in finally keeps a
                // failing query from blocking the collector.
                await AppConstants.serviceEFLock.WaitAsync();
                try { return query(); }
                finally { AppConstants.serviceEFLock.Release(); }
            }
            // Waits up to 60 seconds (600 × 100 ms) until the good group has a successful pull
            // since the start and the wrong password has left a log-in error notification.
            for (int i = 0; i < 600 && !await Read(() => context.FtpServerGroup.AsNoTracking().Any(g => g.Name == "good" && g.FtpLastSuccessPullTime >= started)
                && context.ErrorNotification.Any(e => e.Message.Contains("Login authentication failed"))); i++)
            {
                await Task.Delay(100);
            }
            // The timers are stopped before the results are read.
            scheduler.Stop();

            foreach (var file in files)
            {
                // Each file must be found exactly once anywhere under the SQLite SubFolder tree
                // and match its source byte for byte.
                string pulled = Assert.Single(Directory.GetFiles(Path.Combine(_folder, "Evritor", "Reviewer"), file.Key, SearchOption.AllDirectories));
                Assert.Equal(file.Value, File.ReadAllBytes(pulled));
            }
            // Names with sizes from the sources and from the UhhFile rows pulled since the start
            // are both sorted, so order does not matter: one row of 5000 bytes and one of 7000.
            Assert.Equal(files.Select(f => $"{f.Key} {f.Value.Length}").Order(),
                context.UhhFile.AsNoTracking().Where(f => f.LastFtpPull >= started).AsEnumerable().Select(f => $"{f.Name} {f.LastFtpPullSize}").Order());
            var groups = context.FtpServerGroup.AsNoTracking().ToDictionary(g => g.Name);
            Assert.True(groups["good"].FtpLastSuccessPullTime >= started);
            Assert.Contains(context.ErrorNotification.AsNoTracking().ToList(), e => e.Message.Contains("Login authentication failed"));
            // The empty-host group must never have been pulled, so its last pull time keeps the
            // default DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, groups["no host"].FtpLastPullTime);
        }
        finally
        {
            // Kill(true) ends pure-ftpd with any processes it started, before its folder is
            // deleted.
            ftpServer.Kill(true);
            Directory.Delete(ftpFolder, true);
        }
    }

    [Fact]
    public async Task AddDataSourceReturnsAndItsLiveThreadReadsTheDevice()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var registers = new ushort[10];
        registers[5] = 1234;
        _ = ServeHoldingRegisters(listener, registers);
        // The OPC UA server the live values are written to: a 027 server, as the web service's own
        // does not start without a licence.
        using var opcUaServer = new UaTestServer("ReviewerLiveView");
        try
        {
            var services = ConfigureServices();
            var context = services.GetRequiredService<ServicesDbContext>();
            var opcUaUrl = new Uri(opcUaServer.EndpointUrl);
            // The OPC UA target is stored as a ModbusService row at the test server's port, so the
            // new data source's ServiceId can refer to it.
            var opcUa = new ModbusService { Name = "live", NetAddress = "opc.tcp://127.0.0.1", NetPort = opcUaUrl.Port, DataSources = new List<ModbusDataSource>() };
            context.ModbusService.Add(opcUa);
            context.SaveChanges();
            // Live view is off (AppConstants.LiveViewEnabled), so the service is made from the container.
            var modbus = ActivatorUtilities.CreateInstance<ModbusMasterService>(services);
            var hub = new RecordingConnection();
            modbus.SetConnection(hub);

            // Not awaited yet: the task must finish within 30 seconds, while the live thread it
            // starts keeps reading in the background.
            var add = modbus.AddDataSource("q1", "me", new ModbusDataSourceModel
            {
                Name = "press",
                ServiceId = opcUa.Id,
                NetAddress = "127.0.0.1",
                NetPort = ((IPEndPoint)listener.LocalEndpoint).Port,
                ModbusSlaveAddr = 1,
                SampleRate = 1000,
                Enable = true,
                DataSourceValues = new List<ModbusDataSourceValueModel>
                {
                    new ModbusDataSourceValueModel { Address = 5, DataSourceValueType = ModbusDataSourceValueType.Int16, DigitalPrecision = 1 }
                }
            });
            Assert.Same(add, await Task.WhenAny(add, Task.Delay(TimeSpan.FromSeconds(30))));
            // The save reply is the first hub call; an OPC tree update follows somewhere in the
            // list.
            Assert.Equal("SaveModbusDataSource(q1, OK)", hub.Calls[0]);
            Assert.Contains(hub.Calls, c => c.StartsWith("UpdateOpcTree("));

            // The private _liveThreads list must hold exactly the one thread started for this data
            // source.
            var thread = Assert.Single((List<LiveThread>)typeof(ModbusMasterService).GetField("_liveThreads", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(modbus));
            // Waits up to 10 seconds for the thread's first reading.
            for (int i = 0; i < 100 && thread.LastResponse.Count == 0; i++)
            {
                await Task.Delay(100);
            }
            // 1234 at DigitalPrecision 1 reads as 123.4, the same scaling as the direct Modbus
            // test.
            Assert.Equal("123.4", thread.LastResponse.Values.Single().ToString());
            await thread.StopAsync();
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public async Task ASavedCardChangesItsOwnServer()
    {
        var services = ConfigureServices();
        var context = services.GetRequiredService<ServicesDbContext>();
        // A group without a server comes first, so the card's group id differs from its server's id.
        context.FtpServerGroup.Add(new FtpServerGroup { Name = "no server" });
        context.FtpServerGroup.Add(new FtpServerGroup
        {
            Name = "Line 3",
            FtpServers = new List<FtpServer> { new FtpServer { NetAddress = "10.0.0.3" } },
            Instruments = new List<Instrument> { new Instrument { Name = "Line 3", Directory = "/data" } },
        });
        context.SaveChanges();
        // Only the group with a server yields a card; Single fails if the serverless group
        // produced one too.
        var card = Assert.Single(await services.GetRequiredService<IInstrumentListService>().GetAllCards());
        var config = services.GetRequiredService<IInstrumentConfigService>();
        var hub = new RecordingConnection();
        config.SetConnection(hub);

        // Only the address changes; the assertions check that the single FtpServer row took it.
        card.NetAddress = "10.0.0.4";
        await config.SaveCard("q1", "me", "me", card);

        Assert.Equal("SaveCardFeedBack(q1, OK)", Assert.Single(hub.Calls));
        Assert.Equal("10.0.0.4", Assert.Single(context.FtpServer.AsNoTracking()).NetAddress);
    }

    [Fact]
    public void TheNanodacReportsBothAlarmsOfChannel5OnceFromItsOwnAlarmRegistersUnderTheirNumbers()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // A full 65536-register space, so every address the class reads is served.
        var registers = new ushort[65536];
        // Channel 5's alarm 1 is active and its alarm 2 unacknowledged.
        registers[7243] = 1;
        registers[7243 + 32 + 4] = 1;
        _ = ServeHoldingRegisters(listener, registers);
        try
        {
            var channel = new ModbusChannel { ChannelNo = 5, ChannelType = 11 };
            channel.Alarms.Add(new ModbusAlarm { AlarmNo = 1, AlarmType = 1 });
            channel.Alarms.Add(new ModbusAlarm { AlarmNo = 2, AlarmType = 1 });
            var group = new ModbusGroupInfo { GroupNo = 1 };
            group.ModbusChannels.Add(channel);
            var info = new ModbusInstrumentInfo { NetAddr = "127.0.0.1", NetPort = ((IPEndPoint)listener.LocalEndpoint).Port, ModbusSlaveAddr = 1 };
            info.ModbusGroupsInfo.Add(group);

            // Reads the instrument once and takes the alarms of the first group's first channel,
            // channel 5.
            var alarms = new EvritorNanodacSeries(info).GetInstrumentResponse().Groups[0].Channels[0].Alarms;

            // Each alarm once, in number order, with its own flags: alarm 1 active only, alarm 2
            // unacknowledged only; a duplicate or swapped entry fails the comparison.
            Assert.Equal(new[] { "1 True False", "2 False True" }, alarms.Select(a => $"{a.AlarmNo} {a.Active} {a.Unacknoledged}"));
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void TheNanodacReportsABatchStartOrStopThatTheDeviceDidNotTakeAsAFailure()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // The device has no registers from 20000 up: it takes the write to 12380 but drops the
        // connection at the batch text (30727), so neither the text nor the start flag is written.
        _ = ServeHoldingRegisters(listener, new ushort[20000]);
        var info = new ModbusInstrumentInfo { NetAddr = "127.0.0.1", NetPort = ((IPEndPoint)listener.LocalEndpoint).Port, ModbusSlaveAddr = 1 };
        info.ModbusGroupsInfo.Add(new ModbusGroupInfo { GroupNo = 1 });
        // Built while the slave listens; the same instance is used again after the listener stops.
        var nanodac = new EvritorNanodacSeries(info);
        try
        {
            // The start reports 2147483648 when the device drops the connection partway through
            // the write sequence.
            Assert.Equal(2147483648u, nanodac.StartBatch(1, new[] { "lot 7" }));
        }
        finally
        {
            listener.Stop();
        }

        // The device is now unreachable, so the stop flag is not written either.
        Assert.Equal(2147483648u, nanodac.StopBatch(1, new string[0]));
    }

    [Fact]
    public void AcknowledgingA6000AlarmWritesTheRegisterOfItsChannelTypeAndKeepsItsActiveBit()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var registers = new ushort[65536];
        // Channel 1 of type 2: alarm 1 active and unacknowledged.
        registers[63983 + 3] = 0x0003;
        _ = ServeHoldingRegisters(listener, registers);
        try
        {
            var series = new Evritor6000Series(new ModbusInstrumentInfo { NetAddr = "127.0.0.1", NetPort = ((IPEndPoint)listener.LocalEndpoint).Port, ModbusSlaveAddr = 1 });

            // Acknowledges alarm 1 of channel 1 of type 2; the call must report success.
            Assert.True(series.AckAlarm(new ReviewerModbusAlarmResponse { ChannelNo = 1, ChannelType = 2, AlarmNo = 1 }));
            // 0x0003 becomes 0x0007: one more bit, 0x0004, is set while both bits already set, the
            // active one among them, stay.
            Assert.Equal(0x0007, registers[63983 + 3]);
        }
        finally
        {
            listener.Stop();
        }
    }

    /// <summary>A Modbus TCP slave answering function codes 3 and 6 from and to <paramref name="registers"/>.</summary>
    private static async Task ServeHoldingRegisters(TcpListener listener, ushort[] registers)
    {
        // Serves one client at a time until it closes; an accept after the listener stops throws
        // and ends the task.
        while (true)
        {
            using var client = await listener.AcceptTcpClientAsync();
            var stream = client.GetStream();
            // Function 3 and function 6 requests are both 12 bytes: a 7-byte header (transaction
            // id, protocol id, length, unit id), the function code at byte 7, then two big-endian
            // 16-bit fields.
            var request = new byte[12];
            while (true)
            {
                // A client closing its end ends this connection's loop and goes back to accepting.
                try { await stream.ReadExactlyAsync(request); }
                catch (EndOfStreamException) { break; }
                // For function 6 the second field is the value to write, so count holds that value
                // there.
                int start = request[8] << 8 | request[9], count = request[10] << 8 | request[11];
                // Write single register: store the value and echo the request, which is the reply
                // Modbus expects for it.
                if (request[7] == 6)
                {
                    // An address past the array throws here or in the read loop; the exception
                    // leaves both loops, the using drops the connection and the serving task ends,
                    // which the batch test uses to play a device without those registers.
                    registers[start] = (ushort)count;
                    await stream.WriteAsync(request);
                    continue;
                }
                // Reply: 7-byte header, function code, byte count and 2 bytes per register; for
                // one register that is 11 bytes.
                var answer = new byte[9 + 2 * count];
                Array.Copy(request, answer, 4);
                // The header length counts unit id, function code, byte count and data, 3 + 2 ×
                // count, so 5 for one register; byte 4 stays 0, so only lengths that fit one byte
                // are expressed.
                answer[5] = (byte)(3 + 2 * count);
                // The unit id is echoed; every function other than 6 is answered as a read with
                // function code 3.
                answer[6] = request[6];
                answer[7] = 3;
                answer[8] = (byte)(2 * count);
                for (int i = 0; i < count; i++)
                {
                    // Registers go out big-endian: 1234 (0x04D2) is sent as 0x04 then 0xD2.
                    answer[9 + 2 * i] = (byte)(registers[start + i] >> 8);
                    answer[10 + 2 * i] = (byte)registers[start + i];
                }
                await stream.WriteAsync(answer);
            }
        }
    }

    /// <summary>
    /// Records each hub call as "Method(arg1, arg2)" instead of sending it, with arguments rendered
    /// through ToString, so tests compare replies as strings.
    /// </summary>
    private sealed class RecordingConnection : IClientToApiConnection
    {
        public List<string> Calls { get; } = new List<string>();

        public Task InvokeCoreAsync(string methodName, object[] args, CancellationToken cancellationToken = default)
        {
            Calls.Add($"{methodName}({string.Join(", ", args)})");
            return Task.CompletedTask;
        }

        public Task<TResult> InvokeCoreAsync<TResult>(string methodName, object[] args, CancellationToken cancellationToken = default)
        {
            Calls.Add($"{methodName}({string.Join(", ", args)})");
            // Calls that expect a result get default(TResult), which is null for reference types.
            return Task.FromResult(default(TResult));
        }
    }

    [Fact]
    public async Task TheWebServiceCommandsTheServiceOverPrintHubAndItsNotificationsReachTheBrowser()
    {
        // Starts the web service on its own port; await using shuts it down when the test ends.
        await using var web = await WebService.StartAsync();
        var services = await StartAsync(web);
        var connector = services.GetRequiredService<IConnectorService>();
        // Waits up to 20 seconds (100 × 200 ms) for the service's connector to connect.
        for (int i = 0; i < 100 && !connector.Connected; i++)
        {
            await Task.Delay(200);
        }
        Assert.True(connector.Connected);
        // A token that no service user holds is refused.
        web.Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("SharedSecret", "not-a-token");
        Assert.Equal(HttpStatusCode.Unauthorized, (await web.Http.GetAsync("api/service/users")).StatusCode);
        // After the new user logs in, the client's Authorization header carries that user's token,
        // which the hub connection below reuses.
        await web.LogInNewUserAsync();
        var token = web.Http.DefaultRequestHeaders.Authorization.Parameter;
        // The list must hold exactly one service user, whose uId addresses the following calls.
        var uId = (string)JArray.Parse(await web.Http.GetStringAsync("api/service/users")).Single()["uId"];

        Assert.Equal("0", await web.Http.GetStringAsync("api/service/cardCount?uId=" + uId));
        // Nothing listens at the free port, so the card check answers with a connection failure
        // message.
        var check = await web.PostAsync("api/service/cardCheck", new { uid = uId, protocol = "FTP", netAddress = "127.0.0.1", netPort = WebService.FreePort(), login = "u", password = "p" });
        Assert.StartsWith("Unable to connect to instrument at ftp address 127.0.0.1", (string)check["message"]);

        // A browser-like SignalR client on AlerterHub, authenticated with the same token.
        await using var browser = new HubConnectionBuilder()
            .WithUrl($"http://127.0.0.1:{web.Port}/AlerterHub", options => options.AccessTokenProvider = () => Task.FromResult(token))
            .Build();
        var pushed = new TaskCompletionSource<string>();
        // TrySetResult keeps a second notification from throwing; only the message argument is
        // kept.
        browser.On<bool, string, string, object>("notification", (acknowledged, message, serviceUId, error) => pushed.TrySetResult(message));
        await browser.StartAsync();
        // The notification must travel through the web service to the hub; the pushed text joins
        // instrument and message with " : ", while the stored list keeps the message alone.
        await services.GetRequiredService<INotificationService>().AddNotification("Line 4", "instrument offline");

        Assert.Equal("Line 4 : instrument offline", await pushed.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        var list = await web.PostAsync("api/service/notificationsList", new { uId, currentPage = 1, pageSize = 10 });
        Assert.Equal("instrument offline", (string)list["data"][0]["lastNotification"]["message"]);
    }

    [Fact]
    public async Task AFileInTheInBoxIsPushedToTheWebServiceAndImported()
    {
        await using var web = await WebService.StartAsync();
        var services = await StartAsync(web);
        string loggerPath = Path.Combine(_folder, "Logger");
        // The logger writes the file into its own folder first and is disposed before the copy, so
        // the inbox only ever sees a finished file.
        using (var logger = new Evritor.Reviewer.UhhLogger.UhhLogger(loggerPath))
        {
            Assert.True(logger.LogMessage("Pushed", "collected", 0, DateTime.UtcNow.AddMinutes(-2)));
        }
        string file = Assert.Single(Directory.GetFiles(loggerPath, "*.uhh"));
        var inBox = services.GetRequiredService<IFileStorageService>().InboxPath;
        // Dropping the file into the service's inbox is what starts the push.
        File.Copy(file, Path.Combine(inBox, Path.GetFileName(file)));

        // Waits up to 20 seconds (100 × 200 ms) for the inbox to empty.
        for (int i = 0; i < 100 && Directory.EnumerateFiles(inBox).Any(); i++)
        {
            await Task.Delay(200);
        }
        Assert.Empty(Directory.GetFiles(inBox));
        // The web service's Elasticsearch data must then hold exactly one group, the one named in
        // the logged message.
        Assert.Equal("Pushed", Assert.Single(await web.Host.Services.GetRequiredService<IElasticGroupData>().GetGroups()).GroupName);
    }

    public void Dispose()
    {
        // Stopped first, while the container it uses still exists.
        if (_started)
        {
            ((IHostedService)_service).StopAsync(default).Wait();
        }
        (_services as IDisposable)?.Dispose();
        // Closes and flushes the global Serilog logger, releasing open log files before the folder
        // is deleted.
        Serilog.Log.CloseAndFlush();
        JsonConvert.DefaultSettings = _originalJsonDefaults;
        if (_originalSettings != null)
        {
            File.WriteAllText(_settingsFile, _originalSettings);
        }
        // Pooled SQLite connections keep the database file open; clearing them lets the folder be
        // deleted.
        SqliteConnection.ClearAllPools();
        Directory.Delete(_folder, true);
    }
}
