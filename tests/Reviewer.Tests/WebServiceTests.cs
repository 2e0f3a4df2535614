using System.Diagnostics;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Evritor.Reviewer.Api.Extensions;
using Evritor.Reviewer.Api.Hosting;
using Evritor.Reviewer.Api.Migration.Tools;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using NextGen.LicenseManager.Api.Models;
using Newtonsoft.Json.Linq;
using Xunit;
using ReviewerMode = NextGen.LicenseManager.Api.Services.Brick.ReviewerMode;

[assembly: HostingStartup(typeof(Reviewer.Tests.TestLicense.Startup))]

namespace Reviewer.Tests;

/// <summary>
/// The tests that share process-wide state (ReviewerWebHostBuilder's statics, the ServerConfig
/// file beside the test assembly, the UHH logger's files) never run side by side.
/// </summary>
[CollectionDefinition("web service")]
public class WebServiceCollection
{
}

/// <summary>
/// The web service as the program builds it (ReviewerWebHostBuilder.BuildWebHost), on its own
/// port and data folder, with its settings in the content root.
/// </summary>
public sealed class WebService : IAsyncDisposable
{
    // The Elasticsearch stand-in that .ci/run starts; REVIEWER_ES_URL points elsewhere for a local run.
    public static readonly string EsUrl = Environment.GetEnvironmentVariable("REVIEWER_ES_URL") ?? "http://127.0.0.1:9200";

