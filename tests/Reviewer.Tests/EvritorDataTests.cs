using Evritor.Data;
using Evritor.Data.Pkd;
using Evritor.Data.Pkd.FileRecord;
using Evritor.Data.Uhh;
using Evritor.Data.Uhh.FileRecord;
using log4net;
using Xunit;

namespace Reviewer.Tests;

public class EvritorDataTests
{
    /// <summary>
    /// BuildUhh's start of 3600 s reads back as this time, so start seconds count from 2020-01-01
    /// 00:00 UTC.
    /// </summary>
    private static readonly DateTimeOffset FileStart = new(2020, 1, 1, 1, 0, 0, TimeSpan.Zero);

    [Fact]
    public void UhhFileIsValidatedAndReadRecordByRecord()
    {
        var reader = new BinaryReader(new MemoryStream(BuildUhh(corruptEndChecksum: false)));
        var importer = new UhhFileImporter();
        var consumer = new UhhRecorder();

        Assert.True(importer.IsUhhFile(reader, "line4.uhh"));
        // Each pass reads from the stream's position, so it is rewound before the next.
        reader.BaseStream.Position = 0;
        importer.ValidateUhhFile(reader, "line4.uhh");
        reader.BaseStream.Position = 0;
        importer.ReadUhhFile(reader, "line4.uhh", consumer);

        Assert.Equal(FileStart, consumer.Get<UhhStartRecord>().Timestamp);
        Assert.Equal("Line 4", consumer.Get<UhhSegmentRecord>().GroupName);
        Assert.Equal("Temp", consumer.Get<ChannelHeader>().Descriptor);
        Assert.Equal(20.0, consumer.Get<UhhReferenceDataRecord>().Data[0].Values[0].Value);
        UhhSampleDataRecord sample = consumer.Get<UhhSampleDataRecord>();
        Assert.Equal(21.5, sample.SampleData[0].Values[0].Value);
        Assert.Equal(FileStart.AddSeconds(1), sample.Timestamp);
        UhhMessageRecord message = consumer.Get<UhhMessageRecord>();
        Assert.Equal("Alarm 1 on Channel 3", message.Message);
        Assert.Equal(new List<int> { 3 }, message.ChannelIds);
        Assert.Equal("line4", consumer.Get<UhhBatchStartRecord>().Fields[0].Data);
        Assert.Equal(FileStart.AddSeconds(5), consumer.ClosedAt);
        Assert.Null(consumer.Response.IssueInfo);
    }

    [Fact]
    public void UhhChecksumErrorKeepsTheRecordsBeforeIt()
    {
        var consumer = new UhhRecorder();
        new UhhFileImporter().ReadUhhFile(new BinaryReader(new MemoryStream(BuildUhh(corruptEndChecksum: true))), "line4.uhh", consumer);

        Assert.Equal("ChecksumErrorException", consumer.Response.IssueInfo);
        Assert.NotNull(consumer.Get<UhhMessageRecord>());
        Assert.Null(consumer.Get<UhhEndRecord>());
        // The close time is the message record's 3 s, from the last record read intact.
        Assert.Equal(FileStart.AddSeconds(3), consumer.ClosedAt);
    }

    [Fact]
    public void UhhFileWithoutStartRecordIsRefused()
    {
        // The history record comes first and there is no start record.
        byte[] file = new UhhWriter().Record(258).Str("2.0").Checksum().ToArray();

        Assert.Throws<RecordedDataFileInvalidException>(() =>
            new UhhFileImporter().ValidateUhhFile(new BinaryReader(new MemoryStream(file)), "bad.uhh"));
    }

    [Fact]
    public void DictionaryTranslatesKeysAndRefusesUnknownOnes()
    {
        var parser = new UhhMessageParser();

        Assert.Equal("Überbereich", parser.GetTranslation(UhhLanguage.German, "IDS_PV_OVER"));
        Assert.Equal("Job", parser.GetTranslation(UhhLanguage.English, "batchStartedByJob"));
        Assert.Throws<DictionaryException>(() => parser.GetTranslation(UhhLanguage.French, "NO_SUCH_KEY"));
    }

