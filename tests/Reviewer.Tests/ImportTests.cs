/*
 * Integration tests that start the web service, feed it synthetic UHH files and zipped PKD files,
 * and check what it stores and serves. Files go in either by a multipart POST to the single-import
 * route or by being written into the InBox folder. The InBox is then polled until both of its file
 * counts reach zero. Results are read two ways: through the Elasticsearch data interfaces taken
 * from the host's service provider, and through the HTTP routes for group samples, statistics,
 * exports, printing, annotations and the report bridge. Group ids are never known in advance; each
 * test finds them by group name after its imports.
 */
using System.IO.Compression;
using System.Net;
using System.Text;
using Evritor.Data.Uhh.FileRecord;
using Evritor.Reviewer.Api.Controllers;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.Queries;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Reviewer.Tests;

/// <summary>
/// UHH and PKD files through the web service's import route and InBox, and the sample queries,
/// exports and annotations that run on the groups they store.
/// </summary>
[Collection("web service")]
public class ImportTests
{
    // The start of the test files (EvritorDataTests.BuildUhh): samples from 1 s, the alarm message at 3 s.
    private static readonly DateTime FileStart = new(2020, 1, 1, 1, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// The file name travels with the form part, and each test picks a .uhh or .pkdz name to match
    /// the bytes. Any status other than 200 fails the calling test at once, before anything is read
    /// back.
    /// </summary>
    private static async Task ImportAsync(WebService web, string fileName, byte[] content)
    {
        using var form = new MultipartFormDataContent { { new ByteArrayContent(content), "file", fileName } };
        Assert.Equal(HttpStatusCode.OK, (await web.Http.PostAsync("api/imports/single", form)).StatusCode);
    }

    // BuildUhh's file for the group Oven (its alarm at 3 s) with the given messages before its end record.
    private static async Task ImportOvenWithMessagesAsync(WebService web, IEnumerable<(ulong Seconds, string Text, MessageCategories Category)> messages)
    {
        // The base file passes no sample values.
        byte[] uhh = EvritorDataTests.BuildUhh(false, "Oven");
        var records = new EvritorDataTests.UhhWriter();
        foreach (var (seconds, text, category) in messages)
        {
            // Each message becomes one checksummed record: its time in seconds, a number derived
            // from the text length, the value 4, the text, a zero and the category number. For
            // "Power on" (8 characters) the second number is 2 + 2 × 9 = 20.
            records.Record(280).VarUInt(seconds).VarUInt((ulong)(2 + 2 * (text.Length + 1))).U16(4).Str(text).VarUInt(0).VarUInt((ulong)category).Checksum();
        }
        // 257 - 256 is 1, so the search is for the two bytes 0xFE, 1. Taking the last occurrence
        // passes over any earlier match elsewhere in the file.
        int end = uhh.AsSpan().LastIndexOf(new byte[] { 0xFE, 257 - 256 });
        // The new records go between the bytes before that point and the bytes from it onward. If
        // the pair were absent, end would be -1 and building the range index would throw.
        await ImportAsync(web, "oven.uhh", uhh[..end].Concat(records.ToArray()).Concat(uhh[end..]).ToArray());
    }

    private static async Task<string> GroupIdAsync(WebService web, string groupName)
    {
        // Reads the groups straight from the data layer rather than over HTTP. Single throws when
        // no group or more than one carries the name, so a duplicate import shows up here.
        var groups = await web.Host.Services.GetRequiredService<IElasticGroupData>().GetGroups();
        return groups.Single(x => x.GroupName == groupName).Id;
    }

    /// <summary>A .pkdz: the PKD file (EvritorDataTests.BuildPkd) and an empty list of annotations.</summary>
    private static byte[] Pkdz(params float[] values)
    {
        // leaveOpen is true, so the archive's disposal writes the zip's central directory into
        // this stream without closing it, and ToArray below still sees every byte.
        var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        {
            // The entry stream is closed before the next entry is created, because a ZipArchive in
            // Create mode allows only one open entry at a time.
            using (var entry = archive.CreateEntry("trend.pkd").Open())
            {
                entry.Write(EvritorDataTests.BuildPkd(false, values));
            }
            // The writer is disposed at the end of the enclosing block, which flushes the empty
            // JSON array into the entry before the archive itself is disposed.
            using var annotations = new StreamWriter(archive.CreateEntry("annotations.json").Open());
            annotations.Write("[]");
        }
        return zip.ToArray();
    }

    /// <summary>
    /// The body covers FileStart to ten seconds later. messageTypes is an empty array when no types
    /// are passed; the approval test passes one type's number to narrow the messages.
    /// </summary>
    private static object SampleQuery(string groupId, int sampleInterval, params string[] messageTypes) => new
    {
        groupId, start = FileStart, end = FileStart.AddSeconds(10), numberOfPoints = 100, sampleInterval,
        includeValues = true, includeChart = true, includeMessages = true, messageTypes
    };

    [Fact]
    public async Task UhhAndPkdzFilesAreImportedThroughTheRouteAndTheInBox()
    {
        await using var web = await WebService.StartAsAdminAsync();

        // Two values, 21.5 and 23, which are read back below from channel ch_003_r of group Oven.
        await ImportAsync(web, "oven.uhh", EvritorDataTests.BuildUhh(false, "Oven", false, "Oven", 0xFE, 21.5f, 23f));
        await ImportAsync(web, "trend.pkdz", Pkdz());
        // The InBox takes a min/max file and one whose first record is not the start record.
        string inBox = Path.Combine(web.DataPath, "Evritor", "Reviewer", "InBox");
        File.WriteAllBytes(Path.Combine(inBox, "kiln.uhh"), EvritorDataTests.BuildUhh(false, "Kiln", true, "Oven", 0xFE, 21f, 23f));
        // The file holds only this one record, so it must end up in Rejects rather than Archive.
        File.WriteAllBytes(Path.Combine(inBox, "bad.uhh"), new EvritorDataTests.UhhWriter().Record(258).Str("2.0").Checksum().ToArray());
        var inBoxService = web.Host.Services.GetRequiredService<IInBoxService>();
        // Polls every 200 ms while the InBox or its work area still holds anything, for at most
        // 100 rounds (about 20 s). A timeout simply falls through to the asserts, which then fail
        // on the missing files.
        for (int i = 0; i < 100 && inBoxService.GetFileCount() + inBoxService.GetWorkFileCount() > 0; i++)
        {
            await Task.Delay(200);
        }

        // Archive is searched in all subfolders and only file names are compared. They are sorted,
        // so the order of processing does not matter.
        var archived = Directory.GetFiles(Path.Combine(web.DataPath, "Archive"), "*", SearchOption.AllDirectories).Select(Path.GetFileName);
        Assert.Equal(new[] { "kiln.uhh", "oven.uhh", "trend.pkdz" }, archived.OrderBy(x => x));
        // Assert.Single also proves that no other file was rejected.
        Assert.Equal("bad.uhh", Path.GetFileName(Assert.Single(Directory.GetFiles(Path.Combine(web.DataPath, "Rejects")))));

        var services = web.Host.Services;
        string oven = await GroupIdAsync(web, "Oven"), kiln = await GroupIdAsync(web, "Kiln"), pkd = await GroupIdAsync(web, "Group 1");
        var samples = services.GetRequiredService<IElasticGroupSampleData>();
        Assert.Equal(new[] { 21.5, 23 }, (await samples.GetAllRawDataPoints(oven, FileStart, FileStart.AddSeconds(10), "ch_003_r")).Select(x => x.PointValue));
        var minMax = await samples.GetAllRawDataPoints(kiln, FileStart, FileStart.AddSeconds(10), "ch_003_r");
        // The min/max file stores one point that carries both bounds, 21 and 23, not two separate
        // values.
        Assert.Equal((21.0, 23.0), (Assert.Single(minMax).Min, minMax[0].Max));
        var batches = services.GetRequiredService<IElasticBatchData>();
        // The expected batch name is the import file name oven.uhh without its extension.
        Assert.Equal("oven", Assert.Single(await batches.GetBatches(oven, FileStart, FileStart.AddSeconds(10))).BatchName);
        var messages = services.GetRequiredService<IElasticMessageData>();
        Assert.Equal("Alarm 1 on Channel 3", Assert.Single(await messages.GetAllMessages(kiln, FileStart, FileStart.AddSeconds(10), 10)).Message);
        // The alarm is checked on the min/max group Kiln and the Door opened message on the PKD
        // group, so both file kinds are shown to store messages.
        Assert.Equal("Door opened", Assert.Single(await messages.GetAllMessages(pkd, FileStart, FileStart.AddSeconds(10), 10)).Message);
    }

    [Fact]
    public async Task APkdzWithARealChannelIsImportedAndGroupSamplesReadItsValues()
    {
        await using var web = await WebService.StartAsAdminAsync();
        await ImportAsync(web, "trend.pkdz", Pkdz(21.5f, 23f, 22.25f));
        // The database's size and status come from the server's statistics of all its indices.
        var status = JObject.Parse(await web.Http.GetStringAsync("api/es/status"));
        // Both checks sit in one tuple, so a failure reports the size test and the status
        // together.
        Assert.Equal((true, "Ok"), ((long)status["elasticsearchSize"] > 0, (string)status["elasticStatus"]));

        var raw = await web.PostAsync("api/groupsamples", SampleQuery(await GroupIdAsync(web, "Group 1"), 0));
        // Each data point comes back as a comma-separated string whose third field is the value.
        // The values keep their recorded order.
        Assert.Equal(new[] { "21.5", "23", "22.25" }, raw["groupSample"]["channels"][0]["dataPoints"].Select(x => ((string)x).Split(',')[2]));
    }

    [Fact]
    public async Task GroupSamplesAnswerPointsAndStatisticsAndExportToCsvAndPdf()
    {
        await using var web = await WebService.StartAsAdminAsync();
        // In the CSV below only the last of the four values, 25, is shown as Over range.
        await ImportAsync(web, "oven.uhh", EvritorDataTests.BuildUhh(3600, Evritor.Data.StatusType.OverRange, false, "Oven", false, "Oven", 0xFE, 21.5f, 23f, 22f, 25f));
        string oven = await GroupIdAsync(web, "Oven");

        // Interval 0 gives the recorded values; 2000 ms gives a mean for each interval that starts in the channel's time.
        var raw = await web.PostAsync("api/groupsamples", SampleQuery(oven, 0));
        Assert.Equal(new[] { "21.5", "23", "22", "25" }, raw["groupSample"]["channels"][0]["dataPoints"].Select(x => ((string)x).Split(',')[2]));
        var twoSeconds = await web.PostAsync("api/groupsamples", SampleQuery(oven, 2000));
        // The expected means are (23 + 22) / 2 = 22.5 and 25 alone, so the first value, 21.5,
        // falls in no interval that is counted.
        Assert.Equal(new[] { "22.5", "25" }, twoSeconds["groupSample"]["channels"][0]["dataPoints"].Select(x => ((string)x).Split(',')[2]));
        Assert.Equal(2000.0, (double)twoSeconds["groupSample"]["sampleIntervalOutput"]);
        // The statistics route is a GET, so the window goes in the query string as UTC times, with
        // the group id escaped.
        var range = $"groupId={Uri.EscapeDataString(oven)}&start=2020-01-01T01:00:00Z&end=2020-01-01T01:00:10Z";
        var statistics = JObject.Parse(await web.Http.GetStringAsync("api/groupsamples/statistics?" + range))["statistics"][0];
        // The mean is (21.5 + 23 + 22 + 25) / 4 = 91.5 / 4 = 22.875, taken over the raw values,
        // not over the 2 s means.
        Assert.Equal((21.5, 25.0, 21.5, 25.0, 22.875), ((double)statistics["first"], (double)statistics["last"], (double)statistics["min"], (double)statistics["max"], (double)statistics["mean"]));

        var csv = await web.Http.PostAsync("api/groupsamples/export", Json(new
        {
            groupSampleExportQuery = new { groupId = oven, start = FileStart, end = FileStart.AddSeconds(10), includeValues = true, includeHeaders = true, language = "en" }
        }));
        // Skips the header line, takes the last comma field of each remaining line and drops empty
        // results such as the one after the final newline. 23 and 22 are written with one decimal;
        // 25 appears as its status text.
        Assert.Equal(new[] { "21.5", "23.0", "22.0", "Over range" }, (await csv.Content.ReadAsStringAsync()).Split('\n').Skip(1).Select(x => x.Split(',').Last().Trim()).Where(x => x != ""));

        // The print dialog starts from the group's options (the Default ones set no grid lines) and
        // prints the recorded values, its table of values at 1 s.
        var options = JObject.Parse(await web.Http.GetStringAsync("api/printoptions?groupId=" + Uri.EscapeDataString(oven)));
        options["numMajorGridLines"] = 10;
        options["numMinorGridLines"] = 5;
        options["groupNameInTitle"] = true;
        options["valuesTableSampleInterval"] = 1000;
        // options is added as the same object, not a copy, so every later edit to options also
        // changes the body that print carries.
        var print = new JObject
        {
            ["groupId"] = oven, ["start"] = FileStart, ["end"] = FileStart.AddSeconds(10), ["sampleInterval"] = 0,
            ["language"] = "en", ["chartType"] = "linear", ["verticalEnd"] = 100, ["options"] = options
        };
        var pdf = await web.Http.PostAsync("api/groupsamples/downloadpdf", Json(new { groupSamplePrintQuery = print }));
        Assert.Equal(HttpStatusCode.OK, pdf.StatusCode);
        // Latin-1 maps each byte to exactly one character, so binary streams cannot break the
        // decoding and the plain PDF operators can be searched.
        var text = Encoding.Latin1.GetString(await pdf.Content.ReadAsByteArrayAsync());
        Assert.StartsWith("%PDF", text);
        // /Count in the PDF page tree is the page total. The trailing space keeps this from
        // matching a count such as 10.
        Assert.Contains("/Count 1 ", text);
        // The title is matched as a PDF literal string, written between parentheses.
        Assert.Contains("(Group: Oven)", text);
        Assert.Contains("Alarm 1 on Channel 3", text);

        // A named printer with no data-collection service connected: the print is sent nowhere, as to a service that has gone.
        options["printerName"] = "Office";
        // Only the status is checked, and it must be 200 even though the print goes nowhere.
        Assert.Equal(HttpStatusCode.OK, (await web.Http.PostAsync("api/groupsamples/print", Json(new { groupSamplePrintQuery = print }))).StatusCode);

        // A chart fitted to 100 mm, shorter than a page, takes one page.
        options["useFixedScaling"] = false;
        options["fitToPages"] = true;
        options["fitToPagesUnits"] = "mm";
        options["fitToPagesLength"] = 100;
        // pageCheck answers with the page count as a bare JSON number.
        Assert.Equal(1, (int)await web.PostAsync("api/groupsamples/pageCheck", print));
    }

    [Fact]
    public async Task StatisticsTakeEverySampleOfAWindowLongerThanMaxElasticResults()
    {
        await using var web = await WebService.StartAsAdminAsync();
        // 12,000 values, 1 through 12000. The window below runs to four hours after FileStart.
        await ImportAsync(web, "long.uhh", EvritorDataTests.BuildUhh(false, "Long", false, "Oven", 0xFE, Enumerable.Range(1, 12000).Select(x => (float)x).ToArray()));

        var range = $"groupId={Uri.EscapeDataString(await GroupIdAsync(web, "Long"))}&start=2020-01-01T01:00:00Z&end=2020-01-01T05:00:00Z";
        var statistics = JObject.Parse(await web.Http.GetStringAsync("api/groupsamples/statistics?" + range))["statistics"][0];
        // The mean of 1 to 12000 is (1 + 12000) / 2 = 6000.5. Statistics taken from only a first
        // page of hits would give a smaller last value, max and mean.
        Assert.Equal((1.0, 12000.0, 1.0, 12000.0, 6000.5), ((double)statistics["first"], (double)statistics["last"], (double)statistics["min"], (double)statistics["max"], (double)statistics["mean"]));
    }

    [Fact]
    public async Task AnAnnotationAndAnApprovalOfAnImportedBatchReadBackAsMessages()
    {
        await using var web = await WebService.StartAsAdminAsync();
        await ImportAsync(web, "oven.uhh", EvritorDataTests.BuildUhh(false, "Oven"));
        string oven = await GroupIdAsync(web, "Oven");

        // One annotation of each type at 1 s into the file. Note that the route and the annotation
        // type differ in spelling: approve versus Approved.
        foreach (var (route, type) in new[] { ("annotate", "Annotate"), ("approve", "Approved") })
        {
            await web.PostAsync("api/annotations/" + route, new
            {
                annotationRequest = new { groupIds = new[] { oven }, created = FileStart.AddSeconds(1), createdBy = "admin", content = route + " by test", annotationType = type },
                signatures = new { signature = new { } }
            });
        }

        // Each message is reduced to its text and its kind; the kind arrives as an integer and is
        // cast to MessageType.
        var messages = (await web.PostAsync("api/groupsamples", SampleQuery(oven, 0)))["groupSample"]["messages"].Select(x => (content: (string)x["content"], kind: (MessageType)(int)x["messageType"])).ToList();
        // Annotation messages name the batch they fall in (oven) and end with the annotation text.
        Assert.Contains(messages, x => x.content.Contains("Batch: oven") && x.content.EndsWith("Annotation: annotate by test") && x.kind == MessageType.AnnotationAnnotate);
        Assert.Contains(messages, x => x.content.Contains("Batch: oven") && x.content.EndsWith("Annotation: approve by test") && x.kind == MessageType.AnnotationApproved);
        // The approval type's number, sent as a string, filters the messages to that kind, so only
        // the approval is left.
        var approvals = (await web.PostAsync("api/groupsamples", SampleQuery(oven, 0, ((int)MessageType.AnnotationApproved).ToString())))["groupSample"]["messages"];
        Assert.EndsWith("Annotation: approve by test", (string)Assert.Single(approvals)["content"]);
    }

    [Fact]
    public async Task UhhMessagesReadBackAsTheKindsOfTheirCategories()
    {
        await using var web = await WebService.StartAsAdminAsync();
        // Its alarm at 3 s has no alarm type.
        await ImportOvenWithMessagesAsync(web, new[] { (2UL, "Logged in", MessageCategories.Login), (4UL, "Power on", MessageCategories.Power) });

        var messages = (await web.PostAsync("api/groupsamples", SampleQuery(await GroupIdAsync(web, "Oven"), 0)))["groupSample"]["messages"];
        // The expected order is by time: the login at 2 s, the file's alarm at 3 s and the power
        // message at 4 s. This shows the spliced records take their place among the file's own
        // messages.
        Assert.Equal(new[] { ("Logged in", MessageType.Login), ("Alarm 1 on Channel 3", MessageType.Alarm), ("Power on", MessageType.Power) },
            messages.Select(x => ((string)x["content"], (MessageType)(int)x["messageType"])));
    }

    [Fact]
    public async Task SamplesOfAWindowWithMoreMessagesThanMaxElasticResultsCarryEveryMessage()
    {
        await using var web = await WebService.StartAsAdminAsync();
        // 12,000 Power messages at 2 s, besides the file's alarm at 3 s.
        await ImportOvenWithMessagesAsync(web, Enumerable.Repeat((2UL, "Power on", MessageCategories.Power), 12000));

        var messages = (await web.PostAsync("api/groupsamples", SampleQuery(await GroupIdAsync(web, "Oven"), 0)))["groupSample"]["messages"];
        // Both counts sit in one tuple. All 12,000 inserted messages and the single alarm must
        // arrive, even though their number passes the result cap named in the test.
        Assert.Equal((12000, 1), (messages.Count(x => (string)x["content"] == "Power on"), messages.Count(x => (string)x["content"] == "Alarm 1 on Channel 3")));
    }

    [Fact]
    public async Task TheReportBridgeListsTheImportedInstrumentsWithTheirGroupsChannelsAndValues()
    {
        await using var web = await WebService.StartAsAdminAsync();
        await ImportAsync(web, "oven.uhh", EvritorDataTests.BuildUhh(false, "Oven", false, "Oven", 0xFE, 21.5f, 23f, 22f));
        // The two files differ in the last MAC byte, 0xFE and 0xFD, which come back as the last
        // two hex digits of macAddr.
        await ImportAsync(web, "kiln.uhh", EvritorDataTests.BuildUhh(false, "Kiln", false, "Kiln", 0xFD));
        var window = new { start = FileStart.AddHours(-1), end = FileStart.AddHours(1) };

        // Each instrument by name and MAC address, with its group from its first sample to its end.
        var instruments = await web.PostAsync("api/dreamreports/instruments", window);
        // Each instrument is flattened to its name, its MAC and its only group's name, then
        // sorted, so the route's own order does not matter.
        Assert.Equal(new[] { "Kiln 001A2B3C4DFD Kiln", "Oven 001A2B3C4DFE Oven" }, instruments.Select(x => $"{x["name"]} {x["macAddr"]} {x["groups"].Single()["name"]}").Order());
        Assert.All(instruments, x => Assert.Equal((FileStart.AddSeconds(1), FileStart.AddSeconds(5)), ((DateTime)x["groups"][0]["start"], (DateTime)x["groups"][0]["end"])));
        var page = await web.PostAsync("api/dreamreports/instruments1", new { window.start, window.end, startIndex = 0, fetchSize = 1 });
        // With two instruments, a fetchSize of 1 returns one of them and reports
        // MoreDataAvailable.
        Assert.Equal((1, (int)DreamReportsController.Status.ResultCode.MoreDataAvailable), (page["instruments"].Count(), (int)page["result"]));
        // sql1 runs the statement on the stored documents: each group with its instrument.
        var metadata = web.Host.Services.GetRequiredService<IElasticIndexing>().GetMetadataIndex(web.Host.Services.GetRequiredService<Evritor.Reviewer.Data.Interfaces.IDataConfiguration>().OrganisationId);
        var sql = await web.PostAsync("api/dreamreports/sql1", new { sql = $"SELECT groupName, instrumentName FROM \"{metadata}\" WHERE docType = 'group'", fetchSize = 10 });
        // The column names, the sorted group and instrument pairs, and the result code are joined
        // into one string, so a single comparison checks all three.
        Assert.Equal("groupName instrumentName: Kiln Kiln, Oven Oven; Success", $"{sql["columns"][0]["name"]} {sql["columns"][1]["name"]}: {string.Join(", ", sql["columns"][0]["strings"].Zip(sql["columns"][1]["strings"], (g, i) => $"{g} {i}").Order())}; {(DreamReportsController.Status.ResultCode)(int)sql["result"]}");

        var oven = new { instrumentName = "Oven", macAddr = "001A2B3C4DFE", groupName = "Oven", window.start, window.end };
        // The batch starts at FileStart itself, a second before the group's first sample, and ends
        // at 5 s with the group.
        Assert.Equal(new[] { ("oven", FileStart, FileStart.AddSeconds(5)) }, (await web.PostAsync("api/dreamreports/batches", oven)).Select(x => ((string)x["batchName"], (DateTime)x["batchStart"], (DateTime)x["batchEnd"])));
        var channel = (await web.PostAsync("api/dreamreports/segments", oven)).Single()["channels"].Single();
        Assert.Equal(("ch_003_r", "Temp"), ((string)channel["channelNumber"], (string)channel["channelName"]));
        // The channel's values a second apart; values1 pages them (values has no FetchSize).
        var values = new { oven.instrumentName, oven.macAddr, oven.groupName, channelNumber = "ch_003_r", window.start, window.end, sampleInterval = 1000, fetchSize = 2 };
        // values ignores fetchSize 2 and returns all three values, one per second.
        Assert.Equal(new[] { 21.5, 23, 22 }, (await web.PostAsync("api/dreamreports/values", values)).Select(x => (double)x["pointValue"]));
        // values1 stops after two values and reports MoreDataAvailable.
        var values1 = await web.PostAsync("api/dreamreports/values1", values);
        Assert.Equal(new[] { 21.5, 23 }, values1["values"].Select(x => (double)x["pointValue"]));
        Assert.Equal((int)DreamReportsController.Status.ResultCode.MoreDataAvailable, (int)values1["result"]);
        // The with expression copies the anonymous body with one member changed; an unknown
        // channel number is answered with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await web.Http.PostAsync("api/dreamreports/values", Json(values with { channelNumber = "ch_009_r" }))).StatusCode);
        // Two hours at 1 ms would be more than 500000 samples.
        Assert.Equal(HttpStatusCode.RequestEntityTooLarge, (await web.Http.PostAsync("api/dreamreports/values", Json(values with { sampleInterval = 1 }))).StatusCode);
    }

    [Fact]
    public async Task TheGroupListIsSortedByStartTimeOrByName()
    {
        await using var web = await WebService.StartAsync();
        // A random eight-character suffix keeps the user name unique. The returned user object is
        // passed to IGroups below.
        var admin = await web.AddUserAsync("sorter" + Guid.NewGuid().ToString("N")[..8], "Passw0rd!Reviewer", "Admin");
        await web.LogInAsync(admin.UserName, "Passw0rd!Reviewer");
        // Imported out of name and time order: Beta from 20 s, Gamma from 0 s, Alpha from 10 s.
        foreach (var (name, start) in new[] { ("Beta", 3620u), ("Gamma", 3600u), ("Alpha", 3610u) })
        {
            // All three files share one instrument, so the report bridge below lists a single
            // instrument with three groups.
            await ImportAsync(web, name + ".uhh", EvritorDataTests.BuildUhh(start, Evritor.Data.StatusType.GoodPv, false, name));
        }

        // The group list behind the web pages' group cards (IGroups; no route of this version serves it).
        using var scope = web.Host.Services.CreateScope();
        // Every call resolves IGroups from the same scope. The two-hour window around FileStart
        // covers all three groups, and a page size of 10 holds them on one page.
        async Task<IEnumerable<string>> Sorted(CardSortOrder order) => (await scope.ServiceProvider.GetRequiredService<IGroups>().GetGroupsWithFilters(admin, new GroupDataRangeQuery
        {
            Start = FileStart.AddHours(-1), End = FileStart.AddHours(1), CurrentPage = 1, PageSize = 10, CardSortOrder = order
        }, false)).Groups.Select(x => x.GroupName);
        Assert.Equal(new[] { "Gamma", "Alpha", "Beta" }, await Sorted(CardSortOrder.StartDateAscending));
        Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, await Sorted(CardSortOrder.AlphanumericAscending));
        // The report bridge's instrument list takes the default order, start time ascending.
        var instrument = (await web.PostAsync("api/dreamreports/instruments", new { start = FileStart.AddHours(-1), end = FileStart.AddHours(1) })).Single();
        Assert.Equal(new[] { "Gamma", "Alpha", "Beta" }, instrument["groups"].Select(x => (string)x["name"]));
    }