    public IWebHost Host { get; private set; }
    public HttpClient Http { get; private set; }
    public int Port { get; private set; }
    public string DataPath { get; private set; }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// With a licence, the host is built behind the licence check: the test's own ILicense in the
    /// program's place (TestLicense.Startup), in this host only.
    /// </summary>
    public static async Task<WebService> StartAsync(ILicense license = null)
    {
        var web = new WebService { Port = FreePort() };
        var root = Directory.CreateTempSubdirectory("reviewer-web-").FullName;
        var data = web.DataPath = root.Replace("\\", "/");

        // The settings ApiConfiguration reads, from the content root; the web server's bindings from
        // the ServerConfig file beside the program (SSLConfig), here the test's own folder.
        File.WriteAllText(Path.Combine(root, "appsettings.json"), $$"""
            {
              "Data": { "ESLocation": "{{EsUrl}}", "DataPath": "{{data}}", "OrganisationId": "{{Random.Shared.Next(100000, 999999)}}", "MaxElasticResults": "10000", "NumberOfReplicas": "0", "NumberOfShards": "1" },
              "Import": { "ArchivePath": "Archive", "RejectPath": "Rejects" },
              "ConnectionSettings": { "EnterpriseHttpPort": "{{web.Port}}" },
              "GroupSample": { "MaxPoints": "10000" },
              "UserInterface": { "Version": "1.0", "Debug": "false", "RootFolder": "/", "ApiRootPath": "api" },
              "SSL": { "CertificatesPath": "Certificates" },
              "OpcUaServer": { "ProgramDataFolder": "{{data}}/OpcUa", "BaseAddresses": "opc.tcp://127.0.0.1:" }
            }
            """);
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, SSLConfig.ConfigFileName + ".json"), $$"""
            { "UseHttp": true, "HttpBindings": [ { "Protocol": "Http", "IpBinding": "127.0.0.1", "Port": {{web.Port}}, "IsReviewerServiceDefault": true } ], "UseHttps": false, "HttpsBindings": [] }
            """);

        TestLicense.Building = license;
        Environment.SetEnvironmentVariable("ASPNETCORE_HOSTINGSTARTUPASSEMBLIES", license == null ? null : typeof(TestLicense).Assembly.GetName().Name);
        try
        {
            web.Host = ReviewerWebHostBuilder.BuildWebHost(root, null);
        }
        finally
        {
            Environment.SetEnvironmentVariable("ASPNETCORE_HOSTINGSTARTUPASSEMBLIES", null);
            TestLicense.Building = null;
        }
        await web.Host.StartAsync();
        web.Http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{web.Port}/") };
        return web;
    }

    /// <summary>
    /// A user with a password, put in place through the program's own UserManager, as the licensed
    /// first run or an administrator would; in the named built-in group where one is given.
    /// </summary>
    public async Task<ReviewerUser> AddUserAsync(string userName, string password, string group = null)
    {
        using var scope = Host.Services.CreateScope();
        var users = scope.ServiceProvider.GetRequiredService<UserManager<ReviewerUser>>();
        var user = new ReviewerUser { Id = Guid.NewGuid().ToString(), UserName = userName, IsSuperAdmin = group == "Admin" };
        if (group != null)
        {
            var groups = scope.ServiceProvider.GetRequiredService<AspNetCore.Identity.ElasticSearch.ElasticRoleGroupStore<ReviewerUser, ReviewerRole>>();
            user.Groups = new() { groups.Groups.First(x => x.Name == group) };
        }
        var result = await users.CreateAsync(user, password);
        Assert.True(result.Succeeded, string.Join("; ", result.Errors.Select(e => e.Description)));
        return user;
    }

    /// <summary>
    /// A new user with its own name (in the named built-in group where one is given), logged in
    /// through api/login; the name is returned.
    /// </summary>
    public async Task<string> LogInNewUserAsync(string group = null)
    {
        var name = (group ?? "user").ToLowerInvariant() + Guid.NewGuid().ToString("N")[..8];
        await AddUserAsync(name, "Passw0rd!Reviewer", group);
        Assert.NotNull((string)(await LogInAsync(name, "Passw0rd!Reviewer"))["access_token"]);
        return name;
    }

    /// <summary>The web service with an administrator of the built-in Admin group logged in.</summary>
    public static async Task<WebService> StartAsAdminAsync()
    {
        var web = await StartAsync();
        await web.LogInNewUserAsync("Admin");
        return web;
    }

    /// <summary>
    /// Logs in through api/login as the browser does, the password AES-encrypted with the nonce from
    /// api/login/getNonce; the answer (a token or an error) is returned as it came.
    /// </summary>
    public async Task<JObject> LogInAsync(string userName, string password)
    {
        var uuid = Guid.NewGuid().ToString();
        var nonce = await PostAsync("api/login/getNonce", new { uuid });
        var response = await PostAsync("api/login", new { login = userName, password = Encrypt(password, (string)nonce), uuid });
        var token = (string)response["access_token"];
        if (token != null)
        {
            Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }
        return (JObject)response;
    }

    /// <summary>
    /// Gives the password again to sign (api/login/checkPassword, role cansign), encrypted as
    /// LogInAsync does; the answer is returned as it came.
    /// </summary>
    public async Task<JToken> CheckPasswordAsync(string password)
    {
        var uuid = Guid.NewGuid().ToString();
        var nonce = (string)await PostAsync("api/login/getNonce", new { uuid });
        return await PostAsync("api/login/checkPassword", new { uuid, password = Encrypt(password, nonce), checkRole = "cansign" });
    }

    public static string Encrypt(string text, string nonce)
    {
        using var aes = Aes.Create();
        aes.Key = Encoding.UTF8.GetBytes(nonce);
        return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.Key, PaddingMode.PKCS7));
    }

    public async Task<JToken> PostAsync(string route, object body)
    {
        var response = await Http.PostAsync(route, new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json"));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var text = await response.Content.ReadAsStringAsync();
        return response.Content.Headers.ContentType?.MediaType == "application/json" ? JToken.Parse(text) : new JValue(text);
    }

    public async ValueTask DisposeAsync()
    {
        Http?.Dispose();
        await Host.StopAsync();
        Host.Dispose();
    }
}

/// <summary>A licence answering one mode, for a test's own host (WebService.StartAsync).</summary>
public sealed class TestLicense(ReviewerMode mode) : ILicense
{
    internal static ILicense Building;

    public Task<ReviewerMode> GetMode() => Task.FromResult(mode);

    public List<FeatureModel> Features() => new();