    [Fact]
    public async Task MessagePairsKeepAPlaceholderWithoutTokenAndNameTheAlarmsChannel()
    {
        // Embedded text "Set {1}" with no tokens, then an alarm list: level 1 on analogue input
        // channel 2 (shown as 3), between the texts "Active" and "!".
        byte[] pairs = new UhhWriter().U16(7).U16(0).Str("Set {1}")
            .U16(5).U16(1).U16(0x0021).U16(4).Str("Active").U16(4).Str("!").ToArray();
        // The pairs are prefixed with their length as a VarUInt.
        var stream = new UhhArchiveStream().SetStream(new BinaryReader(new MemoryStream(
            new UhhWriter().VarUInt((ulong)pairs.Length).ToArray().Concat(pairs).ToArray())));
        var alarmTypes = new Dictionary<string, Dictionary<string, List<UhhAlarmType>>>
        {
            ["0,2"] = new() { ["Temp"] = new() { UhhAlarmType.AbsoluteHigh } }
        };
        var message = new UhhMessageRecord();

        // A parser that loops forever fails the test after 10 s instead of hanging the run.
        await Task.Run(() => new UhhMessageParser().Parse(stream, UhhLanguage.English, null, message, alarmTypes))
            .WaitAsync(TimeSpan.FromSeconds(10));

        // {1} stays as written because the text brings no token.
        Assert.Equal("Set {1} Active Alarm 1 on Channel 3 Temp !", message.Message);
    }

    [Fact]
    public void PkdFileIsReadAndABadChecksumIsRefused()
    {
        var consumer = new PkdRecorder();
        var reader = new BinaryReader(new MemoryStream(BuildPkd(corruptData: false)));
        var importer = new PkdFileImporter();
        Assert.True(importer.IsPkdFile(reader, "trend.pkd"));
        importer.ReadPkdFile(reader, "trend.pkd", consumer);

        Assert.Equal("Group 1", consumer.Header.Group);
        Assert.Equal(21.5, consumer.Data[0].ChannelsData[0].Value);
        Assert.Equal(FileStart.AddSeconds(1), consumer.Data[0].Timestamp);
        Assert.True(consumer.Closed);

        Assert.Throws<ChecksumErrorException>(() =>
            new PkdFileImporter().ReadPkdFile(new BinaryReader(new MemoryStream(BuildPkd(corruptData: true))), "trend.pkd", new PkdRecorder()));
    }

    /// <summary>
    /// Start, history, segment, one real channel, reference value 20, one sample a second from
    /// 1 s (21.5 unless given; a min/max channel takes min, max pairs), an alarm message at 3 s and
    /// the end record at 5 s (UHH sequence 35, 1 tick per second), from the instrument of that name
    /// whose MAC address ends in macEnd; the file starts at 3600 s (01:00:00).
    /// </summary>
    internal static byte[] BuildUhh(bool corruptEndChecksum, string group = "Line 4", bool minMax = false, string instrument = "Oven", byte macEnd = 0xFE, params float[] samples)
        => BuildUhh(3600, StatusType.GoodPv, corruptEndChecksum, group, minMax, instrument, macEnd, samples);

