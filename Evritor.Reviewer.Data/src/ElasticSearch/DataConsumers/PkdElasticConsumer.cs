/*
 * Turns the records of one parsed PKD file into stored group, segment, sample, status, message and
 * import-file documents, using the injected group, import, group-sample and message data services.
 * FileHeader must run first. It creates the group and segment records and sizes the per-channel
 * state. The channel header methods then append channel definitions in arrival order,
 * StandardDataRecord buffers samples, and TextDataRecord queues messages. CloseFile does the real
 * work: it replays the buffered samples into data rows, status intervals and alarm state, widens
 * the group and segment time ranges, flushes the batches and records the file. Every call into the
 * async services is blocked on synchronously, so each method finishes its writes before it
 * returns.
 */
using System.Data;
using Evritor.Data;
using Evritor.Data.Pkd;
using Evritor.Data.Pkd.FileRecord;
using Evritor.Data.Uhh;
using Evritor.Data.Uhh.FileRecord;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Enumerations;
using TimeZoneAndDst = Evritor.Reviewer.Common.TimeZoneAndDst;
using ChannelHeader = Evritor.Reviewer.Data.ElasticSearch.DataModels.ChannelHeader;
using ChannelType = Evritor.Data.ChannelType;

namespace Evritor.Reviewer.Data.ElasticSearch.DataConsumers;

/// <summary>
/// One instance carries the state of a single file import across calls. FileId must be set before
/// FileHeader, because FileHeader looks up any existing sample file by that id to decide which
/// samples are new.
/// </summary>
public class PkdElasticConsumer : ElasticConsumer, IPkdDataConsumer
{
    #region private Members

    /// <summary>
    /// Batch limit for the data-row and message buffers. When either buffer reaches 20000 entries
    /// it is written in one bulk call and dropped, so memory use stays bounded on long files.
    /// </summary>
    private const int MaximumNumberOfRecords = 20000;

    private readonly IElasticGroupData _groupData;
    private readonly IElasticImportData _importData;
    private readonly IElasticGroupSampleData _groupSampleData;
    private readonly IElasticMessageData _messageData;
    /// <summary>
    /// Created in FileHeader. Its ChannelHeaders list grows in header arrival order, and position i
    /// in it is matched to position i of each sample's ChannelsData.
    /// </summary>
    private SegmentRecord? _segmentRecord;
    private PkdGroupRecord? _groupRecord;
    /// <summary>
    /// Alarm state after the first processed sample. CloseFile stores it encoded on the file record
    /// so an earlier neighbouring file can read it.
    /// </summary>
    private List<PkdAlarmStatus>? _firstAlarmStatus;
    /// <summary>
    /// Alarm slots in positional order. Headers add four per channel that has alarms, and after
    /// each sample CreateNewAlarmStatus replaces the list, reading ChannelId and TypeOfAlarm from
    /// the same positions.
    /// </summary>
    private List<PkdAlarmStatus> _currentAlarmStatus;
    private List<PkdAlarmStatus>? _lastAlarmStatus;
    /// <summary>
    /// Parallel to _channelNumbers and _channelsPvFormat, one entry per channel header. Their
    /// shared count limits which sample channel indices get processed.
    /// </summary>
    private List<ChannelHeaderType>? _currentChannelHeaderTypes;
    private List<PkdPvFormat> _channelsPvFormat;
    private List<int>? _channelNumbers;
    /// <summary>
    /// These four arrays have one slot per PV type from the file header. They hold the previous
    /// sample's status and B flags, plus the time the channel's current non-normal interval began.
    /// </summary>
    private StatusType[] _channelsStatus;
    private bool[] _colourB;
    private bool[] _zoneB;
    private DateTimeOffset[] _dataStatusStartTime;
    /// <summary>
    /// Samples are held here until CloseFile, because the sample interval and the first and last
    /// samples are needed before any of them are processed.
    /// </summary>
    private List<PkdStandardDataRecord>? _dataRecords;
    private PkdCompressionType _compression;
    /// <summary>
    /// End time of an already stored file with this FileId, or MinValue for a new file. Samples and
    /// messages at or before it are skipped, so a re-import does not write duplicates.
    /// </summary>
    private DateTimeOffset _latestValue;
    private DateTimeOffset _fileStartTime;
    private DateTimeOffset _fileEndTime;
    private DateTimeOffset _fileHeaderStartTime;
    /// <summary>
    /// Gap between the file header time and the first sample. It is used to find the neighbouring
    /// files by time.
    /// </summary>
    private TimeSpan _sampleInterval;
    private List<MessageRecord>? _messageList;
    private List<Dictionary<string, object>>? _dataRecordList;

    /// <summary>
    /// The values are distinct powers of two, so they can be combined as bit flags.
    /// </summary>
    public enum MessageTypes : int
    {
        System = 1,
        Alarm = 2,
        Power = 4,
        General = 8,
        Batch = 16,
        Login = 32,
        Signing = 64,
        Audit = 128,
        Report = 256,
        Ams2750 = 512
    }

    #endregion

    #region dictionaries

    /// <summary>
    /// When the file uses FloatingPoint compression, ProcessDataRecord subtracts the entry for the
    /// channel's PV format from every value. For example, a Format51 value of 1005.49237 becomes
    /// 5.5.
    /// </summary>
    private readonly Dictionary<PkdPvFormat, double> _compressionOffsets = new()
    {
        { PkdPvFormat.Format50, 9999.9237 },
        { PkdPvFormat.Format51, 999.99237 },
        { PkdPvFormat.Format52, 99.999237 },
        { PkdPvFormat.Format53, 9.9999237 },
        { PkdPvFormat.Format54, 0.99999237 },
        { PkdPvFormat.Format80, 9999999.9237 },
        { PkdPvFormat.Format71, 999999.99237 },
        { PkdPvFormat.Format72, 99999.999237 },
        { PkdPvFormat.Format73, 9999.9999237 },
        { PkdPvFormat.Format74, 999.99999237 },
        { PkdPvFormat.Format75, 99.999999237 },
        { PkdPvFormat.Format76, 9.9999999237 },
        { PkdPvFormat.FormatSci, 0.0 },
        { PkdPvFormat.FormatTime, 0.0 },
        { PkdPvFormat.FormatDate, 0.0 },
        { PkdPvFormat.FormatElap, 9999.9237 },
        { PkdPvFormat.FormatStr, 10000 },
        { PkdPvFormat.Format90, 9999999.99237 },
        { PkdPvFormat.Format81, 999999.999237 },
        { PkdPvFormat.Format82, 99999.9999237 },
        { PkdPvFormat.Format83, 9999.99999237 },
        { PkdPvFormat.Format84, 999.999999237 },
        { PkdPvFormat.Format85, 99.9999999237 },
        { PkdPvFormat.Format86, 9.99999999237 },
        { PkdPvFormat.Format87, 0.999999999237 }
    };

