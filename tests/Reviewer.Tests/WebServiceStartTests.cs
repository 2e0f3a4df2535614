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
        await web.AddUserAsync("printer1", "Passw0rd!Reviewer");
        await web.LogInAsync("printer1", "Passw0rd!Reviewer");

        var defaults = JObject.Parse(await web.Http.GetStringAsync("api/printoptions?groupId=Default"));
        Assert.True((bool)defaults["defaultOption"]);
        Assert.NotEmpty(defaults["messageTypes"]);

        // A group without options of its own is given the Default ones.
        var group = JObject.Parse(await web.Http.GetStringAsync("api/printoptions?groupId=NewGroup1"));
        Assert.Equal("NewGroup1", (string)group["groupId"]);
        Assert.Equal(defaults["messageTypes"], group["messageTypes"]);
    }
}
