/*
 * Tests the web service's data and service layers directly: CSV and HTML table exports of an
 * in-memory group sample, translation lookups, the inbox import into Elasticsearch, and the
 * history kept by a live OPC UA node. The inbox test builds its own container from the Settings
 * class and records, through Recorder proxies, the calls the import makes to services it only
 * notifies. Several tests set static state, the date formats and the browser language, that later
 * tests in the process also see.
 */
using System.Reflection;
using System.Text;
using Evritor.Data.Pkd;
using Evritor.Data.Uhh;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.ElasticSearch;
using Evritor.Reviewer.Data.ElasticSearch.DataConsumers;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Exports;
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.OpcUa;
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.Services;
using Evritor.Reviewer.Services.Enumerations;
using Evritor.Reviewer.Services.ExportFormatting;
using Evritor.Reviewer.Services.ExportFormatting.Html;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Nest;
using Xunit;

namespace Reviewer.Tests;

[Collection("web service")]
public class EvritorReviewerTests
{
    // The Elasticsearch stand-in that .ci/run starts; REVIEWER_ES_URL points elsewhere for a local run.
    private static readonly string EsUrl = Environment.GetEnvironmentVariable("REVIEWER_ES_URL") ?? "http://127.0.0.1:9200";

    /// <summary>The web service's settings, as its ApiConfiguration gives them to the data and service layers.</summary>
    private sealed class Settings : IDataConfiguration, Evritor.Reviewer.Services.Interfaces.IConfiguration
    {
        /// <summary>
        /// Next's upper bound is exclusive, so the id lies between 100000 and 999998; each Settings
        /// instance draws its own.
        /// </summary>
        public int OrganisationId { get; } = Random.Shared.Next(100000, 999999);
        public int MaxElasticResults => 10000;
        public int NumberOfReplicas => 0;
        public int NumberOfShards => 1;
        public string ESLocation => EsUrl;
        /// <summary>
        /// The only per-test setting; the inbox test finds archived files under DataPath/Archive.
        /// </summary>
        public string DataPath { get; init; }
        public int MaxPoints => 10000;
        public string ArchivePath => "Archive";
        public string RejectPath => "Rejects";
        public string EnterpriseHttpPort => "";
        public string PdfConverterLicenseKey => "";
        public string UserInterfaceVersion => "";
        public bool UserInterfaceDebug => false;
        public string ApiRootPath => "";
        public string SSLCertificatesPath => "";
        public string RootFolder => "";
    }

    /// <summary>Records the calls made on a service the import only notifies (printing, user profiles).</summary>
    public class Recorder : DispatchProxy
    {
        public readonly List<string> Calls = new();

        /// <summary>
        /// Every call is recorded by method name only; the lock keeps concurrent calls from
        /// corrupting the list.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args)
        {
            lock (Calls) Calls.Add(method.Name);
            // Task-returning methods get a completed task, so callers can await them; any other
            // return type gets null.
            return method.ReturnType == typeof(Task) ? Task.CompletedTask : null;
        }
    }

    [Fact]
    public async Task CsvExportOfAGroupSampleWritesLocalTimesAndValuesInTheLanguagesFormat()
    {
        // The formats are static, so this sets the UK ones the expected lines rely on: time with
        // milliseconds, then day/month/year.
        GlobalDateFormats.LongFormatWithMs = DateFormatStrings.LongFormatWithMs("UK", false);
        GlobalDateFormats.ShortDateFormat = DateFormatStrings.ShortDateFormat("UK");
        GlobalDateFormats.TimesFormatShortWithAMPM = DateFormatStrings.TimesFormatShortWithAMPM("UK");
        // 08:00 UTC at an offset of 3600000 ms, one hour, without daylight saving shows as
        // 09:00:00.000.
        var t0 = new DateTime(2026, 3, 1, 8, 0, 0, DateTimeKind.Utc);
        // One shared mode with one decimal place, which is why Door's 1 is written as 1,0.
        var mode = new ChannelMode { NumberOfDecimalPlaces = 1 };
        Channel NewChannel(string name, params double[] values) => new Channel
        {
            ChannelName = name,
            DataPoints = values.Select((v, i) => new ChannelDataPoint
            {
                Recorded = t0.AddMinutes(i), Mode = mode, Value = new ChannelExactDataValue { PointValue = v, HasValue = true }
            }).ToList()
        };
        var sample = new GroupSample
        {
            GroupName = "Oven 1",
            DaylightSavings = new DaylightSavings { Use = false },
            TimezoneOffset = 3600000, // UTC+1, in milliseconds
            Channels = new List<Channel> { NewChannel("Temp", 12.5, 13.2), NewChannel("Door", 1) },
            Messages = new List<Message>()
        };
        var formatter = new CsvFormatter(new Translations(), null);

        // Language "de" picks the column separator, the decimal comma and the header text; the
        // date format comes from the static formats set above.
        var export = await formatter.CreateExport(new ExportDefinition { Sample = sample, Language = "de", IncludeHeaders = true, UseDateTimeStringFormat = true });

        // German: ";" between columns, decimal commas, translated header; the Door column stays empty where it has no point.
        Assert.StartsWith("Oven 1_", export.FileName);
        // The content starts with the UTF-8 byte order mark, which is skipped before splitting.
        Assert.Equal(new byte[] { 0xEF, 0xBB, 0xBF }, export.Content.Take(3));
        // RemoveEmptyEntries drops the empty piece after the final line break.
        var lines = Encoding.UTF8.GetString(export.Content, 3, export.Content.Length - 3).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        // Only the header ends with a separator; Door has a point at 09:00 only, so the 09:01 row
        // ends with an empty column.
        Assert.Equal(new[]
        {
            "Datum und Uhrzeit;Temp;Door;",
            "09:00:00.000 01/03/2026;12,5;1,0",
            "09:01:00.000 01/03/2026;13,2;"
        }, lines);
    }