    /// <summary>
    /// Decimal places copied into each channel header's PvDecPl. The dictionary indexer throws
    /// KeyNotFoundException for a format not listed here.
    /// </summary>
    private readonly Dictionary<PkdPvFormat, byte> _decimalPnts = new()
    {
        { PkdPvFormat.Format50, 0 },
        { PkdPvFormat.Format51, 1 },
        { PkdPvFormat.Format52, 2 },
        { PkdPvFormat.Format53, 3 },
        { PkdPvFormat.Format54, 4 },
        { PkdPvFormat.Format71, 1 },
        { PkdPvFormat.Format72, 2 },
        { PkdPvFormat.Format73, 3 },
        { PkdPvFormat.Format74, 4 },
        { PkdPvFormat.Format75, 5 },
        { PkdPvFormat.Format76, 6 },
        { PkdPvFormat.Format80, 0 },
        { PkdPvFormat.Format81, 1 },
        { PkdPvFormat.Format82, 2 },
        { PkdPvFormat.Format83, 3 },
        { PkdPvFormat.Format84, 4 },
        { PkdPvFormat.Format85, 5 },
        { PkdPvFormat.Format86, 6 },
        { PkdPvFormat.Format87, 7 },
        { PkdPvFormat.Format90, 0 },
        { PkdPvFormat.FormatSci, 5 },
        { PkdPvFormat.FormatTime, 6 },
        { PkdPvFormat.FormatDate, 6 },
        { PkdPvFormat.FormatElap, 6 },
        { PkdPvFormat.FormatStr, 6 }
    };

    /// <summary>
    /// Maps each PV format to its display format. All the fixed-point formats share Standard.
    /// </summary>
    private readonly Dictionary<PkdPvFormat, PvDisplayFormat> _pvfmt = new()
    {
        { PkdPvFormat.Format50, PvDisplayFormat.Standard },
        { PkdPvFormat.Format51, PvDisplayFormat.Standard },
        { PkdPvFormat.Format52, PvDisplayFormat.Standard },
        { PkdPvFormat.Format53, PvDisplayFormat.Standard },
        { PkdPvFormat.Format54, PvDisplayFormat.Standard },
        { PkdPvFormat.Format71, PvDisplayFormat.Standard },
        { PkdPvFormat.Format72, PvDisplayFormat.Standard },
        { PkdPvFormat.Format73, PvDisplayFormat.Standard },
        { PkdPvFormat.Format74, PvDisplayFormat.Standard },
        { PkdPvFormat.Format75, PvDisplayFormat.Standard },
        { PkdPvFormat.Format76, PvDisplayFormat.Standard },
        { PkdPvFormat.Format80, PvDisplayFormat.Standard },
        { PkdPvFormat.Format81, PvDisplayFormat.Standard },
        { PkdPvFormat.Format82, PvDisplayFormat.Standard },
        { PkdPvFormat.Format83, PvDisplayFormat.Standard },
        { PkdPvFormat.Format84, PvDisplayFormat.Standard },
        { PkdPvFormat.Format85, PvDisplayFormat.Standard },
        { PkdPvFormat.Format86, PvDisplayFormat.Standard },
        { PkdPvFormat.Format87, PvDisplayFormat.Standard },
        { PkdPvFormat.Format90, PvDisplayFormat.Standard },
        { PkdPvFormat.FormatSci, PvDisplayFormat.Scientific },
        { PkdPvFormat.FormatTime, PvDisplayFormat.Time },
        { PkdPvFormat.FormatDate, PvDisplayFormat.Date },
        { PkdPvFormat.FormatElap, PvDisplayFormat.ElapsedTime },
        { PkdPvFormat.FormatStr, PvDisplayFormat.Digital }
    };

    /// <summary>
    /// Custom scaling is stored as Linear. An unlisted scale type makes the channel header methods
    /// throw KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<PkdScaleType, AbScaleType> _scaleType = new()
    {
        { PkdScaleType.ScaleOff, AbScaleType.Off },
        { PkdScaleType.ScaleAuto, AbScaleType.Auto },
        { PkdScaleType.ScaleCustom, AbScaleType.Linear },
        { PkdScaleType.Unknown, AbScaleType.Unknown }
    };

    /// <summary>
    /// Used in FileHeader to build the segment's PointTypes. A PV type outside these four throws
    /// there.
    /// </summary>
    private readonly Dictionary<PkdPvType, PointType> _pointTypes = new()
    {
        { PkdPvType.RealChannel, PointType.RealChannel },
        { PkdPvType.MathChannel, PointType.Derived },
        { PkdPvType.TotaliserChannel, PointType.Totaliser },
        { PkdPvType.CounterChannel, PointType.Counter }
    };

    /// <summary>
    /// Converts pen colours to the stored palette, and the result is cast to int for
    /// AbDisplaySettings.Colour. Unknown maps to AlarmBlink.
    /// </summary>
    private readonly Dictionary<PkdPenColor, UhhPenColor> _colours = new()
    {
        { PkdPenColor.Violet, UhhPenColor.Violet },
        { PkdPenColor.Blue, UhhPenColor.Blue },
        { PkdPenColor.Green, UhhPenColor.Green },
        { PkdPenColor.Orange, UhhPenColor.Orange },
        { PkdPenColor.Red, UhhPenColor.Red },
        { PkdPenColor.Black, UhhPenColor.Black },
        { PkdPenColor.LightViolet, UhhPenColor.Lilac },
        { PkdPenColor.LightBlue, UhhPenColor.PaleBlue },
        { PkdPenColor.LightGreen, UhhPenColor.PaleGreen },
        { PkdPenColor.LightOrange, UhhPenColor.Honey },
        { PkdPenColor.LightRed, UhhPenColor.PaleRed },
        { PkdPenColor.DarkViolet, UhhPenColor.Indigo },
        { PkdPenColor.DarkBlue, UhhPenColor.DarkBlue },
        { PkdPenColor.DarkGreen, UhhPenColor.DarkGreen },
        { PkdPenColor.DarkOrange, UhhPenColor.DarkOrange },
        { PkdPenColor.DarkRed, UhhPenColor.DarkRed },
        { PkdPenColor.Unknown, UhhPenColor.AlarmBlink },
    };
    #endregion

    #region Public Members

    /// <summary>
    /// Only the lists that the header methods append to before FileHeader replaces them are created
    /// here, and the file times start at MinValue. The rest of the per-file state waits for
    /// FileHeader.
    /// </summary>
    public PkdElasticConsumer(IElasticGroupData groupData, IElasticImportData importData, IElasticMessageData messageData,
        IElasticGroupSampleData groupSampleData)
    {
        _groupSampleData = groupSampleData;
        _importData = importData;
        _groupData = groupData;
        _messageData = messageData;
        Response = new Response();
        _currentAlarmStatus = new List<PkdAlarmStatus>();
        _channelsPvFormat = new List<PkdPvFormat>();
        _latestValue = DateTimeOffset.MinValue;
        _fileStartTime = DateTimeOffset.MinValue;
        _fileEndTime = DateTimeOffset.MinValue;
    }

    /// <summary>
    /// Collects the group id, names and time range reported back to the caller. CloseFile fills in
    /// the final range.
    /// </summary>
    public Response? Response { get; set; }

    public string FileId { get; set; }