    /// <summary>Puts the licence StartAsync is building with in place of the one Startup registers.</summary>
    public sealed class Startup : IHostingStartup
    {
        public void Configure(IWebHostBuilder builder)
        {
            var license = Building;
            builder.ConfigureTestServices(services => services.AddSingleton(license));
        }
    }
}

[Collection("web service")]
public class WebServiceTests
{
    [Fact]
    public async Task WebHostAnswersPingAndRefusesAnUnknownUser()
    {
        await using var web = await WebService.StartAsync();

        Assert.Equal("true", await web.Http.GetStringAsync("api/ping"));

        // A name that no user holds is refused as bad credentials (no token, no session).
        var response = await web.PostAsync("api/login", new { login = "nobody.here", password = "not-a-password", uuid = "web-test" });
        Assert.Equal("InvalidCredentials", (string)response["error"]);
        Assert.Empty(ReviewerWebHostBuilder.Sessions);
    }

    [Fact]
    public async Task AnHtmlPageIsDeliveredWithItsRootFolderFilledIn()
    {
        // The page is rewritten in the web service's own middleware; the server, as Kestrel does,
        // refuses synchronous writes to the response.
        using var host = await new HostBuilder().ConfigureWebHost(web => web.UseTestServer().Configure(app =>
        {
            app.UseReviewerStaticFiles("/reviewer/");
            app.Run(context =>
            {
                context.Response.ContentType = "text/html";
                return context.Response.WriteAsync("<base href=\"%%_rootFolder_%%\"><!-- page -->");
            });
        })).StartAsync();
        Assert.Equal("<base href=\"/reviewer/\">", await host.GetTestClient().GetStringAsync("/index.html"));
    }

