using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using Evritor.Reviewer.OpcUa;
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.OpcUa.Models;
using Evritor.Reviewer.Services.OpcUaModel.Nodes;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;

namespace Reviewer.Tests;

/// <summary>
/// The web service's OPC UA server (Evritor.Reviewer.OpcUa's OpcUaService) starts behind the application's licence call.
/// </summary>
[Collection("web service")]
public class OpcUaServiceTests
{
    /// <summary>
    /// The server may log from its own threads while the test reads, so Events is guarded by its
    /// own lock on both sides.
    /// </summary>
    private sealed class CollectingSink : ILogEventSink
    {
        public readonly List<LogEvent> Events = new();

        public void Emit(LogEvent logEvent)
        {
            lock (Events)
            {
                Events.Add(logEvent);
            }
        }
    }

    /// <summary>
    /// The configuration the web service would read from its data store: the server enabled on one
    /// port, without security.
    /// </summary>
    private sealed class ConfigService : IOpcUaServerConfigService
    {
        public OpcUaConfig Config;
        public bool AskedToStart;

        public OpcUaConfig GetConfig() => Config;
        /// <summary>
        /// Records the call and answers true. AskedToStart staying false therefore shows the
        /// licence call stopped StartAsync before this check.
        /// </summary>
        public bool ServerCanStart() => AskedToStart = true;
        public void BuildOpcTree(NormeTra.UaServer.BaseNodeManager nodeManager, IOpcUaServerManager serverManager, bool buildCttTree) { }
        /// <summary>
        /// Refuses every login, so no session can open against this configuration.
        /// </summary>
        public bool Login(string userName, string password, string sessionId, out string user, bool x509 = false) { user = null; return false; }
        public bool UserExists(string userName) => false;
        public List<string> GetUserScopes(string userName, string sessionId) => new();
        public List<string> GetAllScopes() => new();
        public void SessionClose(string userName) { }
        public void UpdateOpcTree(string type) { }
        public void UpdateLiveTree(string tree) { }
        public void OnRootNodeManagerStarted() { }
    }

    /// <summary>
    /// Binding to port 0 lets the OS choose a free port. The listener is stopped at once, so
    /// nothing holds the port afterwards.
    /// </summary>
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public async Task StartAsync_without_a_licence_logs_that_the_server_did_not_start_and_returns()
    {
        int port = FreePort();
        var configService = new ConfigService
        {
            Config = new OpcUaConfig { Enable = true, Port = port, SecurityPolicy_None = true },
        };
        var services = new ServiceCollection();
        services.AddScoped<IOpcUaServerConfigService>(_ => configService);
        using ServiceProvider provider = services.BuildServiceProvider();

        // A fresh ProgramDataFolder per run, so nothing from an earlier run is found there.
        var settings = new OpcUaServerSettings
        {
            ApplicationName = "ReviewerOpcUaServiceTest",
            ApplicationUri = "urn:127.0.0.1:ReviewerOpcUaServiceTest",
            ProductName = "Reviewer OPC UA Service Test",
            ProgramDataFolder = Path.Combine(Path.GetTempPath(), "reviewer-opcuaservice-test-" + Guid.NewGuid().ToString("N")),
            BaseAddresses = "opc.tcp://127.0.0.1:",
            ServerCertificateCN = "ReviewerOpcUaServiceTest",
            MaxHistoryDataValuesPerRead = 1000,
        };

        var sink = new CollectingSink();
        // Log.Logger is global. It is swapped here and restored in the finally block so other
        // tests keep their logger.
        ILogger previous = Log.Logger;
        // Verbose lets every event reach the sink. The asserts then check for exactly one Error.
        Log.Logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.Sink(sink).CreateLogger();
        // Made after the swap, so anything it logs, from its construction on, reaches the sink.
        var service = new OpcUaService(provider, settings);
        try
        {
            // No License.lic is embedded in the application, so the licence call refuses and the
            // host goes on: StartAsync must neither throw nor start the server.
            await service.StartAsync(CancellationToken.None);
            // Stopping a service whose server never started must not throw either.
            await service.StopAsync(CancellationToken.None);
        }
        finally
        {
            Log.Logger = previous;
            service.Dispose();
        }

        LogEvent error;
        // Locked for the same reason as Emit: a late event could still be added.
        lock (sink.Events)
        {
            error = Assert.Single(sink.Events, e => e.Level == LogEventLevel.Error);
        }
        Assert.StartsWith("OPC UA Server did not start:", error.RenderMessage());
        Assert.Contains("application license was not found", error.RenderMessage());

        // The config service's own start check was never reached.
        Assert.False(configService.AskedToStart);
        Assert.Null(service.GetApplicationInstanceBase());
        Assert.Empty(service.GetSessions());

        // Refused connection: nothing listens on the configured port.
        using var client = new TcpClient();
        Assert.ThrowsAny<SocketException>(() => client.Connect(IPAddress.Loopback, port));
    }

    /// <summary>
    /// The web service's own config service but for ServerCanStart, the licence check that
    /// refuses here: it answers as a licensed install would.
    /// </summary>
    public class LicensedStart : DispatchProxy
    {
        /// <summary>
        /// Must be set before the first forwarded call. Invoking an instance method on a null
        /// target throws.
        /// </summary>
        public object Target;