    public string FileName { get; set; }

    /// <summary>
    /// Must be the first call for a file. It registers the group, builds an empty segment for this
    /// header, and resets the channel lists and per-channel arrays that every later method indexes
    /// into.
    /// </summary>
    public void FileHeader(PkdFileHeader data)
    {
        if (data == null)
            throw new ArgumentNullException(nameof(data));
        var startTime = data.TimeAsDateTime;
        _fileHeaderStartTime = data.TimeAsDateTime;

        _groupRecord = new PkdGroupRecord
        {
            InstrumentName = data.InstrumentIdentifier,
            GroupName = data.Group,
            InstrType = InstrumentModel.PKD,
            InstrumentAddress = string.Empty,
            MacAddr = string.Empty,
            UhhVersion = string.Empty,
            GroupNo = 0
        };
        // The id comes from the record's computed DocumentId, so the same instrument and group
        // resolve to the same stored group document across files.
        _groupRecord.Id = _groupRecord.DocumentId;

        // Adds nothing if a group with this id is already stored, so repeated files for one group
        // reuse it.
        AddGroupRecord(_groupRecord);

        Response.GroupId = _groupRecord.Id;
        Response.GroupName = data.Group;
        Response.InstrumentName = data.InstrumentIdentifier;
        Response.MacAddr = string.Empty;

        _currentChannelHeaderTypes = new List<ChannelHeaderType>();
        _channelNumbers = new List<int>();
        _dataRecords = new List<PkdStandardDataRecord>();

        // The time-zone fields are set empty or zero, and ProcessDataRecord and CloseFile later
        // read them as they are. IntervalA and IntervalB are overwritten in CloseFile when there
        // are at least two samples.
        _segmentRecord = new SegmentRecord
        {
            TimeStamp = DateTime.Now.ToUniversalTime(),
            GroupName = data.Group,
            Country = string.Empty,
            GridDivsOrDecades = 0,
            GridMinorDivs = 0,
            GridScaleType = GridScaleType.Linear,
            GridSpanHigh = 0,
            GridSpanHighB = 0,
            GridSpanLow = 0,
            GridSpanLowB = 0,
            GridType = GridType.Off,
            GridZoneHigh = 0,
            GridZoneHighB = 0,
            GridZoneLow = 0,
            GridZoneLowB = 0,
            GroupId = _groupRecord.Id,
            InstrumentName = data.InstrumentIdentifier,
            IntervalA = 1,
            IntervalB = 0,
            Language = string.Empty,
            NameProperties = 0,
            OtherInstAddr = string.Empty,
            OtherMacAddr = string.Empty,
            SWversion = data.SwVersion,
            TrendUnits = 0,
            TzDstEnd = string.Empty,
            TzDstStart = string.Empty,
            TzDstUse = false,
            TzId = string.Empty,
            TzOffset = 0,
            ChannelHeaders = new List<ChannelHeader>(),
            PointTypes = new List<PointType>(data.PvTypes.Select(pt => _pointTypes[pt]))
        };

        // Blocks until the lookup completes. A null result means no file with this FileId has been
        // stored yet.
        var dataFile = Task.Run(async () => await _importData.GetSampleFile(FileId)).Result;

        // The stored EndTime is read as UTC, and it becomes the cutoff against which sample and
        // message timestamps are compared.
        _latestValue = dataFile == null
            ? DateTimeOffset.MinValue
            : new DateTimeOffset(dataFile.EndTime, TimeSpan.Zero);

        // The channel header methods refill this list, one format per channel, in the same order
        // as the segment's ChannelHeaders.
        _channelsPvFormat = new List<PkdPvFormat>();
        _compression = data.Compression;
        _channelsStatus = new StatusType[data.PvTypes.Count];

        _dataStatusStartTime = new DateTimeOffset[data.PvTypes.Count];
        // Every PV type gets a slot that starts as Normal, with both B flags false and a default
        // start time. The comparison on the second sample therefore starts from a normal baseline.
        _colourB = Enumerable.Range(1, data.PvTypes.Count).Select(x => false).ToArray();
        _zoneB  = Enumerable.Range(1, data.PvTypes.Count).Select(x => false).ToArray();
        _channelsStatus =
            Enumerable.Range(1, data.PvTypes.Count).Select(x => StatusType.Normal).ToArray();
        _dataStatusStartTime = Enumerable.Range(1, data.PvTypes.Count).Select(x => new DateTimeOffset()).ToArray();
    }

    /// <summary>
    /// Only stores the group when GroupExists finds no document with the same computed id. The UTC
    /// timestamp is set just before the write.
    /// </summary>
    public void AddGroupRecord(GroupRecord groupRecord)
    {
        if (GroupExists(groupRecord))
            return;
        groupRecord.TimeStamp = DateTime.Now.ToUniversalTime();

        Task.Run(async () => await _groupData.AddGroup(groupRecord)).Wait();
    }

    /// <summary>
    /// The cast means only PkdGroupRecord instances are accepted; any other GroupRecord subtype
    /// throws InvalidCastException.
    /// </summary>
    public bool GroupExists(GroupRecord groupRecord)
    {
        var computedId = ((PkdGroupRecord)groupRecord).DocumentId;
        var result = Task.Run(async () => await _groupData.GetGroup(computedId)).Result;

        return result != null;
    }

