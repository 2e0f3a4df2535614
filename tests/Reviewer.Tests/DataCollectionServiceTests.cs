using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using Evritor.Reviewer.Common.ClientToApiService;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Reviewer.Modbus.Templates;
using ReviewerServices.Client;
using ReviewerServices.Client.CollectData;
using ReviewerServices.Client.InstrumentConfig;
using ReviewerServices.Client.ModbusMaster;
using ReviewerServices.Client.Notifications;
using ReviewerServices.Client.Printing;
using ReviewerServices.Client.Push;
using ReviewerServices.Data;
using ReviewerServices.Data.Models.ViewModels;
using ReviewerServices.FtpServices;
using ReviewerServices.PushServices;
using Xunit;

namespace Reviewer.Tests;

/// <summary>
/// The data-collection service (019). Its constructor stops at the OPC UA licence check (no
/// License.lic), and ConfigureServices is private and only called from there, so the tests begin
/// behind that check: they run the program's own ConfigureServices on an instance whose
/// constructor has not run, with appsettings.json (read beside the program) pointing DataPath at
/// a temporary folder.
/// </summary>
public class DataCollectionServiceTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("reviewer-service-").FullName;
    private readonly string _settingsFile = Path.Combine(Path.GetDirectoryName(typeof(WindowService).Assembly.Location), "appsettings.json");
    private readonly string _originalSettings;
    private readonly Func<JsonSerializerSettings> _originalJsonDefaults = JsonConvert.DefaultSettings;
    private IServiceProvider _services;

    public DataCollectionServiceTests()
    {
        _originalSettings = File.Exists(_settingsFile) ? File.ReadAllText(_settingsFile) : null;
    }

    private IServiceProvider ConfigureServices()
    {
        File.WriteAllText(_settingsFile, JsonConvert.SerializeObject(new
        {
            AppConfiguration = new { DataPath = _folder, Version = "1.0.0" },
            SQLite = new { SubFolder = "Evritor/Reviewer", Filename = "ReviewerServices.db" }
        }));
        var service = (WindowService)RuntimeHelpers.GetUninitializedObject(typeof(WindowService));
        typeof(WindowService).GetMethod("ConfigureServices", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(service, new object[] { false, null });
        _services = (IServiceProvider)typeof(WindowService).GetProperty("ServiceProvider", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(service);
        return _services;
    }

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
        Assert.IsType<FtpServerService>(services.GetRequiredService<Func<string, IFtpServerService>>()("FTP"));

        var context = services.GetRequiredService<ServicesDbContext>();
        Assert.True(File.Exists(Path.Combine(_folder, "Evritor", "Reviewer", "ReviewerServices.db")));
        Assert.NotEmpty(context.Database.GetMigrations());
        Assert.Equal(context.Database.GetMigrations(), context.Database.GetAppliedMigrations());
    }

    [Fact]
    public async Task TestModbusValueReadsTheScaledRegisterFromTheInstrumentAndRepliesToTheHub()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var registers = new ushort[10];
        registers[5] = 1234;
        registers[6] = (ushort)short.MaxValue;
        _ = ServeHoldingRegisters(listener, registers);
        try
        {
            var modbus = ActivatorUtilities.CreateInstance<ModbusMasterService>(ConfigureServices());
            var hub = new RecordingConnection();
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

            await modbus.TestModbusValue("q1", "me", dataSource);
            // 32767 is the instrument's "no value", so the reading stays "Error".
            dataSource.DataSourceValues[0].Address = 6;
            await modbus.TestModbusValue("q2", "me", dataSource);

            Assert.Equal(new[] { "TestModbusValue(q1, 123.4)", "TestModbusValue(q2, Error)" }, hub.Calls);
        }
        finally
        {
            listener.Stop();
        }
    }

    /// <summary>A Modbus TCP slave answering function code 3 from <paramref name="registers"/>.</summary>
    private static async Task ServeHoldingRegisters(TcpListener listener, ushort[] registers)
    {
        while (true)
        {
            using var client = await listener.AcceptTcpClientAsync();
            var stream = client.GetStream();
            var request = new byte[12];
            while (true)
            {
                try { await stream.ReadExactlyAsync(request); }
                catch (EndOfStreamException) { break; }
                int start = request[8] << 8 | request[9], count = request[10] << 8 | request[11];
                var answer = new byte[9 + 2 * count];
                Array.Copy(request, answer, 4);
                answer[5] = (byte)(3 + 2 * count);
                answer[6] = request[6];
                answer[7] = 3;
                answer[8] = (byte)(2 * count);
                for (int i = 0; i < count; i++)
                {
                    answer[9 + 2 * i] = (byte)(registers[start + i] >> 8);
                    answer[10 + 2 * i] = (byte)registers[start + i];
                }
                await stream.WriteAsync(answer);
            }
        }
    }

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
            return Task.FromResult(default(TResult));
        }
    }

    public void Dispose()
    {
        (_services as IDisposable)?.Dispose();
        Serilog.Log.CloseAndFlush();
        JsonConvert.DefaultSettings = _originalJsonDefaults;
        if (_originalSettings != null)
        {
            File.WriteAllText(_settingsFile, _originalSettings);
        }
        SqliteConnection.ClearAllPools();
        Directory.Delete(_folder, true);
    }
}
