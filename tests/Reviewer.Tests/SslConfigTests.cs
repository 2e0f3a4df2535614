using System.Net;
using System.Reflection;
using Evritor.Reviewer.Api.Hosting;
using Evritor.Reviewer.Data.Events;
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Reviewer.Tests;

/// <summary>
/// Tests of the "web service" collection run one at a time, never in parallel with each other.
/// </summary>
[Collection("web service")]
public class SslConfigTests
{
    [Fact]
    public async Task CertificatesAreGeneratedAndRenewedAndTheRootDownloadsAsPem()
    {
        // The files of an earlier run beside the test assembly are not taken for this run's.
        var folder = Path.Combine(AppContext.BaseDirectory, "Certificates");
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
        await using var web = await WebService.StartAsAdminAsync();
        var request = new { certificateName = "reviewer.test", rootPassword = "root pw", certRootValidity = 2, certValidity = 1 };

        var thumbprint = (string)await web.PostAsync("api/ssl/generate", request);
        Assert.Contains(JArray.Parse(await web.Http.GetStringAsync("api/ssl/list")), x => (string)x["thumbprint"] == thumbprint);
        // Renewing with the same request gives "Ok".
        Assert.Equal("Ok", (string)await web.PostAsync("api/ssl/renew", request));

        // ReviewerRootCA names the root the generation above created.
        var pem = await web.Http.GetStringAsync("api/ssl/downloadCert?certname=ReviewerRootCA");
        Assert.StartsWith("-----BEGIN CERTIFICATE-----", pem);
    }

    [Fact]
    public async Task RestartWithServerConfigComesBackOnTheNewPort()
    {
        // Each host built before subscribed its restart handler; one restart, as in the program.
        typeof(WebHostEvent).GetField(nameof(WebHostEvent.Event), BindingFlags.Static | BindingFlags.NonPublic)!.SetValue(null, null);
        await using var web = await WebService.StartAsAdminAsync();
        var config = JObject.Parse(await web.Http.GetStringAsync("api/ssl/serverConfig"));
        var port = WebService.FreePort();
        config["httpBindings"]![0]!["port"] = port;
        await web.PostAsync("api/ssl/serverConfig", config);

        await web.PostAsync("api/ssl/restartWithServerConfig", new { });

        using var restarted = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/"), Timeout = TimeSpan.FromSeconds(5) };
        string ping = null;
        for (var i = 0; i < 60 && ping == null; i++)
        {
            await Task.Delay(1000);
            // A refused or timed-out request turns into null so the loop tries again, up to 60 × 1
            // s.
            ping = await restarted.GetStringAsync("api/ping").ContinueWith(t => t.IsCompletedSuccessfully ? t.Result : null);
        }
        Assert.Equal("true", ping);

        // Confirmed as the settings page does, so the two-minute check keeps the new configuration.
        Assert.Equal(HttpStatusCode.OK, (await restarted.DeleteAsync("api/ssl/serverConfigOld")).StatusCode);
        // The restarted host is kept in the builder's static _host field; it is stopped and
        // disposed here so it does not outlive the test.
        var host = (IWebHost)typeof(ReviewerWebHostBuilder).GetField("_host", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null);
        await host!.StopAsync();
        host.Dispose();
    }
}