    /// <summary>
    /// ChanNo is the zero-based ChannelNumber plus one, so channel 0 becomes ChanNo 1 and later the
    /// key prefix "ch_001". The two AbPars entries hold the A and B display settings in that order.
    /// </summary>
    public void RealChannelHeader(PkdRealChannelHeader? data)
    {
        if (data == null)
            throw new ArgumentNullException(nameof(data));

        var channelHeader = new ChannelHeader
        {
            Subfield = string.Empty,
            Active = data.Active,
            ChanNo = data.ChannelNumber + 1,
            AlarmTypes = data.AlarmTypes.Select(ConvertAlarm.XxxAlarmFrom).ToList(),
            ChanType = ChannelType.Analog,
            AbPars = new List<AbDisplaySettings>
            {
                new()
                {
                    SpanLo = data.SpanLowA,
                    SpanHi = data.SpanHighA,
                    Colour = (int)_colours[data.ColourA],
                    ScaleDivsMajor = 10,
                    ScaleType = _scaleType[data.ScaleTypeA],
                    ZoneLo = data.ZoneLowA,
                    ZoneHi = data.ZoneHighA
                },
                new()
                {
                    SpanLo = data.SpanLowB,
                    SpanHi = data.SpanHighB,
                    Colour = (int)_colours[data.ColourB],
                    ScaleDivsMajor = 10,
                    ScaleType = _scaleType[data.ScaleTypeB],
                    ZoneLo = data.ZoneLowB,
                    ZoneHi = data.ZoneHighB
                }
            },
            Descriptor = data.Descriptor,
            PvDecPl = _decimalPnts[data.PvFormat],
            Units = data.Units,
            PvFmt = _pvfmt[data.PvFormat],
            Inactive = data.Inactive,
            Block = string.Empty,
            Field = string.Empty,
            NumAlms = 4,
            ScaleDivsMinorA = Convert.ToByte(1),
            ScaleDivsMinorB = Convert.ToByte(1),
            PvRepresentation = new PvRep { ChannelDataValue = ChannelValueConfiguration.ValueIndex0 },
            ChannelHeaderType = ChannelHeaderType.RealChannel
        };

        // When a channel has any alarms, exactly four slots are added, from indexes 0 to 3.
        // AlarmTypes must therefore hold at least four entries, or this throws
        // ArgumentOutOfRangeException.
        if (data.AlarmTypes.Count > 0)
        {
            _currentAlarmStatus.Add(new PkdAlarmStatus
            {
                TypeOfAlarm = data.AlarmTypes[0],
                ChannelId = data.ChannelNumber
            });
            _currentAlarmStatus.Add(new PkdAlarmStatus
            {
                TypeOfAlarm = data.AlarmTypes[1],
                ChannelId = data.ChannelNumber
            });
            _currentAlarmStatus.Add(new PkdAlarmStatus
            {
                TypeOfAlarm = data.AlarmTypes[2],
                ChannelId = data.ChannelNumber
            });
            _currentAlarmStatus.Add(new PkdAlarmStatus
            {
                TypeOfAlarm = data.AlarmTypes[3],
                ChannelId = data.ChannelNumber
            });
        }

        // These guards only cover the lists. _segmentRecord is not guarded, so FileHeader must
        // already have run.
        _currentChannelHeaderTypes ??= new List<ChannelHeaderType>();
        _channelNumbers ??= new List<int>();

        // The four appends keep the channel number, format, header type and header aligned at the
        // same index, which the sample-processing loops rely on.
        _channelNumbers.Add(data.ChannelNumber);
        _channelsPvFormat.Add(data.PvFormat);
        _currentChannelHeaderTypes.Add(ChannelHeaderType.RealChannel);
        _segmentRecord.ChannelHeaders.Add(channelHeader);
    }

    /// <summary>
    /// Built the same way as a real channel header, except that Active and Inactive are always
    /// empty and the header type is DerivedChannel.
    /// </summary>
    public void DerivedChannelHeader(PkdDerivedChannelHeader data)
    {
        if (data == null)
            throw new ArgumentNullException(nameof(data));

        var channelHeader = new ChannelHeader
        {
            Subfield = string.Empty,
            Active = string.Empty,
            ChanNo = data.ChannelNumber + 1,
            AlarmTypes = data.AlarmTypes.Select(ConvertAlarm.XxxAlarmFrom).ToList(),
            ChanType = ChannelType.Analog,
            AbPars = new List<AbDisplaySettings>
            {
                new()
                {
                    SpanLo = data.SpanLowA,
                    SpanHi = data.SpanHighA,
                    Colour = (int)_colours[data.ColourA],
                    ScaleDivsMajor = 10,
                    ScaleType = _scaleType[data.ScaleTypeA],
                    ZoneLo = data.ZoneLowA,
                    ZoneHi = data.ZoneHighA
                },
                new()
                {
                    SpanLo = data.SpanLowB,
                    SpanHi = data.SpanHighB,
                    Colour = (int)_colours[data.ColourB],
                    ScaleDivsMajor = 10,
                    ScaleType = _scaleType[data.ScaleTypeB],
                    ZoneLo = data.ZoneLowB,
                    ZoneHi = data.ZoneHighB
                }
            },
            Descriptor = data.Descriptor,
            PvDecPl = _decimalPnts[data.PvFormat],
            Units = data.Units,
            PvFmt = _pvfmt[data.PvFormat],
            Inactive = string.Empty,
            Block = string.Empty,
            Field = string.Empty,
            NumAlms = 4,
            ScaleDivsMinorA = Convert.ToByte(1),
            ScaleDivsMinorB = Convert.ToByte(1),
            PvRepresentation = new PvRep { ChannelDataValue = ChannelValueConfiguration.ValueIndex0 },
            ChannelHeaderType = ChannelHeaderType.DerivedChannel
        };

        // The same four-slot rule as for real channels: any alarm means indexes 0 to 3 must all
        // exist.
        if (data.AlarmTypes.Count > 0)
        {
            _currentAlarmStatus.Add(new PkdAlarmStatus
            {
                TypeOfAlarm = data.AlarmTypes[0],
                ChannelId = data.ChannelNumber
            });
            _currentAlarmStatus.Add(new PkdAlarmStatus
            {
                TypeOfAlarm = data.AlarmTypes[1],
                ChannelId = data.ChannelNumber
            });
            _currentAlarmStatus.Add(new PkdAlarmStatus
            {
                TypeOfAlarm = data.AlarmTypes[2],
                ChannelId = data.ChannelNumber
            });
            _currentAlarmStatus.Add(new PkdAlarmStatus
            {
                TypeOfAlarm = data.AlarmTypes[3],
                ChannelId = data.ChannelNumber
            });
        }

        _currentChannelHeaderTypes ??= new List<ChannelHeaderType>();
        _channelNumbers ??= new List<int>();

        _channelNumbers.Add(data.ChannelNumber);
        _channelsPvFormat.Add(data.PvFormat);
        _currentChannelHeaderTypes.Add(ChannelHeaderType.DerivedChannel);
        _segmentRecord.ChannelHeaders.Add(channelHeader);
    }

    /// <summary>
    /// Totaliser channels get no A/B display settings, zero alarms and no alarm slots. CloseFile
    /// therefore gives them the default colour when it registers them on the group.
    /// </summary>
    public void TotaliserHeader(PkdTotaliserHeader data)
    {
        if (data == null)
            throw new ArgumentNullException(nameof(data));
        var channelHeader = new ChannelHeader
        {
            Subfield = string.Empty,
            Active = string.Empty,
            ChanNo = data.ChannelNumber + 1,
            ChanType = ChannelType.Analog,
            AbPars = new List<AbDisplaySettings>(),
            Descriptor = data.Descriptor,
            PvDecPl = _decimalPnts[data.PvFormat],
            Units = data.Units,
            PvFmt = _pvfmt[data.PvFormat],
            Inactive = string.Empty,
            Block = string.Empty,
            Field = string.Empty,
            NumAlms = 0,
            ScaleDivsMinorA = Convert.ToByte(1),
            ScaleDivsMinorB = Convert.ToByte(1),
            PvRepresentation = new PvRep { ChannelDataValue = ChannelValueConfiguration.ValueIndex0 },
            ChannelHeaderType = ChannelHeaderType.Totaliser
        };

        _currentChannelHeaderTypes ??= new List<ChannelHeaderType>();
        _channelNumbers ??= new List<int>();

        _channelNumbers.Add(data.ChannelNumber);
        _channelsPvFormat.Add(data.PvFormat);
        _currentChannelHeaderTypes.Add(ChannelHeaderType.Totaliser);
        _segmentRecord.ChannelHeaders.Add(channelHeader);
    }

