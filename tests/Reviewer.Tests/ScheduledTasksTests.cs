using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Claims;
using System.Text;
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Api.Controllers;
using Evritor.Reviewer.Api.Models;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Services.Scheduler.Data;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Nest;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Reviewer.Tests;

/// <summary>
/// The web service's scheduled work (Quartz jobs started with the host): scheduled reports, the
/// database clean-up and the index backup.
/// </summary>
[Collection("web service")]
public class ScheduledTasksTests
{
    [Fact]
    public async Task AReportScheduledEveryMinuteRunsAndIsMailed()
    {
        // Each test starts its own service, and the collection keeps them from running at the same
        // time.
        await using var web = await WebService.StartAsync();
        var (groupId, groupName) = await AddGroupAsync(web);
        // The random suffix keeps user names from clashing in a store that outlives one run.
        var name = "admin" + Guid.NewGuid().ToString("N")[..8];
        var user = await web.AddUserAsync(name, "Passw0rd!Reviewer", "Admin");
        using var smtp = new SmtpSink();
        // The SMTP settings live in the shared identity options store; the finally block below
        // puts them back.
        var options = web.Host.Services.GetRequiredService<ElasticIdentityOptionsStore<ReviewerUser, ReviewerRole>>();
        var settings = await options.GetAsync();
        using (var scope = web.Host.Services.CreateScope())
        {
            var users = scope.ServiceProvider.GetRequiredService<UserManager<ReviewerUser>>();
            var stored = await users.FindByIdAsync(user.Id);
            // This is the address the RCPT TO check below expects.
            stored.Email = new ElasticConfirmation(name + "@example.com") { Confirmed = true };
            await users.UpdateAsync(stored);
        }
        settings.Smtp = new ElasticSmtpOption { Enable = true, Host = "127.0.0.1", Port = smtp.Port, FromAddress = "reviewer@example.com" };
        await options.SetAsync(settings);
        try
        {
            await web.LogInAsync(name, "Passw0rd!Reviewer");
            // Last run five minutes ago: the runs missed since are recorded, and the next runs now.
            var job = new
            {
                reportName = "Every minute", groupId, groupName, automatic = true, outputPDF = true, includeMessages = false,
                jobPeriod = "Minute", jobPeriodNum = 1, durationValue = 1, durationUnits = "Hour",
                firstJobDueDate = DateTime.Now.AddMinutes(-10), lastJobExecution = DateTime.Now.AddMinutes(-5),
                channelConfigurations = new[] { new { groupId, chanNo = 1, channelIsUsed = true } },
                sendEmailToEmailUsers = true, emailUsers = new[] { user.Id }
            };
            // The created report's id comes back as the response body.
            var reportId = (string)await web.PostAsync("api/reports/createEditScheduledReport", new { scheduledReportItem = new { groupId, job } });

            // The job runs on its every-minute schedule, so the first mail can take over a minute;
            // 90 s leaves room.
            var mail = await smtp.Mail.Task.WaitAsync(TimeSpan.FromSeconds(90));
            Assert.Contains("RCPT TO:<" + name + "@example.com>", mail);
            Assert.Contains("JVBERi0", mail); // the attachment: "%PDF-" in base64

            var query = "groupId=" + groupId;
            // Reads the count of the first report of the first group in the response.
            int Missed() => (int)JArray.Parse(web.Http.GetStringAsync("api/reports/getScheduledReportsByGroupId?" + query).Result)[0]["reports"][0]["numberOfMissedReports"];
            // The last run was set five minutes back, so some runs are counted as missed.
            Assert.True(Missed() > 0);
            await web.Http.GetStringAsync($"api/reports/clearMissedReports?{query}&reportId={reportId}");
            Assert.Equal(0, Missed());
        }
        finally
        {
            // Empty SMTP options again, so later tests do not mail a sink whose listener has
            // stopped.
            settings.Smtp = new ElasticSmtpOption();
            await options.SetAsync(settings);
        }
    }

