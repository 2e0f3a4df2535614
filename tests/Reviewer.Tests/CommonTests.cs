using System.Security.Cryptography;
using System.Text;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Common.ApiToClientService;
using Evritor.Reviewer.Common.ClientToApiService;
using Evritor.Reviewer.Common.EsMigration;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Nest;
using Xunit;

namespace Reviewer.Tests;

public class CommonTests
{
    [Fact]
    public void StoredSecretRoundTripsAndAnotherKeyCannotReadIt()
    {
        // The key form the stored-password properties use.
        string key = Utils.EncryptDecrypt(Utils.GetConst("kjhgkj"));

        string stored = Utils.Encrypt("ftp-Pässword 1", key);

        // The stored form must differ from the input, and only the same key reads it back.
        Assert.NotEqual("ftp-Pässword 1", stored);
        Assert.Equal("ftp-Pässword 1", Utils.Decrypt(stored, key));
        // A field never set stays unset, and text stored under another key reads as unset.
        Assert.Null(Utils.Decrypt(null, key));
        Assert.Null(Utils.Decrypt(stored, "<ENCRYPTION_KEY>"));
        Assert.Null(Utils.Decrypt("not ciphertext", key));
    }

    [Fact]
    public void BrowserPasswordIsReadWithItsNonceOnly()
    {
        string nonce = Utils.GetUniqueString(16);
        byte[] nonceBytes = Encoding.UTF8.GetBytes(nonce);
        string sent;
        // This imitates the browser side: AES-CBC with the nonce's UTF-8 bytes as both key and IV,
        // then Base64. AES accepts only 16, 24 or 32 key bytes, so the nonce length matters.
        using (Aes aes = Aes.Create())
        {
            aes.Key = nonceBytes;
            sent = Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes("S3cret!"), nonceBytes, PaddingMode.PKCS7));
        }

        Assert.Equal("S3cret!", Utils.DecryptStringAES(sent, nonce));
        // A nonce already taken from the session table is null, and another session's nonce does
        // not give the password back: either way the login then fails.
        Assert.Equal(string.Empty, Utils.DecryptStringAES(sent, null));
        Assert.NotEqual("S3cret!", Utils.DecryptStringAES(sent, "0123456789abcdef"));
    }

    /// <summary>
    /// The completion sources are static because SignalR creates a new hub instance for every call,
    /// so instance fields would not survive until the test reads them.
    /// </summary>
    public class TestHub : Hub
    {
        public static readonly TaskCompletionSource<string> Feedback = new(TaskCreationOptions.RunContinuationsAsynchronously);
        public static readonly TaskCompletionSource<string> Identified = new(TaskCreationOptions.RunContinuationsAsynchronously);

        public void Identify(string serverId)
        {
            Identified.TrySetResult(Context.ConnectionId);
        }

        public void NotificationFeedBack(string text)
        {
            Feedback.TrySetResult(text);
        }

        public int GetOpcUaPort()
        {
            return 4840;
        }
    }

    [Fact]
    public async Task ClientToApiSignalRCarriesCallsToTheHubAndTheHubReachesTheClient()
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        // Port 0 lets the system choose a free port, and the address actually bound is read back
        // after start.
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        builder.Services.AddSignalR();
        builder.Services.AddSingleton<IApiToClientConnection, ApiToClientSignalR<TestHub>>();
        await using var app = builder.Build();
        app.MapHub<TestHub>(AppConstants.HUB_NAME);
        await app.StartAsync();
        try
        {
            string address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            var hubConnection = new HubConnectionBuilder()
                .WithUrl(address + AppConstants.HUB_NAME, o => o.Transports = HttpTransportType.LongPolling)
                .Build();
            var printed = new TaskCompletionSource<(string, byte[])>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The handler is registered before StartAsync, so a message sent as soon as the
            // connection is up is not missed.
            hubConnection.On<string, byte[]>("PrintDocument", (queryId, content) => printed.TrySetResult((queryId, content)));
            await hubConnection.StartAsync();

            IClientToApiConnection link = new ClientToApiSignalR(hubConnection);
            await link.InvokeAsync("Identify", "server-1");
            await ClientToApiExtensions.InvokeAsync(link, "NotificationFeedBack", "disk full", default(CancellationToken));
            int port = await link.InvokeAsync<int>("GetOpcUaPort");

            // Every wait is capped at 10 seconds, so a message that never arrives fails the test
            // instead of hanging it.
            Assert.Equal("disk full", await TestHub.Feedback.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            Assert.Equal(4840, port);

            var toClient = app.Services.GetRequiredService<IApiToClientConnection>();
            // The server-side sender gets the connection id captured in Identify; SendAsync then
            // targets this client.
            toClient.SetConnectionId(await TestHub.Identified.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            await toClient.SendAsync("PrintDocument", "query-1", new byte[] { 1, 2, 3 });

            var (query, content) = await printed.Task.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal("query-1", query);
            Assert.Equal(new byte[] { 1, 2, 3 }, content);

            await hubConnection.DisposeAsync();
        }
        finally
        {
            await app.StopAsync();
        }
    }
}
