using System.Reflection;
using Evritor.Reviewer.Api.Hosting;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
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
    public async Task PrintOptionsStartFromTheDefaultOnes()
    {
        await using var web = await WebService.StartAsync();
        var name = "user" + Guid.NewGuid().ToString("N")[..8];
        await web.AddUserAsync(name, "Passw0rd!Reviewer");
        await web.LogInAsync(name, "Passw0rd!Reviewer");

        var defaults = JObject.Parse(await web.Http.GetStringAsync("api/printoptions?groupId=Default"));
        Assert.True((bool)defaults["defaultOption"]);
        Assert.NotEmpty(defaults["messageTypes"]);

        // A group without options of its own is given the Default ones.
        var group = JObject.Parse(await web.Http.GetStringAsync("api/printoptions?groupId=NewGroup1"));
        Assert.Equal("NewGroup1", (string)group["groupId"]);
        Assert.Equal(defaults["messageTypes"], group["messageTypes"]);
    }

    [Fact]
    public async Task RestartBuildsANewHostThatAnswers()
    {
        await using var web = await WebService.StartAsync();
        var stopped = new TaskCompletionSource();
        web.Host.Services.GetRequiredService<IHostApplicationLifetime>().ApplicationStopped.Register(() => stopped.SetResult());

        // As the R key does: the old host stops, a new one is built and started in the background.
        await ReviewerWebHostBuilder.Restart();
        await stopped.Task.WaitAsync(TimeSpan.FromSeconds(30));
        var answered = false;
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
        var restarted = (IWebHost)typeof(ReviewerWebHostBuilder).GetField("_host", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.NotSame(web.Host, restarted);
        await restarted.StopAsync();
        restarted.Dispose();
        Assert.True(answered);
    }
}