    /// <summary>As above, the file starting at start seconds, its last sample recorded with lastStatus.</summary>
    internal static byte[] BuildUhh(uint start, StatusType lastStatus, bool corruptEndChecksum, string group, bool minMax = false, string instrument = "Oven", byte macEnd = 0xFE, params float[] samples)
    {
        int count = minMax ? 2 : 1;
        samples = samples.Length > 0 ? samples : new[] { 21.5f };
        const string key = "alarmIdKey";
        string[] tokens = { "Channel", "3", "1" };
        // Two U16s, the key and each token in UTF-16 with a terminator, tokens also with a 2-byte
        // type. For these values: 4 + 22 + (18 + 6 + 6) = 56.
        int pairLength = 4 + 2 * (key.Length + 1) + tokens.Sum(t => 2 + 2 * (t.Length + 1));

        var w = new UhhWriter();
        w.Record(256).Bytes((byte)'U', (byte)'H', (byte)'H', 0, 35).VarUInt(start).VarUInt(0).Bytes(0, 0, 0, 0).Bytes(0, 0, 1, 0).Checksum();
        // The default macEnd of 0xFE is written escaped as FE FC.
        w.Record(258).Str("2.0").VarUInt(60).Bytes(0, 0x1A, 0x2B, 0x3C, 0x4D, macEnd).Bytes(1).U16(2020).Bytes(1).Checksum();
        w.Record(259).Str("1.0").Bytes(0).Str(instrument).Str(group).Str("").U16(1).Bytes(0).VarUInt(1).VarUInt(1).Bytes(0)
            .Str("en").Str("GB").Str("UTC").Bytes(0, 0, 0, 0).Str("").Str("").Bytes(0).Checksum();
        w.Record(260).U16(2).Bytes(0);
        for (int i = 0; i < 2; i++)
        {
            w.Bytes(0).F64(0).F64(100).F32(0).F32(100).Bytes(0, 5);
        }
        byte pvRep = (byte)(minMax ? 0x44 : 0x04);
        w.Bytes(pvRep).F64(0).Bytes(0, 1).Str("Temp").Str("C").Str("").Str("").Bytes(0).Checksum();
        w.Record(274).VarUInt(0).VarUInt(0).VarUInt(1).VarUInt(0);
        // The first sample is XORed against the reference values of 20.
        float[] previous = Enumerable.Repeat(20f, count).ToArray();
        Array.ForEach(previous, v => w.F32(v));
        w.Bytes(0).Bytes(new byte[count]).Checksum();
        for (int i = 0; i < samples.Length; i += count)
        {
            // Only the last sample carries a status: flag 8 in the representation byte, then 8 and
            // the status byte.
            bool status = lastStatus != StatusType.GoodPv && i + count == samples.Length;
            w.Record(508).Bytes((byte)(pvRep | (status ? 8 : 0)));
            for (int j = 0; j < count; j++)
            {
                // Each value is stored as the XOR of its big-endian bytes with the previous value
                // of the same channel.
                w.Bytes(Xor(previous[j], samples[i + j]));
                previous[j] = samples[i + j];
            }
            if (status)
            {
                w.Bytes(8, (byte)lastStatus);
            }
            w.Checksum();
        }
        // Message record at 3 s.
        w.Record(280).VarUInt(3).VarUInt((ulong)pairLength).U16(3).U16(tokens.Length).Str(key);
        foreach (string token in tokens)
        {
            w.U16(4).Str(token);
        }
        w.VarUInt(0).VarUInt(2).Checksum();
        // End record at start + 5 s, with its checksum optionally off by one.
        w.Record(257).VarUInt(0).VarUInt(start + 5).VarUInt(0).VarUInt(1).Bytes(0).Checksum(corruptEndChecksum);
        return w.ToArray();
    }

    private static byte[] Xor(float from, float to)
    {
        byte[] a = BitConverter.GetBytes(from), b = BitConverter.GetBytes(to);
        // Bytes are taken in reverse of BitConverter's order, as F32 writes them.
        return Enumerable.Range(0, 4).Select(i => (byte)(a[3 - i] ^ b[3 - i])).ToArray();
    }

