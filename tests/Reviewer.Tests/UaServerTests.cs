using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using NormeTra.UaServer;
using Xunit;

namespace Reviewer.Tests;

/// <summary>
/// The SDK server (027) on opc.tcp://127.0.0.1, started the way 006's OpcUaService starts it, with a
/// real OPC UA client (node-opcua, tests/opcua-peer/client.js) reading and browsing it.
/// </summary>
public class UaServerTests
{
    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static (int ExitCode, string Output, string Error) RunClient(string endpointUrl)
    {
        string peer = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "opcua-peer"));

        using var client = Process.Start(new ProcessStartInfo("node", $"client.js {endpointUrl}")
        {
            WorkingDirectory = peer,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        });

        Task<string> output = client.StandardOutput.ReadToEndAsync();
        Task<string> error = client.StandardError.ReadToEndAsync();

        if (!client.WaitForExit(60000))
        {
            client.Kill(true);
        }

        client.WaitForExit();
        return (client.ExitCode, output.Result, error.Result);
    }

    [Fact]
    public void ServerManager_serves_read_and_browse_to_a_real_client_on_opc_tcp()
    {
        // The application's own licence call (006 OpcUaService.StartAsync) finds no License.lic:
        // none is made, so the server below runs in the SDK's evaluation time.
        Assert.Throws<ApplicationLicenseException>(() =>
            ApplicationLicenseManager.AddProcessLicenses(PlatformUtils.GetAssembly(typeof(UaServerTests)), "License.lic"));

        int port = FreePort();
        string dataFolder = Path.Combine(Path.GetTempPath(), "reviewer-uaserver-test-" + Guid.NewGuid().ToString("N"));

        // The configuration as 006's OpcUaSetServerSettings builds it, on one opc.tcp endpoint
        // without security.
        var configuration = new ConfigurationInMemory
        {
            ApplicationName = "ReviewerUaServerTest",
            ApplicationUri = "urn:127.0.0.1:ReviewerUaServerTest",
            ApplicationType = NormeTra.UaSchema.ApplicationType.Server_0,
            ProductName = "Reviewer OPC UA Server Test",
            SessionSettings = new SessionSettings { MaxHistoryDataValuesPerRead = 1000 },
        };
        configuration.SetSecurity(PlatformUtils.CombinePath(dataFolder, "pki"), "ReviewerUaServerTest");
        configuration.BaseAddresses = new ListOfBaseAddresses { $"opc.tcp://127.0.0.1:{port}" };
        configuration.SecurityProfiles = new ListOfSecurityProfiles
        {
            new SecurityProfile { ProfileUri = "http://opcfoundation.org/UA/SecurityPolicy#None", Enabled = true },
        };
        configuration.ServerSettings = new NormeTra.UaSchema.ServerSettings { ProductName = "Reviewer OPC UA Server Test" };

        var application = new ApplicationInstanceBase();
        application.SetApplicationSettings(configuration);
        application.AutoCreateCertificate = true;

        var server = new ServerManager();

        try
        {
            application.Start(server, null, server);
            Assert.True(server.IsRunning);

            DateTime before = DateTime.UtcNow.AddSeconds(-1);
            var (exitCode, output, error) = RunClient($"opc.tcp://127.0.0.1:{port}");
            Assert.True(exitCode == 0, "client failed: " + error + output);

            using JsonDocument result = JsonDocument.Parse(output.Trim().Split('\n').Last());
            JsonElement currentTime = result.RootElement.GetProperty("currentTime");
            Assert.Equal("Good", currentTime.GetProperty("statusCode").GetString());
            DateTime time = DateTime.Parse(currentTime.GetProperty("value").GetString(), null, System.Globalization.DateTimeStyles.AdjustToUniversal);
            Assert.InRange(time, before, DateTime.UtcNow.AddSeconds(1));

            // a node the address space does not hold is refused, not answered with a value.
            Assert.Equal("BadNodeIdUnknown", result.RootElement.GetProperty("unknownNode").GetProperty("statusCode").GetString());

            JsonElement browse = result.RootElement.GetProperty("browse");
            Assert.Equal("Good", browse.GetProperty("statusCode").GetString());
            List<string> names = browse.GetProperty("references").EnumerateArray().Select(r => r.GetProperty("browseName").GetString()).ToList();
            Assert.Contains("Server", names);
            Assert.DoesNotContain("Aliases", names);
        }
        finally
        {
            server.Stop();
            server.Dispose();

            if (Directory.Exists(dataFolder))
            {
                Directory.Delete(dataFolder, true);
            }
        }
    }
}