    /// <summary>
    /// The same shape as TotaliserHeader, for counter channels.
    /// </summary>
    public void CounterHeader(PkdCounterHeader data)
    {
        if (data == null)
            throw new ArgumentNullException(nameof(data));

        var channelHeader = new ChannelHeader
        {
            Subfield = string.Empty,
            Active = string.Empty,
            ChanNo = data.ChannelNumber + 1,
            ChanType = ChannelType.Analog,
            AbPars = new List<AbDisplaySettings>(),
            Descriptor = data.Descriptor,
            PvDecPl = _decimalPnts[data.PvFormat],
            Units = data.Units,
            PvFmt = _pvfmt[data.PvFormat],
            Inactive = string.Empty,
            Block = string.Empty,
            Field = string.Empty,
            NumAlms = 0,
            ScaleDivsMinorA = Convert.ToByte(1),
            ScaleDivsMinorB = Convert.ToByte(1),
            PvRepresentation = new PvRep { ChannelDataValue = ChannelValueConfiguration.ValueIndex0 },
            ChannelHeaderType = ChannelHeaderType.Counter
        };

        // _currentChannelHeaderTypes is not guarded here, so this relies on FileHeader or an
        // earlier header having created it.
        _channelNumbers ??= new List<int>();

        _channelNumbers.Add(data.ChannelNumber);
        _channelsPvFormat.Add(data.PvFormat);
        _currentChannelHeaderTypes.Add(ChannelHeaderType.Counter);
        _segmentRecord.ChannelHeaders.Add(channelHeader);
    }

    /// <summary>
    /// Only buffers the sample; all processing happens in CloseFile. FileHeader must have run
    /// first, because it creates the buffer.
    /// </summary>
    public void StandardDataRecord(PkdStandardDataRecord data)
    {
        if (data == null)
            throw new ArgumentNullException(nameof(data));

        _dataRecords.Add(data);
    }

    /// <summary>
    /// For each channel that starts the file in a non-normal status or with a B flag set, opens a
    /// status interval whose EndTime is MinValue and remembers when it started.
    /// </summary>
    public void ProcessStatusOfFirstDataSampleRecordOfFile(PkdStandardDataRecord data)
    {
        if (data == null)
            throw new ArgumentNullException(nameof(data));

        for (var index = 0; index < data.ChannelsData.Count; index++)
        {
            if (index >= _channelNumbers.Count)
                continue;

            var suffix = GetChannelSuffix(_currentChannelHeaderTypes[index]);
            var tmpStatus = data.ChannelsData[index].Status;
            // A channel that is Normal with neither B flag set has nothing to record, so no
            // document is written.
            if (tmpStatus == StatusType.Normal && !data.ChannelsData[index].BoolData.PenColourB && !data.ChannelsData[index].BoolData.ZoneB)
                continue;

            var status = new SampleStatus("", "", default, default, "", StatusType.Normal, false, false)
            {
                GroupId = _segmentRecord.GroupId,
                StartTime = data.Timestamp.UtcDateTime,
                EndTime = DateTime.MinValue,
                Status = tmpStatus,
                ChannelNumber = FormattableString.Invariant($"ch_{_segmentRecord.ChannelHeaders[index].ChanNo,3:D3}{suffix}"),
                FileId = FileId,
                ColourB = data.ChannelsData[index].BoolData.PenColourB,
                SpanZoneScaleB = data.ChannelsData[index].BoolData.ZoneB
            };
            var statusDoc = status;

            // This start time is what GetStatusDoc or CloseFile use later when the interval is
            // closed.
            _dataStatusStartTime[index] = data.Timestamp;

            Task.Run(async () => await AddDataStatus(statusDoc)).Wait();
        }
    }

    /// <summary>
    /// Checks before adding, so replaying the same sample leaves a single status document.
    /// </summary>
    public async Task AddDataStatus(SampleStatus sampleStatus)
    {
        var exists = await _groupSampleData.DataStatusExists(sampleStatus);
        if (!exists)
            await _groupSampleData.AddDataStatus(sampleStatus);
    }

    /// <summary>
    /// Compares each channel with the previous sample's values saved by SetTheChannelsStatus. Only
    /// a change in status, colour B or zone B leads to GetStatusDoc.
    /// </summary>
    public void ProcessStatusOfFollowingDataSampleRecordsOfFile(PkdStandardDataRecord data)
    {
        if (data == null)
            throw new ArgumentNullException(nameof(data));

        for (var index = 0; index < data.ChannelsData.Count; index++)
        {
            if (index >= _channelNumbers.Count)
                continue;

            var suffix = GetChannelSuffix(_currentChannelHeaderTypes[index]);
            var tempStatus = data.ChannelsData[index].Status;

            if(tempStatus == _channelsStatus[index] && data.ChannelsData[index].BoolData.PenColourB == _colourB[index] &&
                data.ChannelsData[index].BoolData.ZoneB == _zoneB[index])
                continue;

            GetStatusDoc(index, data, suffix, tempStatus);
        }
    }

    /// <summary>
    /// Finds the stored interval that matches this one. It throws DataException when none exists,
    /// and it only writes when the new EndTime is later, so an interval is never shortened.
    /// </summary>
    public async Task UpdateDataStatus(SampleStatus sampleStatus)
    {
        if (sampleStatus == null)
            throw new ArgumentNullException("Missing argument");

        var (id, status) = await _groupSampleData.GetDataStatus(sampleStatus);
        if (status == null)
            throw new DataException(FormattableString.Invariant(
                $"SampleStatus not found for group id {sampleStatus.GroupId} channel {sampleStatus.ChannelNumber} at {sampleStatus.StartTime} while updating"));

        if (status.EndTime < sampleStatus.EndTime)
            await _groupSampleData.UpdateDataStatus(sampleStatus, id);
    }

    /// <summary>
    /// Handles one change in two steps. First it closes the previous interval if that one was
    /// non-normal or flagged, then it opens a new interval if the new state is. For example, Normal
    /// to alarm at t1 only opens; alarm to Normal at t2 only closes, from t1 to t2; alarm to
    /// another state does both.
    /// </summary>
    private void GetStatusDoc(int index, PkdStandardDataRecord data, string suffix, StatusType tempStatus)
    {
        if (_channelsStatus[index] != StatusType.Normal || _colourB[index] || _zoneB[index])
        {
            var status = new SampleStatus("", "", default, default, "", StatusType.Normal, false, false)
            {
                GroupId = _segmentRecord.GroupId,
                StartTime = _dataStatusStartTime[index].UtcDateTime,
                EndTime = data.Timestamp.DateTime,
                Status = _channelsStatus[index],
                ChannelNumber = FormattableString.Invariant($"ch_{_segmentRecord.ChannelHeaders[index].ChanNo,3:D3}{suffix}"),
                FileId = FileId,
                ColourB = _colourB[index],
                SpanZoneScaleB = _zoneB[index]
            };
            var statusDoc = status;

            // The interval being closed must already have been added, otherwise UpdateDataStatus
            // throws.
            Task.Run(async () => await UpdateDataStatus(statusDoc)).Wait();
        }

        if (tempStatus != StatusType.Normal || data.ChannelsData[index].BoolData.PenColourB || data.ChannelsData[index].BoolData.ZoneB)
        {
            var status = new SampleStatus("", "", default, default, "", StatusType.Normal, false, false)
            {
                GroupId = _segmentRecord.GroupId,
                StartTime = data.Timestamp.UtcDateTime,
                EndTime = DateTime.MinValue,
                Status = tempStatus,
                ChannelNumber = FormattableString.Invariant($"ch_{_segmentRecord.ChannelHeaders[index].ChanNo,3:D3}{suffix}"),
                FileId = FileId,
                ColourB = data.ChannelsData[index].BoolData.PenColourB,
                SpanZoneScaleB = data.ChannelsData[index].BoolData.ZoneB
            };
            var statusDoc = status;

            Task.Run(async () => await AddDataStatus(statusDoc)).Wait();

            // The start time only moves forward when a new interval is opened, which ties it to
            // that interval.
            _dataStatusStartTime[index] = data.Timestamp;
        }
    }

