/*
 * Integration tests that write Uhh log files or build one byte by byte, feed them through
 * UhhFileImporter and the Elastic consumer into a running Elasticsearch, and read groups,
 * messages, sample files and batches back out. Every test creates its own Store, and must call
 * Indexing.DatabaseInit before Store.Import so the indices exist before anything is written.
 * Import runs synchronously, so the assertions that follow it see what the importer wrote.
 * Temporary directories and files are deleted in finally blocks, so they are removed even when an
 * assertion fails.
 */
using Evritor.Data.Uhh;
using Evritor.Reviewer.Data.ElasticSearch;
using Evritor.Reviewer.Data.ElasticSearch.DataConsumers;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.UhhLogger;
using Nest;
using Xunit;

namespace Reviewer.Tests;

/// <summary>
/// xUnit runs the tests of every class in the "web service" collection one after another, never in
/// parallel with each other.
/// </summary>
[Collection("web service")]
public class ReviewerDataTests
{
    // The Elasticsearch stand-in that .ci/run starts; REVIEWER_ES_URL points elsewhere for a local run.
    private static readonly string EsUrl = Environment.GetEnvironmentVariable("REVIEWER_ES_URL") ?? "http://127.0.0.1:9200";

    /// <summary>
    /// Fixed settings handed to every Elastic data class; only OrganisationId differs from one
    /// instance to the next.
    /// </summary>
    private sealed class DataConfiguration : IDataConfiguration
    {
        // A new organisation per test, so its indices are its own.
        public int OrganisationId { get; } = Random.Shared.Next(100000, 999999);
        public int MaxElasticResults => 10000;
        public int NumberOfReplicas => 0;
        public int NumberOfShards => 1;
        public string ESLocation => EsUrl;
        public string DataPath => Path.GetTempPath();
    }

    /// <summary>
    /// Wires the Elastic data classes for one test over a single ElasticClient, ElasticIndexing and
    /// DataConfiguration, so the importer writes through the same objects the assertions read
    /// through.
    /// </summary>
    private sealed class Store
    {
        public readonly DataConfiguration Config = new();
        public readonly ElasticClient Client;
        public readonly ElasticIndexing Indexing;
        public readonly ElasticGroupData Groups;
        public readonly ElasticImportData Imports;
        public readonly ElasticMessageData Messages;

        public Store()
        {
            Client = new ElasticClient(new ConnectionSettings(new Uri(EsUrl)));
            Indexing = new ElasticIndexing(Client, Config);
            Groups = new ElasticGroupData(Client, Indexing, Config, null);
            Imports = new ElasticImportData(Client, Indexing, Config);
            // ElasticMessageData gets an ElasticBatchData of its own, and Import builds another
            // one, both over the same client, indexing and configuration.
            Messages = new ElasticMessageData(Client, Indexing, Config, new ElasticBatchData(Client, Indexing, Config));
        }

        /// <summary>
        /// Imports one file synchronously; the bare file name is both FileId and FileName, so
        /// importing the same path twice reuses the same id, which the reimport tests rely on.
        /// </summary>
        public void Import(string file)
        {
            var consumer = new UhhElasticConsumer(Groups, Imports, new ElasticBatchData(Client, Indexing, Config), Messages,
                new ElasticGroupSampleData(Client, Indexing, Config))
            {
                FileId = Path.GetFileName(file),
                FileName = Path.GetFileName(file)
            };
            // Disposing the reader at the end of Import also closes the file stream it wraps.
            using var reader = new BinaryReader(File.OpenRead(file));
            new UhhFileImporter().ReadUhhFile(reader, Path.GetFileName(file), consumer);
        }
    }

    /// <summary>
    /// Logs two Audit messages at the given times, closes the logger, and returns the one .uhh file
    /// it left in dir; Assert.Single fails the test if there are none or several.
    /// </summary>
    private static string WriteUhh(string dir, DateTime first, DateTime second)
    {
        using (var logger = new UhhLogger(dir))
        {
            Assert.True(logger.LogMessage("Audit", "admin logged in", 0, first));
            Assert.True(logger.LogMessage("Audit", "admin printed", 0, second));
        }
        return Assert.Single(Directory.GetFiles(dir, "*.uhh"));
    }