    [Fact]
    public async Task AMessageTallerThanAPageIsPrintedInTheTableOnAPageOfItsOwn()
    {
        var t0 = new DateTime(2026, 3, 1, 8, 0, 0, DateTimeKind.Utc);
        var sample = new GroupSample
        {
            DaylightSavings = new DaylightSavings { Use = false },
            Channels = new List<Channel>(),
            Messages = new List<Message> { new() { Created = t0, Content = new string('x', 4000) }, new() { Created = t0.AddMinutes(1), Content = "Door opened" } }
        };
        // 28 rows a page and 100 characters a line drive the page split worked out below.
        var definition = new ChartExportDefinition
        {
            Sample = sample, Language = "en", IncludeMessagesInTable = true, CanRenderValuesTableAtRequestedSampleInterval = true,
            MaximumRowsPerPage = 28, AverageMessageCharactersPerLine = 100, PrintDetailSettings = new()
        };

        // 4000 characters at 100 a line take 41 lines, about 30 rows: more than the 28 of a page.
        var pages = await Task.Run(() => new HtmlTableFormatter(new Translations()).GenerateTablePages(definition, new())).WaitAsync(TimeSpan.FromSeconds(30));
        // The long message fills page one alone and the short one moves to page two; a third page,
        // or both messages on one page, fails.
        Assert.Equal(2, pages.Count);
        Assert.Contains(new string('x', 4000), pages[0]);
        Assert.Contains("Door opened", pages[1]);
    }

    [Fact]
    public void TranslationsFollowTheLanguagePrefixThenTheBrowserLanguageAndMarkWhatTheyLack()
    {
        var translations = new Translations();
        // Cleared first, so the English fallback below does not depend on what an earlier test
        // set.
        BrowserLanguage.CurrentBrowserLanguage = null;
        try
        {
            // "de-CH" resolves by its language prefix "de".
            Assert.Equal("Mitteilungen", translations.Translate(TranslationKey.CsvHeaderMessages, "de-CH"));
            // Without a language of its own a lookup takes the browser's, and English before a browser reported one.
            Assert.Equal("Messages", translations.Translate(TranslationKey.CsvHeaderMessages));
            BrowserLanguage.CurrentBrowserLanguage = "es";
            // An unknown language falls back to the browser language, here Spanish.
            Assert.Equal("Mensajes", translations.Translate(TranslationKey.CsvHeaderMessages, "none"));
            // "sv" gets the key name with a marker instead of a fallback text.
            Assert.Equal("CsvHeaderMessages !MISSING DICTIONARY!", translations.Translate(TranslationKey.CsvHeaderMessages, "sv"));
        }
        finally
        {
            // Reset so later tests see no browser language.
            BrowserLanguage.CurrentBrowserLanguage = null;
        }
    }