    /// <summary>
    /// Rebuilds the alarm state from one sample. It walks the channels in order and each of their
    /// alarms, and takes Active and Ack from the sample and ChannelId and TypeOfAlarm from the
    /// entry at the same running position in currentStatus. currentStatus must have at least as
    /// many entries as the alarms seen, or the indexer throws.
    /// </summary>
    private List<PkdAlarmStatus> CreateNewAlarmStatus(IReadOnlyList<PkdAlarmStatus> currentStatus,
        IEnumerable<PkdChannelData> chData)
    {
        var list = new List<PkdAlarmStatus>();
        var alarmCounter = 0;

        // Turns the sequence into an array once, so the loop can index it without enumerating
        // again.
        var chDataArray = chData as PkdChannelData[] ?? chData.ToArray();
        for (var j = 0; j < chDataArray.Count(); j++)
        {
            if (j >= _channelNumbers.Count)
                continue;

            var channelData = chDataArray[j];

            // A channel with a null alarm list is skipped and does not advance the counter, so the
            // channels after it still line up.
            if (channelData.ChannelAlarms.Alarms == null)
                continue;

            foreach (var sampleAlarm in channelData.ChannelAlarms.Alarms)
            {
                var alarm = new PkdAlarmStatus
                {
                    Active = sampleAlarm.Active,
                    Ack = sampleAlarm.Ack,
                    ChannelId = currentStatus[alarmCounter].ChannelId,
                    TypeOfAlarm = currentStatus[alarmCounter].TypeOfAlarm
                };
                alarmCounter++;

                list.Add(alarm);
            }
        }

        return list;
    }

    /// <summary>
    /// Stores a text entry as a message with category 2 and a single channel id. It is queued only
    /// when it is newer than _latestValue.
    /// </summary>
    public void TextDataRecord(PkdTextDataRecord data)
    {
        if (data == null)
            throw new ArgumentNullException(nameof(data));

        var message = new MessageRecord("", default, "", null!, XxxAlarmType.Unknown, false, false, null!, AnnotationType.None)
        {
            GroupId = _groupRecord.Id,
            Message = data.Text.Trim(),
            Timestamp = data.Timestamp.UtcDateTime,
            CatList = new List<int>(),
            AlarmActive = data.AlarmActive,
            AlarmAcknowledge = data.AlarmAcknowledge,
            AlarmType = ConvertAlarm.XxxAlarmFrom(data.PkdAlarmType),
            ChannelIds = new List<int>()
        };
        message.ChannelIds.Add(data.ChannelId);
        message.CatList.Add(2);

        // Set for every text record, including skipped ones. CloseFile later keeps the later of
        // this and the file end time.
        Response.EndTime = data.Timestamp;

        if (data.Timestamp > _latestValue)
        {
            Task.Run(async () => await AddMessage(message)).Wait();
        }
    }

    /// <summary>
    /// Queues the message and flushes the queue in one bulk write once it reaches the batch limit.
    /// </summary>
    public async Task AddMessage(MessageRecord message)
    {
        _messageList ??= new List<MessageRecord>();

        _messageList.Add(message);

        if (_messageList.Count >= MaximumNumberOfRecords)
        {
            if (_messageList == null || _messageList.Count == 0)
                return;
            // The buffer is dropped whatever the result, so a failed batch is not retried. A true
            // result is treated as failure.
            var result = await _messageData.RefreshMessageRecords(_messageList, true);
            _messageList.Clear();
            _messageList = null;
            if (result)
                throw new DataException("Bulk Message Write Failed");
        }
    }

    /// <summary>
    /// Picks the earlier of the stored segment start and the file start, treating MinValue as
    /// unset. For example, a stored start of 10:00 and a file start of 09:00 give 09:00.
    /// </summary>
    private DateTime GetSegStart(SegmentRecord currentSegment)
    {
        if (currentSegment.StartTime == DateTime.MinValue || currentSegment.StartTime > _fileStartTime.DateTime)
            return _fileStartTime.DateTime;

        return currentSegment.StartTime;
    }

    /// <summary>
    /// The mirror of GetSegStart: the later of the stored end and the file end, with MinValue
    /// treated as unset.
    /// </summary>
    private DateTime GetSegEnd(SegmentRecord currentSegment)
    {
        if (currentSegment.EndTime == DateTime.MinValue || currentSegment.EndTime < _fileEndTime.DateTime)
            return _fileEndTime.DateTime;

        return currentSegment.EndTime;
    }