    [Fact]
    public async Task UhhFileGoesThroughTheConsumerIntoGroupRecordsAndBackOut()
    {
        // A fresh directory for each run; the "N" format writes the Guid as 32 hex digits without
        // hyphens.
        string dir = Path.Combine(Path.GetTempPath(), "uhh004-" + Guid.NewGuid().ToString("N"));
        try
        {
            // The start record's ticks (tenths of a second since 1970, seven bits a byte) begin
            // with 0xFF, which the file escapes.
            long ticks = (DateTime.UtcNow.AddMinutes(-2) - DateTime.UnixEpoch).Ticks / 1000000 / 128 * 128 + 127;
            // Multiplying by the same 1000000 turns the rounded count back into DateTime ticks, so
            // first falls exactly on a count whose low seven bits are all ones; a count of 300,
            // for example, becomes 300 / 128 * 128 + 127 = 383.
            var first = DateTime.UnixEpoch.AddTicks(ticks * 1000000);
            string file = WriteUhh(dir, first, first.AddMinutes(1));
            var store = new Store();
            // The indices must exist before Import writes into them.
            Assert.True(await store.Indexing.DatabaseInit());

            store.Import(file);

            // Both messages share the Audit group, so exactly one group may come back.
            var group = Assert.Single(await store.Groups.GetGroups());
            Assert.Equal("Audit", group.GroupName);
            Assert.Equal(group.Id, (await store.Groups.GetGroup(group.Id)).Id);
            // first has to lie within the group's span, with a second of slack on each side.
            Assert.InRange(first, group.StartTime.AddSeconds(-1), group.EndTime.AddSeconds(1));
            Assert.Single(await store.Groups.GetGroupsWithDataInRange(first.AddHours(-1), first.AddHours(1)));
            // A window that ends two hours before first holds no data, so no group may be returned
            // for it.
            Assert.Empty(await store.Groups.GetGroupsWithDataInRange(first.AddHours(-3), first.AddHours(-2)));

            var messages = await store.Messages.GetAllMessages(group.Id, first.AddHours(-1), first.AddHours(1), 100);
            // Sorting by text keeps the assertion independent of the order in which the store
            // returns the messages.
            Assert.Equal(new[] { "admin logged in", "admin printed" }, messages.Select(m => m.Message).OrderBy(m => m));
        }
        finally
        {
            // Recursive, so the .uhh file is removed along with the directory.
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public async Task ReimportingAFileThatGrewKeepsItsStartAndMovesItsEnd()
    {
        string dir = Path.Combine(Path.GetTempPath(), "uhh004-" + Guid.NewGuid().ToString("N"));
        try
        {
            var first = DateTime.UtcNow.AddMinutes(-3);
            var store = new Store();
            Assert.True(await store.Indexing.DatabaseInit());
            using (var logger = new UhhLogger(dir))
            {
                Assert.True(logger.LogMessage("Audit", "admin logged in", 0, first));
                Assert.True(logger.LogMessage("Audit", "admin printed", 0, first.AddMinutes(1)));
                // The file is imported while the logger is still open, after two messages; the
                // third message is logged afterwards, so the same file grows.
                store.Import(Assert.Single(Directory.GetFiles(dir, "*.uhh")));
                Assert.True(logger.LogMessage("Audit", "admin logged out", 0, first.AddMinutes(2)));
            }
            string file = Assert.Single(Directory.GetFiles(dir, "*.uhh"));
            // before reflects only the first import, because it is read ahead of the second Import
            // call.
            var before = await store.Imports.GetSampleFile(Path.GetFileName(file));

            store.Import(file);

            var after = await store.Imports.GetSampleFile(Path.GetFileName(file));
            Assert.Equal(before.StartTime, after.StartTime);
            // The end has to move forward, since the third message lies a minute after the second.
            Assert.True(after.EndTime > before.EndTime);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public async Task ReimportingTheSameFileKeepsOneGroupAndAddsNoMessageTwice()
    {
        string dir = Path.Combine(Path.GetTempPath(), "uhh004-" + Guid.NewGuid().ToString("N"));
        try
        {
            var first = DateTime.UtcNow.AddMinutes(-2);
            string file = WriteUhh(dir, first, first.AddMinutes(1));
            var store = new Store();
            Assert.True(await store.Indexing.DatabaseInit());

            store.Import(file);
            // The same unchanged file is imported twice in a row.
            store.Import(file);

            // The group's id comes from its identifying settings, and the second import starts
            // where the first one ended.
            var group = Assert.Single(await store.Groups.GetGroups());
            var messages = await store.Messages.GetAllMessages(group.Id, first.AddHours(-1), first.AddHours(1), 100);
            // Exactly the two logged messages come back, so the second import added none.
            Assert.Equal(2, messages.Count);
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public async Task ABatchHeaderStoresItsBatchWithTheSegmentsTimezoneOffset()
    {
        // Start at 01:00:00 (2020, one tick a second), a segment at UTC+1 (3600000 ms) without
        // channels, a batch header at 01:00:01 with no later batch, and the end at 01:00:05.
        var w = new EvritorDataTests.UhhWriter();
        w.Record(256).Bytes((byte)'U', (byte)'H', (byte)'H', 0, 35).VarUInt(3600).VarUInt(0).Bytes(0, 0, 0, 0).Bytes(0, 0, 1, 0).Checksum();
        w.Record(258).Str("2.0").VarUInt(60).Bytes(0, 0x1A, 0x2B, 0x3C, 0x4D, 0xFE).Bytes(1).U16(2020).Bytes(1).Checksum();
        w.Record(259).Str("1.0").Bytes(0).Str("Oven").Str("Line 4").Str("").U16(0).VarUInt(1).VarUInt(1).Bytes(0)
            .Str("en").Str("GB").Str("CET").Bytes(0, 0x36, 0xEE, 0x80).Str("").Str("").Bytes(0).Checksum();
        w.Record(284).Bytes(1).VarUInt(3601).Bytes(0, 0, 0, 0).Str("op").VarUInt(1).Str("Batch").Str("b1").Checksum();
        w.Record(257).VarUInt(0).VarUInt(3605).VarUInt(0).VarUInt(1).Bytes(0).Checksum();
        // A unique .uhh file in the temp directory, written whole before the store reads it.
        string file = Path.Combine(Path.GetTempPath(), "batch-" + Guid.NewGuid().ToString("N") + ".uhh");
        File.WriteAllBytes(file, w.ToArray());
        try
        {
            var store = new Store();
            Assert.True(await store.Indexing.DatabaseInit());

            store.Import(file);

            var start = new DateTimeOffset(2020, 1, 1, 1, 0, 0, TimeSpan.Zero);
            // A ten-second window from 01:00:00 UTC holds the batch header at 01:00:01, and
            // exactly one batch may come back.
            var batch = Assert.Single(await new ElasticBatchData(store.Client, store.Indexing, store.Config).GetBatches(start, start.AddSeconds(10)));
            // One tuple comparison checks both the name and the offset, the offset in milliseconds
            // as it was written into the segment.
            Assert.Equal(("b1", 3600000), (batch.BatchName, batch.TimezoneOffset));
        }
        finally
        {
            File.Delete(file);
        }
    }
}