    /// <summary>
    /// File header (one lossless real channel, 4 ticks per second), data records 4 ticks apart
    /// (one of 21.5 unless values are given) and a text record "Door opened" at the last one's
    /// time. Given values, a real channel header comes first: channel 0, blue and dark red, span
    /// and zone 0 to 100 (B span to 200), scale A auto and B off, one decimal place, alarms
    /// absolute low and high.
    /// </summary>
    internal static byte[] BuildPkd(bool corruptData, params float[] values)
    {
        var bytes = new List<byte>();
        int sum = 0;
        // Each record's checksum restarts at 42 plus its id.
        void Id(byte id) { bytes.Add(id); sum = 42 + id; }
        void Put(params byte[] data) { foreach (byte b in data) { bytes.Add(b); sum += b; } }
        void Str(string s) { Put(s.Select(c => (byte)c).Append((byte)0).ToArray()); }
        // The checksum is the low byte of the sum; corrupt adds one.
        void Check(bool corrupt) { bytes.Add((byte)(sum + (corrupt ? 1 : 0))); }
        void F32(params float[] f) { foreach (float v in f) { Put(BitConverter.GetBytes(v).Reverse().ToArray()); } }

        uint ticks = (uint)ArchiveStream.CalculateTicks(FileStart, 2020, 4);
        Id(0);
        Str("nanodac");
        Str("V5.5");
        Put(1, 0);
        Str("");
        // Year and tick count are written big-endian, at 4 ticks per second.
        Put(2020 >> 8, 2020 & 0xFF, 4, (byte)(ticks >> 24), (byte)(ticks >> 16), (byte)(ticks >> 8), (byte)ticks, 0);
        Str("Group 1");
        Put(0, 1, 0);
        Check(false);
        if (values.Length > 0)
        {
            Id(1);
            Put(0, 0, (byte)ChannelType.AnalogueIn, (byte)PkdPenColor.Blue, (byte)PkdPenColor.DarkRed);
            F32(0, 100, 0, 100);
            Put((byte)PkdScaleType.ScaleAuto, 0, 0);
            F32(0, 200, 0, 100);
            Put((byte)PkdScaleType.ScaleOff, 0, 0, (byte)PkdPvFormat.Format51);
            Str("Temp");
            Str("T1");
            Str("C");
            Put(0, 0, 0x10, 0x10);
            Check(false);
        }
        foreach (float value in values.Length > 0 ? values : new[] { 21.5f })
        {
            Id(0x45);
            Put(0x04);
            F32(value);
            // Only data records get the corrupted checksum, so the header is read before the
            // failure.
            Check(corruptData);
        }
        Id(6);
        Str("Door opened");
        Check(false);
        return bytes.ToArray();
    }

    /// <summary>
    /// Writes UHH records: 0xFE/0xFF data bytes escaped, checksum seeded from the record id.
    /// </summary>
    internal sealed class UhhWriter
    {
        private readonly MemoryStream m_Out = new();
        private int m_Sum;

        public UhhWriter Record(int id)
        {
            // Record 508 takes a single 0xFF marker. Marker bytes go straight to the stream,
            // unescaped and outside the sum.
            if (id == 508)
            {
                m_Out.WriteByte(0xFF);
                m_Sum = 298;
            }
            else
            {
                m_Out.WriteByte(0xFE);
                m_Out.WriteByte((byte)(id - 256));
                // The seed is 43 plus the header bytes written. Record(256) writes FE 00 with seed
                // 297; Record(280) writes FE 18 with seed 321.
                m_Sum = 297 + id - 256;
            }
            return this;
        }

        public UhhWriter Bytes(params byte[] data)
        {
            foreach (byte b in data)
            {
                // 0xFE becomes FE FC and 0xFF becomes FE FD. The sum counts the escaped bytes as
                // written.
                if (b >= 0xFE)
                {
                    Put(0xFE);
                    Put(b == 0xFE ? (byte)0xFC : (byte)0xFD);
                }
                else
                {
                    Put(b);
                }
            }
            return this;
        }

        public UhhWriter U16(int value) => Bytes((byte)(value >> 8), (byte)value);

        /// <summary>
        /// Seven bits per byte, lowest group first, with the top bit marking more to come. 3600 is
        /// written as 90 1C, and 0 as a single 00.
        /// </summary>
        public UhhWriter VarUInt(ulong value)
        {
            do
            {
                byte b = (byte)(value & 0x7F);
                value >>= 7;
                Bytes(value > 0 ? (byte)(b | 0x80) : b);
            }
            while (value > 0);
            return this;
        }

