using System.Reflection;
using Evritor.Reviewer.Api.Hosting;
using Evritor.Reviewer.Data.Interfaces;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Nest;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Reviewer.Tests;

/// <summary>
/// What the web service's start puts in place on an empty store, through the program's own Startup.
/// </summary>
[Collection("web service")]
public class WebServiceStartTests
{
    [Fact]
    public async Task StartPutsTheBuiltInsInPlace()
    {
        await using var web = await WebService.StartAsync(new TestLicense(NextGen.LicenseManager.Api.Services.Brick.ReviewerMode.Foundation));

        // The auto-login account with its default password: the foundation's first-run set-up.
        Assert.Equal("foundationSetup", await web.Http.GetStringAsync("api/setup/initAdmin"));

        await web.LogInNewUserAsync();
        var defaults = JObject.Parse(await web.Http.GetStringAsync("api/printoptions?groupId=Default"));
        Assert.True((bool)defaults["defaultOption"]);
        Assert.NotEmpty(defaults["messageTypes"]);

        // A group without options of its own is given the Default ones.
        var group = JObject.Parse(await web.Http.GetStringAsync("api/printoptions?groupId=NewGroup1"));
        Assert.Equal("NewGroup1", (string)group["groupId"]);
        Assert.Equal(defaults["messageTypes"], group["messageTypes"]);
    }

    [Fact]
    public async Task GlobalOptionsAreReadBackAsSet()
    {
        await using var web = await WebService.StartAsync();
        await web.LogInNewUserAsync("Admin");

        Assert.Equal("true", await web.Http.GetStringAsync("api/setup/setLanguage?language=de"));
        await web.PostAsync("api/setup/viewsSettings", new { usersCantSeeUnassignedViews = true });
        await web.PostAsync("api/setup/batchSettings", new { disableAllBatches = true });
        var options = JObject.Parse(await web.Http.GetStringAsync("api/setup/getGlobalOptions"));
        Assert.Equal("de", (string)options["outputLanguage"]);
        Assert.Equal("true", await web.Http.GetStringAsync("api/setup/viewsSettings"));
        Assert.Equal("true", await web.Http.GetStringAsync("api/setup/batchSettings"));

        Assert.True((bool)await web.PostAsync("api/setup/setGlobalOptions", new { countryCode = "GB", outputLanguage = "fr", numSpreadsheetRows = 12 }));
        await web.PostAsync("api/setup/batchSettings", new { disableAllBatches = false });
        options = JObject.Parse(await web.Http.GetStringAsync("api/setup/getGlobalOptions"));
        // `usersCantSeeUnassignedViews` is still true although `setGlobalOptions` did not send it,
        // so a partial set keeps the other fields.
        Assert.Equal(("GB", "fr", 12, true, false), ((string)options["countryCode"], (string)options["outputLanguage"], (int)options["numSpreadsheetRows"], (bool)options["usersCantSeeUnassignedViews"], (bool)options["disableAllBatches"]));

        // Every set wrote over the one document.
        var organisation = web.Host.Services.GetRequiredService<IDataConfiguration>().OrganisationId;
        // Counts `globalOptions` documents in the organisation's metadata index. A set that added
        // a document instead of updating would make this more than 1.
        var count = await web.Host.Services.GetRequiredService<IElasticClient>().CountAsync<object>(c => c.Index(organisation + "_metadata").Query(q => q.Term("docType", "globalOptions")));
        Assert.Equal(1, count.Count);
    }

    [Fact]
    public async Task RestartBuildsANewHostThatAnswers()
    {
        await using var web = await WebService.StartAsync();
        var stopped = new TaskCompletionSource();
        // Registered before `Restart` so the old host's stop cannot be missed.
        web.Host.Services.GetRequiredService<IHostApplicationLifetime>().ApplicationStopped.Register(() => stopped.SetResult());

        // As the R key does: the old host stops, a new one is built and started in the background.
        await ReviewerWebHostBuilder.Restart();
        // Polling starts only after the old host has stopped, so a ping cannot be answered by it.
        // The 30-second bound turns a hang into a timeout failure.
        await stopped.Task.WaitAsync(TimeSpan.FromSeconds(30));
        var answered = false;
        // The new host starts in the background, so connection errors are retried: up to 100 tries
        // with 200 ms between failures, about 20 seconds.
        for (var i = 0; i < 100 && !answered; i++)
        {
            try
            {
                answered = await web.Http.GetStringAsync("api/ping") == "true";
            }
            catch (HttpRequestException)
            {
                await Task.Delay(200);
            }
        }
        // The restarted host is only reachable through the private static `_host` field. It is
        // stopped and disposed here, before `answered` is checked, so a failed check cannot leave
        // it running.
        var restarted = (IWebHost)typeof(ReviewerWebHostBuilder).GetField("_host", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.NotSame(web.Host, restarted);
        await restarted.StopAsync();
        restarted.Dispose();
        Assert.True(answered);
    }

    [Fact]
    public async Task UserDataObjectsRoundTrip()
    {
        await using var web = await WebService.StartAsync();
        await web.LogInNewUserAsync();

        var data = JObject.Parse("""{ "layout": "grid", "cols": 3, "panes": [ { "id": "a" } ] }""");
        await web.PostAsync("api/login/userData", new { key = "view", data });
        var stored = JToken.Parse(await web.Http.GetStringAsync("api/login/userData?key=view"));
        // `DeepEquals` compares the structure, not the text, and the stored value is shown on
        // failure.
        Assert.True(JToken.DeepEquals(data, stored), stored.ToString());
    }
}