    [Fact]
    public async Task ACleanUpStartedThroughTheControllerDeletesTheOlderSamples()
    {
        await using var web = await WebService.StartAsync();
        var (groupId, _) = await AddGroupAsync(web);
        var name = "admin" + Guid.NewGuid().ToString("N")[..8];
        await web.AddUserAsync(name, "Passw0rd!Reviewer", "Admin");
        // Two months old against now: a clean-up of data older than one month should remove only
        // the first sample.
        await AddSampleAsync(web, groupId, DateTime.UtcNow.AddMonths(-2));
        await AddSampleAsync(web, groupId, DateTime.UtcNow);

        // Behind the licence filter of its routes, as an administrator's request would reach it.
        using var scope = web.Host.Services.CreateScope();
        // The controller takes the caller from the accessor; the name claim is the administrator
        // added above.
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = new DefaultHttpContext
        {
            RequestServices = scope.ServiceProvider,
            User = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, name) }, "Bearer"))
        };
        // The controller is built from the scope's services, as a request would build it.
        var controller = ActivatorUtilities.CreateInstance<DatabaseManagementController>(scope.ServiceProvider);
        var cleanUp = new CleanUpJob { CleanUpType = CleanUpTypeEnum.Group, CleanUpElementId = groupId, CleanUpOlderThanType = JobPeriodEnum.Month, CleanUpOlderThanNum = 1 };
        Assert.IsType<OkObjectResult>(await controller.SaveCleanupJob(new CleanUpItemSigned { CleanUpItem = new CleanUpItem { Job = cleanUp } }));

        var remaining = await SamplesAsync(web, groupId);
        // The clean-up runs in the background, so this polls up to 100 × 200 ms = 20 s until one
        // sample is left.
        for (var i = 0; i < 100 && remaining.Count > 1; i++)
        {
            await Task.Delay(200);
            remaining = await SamplesAsync(web, groupId);
        }
        // The one left is the recent sample.
        Assert.True(Assert.Single(remaining) > DateTime.UtcNow.AddDays(-1));

        // A folder under the data path is taken as a user folder.
        var folder = Directory.CreateDirectory(Path.Combine(web.DataPath, "reports")).FullName;
        Assert.IsType<OkObjectResult>(await controller.AddFolder(new UserFolderSigned { Folder = folder }));
    }

    [Fact]
    public async Task BackingUpAnIndexWritesItsDocuments()
    {
        await using var web = await WebService.StartAsync();
        await web.LogInNewUserAsync("Admin");
        for (var i = 0; i < 3; i++)
        {
            await AddSampleAsync(web, "backup-group", DateTime.UtcNow);
        }

        // A fresh service holds a single time-series index for this year, which gets all three
        // samples.
        var index = JArray.Parse(await web.Http.GetStringAsync($"api/es/indices/{DateTime.UtcNow.Year}")).Single();
        Assert.Equal("true", await web.Http.GetStringAsync($"api/es/indices/backup/{index["uuid"]}"));

        // The backup is a zip in Backup under the data path, named after the index with a suffix
        // after the underscore.
        using var zip = ZipFile.OpenRead(Assert.Single(Directory.GetFiles(Path.Combine(web.DataPath, "Backup"), index["index"] + "_*.zip")));
        using var reader = new StreamReader(zip.Entries.Single().Open());
        // One line per document: three samples, three lines.
        Assert.Equal(3, (await reader.ReadToEndAsync()).Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
    }

    /// <summary>
    /// A group with one channel and three months of data, as an import stores it; its id and name.
    /// </summary>
    private static async Task<(string, string)> AddGroupAsync(WebService web)
    {
        // The group spans three months back, so both sample times fall inside it.
        var group = new GroupRecord
        {
            Id = Guid.NewGuid().ToString("N"), GroupName = "Line 4", InstrumentName = "Oven", MacAddr = "001A2B3C4DFE",
            StartTime = DateTime.UtcNow.AddMonths(-3), EndTime = DateTime.UtcNow,
            Channels = new() { new GroupChannel { ChanNo = 1, Descriptor = "Temp", Units = "C", Active = true } }
        };
        await web.Host.Services.GetRequiredService<IElasticGroupData>().AddGroup(group);
        return (group.Id, group.GroupName);
    }

    /// <summary>
    /// A sample document as the UHH import writes it, in the time-series index of its month.
    /// </summary>
    private static async Task AddSampleAsync(WebService web, string groupId, DateTime timestamp)
    {
        var organisation = web.Host.Services.GetRequiredService<IDataConfiguration>().OrganisationId;
        // The write index depends on the timestamp, so samples months apart land in different
        // indices.
        var index = web.Host.Services.GetRequiredService<IElasticIndexing>().GetTimeSeriesWriteIndex(organisation, timestamp);
        var sample = new Dictionary<string, object> { ["@timestamp"] = timestamp, ["docType"] = "sampleData", ["GroupId"] = groupId, ["FileId"] = "file1", ["ch_001"] = 21.5 };
        // Refresh.True makes the document searchable at once, so the checks that follow see it.
        Assert.True((await web.Host.Services.GetRequiredService<IElasticClient>().IndexAsync(sample, x => x.Index(index).Refresh(Elasticsearch.Net.Refresh.True))).IsValid);
    }

    private static async Task<List<DateTime>> SamplesAsync(WebService web, string groupId)
    {
        var organisation = web.Host.Services.GetRequiredService<IDataConfiguration>().OrganisationId;
        var response = await web.Host.Services.GetRequiredService<IElasticClient>().SearchAsync<Dictionary<string, object>>(s => s
            .Index(organisation + "_ts_*").Query(q => q.Term("GroupId", groupId) && q.Term("docType", "sampleData")));
        // Back to UTC so the times compare with DateTime.UtcNow.
        return response.Documents.Select(x => DateTime.Parse(x["@timestamp"].ToString()).ToUniversalTime()).ToList();
    }

    /// <summary>
    /// An SMTP server on 127.0.0.1 that takes one message and hands on its whole conversation.
    /// </summary>
    private sealed class SmtpSink : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port; Port reads it once Start has bound it.
        /// </summary>
        private readonly TcpListener _listener = new(IPAddress.Loopback, 0);

        public TaskCompletionSource<string> Mail { get; } = new();
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public SmtpSink()
        {
            _listener.Start();
            // Serves one connection in the background; the constructor returns at once.
            _ = Task.Run(Serve);
        }

        private async Task Serve()
        {
            using var client = await _listener.AcceptTcpClientAsync();
            using var stream = client.GetStream();
            using var reader = new StreamReader(stream, Encoding.ASCII);
            using var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
            var text = new StringBuilder();
            await writer.WriteLineAsync("220 sink");
            // ReadLineAsync gives null when the client closes the connection.
            for (var line = await reader.ReadLineAsync(); line != null; line = await reader.ReadLineAsync())
            {
                text.AppendLine(line);
                if (line.StartsWith("DATA"))
                {
                    await writer.WriteLineAsync("354 go on");
                    // The message body runs until a line holding only "."; that line then gets the
                    // 250 reply.
                    while ((line = await reader.ReadLineAsync()) != "." && line != null)
                    {
                        text.AppendLine(line);
                    }
                }
                // Every command but QUIT, EHLO included, gets a plain 250.
                await writer.WriteLineAsync(line.StartsWith("QUIT") ? "221 bye" : "250 ok");
                if (line.StartsWith("QUIT"))
                {
                    break;
                }
            }
            // The whole conversation, body included, is handed on when QUIT arrives or the client
            // closes.
            Mail.TrySetResult(text.ToString());
        }

        public void Dispose() => _listener.Stop();
    }
}