        /// <summary>
        /// Writes UTF-16 code units, big-endian, ending in 0, so an empty string writes 00 00.
        /// </summary>
        public UhhWriter Str(string s)
        {
            foreach (char c in s)
            {
                U16(c);
            }
            return U16(0);
        }

        public UhhWriter F32(float value) => Bytes(BitConverter.GetBytes(value).Reverse().ToArray());

        public UhhWriter F64(double value) => Bytes(BitConverter.GetBytes(value).Reverse().ToArray());

        /// <summary>
        /// The low byte of the sum. It goes through Bytes, so a checksum of 0xFE or 0xFF is escaped
        /// too.
        /// </summary>
        public UhhWriter Checksum(bool corrupt = false) => Bytes((byte)(m_Sum + (corrupt ? 1 : 0)));

        public byte[] ToArray() => m_Out.ToArray();

        private void Put(byte b)
        {
            m_Out.WriteByte(b);
            m_Sum += b;
        }
    }

    private sealed class UhhRecorder : IUhhDataConsumer
    {
        private readonly List<object> m_Records = new();

        public string FileId { get; set; }
        public string FileName { get; set; }
        public Response Response { get; set; } = new();
        public DateTimeOffset? ClosedAt { get; private set; }

        /// <summary>
        /// Returns the first record of that type, or default when none was read.
        /// </summary>
        public T Get<T>() => m_Records.OfType<T>().FirstOrDefault();

        public void StartRecord(UhhStartRecord data) => m_Records.Add(data);
        public void HistoryRecord(UhhHistoryRecord data) => m_Records.Add(data);
        public bool SegmentRecord(UhhSegmentRecord data) { m_Records.Add(data); return true; }
        public void ChannelHeader(ChannelHeader data, ChannelHeaderType channelHeaderType) => m_Records.Add(data);
        public void ReferenceDataRecord(UhhReferenceDataRecord data) => m_Records.Add(data);
        public void BatchStopRecord(UhhBatchStopRecord data) => m_Records.Add(data);
        public void BatchStartRecord(UhhBatchStartRecord data) => m_Records.Add(data);
        public void BatchHeaderRecord(UhhBatchHeaderRecord data) => m_Records.Add(data);
        public void IntervalDecreaseRecord(UhhIntervalDecreaseRecord data) => m_Records.Add(data);
        public void IntervalIncreaseRecord(UhhIntervalIncreaseRecord data) => m_Records.Add(data);
        public void FullAlarmRecord(UhhFullAlarmRecord data) => m_Records.Add(data);
        public void SingleAlarmRecord(UhhSingleAlarmRecord data) => m_Records.Add(data);
        public void EndRecord(UhhEndRecord data) => m_Records.Add(data);
        public void SampleDataRecord(UhhSampleDataRecord data) => m_Records.Add(data);
        public void LostDataRecord(UhhLostDataRecord data) => m_Records.Add(data);
        public void BatchPhaseRecord(UhhBatchPhaseRecord data) => m_Records.Add(data);
        public void MessageRecord(UhhMessageRecord data) => m_Records.Add(data);
        public void CloseFile(DateTimeOffset closeTime) => ClosedAt = closeTime;
    }

    private sealed class PkdRecorder : IPkdDataConsumer
    {
        public string FileId { get; set; }
        public string FileName { get; set; }
        public Response Response { get; set; } = new();
        public PkdFileHeader Header { get; private set; }
        public List<PkdStandardDataRecord> Data { get; } = new();
        public bool Closed { get; private set; }

        public void FileHeader(PkdFileHeader data) => Header = data;
        public void RealChannelHeader(PkdRealChannelHeader data) { }
        public void DerivedChannelHeader(PkdDerivedChannelHeader data) { }
        public void TotaliserHeader(PkdTotaliserHeader data) { }
        public void CounterHeader(PkdCounterHeader data) { }
        public void StandardDataRecord(PkdStandardDataRecord data) => Data.Add(data);
        public void TextDataRecord(PkdTextDataRecord data) { }
        public void CloseFile() => Closed = true;
    }
}