    /// <summary>
    /// The order matters. It sets the interval and stores the segment, replays the samples, fixes
    /// the alarm state and file times, updates group channels and ranges, flushes the buffers,
    /// records the file, and finally closes any status interval still open.
    /// </summary>
    public void CloseFile()
    {
        // The interval is the gap between the first two samples. For example, 10:00:00 and
        // 10:00:05 give 5000 ms for both IntervalA and IntervalB.
        if (_dataRecords.Count > 1)
        {
            var first = _dataRecords[0].Timestamp;
            var next = _dataRecords[1].Timestamp;
            var diff = next.UtcDateTime - first.UtcDateTime;

            _segmentRecord.IntervalA = (int)diff.TotalMilliseconds;
            _segmentRecord.IntervalB = (int)diff.TotalMilliseconds;
        }

        // The segment id is computed, so re-importing the same segment finds the existing document
        // instead of adding a second one.
        _segmentRecord.Id = _segmentRecord.DocumentId;

        var segmentExists = Task.Run(async () => await _groupSampleData.SegmentExists(_segmentRecord)).Result;

        if (!segmentExists)
        {
            Task.Run(async () => await _groupSampleData.AddSegment(_segmentRecord)).Wait();
        }

        // Only samples newer than _latestValue are replayed. The first-sample path is tied to
        // index 0, so it runs only when the first buffered sample is itself new.
        for (var i = 0; i < _dataRecords.Count; i++)
        {
            if (_dataRecords[i].Timestamp > _latestValue)
                ProcessDataRecord(_dataRecords[i], i == 0);
        }

        // With no samples, both file start and file end fall back to the header time.
        _lastAlarmStatus = _currentAlarmStatus;
        // Without data records, the file header time is used as the file start and end.
        _fileStartTime = _dataRecords.Count > 0 ? _dataRecords[0].Timestamp : _fileHeaderStartTime;
        _fileEndTime = _dataRecords.Count > 0 ? _dataRecords[^1].Timestamp : _fileHeaderStartTime;

        GetNextAlarmStatus(_groupRecord.Id, _sampleInterval, _dataRecords.LastOrDefault());
        Response.StartTime = _fileStartTime;
        Response.EndTime = _fileEndTime > Response.EndTime ? _fileEndTime : Response.EndTime;

        // The first and last alarm states are stored encoded on the file record, so
        // GetPreviousAlarmStatus and GetNextAlarmStatus can read them from neighbouring files.
        var importFile = new DataFile("", "", "", new DateTime(), new DateTime(), new DateTime(),
            0, 0)
        {
            TimeStamp = DateTime.Now.ToUniversalTime(),
            GroupId = _groupRecord.Id,
            Id = FileId,
            SegmentId = _segmentRecord.Id,
            Seqno = 0,
            StartTime = _fileStartTime.DateTime,
            EndTime = _fileEndTime.DateTime,
            TrailerTime = _fileEndTime.DateTime,
            PkdFirstAlarmStatus = EncodePkdAlarmStatus(_firstAlarmStatus),
            PkdLastAlarmStatus = EncodePkdAlarmStatus(_lastAlarmStatus)
        };

        Task.Run(async () =>
        {
            var group = await _groupData.GetGroup(_groupRecord.Id);
            // The group's range is widened to cover this file, with MinValue treated as unset, as
            // in GetGroupStart and GetGroupEnd.
            var groupStart = GetGroupStart(group.StartTime, _fileStartTime.DateTime);
            var groupEnd = GetGroupEnd(group.EndTime, _fileEndTime.DateTime);
            
            // Every known channel is marked inactive, then only those in this file's header are
            // reactivated; a new channel takes its colours from the two AB entries, or the default
            // colour for totaliser or counter channels, whose AbPars list is empty.
            group.Channels.ForEach(x => x.Active = false);
            foreach (var channel in _segmentRecord.ChannelHeaders)
            {
                // A channel is matched on both ChanNo and header type, so a real channel and a
                // totaliser with the same number stay separate group channels.
                var c = group.Channels.Find(x => x.ChanNo == channel.ChanNo && x.ChannelHeaderType == channel.ChannelHeaderType);
                if (c == null)
                {
                    group.Channels.Add(new GroupChannel
                    {
                        Descriptor = channel.Descriptor,
                        Units = channel.Units,
                        ChanNo = channel.ChanNo,
                        Active = true,
                        ChannelHeaderType = channel.ChannelHeaderType,
                        NormalColor = channel.AbPars.ElementAtOrDefault(0)?.Colour ?? default,
                        AlternativeColor = channel.AbPars.ElementAtOrDefault(1)?.Colour ?? default
                    });
                }
                else
                {
                    c.Active = true;
                }
            }

            // The stored segment is read back so its range can be widened, not overwritten.
            var segment = await _groupSampleData.GetSegment(_groupRecord.Id, _segmentRecord.Id);

            // Taken from the segment record, which FileHeader filled with empty rules and no DST.
            var tzInfo = new DaylightSavings
            {
                StartRules = _segmentRecord.TzDstStart,
                EndRules = _segmentRecord.TzDstEnd,
                Use = _segmentRecord.TzDstUse
            };

            await _groupData.UpdateGroupRangeAndChannels(_groupRecord.Id, groupStart, groupEnd, tzInfo,
                _segmentRecord.TzOffset, group.Channels);

            var segStart = GetSegStart(segment);
            var segEnd = GetSegEnd(segment);
            await _groupSampleData.UpdateSegmentRange(_segmentRecord.Id, segStart, segEnd);

            // The remaining rows and messages are flushed only after the ranges are updated. A
            // failed bulk write throws out of the wait.
            await CloseAllRecords();
            await CloseAllMessageRecords();
        }).Wait();

        // Skipped if a file with the same details already exists, according to SampleFileExists.
        Task.Run(async () => await AddImportFile(importFile)).Wait();

        // Closes every interval still open after the last sample, ending it at Response.EndTime.
        // UpdateDataStatus throws if the opening document is missing.
        for (var i = 0; i < _channelsStatus.Length; i++)
        {
            if (i >= _channelNumbers.Count)
                continue;
            if (_channelsStatus[i] == StatusType.Normal && !_zoneB[i] && !_colourB[i])
                continue;

            var suffix = GetChannelSuffix(_currentChannelHeaderTypes[i]);

            var dataStatusDoc = new SampleStatus("", "", default, default, "", StatusType.Normal, false, false)
            {
                ChannelNumber = FormattableString.Invariant($"ch_{_segmentRecord.ChannelHeaders[i].ChanNo,3:D3}{suffix}"),
                StartTime = _dataStatusStartTime[i].DateTime,
                GroupId = _segmentRecord.GroupId,
                Status = _channelsStatus[i],
                FileId = FileId,
                EndTime = Response.EndTime.UtcDateTime,
                ColourB = _colourB[i],
                SpanZoneScaleB = _zoneB[i]
            };

            Task.Run(async () =>
            {
                await UpdateDataStatus(dataStatusDoc);
            }).Wait();
        }
    }

    /// <summary>
    /// Check-then-add, so calling CloseFile again for a stored file adds no second file record.
    /// </summary>
    public async Task AddImportFile(DataFile dataFile)
    {
        var exists = await _importData.SampleFileExists(dataFile);

        if (exists)
            return;

        await _importData.AddSampleFile(dataFile);
    }

    /// <summary>
    /// Flushes whatever is left below the batch limit. As in AddDataRecord, the buffer is dropped
    /// before a true result raises DataException.
    /// </summary>
    public async Task CloseAllRecords()
    {
        if (_dataRecordList == null || _dataRecordList.Count == 0)
            return;

        var result = await _groupSampleData.RefreshDataRecords(_dataRecordList);

        _dataRecordList.Clear();
        _dataRecordList = null;

        if (result)
            throw new DataException("Bulk Data Write Failed");
    }

    public async Task CloseAllMessageRecords()
    {
        if (_messageList == null || _messageList.Count == 0)
            return;
        var result = await _messageData.RefreshMessageRecords(_messageList, true);
        _messageList.Clear();
        _messageList = null;
        if (result)
            throw new DataException("Bulk Message Write Failed");
    }

    #endregion

    #region Private Members

