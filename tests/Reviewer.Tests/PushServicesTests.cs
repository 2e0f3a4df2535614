using System.Collections.Concurrent;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using ReviewerServices.Data;
using ReviewerServices.FtpServices;
using ReviewerServices.PushServices;
using Xunit;

namespace Reviewer.Tests;

/// <summary>
/// The uploads log in first and keep the token for the process, as the web-service tests' service
/// does, so they run in that collection.
/// </summary>
[Collection("web service")]
public class PushServicesTests : IDisposable
{
    /// <summary>
    /// One folder per test instance, deleted in Dispose.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("reviewer-push-").FullName;

    [Fact]
    public async Task InboxFilesGoToTheImportRouteAndARefusedOneToRejects()
    {
        var received = new ConcurrentDictionary<string, (string Checksum, string Authorization)>();
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        // Port 0 lets Kestrel choose. The real address is read back from the server features.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        await using var app = builder.Build();
        // The upload logs in first. The asserts expect this token sent as "SharedSecret
        // collector-token".
        app.MapGet("/api/service/login", () => new { token = "collector-token" });
        app.MapPost("/api/imports/single", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var file = form.Files["File"];
            received[file.FileName] = (form["checksum"].ToString(), request.Headers.Authorization.ToString());
            // A 400 answer is the refusal that sends a file to the rejects folder.
            return file.FileName == "bad.uhh"
                ? Results.Json(new { error = "not a data file" }, statusCode: 400)
                : Results.Ok();
        });
        await app.StartAsync();
        var address = new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());

        var storage = new FileStorageService(NullLogger<FileStorageService>.Instance, Options.Create(new AppConfiguration { DataPath = _folder }));
        var pushOptions = Options.Create(new PushOptions { DontUpdateConfig = true, Protocol = "http", Domain = "127.0.0.1", Port = address.Port });
        var push = new PushService(new HttpUploadService(pushOptions, new MemoryCache(new MemoryCacheOptions()), null), storage, pushOptions);

        Assert.True(push.Start());
        byte[] good = { 1, 2, 3, 4 };
        File.WriteAllBytes(Path.Combine(storage.InboxPath, "good.uhh"), good);
        File.WriteAllBytes(Path.Combine(storage.InboxPath, "bad.uhh"), new byte[] { 9 });
        // PushFiles runs the whole pass before returning, so the asserts see its result.
        push.PushFiles();

        // Empty inbox: the accepted file was removed and the refused one moved out.
        Assert.Empty(Directory.GetFiles(storage.InboxPath));
        Assert.True(File.Exists(Path.Combine(storage.RejectsPath, "bad.uhh")));
        Assert.Equal(Convert.ToHexString(MD5.HashData(good)).ToLowerInvariant(), received["good.uhh"].Checksum);
        Assert.Equal("SharedSecret collector-token", received["good.uhh"].Authorization);
        // A new file of the same name and size gets its own checksum.
        byte[] changed = { 5, 6, 7, 8 };
        File.WriteAllBytes(Path.Combine(storage.InboxPath, "good.uhh"), changed);
        push.PushFiles();
        Assert.Equal(Convert.ToHexString(MD5.HashData(changed)).ToLowerInvariant(), received["good.uhh"].Checksum);
        Assert.True(push.ApiSpaServiceIsLocal());
        await app.StopAsync();
    }

    [Fact]
    public async Task FilesStayQueuedWhileTheWebServiceIsStopped()
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        await using var app = builder.Build();
        await app.StartAsync();
        var address = new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First());

        var storage = new FileStorageService(NullLogger<FileStorageService>.Instance, Options.Create(new AppConfiguration { DataPath = _folder }));
        var pushOptions = Options.Create(new PushOptions { DontUpdateConfig = true, Protocol = "http", Domain = "127.0.0.1", Port = address.Port });
        var push = new PushService(new HttpUploadService(pushOptions, new MemoryCache(new MemoryCacheOptions()), null), storage, pushOptions);
        Assert.True(push.Start());
        File.WriteAllBytes(Path.Combine(storage.InboxPath, "queued.uhh"), new byte[] { 1 });

        // No import route: the site answers 404, which the upload reads as the web service stopped.
        var pass = Task.Run(push.PushFiles);
        await Task.Delay(500);
        push.Stop();
        await pass.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.True(File.Exists(Path.Combine(storage.InboxPath, "queued.uhh")));
        // Nothing was refused, so the rejects folder was never even created.
        Assert.False(Directory.Exists(storage.RejectsPath));
        await app.StopAsync();
    }

    public void Dispose()
    {
        Directory.Delete(_folder, true);
    }
}
