using System.Net;
using System.Net.Sockets;
using System.Text;
using Evritor.Reviewer.Api.Hosting;
using Evritor.Reviewer.Services;
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Reviewer.Tests;

public class WebServiceTests
{
    // The Elasticsearch stand-in that .ci/run starts; REVIEWER_ES_URL points elsewhere for a local run.
    private static readonly string EsUrl = Environment.GetEnvironmentVariable("REVIEWER_ES_URL") ?? "http://127.0.0.1:9200";

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public async Task WebHostAnswersPingAndRefusesAnUnknownUser()
    {
        var root = Directory.CreateTempSubdirectory("reviewer-web-").FullName;
        var port = FreePort();
        var data = root.Replace("\\", "/");

        // The settings ApiConfiguration reads, from the content root; the web server's bindings from
        // the ServerConfig file beside the program (SSLConfig), here the test's own folder.
        File.WriteAllText(Path.Combine(root, "appsettings.json"), $$"""
            {
              "Data": { "ESLocation": "{{EsUrl}}", "DataPath": "{{data}}", "OrganisationId": "1", "MaxElasticResults": "10000", "NumberOfReplicas": "0", "NumberOfShards": "1" },
              "Import": { "ArchivePath": "{{data}}/Archive", "RejectPath": "{{data}}/Rejects" },
              "ConnectionSettings": { "EnterpriseHttpPort": "{{port}}" },
              "GroupSample": { "MaxPoints": "2000" },
              "UserInterface": { "Version": "1.0", "Debug": "false", "RootFolder": "/", "ApiRootPath": "api" },
              "SSL": { "CertificatesPath": "Certificates" },
              "OpcUaServer": { "ProgramDataFolder": "{{data}}/OpcUa", "BaseAddresses": "opc.tcp://127.0.0.1:{{FreePort()}}" }
            }
            """);
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, SSLConfig.ConfigFileName + ".json"), $$"""
            { "UseHttp": true, "HttpBindings": [ { "Protocol": "Http", "IpBinding": "127.0.0.1", "Port": {{port}}, "IsReviewerServiceDefault": true } ], "UseHttps": false, "HttpsBindings": [] }
            """);

        IWebHost host = ReviewerWebHostBuilder.BuildWebHost(root, null);
        await host.StartAsync();
        try
        {
            using var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/") };

            Assert.Equal("true", await http.GetStringAsync("api/ping"));

            // A name that no user holds is refused as bad credentials (no token, no session).
            var response = await http.PostAsync("api/login",
                new StringContent("""{ "login": "nobody.here", "password": "not-a-password", "uuid": "web-test" }""", Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("InvalidCredentials", (string)JObject.Parse(await response.Content.ReadAsStringAsync())["error"]);
            Assert.Empty(ReviewerWebHostBuilder.Sessions);
        }
        finally
        {
            await host.StopAsync();
            host.Dispose();
        }
    }
}