    /// <summary>
    /// Builds one flat row per sample, with fixed keys plus one "ch_NNN" key per known channel. It
    /// then updates the alarm state and the status intervals, and finally saves this sample's state
    /// for comparison with the next one.
    /// </summary>
    private void ProcessDataRecord(PkdStandardDataRecord data, bool firstDataSampleRecord)
    {
        // Only the UTC offset of the converted time is kept, and it is stored as a string in the
        // row's Offset field.
        var ts = TimeZoneAndDst.ConvertToLocalTime(data.Timestamp, _segmentRecord.TzOffset,
            _segmentRecord.TzDstUse, _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd);
        var offset = ts.Offset;

        var dataRecord = new Dictionary<string, object>
        {
            { "docType", "sampleData" },
            { "GroupId", _groupRecord.Id },
            { "@timestamp", data.Timestamp.DateTime },
            { "FileId", FileId },
            { "Offset", offset.ToString() }
        };

        for (var i = 0; i < data.ChannelsData.Count; i++)
        {
            if (i >= _channelNumbers.Count)
                continue;

            var suffix = GetChannelSuffix(_currentChannelHeaderTypes[i]);
            var key = FormattableString.Invariant($"ch_{_segmentRecord.ChannelHeaders[i].ChanNo,3:D3}{suffix}");

            if (_compression == PkdCompressionType.FloatingPoint)
            {
                // Changes the buffered record itself, so each record must be processed only once
                // or its offset is subtracted twice.
                data.ChannelsData[i].Value -= _compressionOffsets[_channelsPvFormat[i]];
            }

            dataRecord.Add(key, data.ChannelsData[i].Value);
        }

        // With no channel headers there are no channel keys, and no row is written.
        if (_channelNumbers.Any())
        {
            Task.Run(async () => await AddDataRecord(dataRecord)).Wait();
        }

        // Process a slightly imperfect first alarm and status set instantly, then use the status of the previous file to correct any errors with the status and alarm matching data rows
        if (firstDataSampleRecord)
        {
            // For example, a header time of 10:00:00 and a first sample at 10:00:10 give an
            // interval of 10 seconds.
            _sampleInterval = data.Timestamp - _fileHeaderStartTime;
            // When an earlier file is found, its saved last alarm state replaces the slots built
            // from the headers. Otherwise the slots are filled from this sample.
            var prevStatus = GetPreviousAlarmStatus(_groupRecord.Id, _sampleInterval, data);
            if (prevStatus != null)
                _currentAlarmStatus = prevStatus;
            else
                _currentAlarmStatus = CreateNewAlarmStatus(_currentAlarmStatus, data.ChannelsData);
        }

        // Applies this sample's Active and Ack flags to the slots. On the first sample this runs
        // after the step above, so the slot order comes from either the earlier file or the
        // headers.
        var newAlarmStatus = CreateNewAlarmStatus(_currentAlarmStatus, data.ChannelsData);
        _currentAlarmStatus = newAlarmStatus;

        // the status stuff
        if (firstDataSampleRecord)
        {
            _firstAlarmStatus = _currentAlarmStatus;
            ProcessStatusOfFirstDataSampleRecordOfFile(data);
        }
        else
        {
            ProcessStatusOfFollowingDataSampleRecordsOfFile(data);
        }

        // Must come after the status step, because ProcessStatusOfFollowingDataSampleRecordsOfFile
        // compares against the values saved here for the previous sample.
        SetTheChannelsStatus(data);
    }

    /// <summary>
    /// Queues the row and writes the whole batch once it reaches the batch limit. The buffer is
    /// dropped before the result is checked, and true raises DataException.
    /// </summary>
    public async Task AddDataRecord(Dictionary<string, object> dataRecord)
    {
        _dataRecordList ??= new List<Dictionary<string, object>>();

        _dataRecordList.Add(dataRecord);

        if (_dataRecordList.Count >= MaximumNumberOfRecords)
        {
            if (_dataRecordList == null || _dataRecordList.Count == 0)
                return;

            var result = await _groupSampleData.RefreshDataRecords(_dataRecordList);
            _dataRecordList.Clear();
            _dataRecordList = null;
            if (result)
                throw new DataException("Bulk Data Write Failed");
        }
    }

    /// <summary>
    /// Looks for the file that ended two intervals before the first sample. For example, a first
    /// sample at 10:00:10 with a 10 second interval gives 09:59:50. It returns that file's decoded
    /// last alarm state, or null.
    /// </summary>
    public List<PkdAlarmStatus>? GetPreviousAlarmStatus(string groupId, TimeSpan interval,
        PkdStandardDataRecord firstDataRecord)
    {
        if (firstDataRecord == null)
            return null;

        var endTime = firstDataRecord.Timestamp - interval;
        endTime -= interval;

        var file = Task.Run(async () => await _importData.GetSampleFileByEndTime(groupId, endTime)).Result;

        return file != null ? DecodePkdAlarmStatus(file.PkdLastAlarmStatus) : null;
    }

    /// <summary>
    /// The forward counterpart of GetPreviousAlarmStatus: it looks for the file starting one
    /// interval after the last sample and returns its decoded first alarm state, or null.
    /// </summary>
    public List<PkdAlarmStatus>? GetNextAlarmStatus(string groupId, TimeSpan interval,
        PkdStandardDataRecord lastDataRecord)
    {
        if (lastDataRecord == null)
            return null;

        var startTime = lastDataRecord.Timestamp + interval;

        var file = Task.Run(async () => await _importData.GetSampleFileByStartTime(groupId, startTime)).Result;

        return file != null ? DecodePkdAlarmStatus(file.PkdFirstAlarmStatus) : null;
    }

    /// <summary>
    /// Encodes the list with the SerializeToBase64 extension so it can be kept as a string field on
    /// the file record.
    /// </summary>
    private string? EncodePkdAlarmStatus(List<PkdAlarmStatus> status)
    {
        return status.SerializeToBase64(false);
    }

    /// <summary>
    /// Reverses EncodePkdAlarmStatus on a string read from a stored file record.
    /// </summary>
    private List<PkdAlarmStatus>? DecodePkdAlarmStatus(string alarmStatus)
    {
        return alarmStatus.DeserializeFromBase64<List<PkdAlarmStatus>>();
    }

    /// <summary>
    /// Loops over the PV-type count from the header, so every sample must have at least that many
    /// ChannelsData entries, or this throws ArgumentOutOfRangeException.
    /// </summary>
    private void SetTheChannelsStatus(PkdStandardDataRecord data)
    {
        for (var i = 0; i < _channelsStatus.Length; i++)
        {
            _channelsStatus[i] = data.ChannelsData[i].Status;
            _colourB[i] = data.ChannelsData[i].BoolData.PenColourB;
            _zoneB[i] = data.ChannelsData[i].BoolData.ZoneB;
        }
    }

    /// <summary>
    /// Keeps the earlier of the two starts. A stored MinValue counts as unset, so the file start is
    /// used.
    /// </summary>
    private DateTime GetGroupStart(DateTime existingGroupStart, DateTime fileStartTime)
    {
        if (existingGroupStart == DateTime.MinValue || existingGroupStart > fileStartTime)
            return fileStartTime;

        return existingGroupStart;
    }

    /// <summary>
    /// Keeps the later of the two ends. A stored MinValue counts as unset, so the file end is used.
    /// </summary>
    private DateTime GetGroupEnd(DateTime existingGroupEnd, DateTime fileEndTime)
    {
        if (existingGroupEnd == DateTime.MinValue || existingGroupEnd < fileEndTime)
            return fileEndTime;

        return existingGroupEnd;
    }

    #endregion
}
