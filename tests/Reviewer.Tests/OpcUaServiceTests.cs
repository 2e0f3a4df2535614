using System.Net;
using System.Net.Sockets;
using Evritor.Reviewer.OpcUa;
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.OpcUa.Models;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;

namespace Reviewer.Tests;

/// <summary>
/// The web service's OPC UA server (006 OpcUaService) starts behind the application's licence call.
/// </summary>
[Collection("web service")]
public class OpcUaServiceTests
{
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
        public bool ServerCanStart() => AskedToStart = true;
        public void BuildOpcTree(NormeTra.UaServer.BaseNodeManager nodeManager, IOpcUaServerManager serverManager, bool buildCttTree) { }
        public bool Login(string userName, string password, string sessionId, out string user, bool x509 = false) { user = null; return false; }
        public bool UserExists(string userName) => false;
        public List<string> GetUserScopes(string userName, string sessionId) => new();
        public List<string> GetAllScopes() => new();
        public void SessionClose(string userName) { }
        public void UpdateOpcTree(string type) { }
        public void UpdateLiveTree(string tree) { }
        public void OnRootNodeManagerStarted() { }
    }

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
        ILogger previous = Log.Logger;
        Log.Logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.Sink(sink).CreateLogger();
        var service = new OpcUaService(provider, settings);
        try
        {
            // No License.lic is embedded in the application, so the licence call refuses and the
            // host goes on: StartAsync must neither throw nor start the server.
            await service.StartAsync(CancellationToken.None);
            await service.StopAsync(CancellationToken.None);
        }
        finally
        {
            Log.Logger = previous;
            service.Dispose();
        }

        LogEvent error;
        lock (sink.Events)
        {
            error = Assert.Single(sink.Events, e => e.Level == LogEventLevel.Error);
        }
        Assert.StartsWith("OPC UA Server did not start:", error.RenderMessage());
        Assert.Contains("application license was not found", error.RenderMessage());

        Assert.False(configService.AskedToStart);
        Assert.Null(service.GetApplicationInstanceBase());
        Assert.Empty(service.GetSessions());

        using var client = new TcpClient();
        Assert.ThrowsAny<SocketException>(() => client.Connect(IPAddress.Loopback, port));
    }

    private static async Task<WebService> StartAsAdminAsync()
    {
        var web = await WebService.StartAsync();
        var admin = "admin" + Guid.NewGuid().ToString("N")[..8];
        await web.AddUserAsync(admin, "Passw0rd!Reviewer", "Admin");
        await web.LogInAsync(admin, "Passw0rd!Reviewer");
        return web;
    }

    [Fact]
    public async Task The_configuration_routes_read_back_the_stored_settings_and_list_the_user_certificates()
    {
        await using var web = await StartAsAdminAsync();
        int port = FreePort();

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