    [Fact]
    public async Task AUserLogsInAndUsesTheToken()
    {
        await using var web = await WebService.StartAsync();
        var name = "user" + Guid.NewGuid().ToString("N")[..8];
        await web.AddUserAsync(name, "Passw0rd!Reviewer", "Admin");

        // A wrong password is refused; the next good log-in reports that one failed attempt.
        Assert.Equal("InvalidCredentials", (string)(await web.LogInAsync(name, "Wrong-passw0rd"))["error"]);
        var token = await web.LogInAsync(name, "Passw0rd!Reviewer");
        Assert.NotNull((string)token["access_token"]);
        Assert.Equal(1, (int)token["lastFailedAttempts"]);

        Assert.Equal(name, await web.Http.GetStringAsync("api/login/whoAmI"));

        // Signing asks for the password again and a role of the user's group (Admin holds them all).
        var signed = await web.CheckPasswordAsync("Passw0rd!Reviewer");
        Assert.Equal(name, (string)signed["signedBy"]);

        // The signature the service gave is accepted with its fields; a plain SHA-256 of the fields,
        // which any client could work out for other fields, is not.
        var request = signed.ToObject<Evritor.Reviewer.Api.Models.UserSignatureRequest>();
        request.Token = (string)signed["access_Token"];
        Assert.True(request.IsValid());
        request.Signature = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(request.Payload)));
        Assert.False(request.IsValid());
    }

    [Fact]
    public async Task AWrongSigningPasswordIsCountedAndLocksTheAccount()
    {
        await using var web = await WebService.StartAsync();
        var name = "user" + Guid.NewGuid().ToString("N")[..8];
        var id = (await web.AddUserAsync(name, "Passw0rd!Reviewer", "Admin")).Id;
        await web.LogInAsync(name, "Passw0rd!Reviewer");
        Assert.Equal(name, (string)(await web.CheckPasswordAsync("Passw0rd!Reviewer"))["signedBy"]);

        // The shipped identity settings lock an account at the fifth failure; each failure is
        // counted (the count starts again at the lock) and written to the user's history.
        var logs = new { uId = name, currentPage = 1, pageSize = 100, start = DateTime.Today, selectedLogTypes = new[] { "CheckPassword" } };
        for (var failures = 1; failures <= 5; failures++)
        {
            Assert.Equal("Login_not_exists", (string)(await web.CheckPasswordAsync("Wrong-passw0rd"))["error"]);
            Assert.Equal(failures % 5, (int)JObject.Parse(await web.Http.GetStringAsync($"api/identityConfig/user/{id}"))["accessFailedCount"]);
            Assert.Equal(failures, (int)(await web.PostAsync("api/identityConfig/user/userLogs", logs))["totalCount"]);
        }

        // Locked: the right password is refused too, and the refusal is written as the lock.
        Assert.Equal("Login_not_exists", (string)(await web.CheckPasswordAsync("Passw0rd!Reviewer"))["error"]);
        Assert.Contains("IsLocked", (await web.PostAsync("api/identityConfig/user/userLogs", logs))["logs"].Select(x => (string)x["result"]));
    }

    [Fact]
    public async Task TheLogReportIsPrintedWithoutAnEnd()
    {
        await using var web = await WebService.StartAsAdminAsync();
        var report = await web.Http.PostAsync("api/identityConfig/user/logReport", new StringContent(JObject.FromObject(new { currentPage = 1, pageSize = 100, start = DateTime.Today, selectedLogTypes = new[] { "Login" } }).ToString(), Encoding.UTF8, "application/json"));
        Assert.Equal(HttpStatusCode.OK, report.StatusCode);
        Assert.StartsWith("%PDF", await report.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task LoggingOutOrClosingTheTabEndsTheSessionSoTheUserLogsInAgain()
    {
        await using var web = await WebService.StartAsync();
        var name = await web.LogInNewUserAsync();

        // The identity settings the service creates allow one session a user: a second log-in is
        // refused while the first is open, and accepted once the browser has given its token up.
        foreach (var route in new[] { "api/logout", "api/quitBeacon" })
        {
            Assert.True((bool)(await web.LogInAsync(name, "Passw0rd!Reviewer"))["sessionExists"]);
            var body = new JObject { ["token"] = web.Http.DefaultRequestHeaders.Authorization.Parameter, ["timeout"] = false };
            Assert.True((await web.Http.PostAsync(route, new StringContent(body.ToString(), Encoding.UTF8, "application/json"))).IsSuccessStatusCode);
            Assert.NotNull((string)(await web.LogInAsync(name, "Passw0rd!Reviewer"))["access_token"]);
        }
    }

    [Fact]
    public async Task TheFoundationPasswordIsSetOnTheFirstRun()
    {
        await using var web = await WebService.StartAsync(new TestLicense(ReviewerMode.Foundation));
        Assert.Equal("foundationSetup", await web.Http.GetStringAsync("api/setup/initAdmin"));

        // Every start shares the identity index: the auto-login account's default hash is put back.
        using var scope = web.Host.Services.CreateScope();
        var users = scope.ServiceProvider.GetRequiredService<UserManager<ReviewerUser>>();
        var defaultHash = users.Users.First(x => x.IsAutologin).PasswordHash;
        try
        {
            async Task<JToken> SetPasswordAsync(string confirmation, WebService on = null)
            {
                on ??= web;
                var nonce = (string)await on.PostAsync("api/login/getNonce", new { uuid = "autologin" });
                return await on.PostAsync("api/login/changeFundationPassword", new { password = WebService.Encrypt("Foundation-Passw0rd", nonce), confirmPassword = WebService.Encrypt(confirmation, nonce) });
            }
            Assert.Equal("Change_password_error", (string)(await SetPasswordAsync("Other-Passw0rd"))["error"]);
            // An Enterprise start sends no first run to this step, so there it is refused.
            await using (var enterprise = await WebService.StartAsync(new TestLicense(ReviewerMode.Enterprise)))
            {
                Assert.NotNull((string)(await SetPasswordAsync("Foundation-Passw0rd", enterprise))["error"]);
            }
            // A nonce given and not used (the page opened again) gives way to the next one.
            await web.PostAsync("api/login/getNonce", new { uuid = "autologin" });
            Assert.True((bool)await SetPasswordAsync("Foundation-Passw0rd"));

            // The first run is over: the foundation (no password asked) hands out the auto-login's token.
            Assert.NotNull((string)JObject.Parse(await web.Http.GetStringAsync("api/setup/initAdmin"))["access_token"]);
        }
        finally
        {
            var autologin = users.Users.First(x => x.IsAutologin);
            autologin.PasswordHash = defaultHash;
            await users.UpdateAsync(autologin);
        }
    }

    [Fact]
    public async Task InitAdminSendsAnUnlicensedRunToTheLicenceManagerAndEnterpriseToTheServerConfiguration()
    {
        await using (var unlicensed = await WebService.StartAsync())
        {
            Assert.Equal("licenseManager", await unlicensed.Http.GetStringAsync("api/setup/initAdmin"));
        }

        // Before the first administrator, a local request is given the server configuration to set up.
        await using var web = await WebService.StartAsync(new TestLicense(ReviewerMode.Enterprise));
        var config = JObject.Parse(await web.Http.GetStringAsync("api/setup/initAdmin"));
        Assert.Equal(web.Port, (int)config["httpBindings"][0]["port"]);

        // An administrator name that no account may take (here with a space) is refused, and the
        // first run stays where it was.
        var admin = new JObject { ["adminLogin"] = "Site Admin", ["adminEmail"] = "admin@example.com" };
        Assert.Equal(HttpStatusCode.BadRequest, (await web.Http.PostAsync("api/setup/initAdmin", new StringContent(admin.ToString(), Encoding.UTF8, "application/json"))).StatusCode);
        Assert.Equal(config.ToString(), JObject.Parse(await web.Http.GetStringAsync("api/setup/initAdmin")).ToString());
    }

    [Fact]
    public async Task AManualMigrationCopiesAnIndexOfThePreviousDatabaseAndAnUnknownIndexFails()
    {
        // The previous database: a second Elasticsearch stand-in (as .ci/run builds it) on a free port, an index of 3 documents.
        string stub = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "Elasticsearch", "bin", "Release", "net10.0", "Elasticsearch.Stub.dll"));
        int port = WebService.FreePort();
        using var previous = Process.Start("dotnet", $"\"{stub}\" {port}");
        var location = MigrationTools.ES5Location;
        try
        {
            MigrationTools.ES5Location = new Uri($"http://127.0.0.1:{port}/");
            for (int i = 0; i < 100 && !await MigrationTools.ES5Ping(); i++)
            {
                await Task.Delay(100);
            }
            string index = "olddata" + Guid.NewGuid().ToString("N")[..8];
            using var es = new HttpClient();
            foreach (var id in new[] { "1", "2", "3" })
            {
                var put = await es.PutAsync($"{MigrationTools.ES5Location}{index}/_doc/{id}?refresh=true", new StringContent($"{{\"name\": \"document {id}\"}}", Encoding.UTF8, "application/json"));
                Assert.True(put.IsSuccessStatusCode);
            }

            await using var web = await WebService.StartAsAdminAsync();
            foreach (var name in new[] { index, "missing" + index })
            {
                Assert.Equal("true", await web.Http.GetStringAsync("api/migration/manualMigration?indexName=" + name));
            }
            var tasks = JObject.Parse(await web.Http.GetStringAsync("api/migration/status"))["tasks"];
            var copied = tasks.Single(x => (string)x["indice"]["index"] == index);
            Assert.Equal((true, 3L), ((bool)copied["isValid"], (long)copied["runningTaskDocumentCount"]));
            Assert.Equal(3, (int)JObject.Parse(await es.GetStringAsync($"{WebService.EsUrl}/{index}/_count"))["count"]);
            var failed = tasks.Single(x => (string)x["indice"]["index"] == "missing" + index);
            Assert.False((bool)failed["isValid"]);
            Assert.Contains("index_not_found_exception", (string)failed["errorMessage"]);
        }
        finally
        {
            MigrationTools.ES5Location = location;
            previous.Kill();
        }
    }
}