        /// <summary>
        /// Every call but ServerCanStart goes to the wrapped service unchanged.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) =>
            method.Name == nameof(IOpcUaServerConfigService.ServerCanStart) ? true : method.Invoke(Target, args);
    }

    [Fact]
    public async Task Behind_the_licence_a_user_opens_a_session_browses_the_imported_group_and_reads_a_channel()
    {
        await using var web = await WebService.StartAsAdminAsync();
        // The imported group is what the client later browses in the tree.
        using (var form = new MultipartFormDataContent { { new ByteArrayContent(EvritorDataTests.BuildUhh(false)), "file", "line4.uhh" } })
        {
            Assert.Equal(HttpStatusCode.OK, (await web.Http.PostAsync("api/imports/single", form)).StatusCode);
        }
        int port = FreePort();
        // Stored before the server manager is made, so Start reads this port.
        await web.PostAsync("api/OpcUaConfig/SetOpcUaConfig", new { config = new { enable = true, port, securityPolicy_None = true } });
        var user = "opcua" + Guid.NewGuid().ToString("N")[..8];
        await web.AddUserAsync(user, "Passw0rd!Reviewer", "Admin");

        // The licence call refused at the host's start (License.lic is absent); behind it
        // StartAsync makes the server manager on the web service's services and calls Start.
        var service = web.Host.Services.GetRequiredService<OpcUaService>();
        // A renamed field makes GetField return null, and the following GetValue or SetValue
        // throws.
        FieldInfo Field(string name) => typeof(OpcUaService).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
        var configService = DispatchProxy.Create<IOpcUaServerConfigService, LicensedStart>();
        ((LicensedStart)(object)configService).Target = Field("_opcServerConfigService").GetValue(service);
        Field("_opcServerConfigService").SetValue(service, configService);
        // The refused start made no server manager, so one is built on the web service's own
        // services.
        Field("_server").SetValue(service, Activator.CreateInstance(typeof(OpcUaService).Assembly.GetType("Evritor.Reviewer.OpcUa.OpcUaServerManager"), web.Host.Services));
        try
        {
            // Start is the part behind the licence call. Calling it directly skips the refusal.
            service.Start();

            // The client prints its result as JSON on the last line of its output.
            var (exitCode, output, error) = UaServerTests.RunClient($"opc.tcp://127.0.0.1:{port} {user} Passw0rd!Reviewer");
            Assert.True(exitCode == 0, "client failed: " + error + output);
            using JsonDocument result = JsonDocument.Parse(output.Trim().Split('\n').Last());
            // Reading an unknown node must give a status, not a client failure.
            Assert.Equal("BadNodeIdUnknown", result.RootElement.GetProperty("unknownNode").GetProperty("statusCode").GetString());
            // ToDictionary throws if two nodes share a path, so every path must be unique.
            var tree = result.RootElement.GetProperty("tree").EnumerateArray().ToDictionary(n => n.GetProperty("path").GetString());
            const string group = "/Evritor Data Reviewer/Data Access/Oven (3952126)/Groups/Line 4 (Oven)";
            Assert.Equal("Line 4", tree[group + "/GroupName"].GetProperty("value").GetString());
            Assert.Equal("21.5", tree[group + "/Channels/Temp/Values"].GetProperty("value").GetString());

            // The channel's sample history from the group's start holds its one sample.
            var channel = OpcUaServerConfigBase.GetNodes().OfType<ChannelNode>().First();
            // StartOfArchive.Value throws if the channel has no archive start.
            Assert.Single(channel.GetHistoricalValue("Samples", channel.HistoryConfiguration.StartOfArchive.Value, DateTime.UtcNow, 0, false, NormeTra.UaBase.TimestampsToReturn.Source));
        }
        finally
        {
            // The application instance is static; the next server of the tests starts without it.
            typeof(OpcUaService).GetField("_application", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }

    /// <summary>
    /// The settings are stored through the routes, but with no licence no server starts on them.
    /// </summary>
    [Fact]
    public async Task The_configuration_routes_read_back_the_stored_settings_and_list_the_user_certificates()
    {
        await using var web = await WebService.StartAsAdminAsync();
        int port = FreePort();

        // messageSecurityMode 1 with only Basic256Sha256 set. The read-back must show
        // SecurityPolicy_None off.
        await web.PostAsync("api/OpcUaConfig/SetOpcUaConfig", new { config = new { enable = true, port, securityPolicy_Basic256Sha256 = true, messageSecurityMode = 1 } });
        var config = JObject.Parse(await web.Http.GetStringAsync("api/OpcUaConfig/GetOpcUaConfig"));
        Assert.Equal(port, (int)config["port"]);
        Assert.True((bool)config["enable"] && (bool)config["securityPolicy_Basic256Sha256"] && !(bool)config["securityPolicy_None"]);
        Assert.Equal(1, (int)config["messageSecurityMode"]);
        // Without a licence the stored settings start no server.
        using (var client = new TcpClient())
        {
            Assert.ThrowsAny<SocketException>(() => client.Connect(IPAddress.Loopback, port));
        }

        // A fresh install has no user certificates yet.
        Assert.Equal("[]", await web.Http.GetStringAsync("api/OpcUaConfig/GetOpcUaUserCertificates"));
    }
}