    [Fact]
    public async Task InBoxServiceImportsADroppedUhhFileAndArchivesIt()
    {
        // A fresh folder per run, deleted in finally.
        string dataPath = Path.Combine(Path.GetTempPath(), "inbox008-" + Guid.NewGuid().ToString("N"));
        var settings = new Settings { DataPath = dataPath };
        var printing = DispatchProxy.Create<IPrinting, Recorder>();
        // Registers the import path's pieces, with Recorder proxies for printing, user profiles
        // and notifications. The factory resolves consumers lazily; no IPkdDataConsumer is
        // registered, so GetService returns null for it and only the uhh path is set up.
        var services = new ServiceCollection()
            .AddSingleton<IDataConfiguration>(settings)
            .AddSingleton<Evritor.Reviewer.Services.Interfaces.IConfiguration>(settings)
            .AddSingleton<IElasticClient>(new ElasticClient(new ConnectionSettings(new Uri(EsUrl))))
            .AddSingleton<IElasticIndexing, ElasticIndexing>()
            .AddTransient<IElasticGroupData, ElasticGroupData>()
            .AddTransient<IElasticImportData, ElasticImportData>()
            .AddTransient<IElasticBatchData, ElasticBatchData>()
            .AddTransient<IElasticMessageData, ElasticMessageData>()
            .AddTransient<IElasticGroupSampleData, ElasticGroupSampleData>()
            .AddTransient<IImportData, ImportData>()
            .AddTransient<IMessageData, MessageData>()
            .AddTransient<IFileStorage, FileStorage>()
            .AddTransient<IUhhDataConsumer, UhhElasticConsumer>()
            .AddTransient(provider => new ImportServiceFactory(() => new UhhFileImporter(), () => new PkdFileImporter(),
                () => provider.GetService<IUhhDataConsumer>(), () => provider.GetService<IPkdDataConsumer>()))
            .AddSingleton(printing)
            .AddSingleton(DispatchProxy.Create<IUserProfile, Recorder>())
            .AddSingleton(DispatchProxy.Create<INotificationService, Recorder>())
            .AddSingleton<IOpcUaService>(new OpcUaService(null, new OpcUaServerSettings()))
            .AddTransient<IImports, Imports>()
            .AddSingleton<InBoxService>()
            .BuildServiceProvider();
        var fileStorage = services.GetRequiredService<IFileStorage>();
        try
        {
            // Index set-up must succeed before any import.
            Assert.True(await services.GetRequiredService<IElasticIndexing>().DatabaseInit());
            var first = DateTime.UtcNow.AddMinutes(-2);
            string loggerPath = Path.Combine(dataPath, "Logger");
            // The logger is disposed before the copy, so the file is complete when it reaches the
            // inbox.
            using (var logger = new Evritor.Reviewer.UhhLogger.UhhLogger(loggerPath))
            {
                Assert.True(logger.LogMessage("Audit", "admin logged in", 0, first));
            }
            string fileName = Path.GetFileName(Assert.Single(Directory.GetFiles(loggerPath, "*.uhh")));
            // Makes sure the inbox folder exists before the copy.
            fileStorage.CreateDirectory(fileStorage.InBoxPath);
            File.Copy(Path.Combine(loggerPath, fileName), Path.Combine(fileStorage.InBoxPath, fileName));
            var inbox = services.GetRequiredService<InBoxService>();

            inbox.Start();
            var groups = services.GetRequiredService<IElasticGroupData>();
            // Waits up to 30 seconds (150 × 200 ms) until neither the inbox nor its work folder
            // holds files and Elasticsearch reports a group.
            for (int i = 0; i < 150 && (inbox.GetFileCount() + inbox.GetWorkFileCount() > 0 || !(await groups.GetGroups()).Any()); i++)
            {
                await Task.Delay(200);
            }
            inbox.Stop();

            Assert.Equal("Audit", Assert.Single(await groups.GetGroups()).GroupName);
            Assert.Equal(0, inbox.GetFileCount() + inbox.GetWorkFileCount());
            // The processed file is moved somewhere under DataPath/Archive; none may land in
            // Rejects.
            Assert.Single(Directory.GetFiles(Path.Combine(dataPath, "Archive"), fileName, SearchOption.AllDirectories));
            Assert.False(Directory.Exists(fileStorage.RejectsPath) && Directory.EnumerateFiles(fileStorage.RejectsPath).Any());
            // A new group is a new instrument name for the printing side.
            Assert.Contains(nameof(IPrinting.UpdateInstrumentName), ((Recorder)(object)printing).Calls);
        }
        finally
        {
            Directory.Delete(dataPath, true);
        }
    }

    [Fact]
    public void ALiveInstrumentPointKeepsHistoryForItsRecordingTimespanOnly()
    {
        // A recording timespan of 10 bounds the node's history.
        var source = new ReviewerServices.Data.Models.ViewModels.InstrumentCardViewModel { ModbusInfo = new ReviewerServices.Data.Models.ModbusInstrumentInfo { RecordingTimespan = 10 } };
        var node = new Evritor.Reviewer.Services.OpcUaModel.Nodes.LiveInstrumentNode(null, source, null);
        node.LiveInstrumentNodeUpdate("Temp", true);

        // A value from an hour ago is dropped when the next one is written.
        node.WriteValue("Temp", 20.5, NormeTra.UaBase.StatusCodes.Good, DateTime.UtcNow.AddHours(-1));
        node.WriteValue("Temp", 21.5, NormeTra.UaBase.StatusCodes.Good, DateTime.UtcNow);

        // The widest time range, so a value missing from the result was removed by the node's
        // retention, not by the query.
        var history = node.GetHistoricalValue("Temp", DateTime.MinValue, DateTime.MaxValue, 0, false, NormeTra.UaBase.TimestampsToReturn.Source);
        Assert.Equal(21.5, Assert.Single(history).Value.Value);
    }
}