    [Fact]
    public async Task AnInstrumentPickedFromTheGroupListsInstrumentsFiltersToItsGroups()
    {
        await using var web = await WebService.StartAsync();
        var admin = await web.AddUserAsync("picker" + Guid.NewGuid().ToString("N")[..8], "Passw0rd!Reviewer", "Admin");
        await web.LogInAsync(admin.UserName, "Passw0rd!Reviewer");
        // Line 4 from the instrument Oven, and Line 5 from one with an empty name.
        await ImportAsync(web, "oven.uhh", EvritorDataTests.BuildUhh(false, "Line 4"));
        // The empty name and the MAC ending 0xFD make this a second, distinct instrument.
        await ImportAsync(web, "unnamed.uhh", EvritorDataTests.BuildUhh(false, "Line 5", instrument: "", macEnd: 0xFD));

        using var scope = web.Host.Services.CreateScope();
        var groups = scope.ServiceProvider.GetRequiredService<IGroups>();
        GroupDataRangeQuery Query(List<Evritor.Reviewer.Domain.InstrumentResponse> instruments) => new() { Start = FileStart.AddHours(-1), End = FileStart.AddHours(1), CurrentPage = 1, PageSize = 10, Instruments = instruments };
        // Query(null) applies no instrument filter, and the Instruments list in the response gives
        // the two choices.
        var instruments = (await groups.GetGroupsWithFilters(admin, Query(null), false)).Instruments;
        Assert.Equal(2, instruments.Count);
        foreach (var instrument in instruments)
        {
            var picked = await groups.GetGroupsWithFilters(admin, Query(new() { instrument }), false);
            // Picking one instrument must return exactly the group names in its
            // GroupNameInstrument keys, in that order.
            Assert.Equal(instrument.GroupNameInstrument.Keys, picked.Groups.Select(x => x.GroupName));
        }
    }

    /// <summary>
    /// Serialises through JObject, so anonymous objects and JObjects are sent as the same JSON text
    /// with a UTF-8 application/json content type.
    /// </summary>
    private static StringContent Json(object body) => new(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json");
}
