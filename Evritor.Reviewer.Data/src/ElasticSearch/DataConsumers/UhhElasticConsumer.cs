/*
 * Turns the parsed records of one uhh file into Elastic documents: a group, a segment with its
 * channel headers, batches with phases, per-channel status intervals, sample rows and messages.
 * Callers must feed records in file order, because each handler reads state left by earlier ones:
 * StartRecord and HistoryRecord reset timing and build the group record, SegmentRecord fixes the
 * group id and segment, the ChannelHeader calls fill the channel list, and sample, message and
 * batch records then rely on all of these. Samples and messages are buffered and bulk written each
 * time a buffer reaches 20000 entries, and CloseFile flushes the rest, closes an open batch,
 * widens the group and segment time ranges and records the imported file. Store calls are async
 * but are run synchronously, and samples or messages not later than the end of an earlier import
 * of the same file id are not written again.
 */
using Evritor.Data;
using Evritor.Data.Uhh;
using Evritor.Data.Uhh.FileRecord;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Exceptions;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Enumerations;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TimeZoneAndDst = Evritor.Reviewer.Common.TimeZoneAndDst;
using Batch = Evritor.Reviewer.Data.ElasticSearch.DataModels.Batch;
using BatchPhase = Evritor.Reviewer.Data.ElasticSearch.DataModels.BatchPhase;

namespace Evritor.Reviewer.Data.ElasticSearch.DataConsumers
{
    using ChannelData = Evritor.Data.Uhh.FileRecord.ChannelData;

    /// <summary>
    /// Holds per-file state between record callbacks, so one instance should handle one file's
    /// records in sequence. StartRecord resets only part of this state: the message sequence, the
    /// any-sample and any-message flags and the alarm type list keep their values across
    /// StartRecord calls on the same instance.
    /// </summary>
    public class UhhElasticConsumer : ElasticConsumer, IUhhDataConsumer, Interfaces.IBatchedConsumer
    {
        /// <summary>
        /// Buffer size at which AddDataRecord and AddMessage bulk write and empty their lists; for
        /// example, adding the 20000th buffered sample sends all 20000 in one RefreshDataRecords
        /// call and starts a new buffer on the next add.
        /// </summary>
        private const int MaximumNumberOfRecords = 20000;

        // as per uhh file spec
        private readonly List<XxxAlarmType> _alarmTypes;

        // these are used to mimic the ones in Delphi so the same code can be used to handle the records.
        private readonly IElasticGroupData _groupData;

        /// <summary>
        /// The five injected stores (group, import, group sample, batch and message data) are the
        /// only way this class reads or writes persisted documents; every store call below is
        /// awaited synchronously through Task.Run(...).Result or AsyncUtil.RunSync.
        /// </summary>
        private readonly IElasticImportData _importData;
        private readonly IElasticGroupSampleData _groupSampleData;
        private readonly IElasticBatchData _batchData;
        private readonly IElasticMessageData _messageData;
        /// <summary>
        /// Created in HistoryRecord; SegmentRecord later fills its names and Id, and every batch,
        /// status and message document takes its group id from here, so HistoryRecord must run
        /// before any of them.
        /// </summary>
        private GroupRecord _groupRecord;
        /// <summary>
        /// Recording status flags from the start record; read only for cluster files, to tag
        /// samples and messages and to choose the merge path in CloseAllRecords.
        /// </summary>
        private HashSet<RecordingStatus> _recStatus;
        /// <summary>
        /// Counts channel headers since StartRecord; when it reaches the segment's point type
        /// count, ChannelHeader allocates the per-channel status arrays.
        /// </summary>
        private int _numberOfChannelsAdded;

        private SegmentRecord _segmentRecord;
        /// <summary>
        /// Start record timestamp, converted to local time in SegmentRecord for the response and
        /// used as the start time when deciding whether a renamed group is written back.
        /// </summary>
        private DateTimeOffset _startRecordTime;

        /// <summary>
        /// End time of an earlier import of the same file id; samples and messages at or before it
        /// are not written. MinValue lets everything through.
        /// </summary>
        private DateTimeOffset _latestValue;

        /// <summary>
        /// Sequence number and time segment from the start record, copied onto the DataFile
        /// document written in CloseFile.
        /// </summary>
        private int _fileSeqNo;
        private int _timeSeg;
        /// <summary>
        /// The batch started in this file and still tracked; null means none. BatchStopRecord
        /// ignores stops when it is null, and CloseFile closes it only when it is set and not
        /// completed.
        /// </summary>
        private Batch _batch;

        // the number of ticks that are recorded per second in the uhh
        private int _ticksPerSec;

        // the number of ticks at the close of the file
        private ulong _trailerTicks;
        /// <summary>
        /// Header types in arrival order, so index i matches channel header i and sample value i;
        /// GetChannelSuffix turns each into the suffix of the channel field name.
        /// </summary>
        private List<ChannelHeaderType> _currentChannelHeaderTypes;
        /// <summary>
        /// These four arrays hold, per channel, the state of the previous sample: its status, its
        /// pen colour B flag, its zone B flag and the start time of the status interval currently
        /// open. They are allocated once all channel headers are read and compared against each new
        /// sample to detect changes.
        /// </summary>
        private StatusType[] _channelsStatuses;
        private bool[] _colourB;
        private bool[] _zoneB;
        private DateTimeOffset[] _dataStatusStartTime;
        /// <summary>
        /// True until the first sample or first message of the file is seen; the two flags decide
        /// which of them sets the file start time.
        /// </summary>
        private bool _firstDataSampleRecord;
        private bool _firstMessageRecord;
        /// <summary>
        /// Set when any sample is processed or any message is buffered; CloseFile skips all writing
        /// when neither is set.
        /// </summary>
        private bool _anyDataSampleRecords;
        private bool _anyMessageRecords;
        private bool _groupAlreadyExists = false; //if group has already exist in ElasticSearch
        /// <summary>
        /// Local-converted time of the first message, compared with the first sample's time to pick
        /// the earlier as file start.
        /// </summary>
        private DateTimeOffset _firstMessageTime;
        /// <summary>
        /// File start and end times written to the DataFile document and used to widen the group
        /// and segment ranges; _fileEndTime follows the latest sample, message or completed batch
        /// stop.
        /// </summary>
        private DateTimeOffset _fileStartTime;
        private DateTimeOffset _fileEndTime;
        /// <summary>
        /// Timestamp of the previous sample, used as the end time of a status interval that closes
        /// on the current sample.
        /// </summary>
        private DateTime _previousSampleDateTime;
        /// <summary>
        /// Starts at 1 and increases by one for each message record handled, including messages
        /// that are then not written because they are not newer than _latestValue.
        /// </summary>
        private int _messageSequence;
        /// <summary>
        /// Buffers of pending sample rows and messages; null until the first add and set back to
        /// null after every bulk write.
        /// </summary>
        private List<Dictionary<string, object>> _dataRecordList;
        private List<MessageRecord> _messageList;
        /// <summary>
        /// Both flags are set in HistoryRecord from the file id and history data and change how
        /// groups, batches, messages and statuses are written for the rest of the file.
        /// </summary>
        private bool _isReviewAnnotation;
        private bool _isClusterFile;
        /// <summary>
        /// Stores the injected stores and sets the initial flags; FileId must be set by the caller
        /// before HistoryRecord, which reads it without a null check.
        /// </summary>
        public UhhElasticConsumer(IElasticGroupData groupData, IElasticImportData importData, IElasticBatchData batchData,
            IElasticMessageData messageData, IElasticGroupSampleData groupSampleData)
        {
            _groupSampleData = groupSampleData;
            _batchData = batchData;
            _importData = importData;
            _groupData = groupData;
            _messageData = messageData;
            _numberOfChannelsAdded = 0;
            Response = new Response();
            _latestValue = DateTimeOffset.MinValue;
            _alarmTypes = new List<XxxAlarmType>();
            _firstDataSampleRecord = true;
            _firstMessageRecord = true;
            _anyDataSampleRecords = false;
            _anyMessageRecords = false;
            _previousSampleDateTime = default(DateTime);
            _messageSequence = 1;
            CompletedBatches = new List<string>();
        }

        public List<string> CompletedBatches { get; set; }
        public Response Response { get; set; }
        public string FileId { get; set; }
        public string FileName { get; set; }

        /// <summary>
        /// Resets the per-file timing, batch and header state. Response.EndTime starts at MinValue
        /// and is moved forward by later samples and messages.
        /// </summary>
        public void StartRecord(UhhStartRecord data)
        {
            if (data == null)
            {
                throw new DataException("Null start record");
            }

            // HistoryRecord must set _ticksPerSec before SegmentRecord and CloseFile, which both
            // divide by it.
            _ticksPerSec = 0;
            _trailerTicks = 0;
            _numberOfChannelsAdded = 0;
            _startRecordTime = data.Timestamp;

            Response.StartTime = data.Timestamp;
            Response.EndTime = DateTimeOffset.MinValue;
            _fileSeqNo = data.SeqNo;
            _timeSeg = data.TimeSeg;
            _batch = null;
            // A fresh header list per StartRecord, so channel types from a previous segment do not
            // shift the index alignment with the new headers.
            _currentChannelHeaderTypes = new List<ChannelHeaderType>();
            _firstDataSampleRecord = true;
            _firstMessageRecord = true;
            _recStatus = data.RecStatus;
        }

        /// <summary>
        /// Builds the group record, decides whether the file is a review annotation or a cluster
        /// file, and looks up any earlier import of the same file to set _latestValue.
        /// </summary>
        public void HistoryRecord(UhhHistoryRecord data)
        {
            if (data == null)
            {
                throw new DataException("Null history record");
            }

            _groupRecord = new UhhGroupRecord
            {
                GroupNo = data.GroupNo,
                InstrType = data.InstrumentModel,
                InstrumentAddress = data.InstrumentAddress,
                MacAddr = data.MacAddr,
                UhhVersion = data.UhhVersion,
            };

            Response.MacAddr = data.MacAddr;
            _ticksPerSec = data.TicksPerSec;

            // A review annotation needs all three conditions: the file id starts with "review"
            // ignoring case, the MAC equals the fixed string given here, and the instrument model
            // is SoftwarePacket.
            _isReviewAnnotation = FileId.ToLowerInvariant().StartsWith("review") && data.MacAddr.Equals("000000000000") && data.InstrumentModel.Equals(InstrumentModel.SoftwarePacket);
            _isClusterFile = Path.GetFileNameWithoutExtension(FileId).EndsWith("@FFFFFF");

            // Blocking lookup of a sample file already stored under this FileId; null means the
            // file has not been imported before.
            DataFile previousFile = Task.Run(async () => await _importData.GetSampleFile(FileId).ConfigureAwait(false)).Result;

            // The earlier import's EndTime is read as UTC, so if it ended at 12:00 UTC a sample at
            // 12:00 is skipped and one at 12:00:01 is written. Review annotations always start
            // from MinValue and write all their messages.
            _latestValue = previousFile == null || _isReviewAnnotation ? DateTimeOffset.MinValue : new DateTimeOffset(previousFile.EndTime, TimeSpan.Zero);
        }

        /// <summary>
        /// Returns true when the group tree needs refreshing: either the group was just added, or
        /// its stored names differ from this file's names, whether or not the update is written.
        /// </summary>
        private bool CreateOrUpdateGroupRecordAsNecessary(GroupRecord groupRecord, DateTimeOffset start)
        {
            var (groupName, instrumentName) = GroupRecordNames(groupRecord);
            // GroupRecordNames returns null names when no group with this Id is found, so this
            // branch adds the group with a UTC timestamp.
            if (groupName == null)
            {
                groupRecord.TimeStamp = DateTime.Now.ToUniversalTime();
                AsyncUtil.RunSync(async () => await _groupData.AddGroup(groupRecord).ConfigureAwait(false));
                Response.InstrumentNameChanged = true;

                return true;
            }
            else if (groupName != groupRecord.GroupName || instrumentName != groupRecord.InstrumentName)
            {
                // if any group or instrument names have been changed after the last file and in Delphi these are written to the current record.
                // That makes it impossible to know when those changes were made except they will have been made after the last samples.
                // So we base it on when the latest segment record was written.
                SegmentRecordWithTime segment = GetLatestSegmentRecord(groupRecord.Id);
                // A group whose names differ must already have a sample file and segment; without
                // one there is no time to compare, so the import stops with an exception.
                if (segment == null)
                {
                    throw new DataException($"No segment record found for current Group History record {groupRecord.GroupName} ({groupRecord.Id})");
                }

                // The group is updated only when the latest segment time is earlier than this
                // file's start; start.DateTime is the clock time of the offset, so for a start of
                // 10:00+02:00 the comparison uses 10:00. A file older than the latest segment
                // leaves the stored names unchanged but still returns true.
                if (segment.SegmentDateTime < start.DateTime)
                {
                    AsyncUtil.RunSync(async () => await _groupData.UpdateGroup(groupRecord).ConfigureAwait(false));
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the stored group with the same Id and returns its group and instrument names, or a
        /// pair of nulls when none is stored.
        /// </summary>
        private (string, string) GroupRecordNames(GroupRecord groupRecord)
        {
            GroupRecord record = Task.Run(async () => await _groupData.GetGroup(groupRecord.Id).ConfigureAwait(false)).Result;

            if (record != null)
            {
                var grpName = record.GroupName;
                var instName = record.InstrumentName;

                return (grpName, instName);
            }

            return (null, null);
        }

        // Get current segment time which is in a list of segments with the same group name and MAC so is not necessarily the latest segment if the group name has changed
        private SegmentRecordWithTime GetLatestSegmentRecord(string groupId)
        {
            // The group's latest sample file supplies the segment id; its StartTime is paired with
            // that segment. A group with no sample files returns null, which the caller turns into
            // an exception.
            DataFile dataFile = Task.Run(async () => await _importData.GetLatestSampleFile(groupId).ConfigureAwait(false)).Result;
            if (dataFile != null)
            {
                SegmentRecord segment = Task.Run(async () => await _groupSampleData.GetSegment(groupId, dataFile.SegmentId).ConfigureAwait(false)).Result;
                return new SegmentRecordWithTime(dataFile.StartTime, segment);
            }

            return null;
        }

        /// <summary>
        /// Requires HistoryRecord to have run, since it fills _groupRecord and uses _ticksPerSec.
        /// Fixes the group id (existing or new), fills the response names and local start time and
        /// builds the segment document. Returns true on every path that does not throw.
        /// </summary>
        public bool SegmentRecord(UhhSegmentRecord data)
        {
            _groupRecord.GroupName = data.GroupName;
            _groupRecord.InstrumentName = data.InstrumentName;

            // For cluster files the MAC is replaced by a prefix plus the instrument name, so the
            // group lookup below and the stored group use that value instead of the file's MAC.
            if (_isClusterFile)
            {
                _groupRecord.MacAddr = "FFFFFF_" + _groupRecord.InstrumentName;
            }

            string retrievedGroupId = null;

            // Review annotations are matched to an existing group by names alone; a null result
            // throws AnnotationImportException and more than one match throws the ambiguity
            // exception. An empty list passes both checks, and the index below then throws
            // ArgumentOutOfRangeException.
            if (_isReviewAnnotation)
            {
                //If this is an Review Annotation from Delphi file, then the group id has been assigned and we must find the group it belongs to.
                //We do not know what the MAC is. So just use the group and instrument name.
                List<string> groupsByGroupNameAndInstrumentName = new List<string>();
                groupsByGroupNameAndInstrumentName = Task.Run(async () => await _groupData.GetGroupIdsWithoutMacAddr(data.GroupName, data.InstrumentName).ConfigureAwait(false)).Result;

                if (groupsByGroupNameAndInstrumentName == null)
                {
                    throw new AnnotationImportException("No matching group exists to associate with this annotation file");
                }

                if (groupsByGroupNameAndInstrumentName.Count > 1)
                {
                    throw new AnnotationImportAmbiguityException("More than 1 group exists with the same group and instrument name. Unable to associate with this annotation file");
                }

                retrievedGroupId = groupsByGroupNameAndInstrumentName[0];
            }
            else
            {
                retrievedGroupId = Task.Run(async () => await _groupData.GetGroupId(data.GroupName, data.InstrumentName, _groupRecord.MacAddr).ConfigureAwait(false)).Result;
            }

            //Create group and segments
            //Create new group id if not exist, or get the existing one.
            if (String.IsNullOrEmpty(retrievedGroupId))
            {
                // No existing group: the new group takes the record's DocumentId as its Id, and
                // CloseFile will add it. An existing group keeps its stored Id and sets
                // _groupAlreadyExists.
                _groupRecord.Id = _groupRecord.DocumentId;
                Response.GroupId = _groupRecord.Id;
                _groupAlreadyExists = false;
            }
            else
            {
                _groupRecord.Id = retrievedGroupId;
                Response.GroupId = retrievedGroupId;
                _groupAlreadyExists = true;
            }

            // Response times are reported in the instrument's local time using the file's timezone
            // offset and daylight saving rules.
            Response.StartTime = TimeZoneAndDst.ConvertToLocalTime(_startRecordTime, data.TzOffset, data.TzDstUse, data.TzDstStart, data.TzDstEnd);
            Response.GroupName = data.GroupName;
            // The segment built next converts IntervalA and IntervalB from ticks to whole
            // milliseconds: 50 ticks at 10 ticks per second gives 50 / 10 * 1000 = 5000 ms, and 1
            // tick at 3 ticks per second gives 333.33, truncated to 333.
            Response.InstrumentName = data.InstrumentName;

            // this is where the list of channel headers gets populated from the Channel Header Record
            _segmentRecord = new SegmentRecord
            {
                TimeStamp = DateTime.Now.ToUniversalTime(),
                SWversion = data.SwVersion,
                NameProperties = data.NameProperties,
                InstrumentName = data.InstrumentName,
                GroupName = data.GroupName,
                PointTypes = new List<PointType>(data.SampleTypes),
                IntervalA = (int)((double)data.IntervalA / _ticksPerSec * 1000),
                IntervalB = (int)((double)data.IntervalB / _ticksPerSec * 1000),
                TrendUnits = data.TrendUnits,
                Language = data.Language,
                Country = data.Country,
                TzId = data.TzId,
                TzOffset = data.TzOffset,
                TzDstStart = data.TzDstStart,
                TzDstEnd = data.TzDstEnd,
                TzDstUse = data.TzDstUse,
                GridType = data.GridType,
                GridDivsOrDecades = data.GridDivsOrDecades,
                GridMinorDivs = data.GridMinorDivs,
                GridScaleType = data.GridScaleType,
                GridSpanLow = data.GridSpanLow,
                GridSpanHigh = data.GridSpanHigh,
                GridZoneLow = data.GridZoneLow,
                GridZoneHigh = data.GridZoneHigh,
                GridSpanLowB = data.GridSpanLowB,
                GridSpanHighB = data.GridSpanHighB,
                GridZoneLowB = data.GridZoneLowB,
                GridZoneHighB = data.GridZoneHighB,
                OtherMacAddr = data.OtherMacAddr,
                OtherInstAddr = data.OtherInstAddr,
                GroupId = _groupRecord.Id,
                ChannelHeaders = new List<ElasticSearch.DataModels.ChannelHeader>()
            };

            //Correct the other mac address for Cluster data files.
            if (_isClusterFile)
            {
                // Cluster segments point their other MAC at the same derived value as the group
                // MAC and clear the other instrument address.
                _segmentRecord.OtherMacAddr = ("FFFFFF_" + _groupRecord.InstrumentName);
                _segmentRecord.OtherInstAddr = "";
            }

            // The Id is computed from DocumentId now and computed again in ChannelHeader once the
            // last channel is added.
            _segmentRecord.Id = _segmentRecord.DocumentId;

            return true;
        }

        /// <summary>
        /// Adds one channel header to the current segment; SegmentRecord must have run first.
        /// Headers must arrive in the same order as the channel values in each sample, because
        /// sample index i is named and typed from header i.
        /// </summary>
        public void ChannelHeader(Evritor.Data.Uhh.FileRecord.ChannelHeader data, ChannelHeaderType channelHeaderType)
        {
            if (data == null)
            {
                throw new DataException("Null channel header record");
            }

            // Channel numbers are stored one-based: file channel 0 becomes 1, which the sample
            // field names format as ch_001.
            ElasticSearch.DataModels.ChannelHeader segmentRecordChannelHeader = new ElasticSearch.DataModels.ChannelHeader
            {
                // The index of the sample value from this channel has to match the JCS samples data
                ChanNo = (int)data.ChanNo + 1,
                ChanType = data.ChanType,
                AbPars = new List<AbDisplaySettings>(),
                PvRepresentation = new PvRep { ChannelDataValue = data.PvRep.ChannelValueConfiguration },
                PvFmt = data.PvFmt,
                PvDecPl = data.PvDecPl,
                Descriptor = data.Descriptor,
                Units = data.Units,
                Active = data.Active,
                Inactive = data.Inactive,
                NumAlms = data.NumAlms,
                AlarmTypes = new List<XxxAlarmType>(data.AlarmTypes.Select(ConvertAlarm.XxxAlarmFrom)),
                ScaleDivsMinorA = data.ScaleDivsMinorA,
                ScaleDivsMinorB = data.ScaleDivsMinorB,
                Block = data.Block,
                Field = data.Field,
                Subfield = data.Subfield,
                ChannelHeaderType = channelHeaderType
            };

            // Every channel's alarm types are appended to one shared list, with duplicates kept
            // across channels.
            foreach (XxxAlarmType alarmType in segmentRecordChannelHeader.AlarmTypes)
            {
                _alarmTypes.Add(alarmType);
            }

            // Each display setting is copied, with an Unknown pen colour stored as the fixed
            // number 47 instead of its enum value. UpdateEndDateOnDocument later reads entries 0
            // and 1, so each header needs at least two.
            foreach (AbDisplaySettings display in data.AbPars.Select(param => new AbDisplaySettings
            {
                Colour = param.Color == UhhPenColor.Unknown ? 47 : (int)param.Color,
                ScaleType = param.ScaleType,
                ScaleDivsMajor = param.ScaleDivsMajor,
                SpanHi = param.SpanHi,
                SpanLo = param.SpanLo,
                ZoneHi = param.ZoneHi,
                ZoneLo = param.ZoneLo
            }))
            {
                segmentRecordChannelHeader.AbPars.Add(display);
            }

            // Guards against ChannelHeader being called without a preceding StartRecord, which is
            // where the list is normally created.
            if (_currentChannelHeaderTypes == null)
            {
                _currentChannelHeaderTypes = new List<ChannelHeaderType>();
            }

            // This list and the segment's header list grow together, keeping the same index for a
            // channel in both.
            _currentChannelHeaderTypes.Add(channelHeaderType);

            _segmentRecord.ChannelHeaders.Add(segmentRecordChannelHeader);
            ++_numberOfChannelsAdded;
            // When the header count reaches the number of point types, for example on the fourth
            // header of a four-channel segment, the per-channel state is created with every
            // channel Ok, both B flags false and no open interval (MinValue start).
            if (_numberOfChannelsAdded == _segmentRecord.PointTypes.Count)
            {
                _channelsStatuses = new StatusType[_segmentRecord.PointTypes.Count];
                _colourB = new bool[_segmentRecord.PointTypes.Count];
                _zoneB = new bool[_segmentRecord.PointTypes.Count];
                _dataStatusStartTime = new DateTimeOffset[_segmentRecord.PointTypes.Count];

                // The arrays created just above are replaced by these filled ones of the same
                // length.
                _channelsStatuses = Enumerable.Range(1, _segmentRecord.PointTypes.Count).Select(x => StatusType.Ok).ToArray();
                _colourB = Enumerable.Range(1, _segmentRecord.PointTypes.Count).Select(x => false).ToArray();
                _zoneB = Enumerable.Range(1, _segmentRecord.PointTypes.Count).Select(x => false).ToArray();
                _dataStatusStartTime = Enumerable.Range(1, _segmentRecord.PointTypes.Count).Select(x => DateTimeOffset.MinValue).ToArray();
                _segmentRecord.Id = _segmentRecord.DocumentId;
            }
        }

        /// <summary>
        /// Only checks that the record is present; nothing from it is stored.
        /// </summary>
        public void ReferenceDataRecord(UhhReferenceDataRecord data)
        {
            if (data == null)
            {
                throw new DataException("Null reference data");
            }
        }


        /// <summary>
        /// Copies the current sample's per-channel status and B flags into the previous-sample
        /// arrays, so the next sample compares against them and CloseFile can close intervals still
        /// open. Does nothing until all channel headers have been read.
        /// </summary>
        private void SetTheChannelsStatus(UhhSampleDataRecord data)
        {
            if (_channelsStatuses != null)
            {
                for (int channelIndex = 0; channelIndex < _channelsStatuses.Length; ++channelIndex)
                {
                    // For single-value channels, and for min/max channels whose second value is Ok,
                    // the first value's status is kept; otherwise the second (min) status wins.
                    if (_segmentRecord.ChannelHeaders[channelIndex].PvRepresentation.ChannelDataValue !=
                        ChannelValueConfiguration.MinMax ||
                        data.SampleData[channelIndex].Values[1].Status == StatusType.Ok)
                    {
                        // The || short-circuits, so Values[1] is read only for MinMax channels;
                        // for those, a non-Ok second value's status is kept instead of the first.
                        _channelsStatuses[channelIndex] = data.SampleData[channelIndex].Values[0].Status;
                    }
                    else
                    {
                        //this is min status
                        _channelsStatuses[channelIndex] = data.SampleData[channelIndex].Values[1].Status;
                    }

                    _colourB[channelIndex] = data.SampleData[channelIndex].PenColourAb;
                    _zoneB[channelIndex] = data.SampleData[channelIndex].ZoneAb;
                }
            }
        }

        /// <summary>
        /// Closes the batch started in this file. With no tracked batch it returns at once, before
        /// the null check, so a null stop record is ignored in that case.
        /// </summary>
        public void BatchStopRecord(UhhBatchStopRecord data)
        {
            if (_batch == null)
            {
                return;
            }

            if (data == null)
            {
                throw new DataException("Null batch stop record");
            }

            // The stop time is stored both as given and in local time with its offset in hours,
            // with the timezone rules needed to recompute it.
            DateTimeOffset localStopTime = TimeZoneAndDst.ConvertToLocalTime(data.StopTime,
                _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd);
            var partialBatchStop = new PartialBatchStop
            {
                EndTime = data.StopTime.DateTime,
                StopActionBy = data.ActionedBy,
                Completed = true,
                GroupId = _groupRecord.Id,
                LocalEndTime = localStopTime.DateTime,
                EndTimeOffset = localStopTime.Offset.TotalHours,
                DaylightSavingsStart = _segmentRecord.TzDstStart,
                DaylightSavingsEnd = _segmentRecord.TzDstEnd,
                DaylightSavingsUse = _segmentRecord.TzDstUse,
                TimezoneOffset = _segmentRecord.TzOffset
            };

            // The stored batch is found by group and start time, marked complete, and then
            // forgotten so later phase records and CloseFile no longer treat it as open.
            UpdateBatchStop(_batch.GroupId, _batch.StartTime, partialBatchStop);
            _batch = null;
        }

        /// <summary>
        /// Writes a batch stop. Without a batchId the batch is looked up by group and start time,
        /// and a null result throws. A completed stop is added to CompletedBatches once per id, and
        /// its end time can push the file end time later.
        /// </summary>
        public void UpdateBatchStop(string groupId, DateTime startTime, PartialBatchStop partialBatchStop, string batchId = null)
        {
            AsyncUtil.RunSync(async () =>
            {
                if (String.IsNullOrEmpty(batchId))
                {
                    string tempBatchId = await _batchData.GetBatchId(groupId, startTime).ConfigureAwait(false);
                    batchId = tempBatchId;
                }

                if (batchId == null)
                {
                    throw new DataException($"Batch for group {groupId} at {startTime.ToString(TimeZoneAndDst.IsoFormat, CultureInfo.InvariantCulture)} not found while updating the batch stop");
                }
                await _batchData.UpdateBatchStop(batchId, partialBatchStop).ConfigureAwait(false);

                if (partialBatchStop.Completed && !CompletedBatches.Contains(batchId))
                {
                    CompletedBatches.Add(batchId);
                    // Compares the stop's EndTime ticks with the clock ticks of _fileEndTime,
                    // ignoring its offset: a stop at 14:00 with a file end of 13:30 moves the file
                    // end to 14:00.
                    if (partialBatchStop.EndTime.Ticks > _fileEndTime.Ticks)
                    {
                        _fileEndTime = partialBatchStop.EndTime;
                    }
                }
            });
        }

        /// <summary>
        /// Handles a batch start in three steps: close the latest incomplete batch before this
        /// start if appropriate, then look at up to two stored batches after this start to decide
        /// what to add. With none after, an open batch is added; if the next starts later, a
        /// completed batch ending at that start is added; otherwise nothing is added and _batch
        /// keeps whatever it held before.
        /// </summary>
        public void BatchStartRecord(UhhBatchStartRecord data)
        {
            IReadOnlyCollection<Batch> batches = Task.Run(async () => await _batchData.GetLatestIncompleteBatches(_groupRecord.Id, data.StartTime).ConfigureAwait(false)).Result;
            // The results are turned into an array unless they already are one, so the checks
            // below do not enumerate the store result more than once.
            Batch[] latestIncompleteBatches = batches as Batch[] ?? batches.ToArray();
            if (latestIncompleteBatches.Any())
            {
                // We have now gone to a new batch so close off any incomplete batches
                Batch batch = latestIncompleteBatches.ElementAt(0); 

                
                // Only the first returned batch is considered, and it is closed at the new start
                // only if it ends at or after that start and its files are contiguous. A batch
                // ending at 10:05 with a new start at 10:00 is closed at 10:00; one ending at
                // 09:55 is left as it is.
                if ((batch.EndTime >= data.StartTime.UtcDateTime) && DataFilesAreContiguous(batch))
                {
                    // The UTC start is converted to local time for the stop's local end time and
                    // offset.
                    DateTimeOffset localStopTime = TimeZoneAndDst.ConvertToLocalTime((DateTimeOffset)data.StartTime.UtcDateTime, _segmentRecord.TzOffset, _segmentRecord.TzDstUse, _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd);
                    var partialBatchStop = new PartialBatchStop
                    {
                        EndTime = data.StartTime.UtcDateTime,
                        StopActionBy = data.ActionedBy,
                        Completed = true,
                        GroupId = _groupRecord.Id,
                        LocalEndTime = localStopTime.DateTime,
                        EndTimeOffset = localStopTime.Offset.TotalHours,
                        DaylightSavingsStart = _segmentRecord.TzDstStart,
                        DaylightSavingsEnd = _segmentRecord.TzDstEnd,
                        DaylightSavingsUse = _segmentRecord.TzDstUse,
                        TimezoneOffset = _segmentRecord.TzOffset

                    };

                    // The batch's own Id is passed, so UpdateBatchStop skips the id lookup by
                    // start time.
                    UpdateBatchStop(batch.GroupId, batch.StartTime, partialBatchStop, batch.Id);
                }
            }

            // At most two batches starting at or after this start are requested; only the first is
            // used below.
            IReadOnlyCollection<Batch> nextBatches = Task.Run(async () => await _batchData.GetNextBatchesInSequence(_groupRecord.Id, data.StartTime, 2).ConfigureAwait(false)).Result;
            Batch[] batchesAfter = nextBatches as Batch[] ?? nextBatches.ToArray();
            if (!batchesAfter.Any())
            {
                // No later batch: a new open batch is added that starts and ends at this start,
                // with every local time and offset taken from the same start.
                _batch = new Batch("", new DateTime(), new DateTime(), "", "", null, null, null, false)
                {
                    TimeStamp = DateTime.Now.ToUniversalTime(), //data.StartTime is not used to allow it to conform to elastic index.
                    GroupId = _groupRecord.Id,
                    InstrumentName = _groupRecord.InstrumentName,
                    GroupName = _groupRecord.GroupName,
                    MacAddr = _groupRecord.MacAddr,
                    StartTime = data.StartTime.DateTime,
                    EndTime = data.StartTime.DateTime,
                    StartActionBy = data.ActionedBy,
                    FieldData = new List<string>(data.Fields.Select(f => f.Data)),
                    FieldDescriptors = new List<string>(data.Fields.Select(f => f.Descriptor)),
                    BatchPhases = new List<BatchPhase>(),
                    StopActionBy = string.Empty,
                    Completed = false,
                    LocalStartTime = TimeZoneAndDst.ConvertToLocalTime(data.StartTime,
                        _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                        _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).DateTime,
                    LocalEndTime = TimeZoneAndDst.ConvertToLocalTime(data.StartTime,
                        _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                        _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).DateTime,
                    StartTimeOffset = TimeZoneAndDst.ConvertToLocalTime(data.StartTime,
                        _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                        _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).Offset.TotalHours,
                    EndTimeOffset = TimeZoneAndDst.ConvertToLocalTime(data.StartTime,
                        _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                        _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).Offset.TotalHours,
                    DaylightSavingsStart = _segmentRecord.TzDstStart,
                    DaylightSavingsEnd = _segmentRecord.TzDstEnd,
                    DaylightSavingsUse = _segmentRecord.TzDstUse,
                    TimezoneOffset = _segmentRecord.TzOffset
                };

                // The batch name is the first field's data; with no fields the name stays as the
                // constructor left it.
                if (_batch.FieldData != null && _batch.FieldData.Count > 0)
                {
                    _batch.BatchName = _batch.FieldData[0];
                }

                AsyncUtil.RunSync(async () => await _batchData.AddBatch(_batch).ConfigureAwait(false));
            }
            else
            {
                Batch batch = batchesAfter.ElementAt(0); 
                // Stored times are read as UTC before comparing with the record's start; if the
                // next stored batch starts later, the new batch is closed at that start and its
                // stop user is whoever started the next batch.
                if (new DateTimeOffset(batch.StartTime, TimeSpan.Zero) > data.StartTime)  // TimeSpan.Zero since elastic will always store date as utc.
                {
                    // The batch added here is complete from the start, ending where the next
                    // stored batch begins, and its local end time and offset are converted from
                    // that batch's start.
                    _batch = new Batch("", new DateTime(), new DateTime(), "", "", null, null, null, false)
                    {
                        TimeStamp = DateTime.Now.ToUniversalTime(), //data.StartTime is not used to allow it to conform to elastic index.
                        GroupId = _groupRecord.Id,
                        InstrumentName = _groupRecord.InstrumentName,
                        GroupName = _groupRecord.GroupName,
                        MacAddr = _groupRecord.MacAddr,
                        StartTime = data.StartTime.DateTime,
                        EndTime = batch.StartTime,                           //  These are for the one about to be added
                        StartActionBy = data.ActionedBy,
                        FieldData = new List<string>(data.Fields.Select(f => f.Data)),
                        FieldDescriptors = new List<string>(data.Fields.Select(f => f.Descriptor)),
                        BatchPhases = new List<BatchPhase>(),
                        StopActionBy = batch.StartActionBy,   //   to this batch last batchstartrecord it's using start time as in 
                        Completed = true,                           //   Delphi the stop criteria is if a batch start time is greater than this batchs.
                        LocalStartTime = TimeZoneAndDst.ConvertToLocalTime(data.StartTime,
                            _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                            _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).DateTime,
                        LocalEndTime = TimeZoneAndDst.ConvertToLocalTime(batch.StartTime,
                            _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                            _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).DateTime,
                        StartTimeOffset = TimeZoneAndDst.ConvertToLocalTime(data.StartTime,
                            _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                            _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).Offset.TotalHours,
                        EndTimeOffset = TimeZoneAndDst.ConvertToLocalTime(batch.StartTime,
                            _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                            _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).Offset.TotalHours,
                        DaylightSavingsStart = _segmentRecord.TzDstStart,
                        DaylightSavingsEnd = _segmentRecord.TzDstEnd,
                        DaylightSavingsUse = _segmentRecord.TzDstUse,
                        TimezoneOffset = _segmentRecord.TzOffset
                    };

                    if (_batch.FieldData != null && _batch.FieldData.Count > 0)
                    {
                        _batch.BatchName = _batch.FieldData[0];
                    }


                    AsyncUtil.RunSync(async () => await _batchData.AddBatch(_batch).ConfigureAwait(false));
                }
            }
        }


        /// <summary>
        /// Like BatchStartRecord, but also carries an optional phase and, when a batch with this
        /// start is already stored, copies its end and completion instead of adding a new one.
        /// Review annotation files skip batch headers entirely.
        /// </summary>
        public void BatchHeaderRecord(UhhBatchHeaderRecord data)
        {
            if (_isReviewAnnotation) return;
            BatchPhase batchPhase = null;
            // A phase number of -1 means the header carries no phase.
            if (data.PhaseNo != -1)
            {
                batchPhase = new BatchPhase("", new DateTime(), "", "", 0)
                {
                    TimeStamp = DateTime.Now.ToUniversalTime(), // JCS uses local Time here. We use the globally comparable version
                    PhaseStartTime = data.PhaseTime.DateTime,
                    ActionBy = data.PhaseActBy,
                    PhaseName = data.PhaseName,
                    PhaseNo = data.PhaseNo,
                    GroupId = _groupRecord.Id
                };
            }

            // The batch is built before the incomplete batches are checked, so _batch is replaced
            // even when nothing is added to the store below.
            _batch = new Batch("", new DateTime(), new DateTime(), "", "", null, null, null, false)
            {
                TimeStamp = DateTime.Now.ToUniversalTime(), // JCS uses local Time here. We use globally comparable time.
                GroupId = _groupRecord.Id,
                InstrumentName = _groupRecord.InstrumentName,
                GroupName = _groupRecord.GroupName,
                MacAddr = _groupRecord.MacAddr,
                StartTime = data.StartTime.DateTime,
                EndTime = data.StartTime.DateTime,
                StartActionBy = data.ActionedBy,
                FieldData = new List<string>(data.Fields.Select(f => f.Data)),
                FieldDescriptors = new List<string>(data.Fields.Select(f => f.Descriptor)),
                BatchPhases = new List<BatchPhase>(),
                StopActionBy = string.Empty,
                Completed = false,
                LocalStartTime = TimeZoneAndDst.ConvertToLocalTime(data.StartTime,
                    _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                    _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).DateTime,
                LocalEndTime = TimeZoneAndDst.ConvertToLocalTime(data.StartTime,
                    _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                    _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).DateTime,
                StartTimeOffset = TimeZoneAndDst.ConvertToLocalTime(data.StartTime, _segmentRecord.TzOffset,
                    _segmentRecord.TzDstUse, _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).Offset.TotalHours,
                EndTimeOffset = TimeZoneAndDst.ConvertToLocalTime(data.StartTime, _segmentRecord.TzOffset,
                    _segmentRecord.TzDstUse, _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).Offset.TotalHours,
                DaylightSavingsStart = _segmentRecord.TzDstStart,
                DaylightSavingsEnd = _segmentRecord.TzDstEnd,
                DaylightSavingsUse = _segmentRecord.TzDstUse,
                TimezoneOffset = _segmentRecord.TzOffset
            };

            if (_batch.FieldData != null && _batch.FieldData.Count > 0)
            {
                _batch.BatchName = _batch.FieldData[0];
            }

            IReadOnlyCollection<Batch> batches = Task.Run(async () => await _batchData.GetLatestIncompleteBatches(_groupRecord.Id, data.StartTime).ConfigureAwait(false)).Result;
            Batch[] latestIncompleteBatches = batches as Batch[] ?? batches.ToArray();
            // Closes the first incomplete batch before this start under the same conditions as in
            // BatchStartRecord: it ends at or after this start and its files are contiguous.
            if (latestIncompleteBatches.Any())
            {
                // We have now gone to a new batch so close off any incomplete batches
                Batch batch = latestIncompleteBatches.ElementAt(0);
                if ((batch.EndTime >= data.StartTime.UtcDateTime) && DataFilesAreContiguous(batch))
                {
                    DateTimeOffset localStopTime = TimeZoneAndDst.ConvertToLocalTime((DateTimeOffset)data.StartTime.UtcDateTime, _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                        _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd);
                    var partialBatchStop = new PartialBatchStop
                    {
                        EndTime = data.StartTime.UtcDateTime,
                        StopActionBy = data.ActionedBy,
                        Completed = true,
                        GroupId = _groupRecord.Id,
                        LocalEndTime = localStopTime.DateTime,
                        EndTimeOffset = localStopTime.Offset.TotalHours,
                        DaylightSavingsStart = _segmentRecord.TzDstStart,
                        DaylightSavingsEnd = _segmentRecord.TzDstEnd,
                        DaylightSavingsUse = _segmentRecord.TzDstUse,
                        TimezoneOffset = _segmentRecord.TzOffset

                    };

                    UpdateBatchStop(batch.GroupId, batch.StartTime, partialBatchStop, batch.Id);
                }
            }

            // The phase is attached to the in-memory batch before it may be added, so a newly
            // added batch already carries its first phase.
            if (batchPhase != null)
            {
                _batch.BatchPhases.Add(batchPhase);
            }
            IReadOnlyCollection<Batch> nextBatches = Task.Run(async () => await _batchData.GetNextBatchesInSequence(_groupRecord.Id, data.StartTime, 2).ConfigureAwait(false)).Result;
            Batch[] batchesAfter = nextBatches as Batch[] ?? nextBatches.ToArray();

            // No stored batch at or after this start: the open batch built above is added as it
            // is.
            if (!batchesAfter.Any())
            {
                AsyncUtil.RunSync(async () => await _batchData.AddBatch(_batch).ConfigureAwait(false));
            }
            else
            {
                Batch batch = batchesAfter.ElementAt(0);
                // A later batch exists: the new batch is closed at that batch's start, its stop
                // user is that batch's starter, and its local times and offsets are recomputed
                // before it is added.
                if (new DateTimeOffset(batch.StartTime, TimeSpan.Zero) > data.StartTime) // starttime is a local time date so change to utc as that is what elastic us using.
                {
                    _batch.StopActionBy = batch.StartActionBy;            // these are for the last record
                    _batch.EndTime = batch.StartTime;
                    _batch.Completed = true;
                    _batch.LocalStartTime = TimeZoneAndDst.ConvertToLocalTime(_batch.StartTime, _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                        _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).DateTime;
                    _batch.LocalEndTime = TimeZoneAndDst.ConvertToLocalTime(_batch.EndTime, _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                        _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).DateTime;
                    _batch.StartTimeOffset = TimeZoneAndDst.ConvertToLocalTime(_batch.StartTime, _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                        _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).Offset.TotalHours;
                    _batch.EndTimeOffset = TimeZoneAndDst.ConvertToLocalTime(_batch.EndTime, _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                        _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).Offset.TotalHours;
                    _batch.DaylightSavingsStart = _segmentRecord.TzDstStart;
                    _batch.DaylightSavingsEnd = _segmentRecord.TzDstEnd;
                    _batch.DaylightSavingsUse = _segmentRecord.TzDstUse;
                    _batch.TimezoneOffset = _segmentRecord.TzOffset;
                    AsyncUtil.RunSync(async () => await _batchData.AddBatch(_batch).ConfigureAwait(false));
                }
                else
                {
                    // these are for the last record
                    _batch.EndTime = new DateTimeOffset(batchesAfter[0].EndTime.Ticks, TimeSpan.Zero).DateTime;
                    // With the EndTime set just above, the stop user and completion are copied
                    // from the stored batch so the in-memory batch matches it; this branch adds no
                    // new batch.
                    _batch.StopActionBy = batchesAfter[0].StopActionBy;
                    _batch.Completed = batchesAfter[0].Completed;
                    _batch.LocalStartTime = TimeZoneAndDst.ConvertToLocalTime(_batch.StartTime, _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                        _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).DateTime;
                    _batch.LocalEndTime = TimeZoneAndDst.ConvertToLocalTime(_batch.EndTime, _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                        _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).DateTime;
                    _batch.StartTimeOffset = TimeZoneAndDst.ConvertToLocalTime(_batch.StartTime, _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                        _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).Offset.TotalHours;
                    _batch.EndTimeOffset = TimeZoneAndDst.ConvertToLocalTime(_batch.EndTime, _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                        _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd).Offset.TotalHours;
                    _batch.DaylightSavingsStart = _segmentRecord.TzDstStart;
                    _batch.DaylightSavingsEnd = _segmentRecord.TzDstEnd;
                    _batch.DaylightSavingsUse = _segmentRecord.TzDstUse;
                    _batch.TimezoneOffset = _segmentRecord.TzOffset;

                    // For an existing batch, the phase is stored only when its number is not
                    // already among the stored phases.
                    if (data.PhaseNo != -1)
                    {
                        // Get all the batches phases up to where we are we and if necessary just add it or add in place
                        IEnumerable<int> lastPhaseNos = Task.Run(async () =>
                        {
                            // Reads the stored batch by group and start time; a missing batch or
                            // one with no phases gives an empty list, so any phase number counts
                            // as new.
                            Batch batchDoc = await _batchData.GetBatch(_batch.GroupId, _batch.StartTime).ConfigureAwait(false);
                            if (batchDoc == null)
                            {
                                return new List<int>();
                            }

                            return !batchDoc.BatchPhases.Any() ? new List<int>() : batchDoc.BatchPhases.Select(btch => btch.PhaseNo);
                        }).Result;

                        // Passes the phase numbers found above, so the stored batch is changed
                        // only when this phase number is missing.
                        UpdateBatchPhaseIfNeccessary(data, batchPhase, lastPhaseNos);
                    }
                }
            }
        }

        // This can be called for a new batch or updating an existing batch
        public async Task UpdateBatchPhase(string groupId, DateTimeOffset startTime, BatchPhase batchPhase)
        {
            // Both lookups must succeed: a missing batch id and an empty batch list each throw a
            // DataException naming the group and ISO start time.
            string batchId = await _batchData.GetBatchId(groupId, startTime).ConfigureAwait(false);
            if (String.IsNullOrEmpty(batchId))
            {
                throw new DataException($"Batch for group {groupId} at {startTime.ToString(TimeZoneAndDst.IsoFormat, CultureInfo.InvariantCulture)} not found while updating a batch phase");
            }

            Batch[] batches = (await _batchData.GetBatches(groupId, startTime).ConfigureAwait(false)).ToArray();
            if (batches == null || !batches.Any())
            {
                throw new DataException($"Batch for group {groupId} at {startTime.ToString(TimeZoneAndDst.IsoFormat, CultureInfo.InvariantCulture)} not found while updating a batch phase");
            }

            // Only the first returned batch's phase list is changed and written back.
            List<BatchPhase> batchPhases = batches.ElementAt(0).BatchPhases;

            // Keeps phases ordered by number: the new phase goes before the first stored phase
            // with a higher number, or at the end if there is none. With stored phases 1 and 3,
            // inserting 2 gives index 1 and 1, 2, 3; inserting 4 appends; an equal number goes
            // after the existing one.
            var index = batchPhases.FindIndex(bph => bph.PhaseNo > batchPhase.PhaseNo);
            if (index == -1)
            {
                batchPhases.Add(batchPhase);
            }
            else
            {
                batchPhases.Insert(index, batchPhase);
            }

            // The whole phase list is written back under the batch id found first.
            await _batchData.UpdateBatch(batchId, batchPhases).ConfigureAwait(false);
        }

        /// <summary>
        /// The interval, alarm and lost data handlers below have empty bodies: these records add
        /// nothing to the stored documents.
        /// </summary>
        public void IntervalDecreaseRecord(UhhIntervalDecreaseRecord data)
        {
        }

        public void IntervalIncreaseRecord(UhhIntervalIncreaseRecord data)
        {
        }

        public void FullAlarmRecord(UhhFullAlarmRecord data)
        {
        }

        public void SingleAlarmRecord(UhhSingleAlarmRecord data)
        {
        }

        /// <summary>
        /// Keeps the trailer tick count, which CloseFile turns into minutes, seconds and
        /// milliseconds past the close time.
        /// </summary>
        public void EndRecord(UhhEndRecord data)
        {
            if (data == null)
            {
                throw new DataException("Null end record");
            }

            _trailerTicks = data.TrailerTime;
        }

        /// <summary>
        /// Checks that the group's sample files within the batch's time range follow each other
        /// without gaps. Zero or one file counts as contiguous.
        /// </summary>
        private bool DataFilesAreContiguous(Batch batch)
        {
            IReadOnlyCollection<DataFile> dataFiles = Task.Run(async () => await _importData.GetSampleFiles(_groupRecord.Id, batch.StartTime, batch.EndTime, false).ConfigureAwait(false)).Result;
            List<DataFile> allDataFilesInBatch = dataFiles.ToList();

            // If 0 or 1 then they must be contiguous and also if null means there can be no files for the batch
            if (allDataFilesInBatch == null || allDataFilesInBatch.Count <= 1)
            {
                return true;
            }

            // Neighbours are compared in the order the store returns them: if file A's trailer is
            // at 10:00 and the next file starts at 10:01, there is a gap and the result is false.
            for (int index = 0; index < allDataFilesInBatch.Count - 1; index++)
            {
                // Check that no other file started before the last file trailer time (close down time)
                if (allDataFilesInBatch[index].TrailerTime < allDataFilesInBatch[index + 1].StartTime)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds the header's phase only when its number is not among the phases already stored for
        /// the batch.
        /// </summary>
        private void UpdateBatchPhaseIfNeccessary(UhhBatchHeaderRecord data, BatchPhase batchPhase,
            IEnumerable<int> lastPhaseNos)
        {
            if (!lastPhaseNos.Contains(data.PhaseNo))
            {
                AsyncUtil.RunSync(async () => await UpdateBatchPhase(_groupRecord.Id, data.StartTime, batchPhase).ConfigureAwait(false));
            }
        }

        /// <summary>
        /// Creates or updates the group and adds the segment when no matching segment is stored.
        /// Returns true when the group tree needs refreshing: a new or renamed group, or a newly
        /// added segment.
        /// </summary>
        private bool CreateOrUpdateGroupAndSegmentInElastic()
        {
            bool updateOpcTree = CreateOrUpdateGroupRecordAsNecessary(_groupRecord, _startRecordTime);

            // this is where the uom, group and channel description data are written to the elastic groups index
            if (_segmentRecord != null)
            {
                AsyncUtil.RunSync(async () =>
                {
                    //  Check if the segment record is existing via group id and start time, if not create a new one, else do nothing
                    if (!await _groupSampleData.SegmentExists(_segmentRecord).ConfigureAwait(false))
                    {
                        await _groupSampleData.AddSegment(_segmentRecord).ConfigureAwait(false);
                        updateOpcTree = true;
                    }
                });
            }

            return updateOpcTree;
        }
        /// <summary>
        /// Turns one sample into a row document keyed by channel field names, buffers it if newer
        /// than _latestValue and then updates the status intervals. Channel headers must all have
        /// been read first, since the status arrays and header lists are indexed by channel.
        /// </summary>
        public void SampleDataRecord(UhhSampleDataRecord data)
        {
            if (data == null)
            {
                throw new DataException("Null sample data record");
            }

            // we want the latest record time to be the total time
            Response.EndTime = new DateTimeOffset(data.Timestamp.Ticks, TimeSpan.Zero);
            // Response.EndTime above keeps the clock ticks and labels them UTC, so 10:00+02:00
            // becomes 10:00+00:00. The file end time follows each sample, ending at the last one.
            _fileEndTime = Response.EndTime;
            // Fixed fields of every sample row; the channel loop below adds one or two value
            // fields per channel plus an optional status field.
            var dataRecord = new Dictionary<string, object>
            {
                { "@timestamp", data.Timestamp.UtcDateTime },
                { "docType", "sampleData" },
                { "GroupId", _groupRecord.Id },
                { "FileId", FileId },
            };

            // Cluster files tag each sample: Left is chosen over Right and Primary over Standby,
            // and a field is left out when neither of its flags is set.
            if (_isClusterFile)
            {
                if (_recStatus.Contains(RecordingStatus.Left))
                {
                    dataRecord.Add("Simplex", "L");
                }
                else if (_recStatus.Contains(RecordingStatus.Right))
                {
                    dataRecord.Add("Simplex", "R");
                }

                if (_recStatus.Contains(RecordingStatus.Primary))
                {
                    dataRecord.Add("RecStatus", "P");
                }
                else if (_recStatus.Contains(RecordingStatus.Standby))
                {
                    dataRecord.Add("RecStatus", "S");
                }
            }
            // Field names are ch_ plus the one-based channel number padded to three digits plus
            // the type suffix, so channel 7 gives ch_007 followed by its suffix. A sample with
            // more values than headers throws when indexing the header lists.
            for (var index = 0; index < data.SampleData.Count; ++index)
            {
                string channelPrefix = GetChannelSuffix(_currentChannelHeaderTypes[index]);
                string channelName = $"ch_{_segmentRecord.ChannelHeaders[index].ChanNo,3:D3}{channelPrefix}";

                ChannelData val = data.SampleData[index];
                // Channels with more than one value store Values[0] as _min and Values[1] as _max;
                // single-value channels use the bare name.
                if (val.Values.Count > 1)
                {
                    dataRecord.Add($"{channelName}_min", val.Values[0].Value);
                    dataRecord.Add($"{channelName}_max", val.Values[1].Value);
                }
                else
                {
                    dataRecord.Add($"{channelName}", val.Values[0].Value);
                }

                AddStatusDataToSample(val, channelName, dataRecord);
            }

            // The UTC timestamp is compared with _latestValue, so a file imported again writes
            // only samples after the end of its earlier import.
            if (Convert.ToDateTime(dataRecord["@timestamp"]) > _latestValue)
            {
                AsyncUtil.RunSync(async () => await AddDataRecord(dataRecord).ConfigureAwait(false));
            }

            // The first sample sets the file start only if no message came before it, or the first
            // message is later in UTC; in either case it opens status intervals for channels that
            // start non-Ok.
            if (_firstDataSampleRecord)
            {
                if (_firstMessageRecord || data.Timestamp.UtcDateTime < _firstMessageTime.UtcDateTime)
                {
                    _fileStartTime = new DateTimeOffset(data.Timestamp.Ticks, TimeSpan.Zero).DateTime;
                    Response.StartTime = TimeZoneAndDst.ConvertToLocalTime(data.Timestamp.UtcDateTime,
                        _segmentRecord.TzOffset, _segmentRecord.TzDstUse, _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd);
                }

                ProcessStatusOfFirstDataSampleRecordOfFile(data);
                _firstDataSampleRecord = false;
            }
            else
            {
                ProcessStatusOfFollowingDataSampleRecordsOfFile(data);
            }

            // The previous-sample state is updated last, so the change detection above compares
            // against the previous sample and not this one.
            _anyDataSampleRecords = true;
            _previousSampleDateTime = data.Timestamp.DateTime;
            SetTheChannelsStatus(data);
        }

        /// <summary>
        /// Lazily creates the buffer and bulk writes it on reaching the limit. The buffer is
        /// cleared before the error check, so after a BulkInsertException those rows are no longer
        /// held.
        /// </summary>
        public async Task AddDataRecord(Dictionary<string, object> dataRecord)
        {
            if (_dataRecordList == null) { _dataRecordList = new List<Dictionary<string, object>>(); }
            _dataRecordList.Add(dataRecord);

            if (_dataRecordList.Count >= MaximumNumberOfRecords)
            {
                var records = _dataRecordList;
                if (records == null || records.Count == 0)
                {
                    return;
                }

                var error = await _groupSampleData.RefreshDataRecords(_dataRecordList).ConfigureAwait(false);
                _dataRecordList.Clear();
                _dataRecordList = null;

                if (error)
                {
                    throw new BulkInsertException("Bulk Data Write Failed");
                }
            }
        }
        /// <summary>
        /// Adds a _status field only when the status is not Ok. For min/max channels a non-Ok
        /// second value wins: statuses (Ok, Bad) or (Bad, Ok) both store Bad.
        /// </summary>
        private void AddStatusDataToSample(ChannelData channelData, string rootName, Dictionary<string, object> storedData)
        {
            StatusType channelStatus;
            if (IsNotMinMaxChannel(channelData))
            {
                channelStatus = channelData.Values[0].Status;
            }
            else
            {
                channelStatus = channelData.Values[1].Status != StatusType.Ok ? channelData.Values[1].Status : channelData.Values[0].Status;
            }

            if (channelStatus != StatusType.Ok)
            {
                storedData.Add(rootName + "_status", channelStatus);
            }
        }
        //First means first data record in the file only. There can be lots of records per data file
        public void ProcessStatusOfFirstDataSampleRecordOfFile(UhhSampleDataRecord data)
        {
            if (data == null)
            {
                throw new DataException("Null data sample");
            }

            // Opens an interval for each channel that starts the file non-Ok or with its pen
            // colour or zone B flag set; EndTime stays at the default until a later sample or
            // CloseFile closes it.
            for (int channelIndex = 0; channelIndex < data.SampleData.Count; ++channelIndex)
            {
                string channelSuffix = GetChannelSuffix(_currentChannelHeaderTypes[channelIndex]);

                StatusType channelStatusType = StatusType.Ok;
                if (IsNotMinMaxChannel(data, channelIndex))
                {
                    if (data.SampleData[channelIndex].Values[0].Status != StatusType.Ok)
                    {
                        channelStatusType = data.SampleData[channelIndex].Values[0].Status;
                    }
                }
                else
                {
                    channelStatusType = data.SampleData[channelIndex].Values[1].Status != StatusType.Ok
                        ? data.SampleData[channelIndex].Values[1].Status
                        : data.SampleData[channelIndex].Values[0].Status;
                }


                if (channelStatusType != StatusType.Ok || data.SampleData[channelIndex].PenColourAb ||
                    data.SampleData[channelIndex].ZoneAb)
                {
                    var statusDoc = new SampleStatus("", "", new DateTime(), new DateTime(), "", StatusType.Ok, false, false)
                    {
                        GroupId = _segmentRecord.GroupId,
                        StartTime = data.Timestamp.DateTime,
                        EndTime = new DateTime(),
                        Status = channelStatusType,
                        ChannelNumber =
                            $"ch_{_segmentRecord.ChannelHeaders[channelIndex].ChanNo,3:D3}{channelSuffix}",
                        FileId = FileId,
                        ColourB = data.SampleData[channelIndex].PenColourAb,
                        SpanZoneScaleB = data.SampleData[channelIndex].ZoneAb
                    };


                    // The interval start is kept as the timestamp's clock time labelled UTC, the
                    // same form used to close it later.
                    _dataStatusStartTime[channelIndex] = new DateTimeOffset(data.Timestamp.DateTime, TimeSpan.Zero);
                    // AddDataStatus checks for an existing status first, so a file imported again
                    // does not duplicate its opening statuses.
                    AsyncUtil.RunSync(async () => await AddDataStatus(statusDoc).ConfigureAwait(false));
                }
            }
        }

        private static bool IsNotMinMaxChannel(UhhSampleDataRecord data, int channelIndex)
        {
            // Exactly one value is treated as a single channel; two or more values are handled as
            // min and max.
            return data.SampleData[channelIndex].Values.Count == 1; //this means single channel value or min max channel values
        }

        private static bool IsNotMinMaxChannel(ChannelData channelData)
        {
            return channelData.Values.Count == 1; //this means single channel value or min max channel values
        }

        /// <summary>
        /// Adds the status only when the store reports no matching status already stored.
        /// </summary>
        public async Task AddDataStatus(SampleStatus sampleStatus)
        {
            //  Check if the sample status is existing, if not create a new one, else do nothing
            if (!await _groupSampleData.DataStatusExists(sampleStatus).ConfigureAwait(false))
            {
                await _groupSampleData.AddDataStatus(sampleStatus).ConfigureAwait(false);
            }
        }

        //Following means the data records after the first data record of the file
        public void ProcessStatusOfFollowingDataSampleRecordsOfFile(UhhSampleDataRecord data)
        {
            if (data == null)
            {
                throw new DataException("Null data record");
            }

            // For each channel, works out the current status the same way as for the first sample,
            // then closes and opens intervals when anything changed.
            for (int channelIndex = 0; channelIndex < data.SampleData.Count; ++channelIndex)
            {
                string channelSuffix = GetChannelSuffix(_currentChannelHeaderTypes[channelIndex]);

                StatusType channelStatusType = StatusType.Ok;
                if (IsNotMinMaxChannel(data, channelIndex))
                {
                    if (data.SampleData[channelIndex].Values[0].Status != StatusType.Ok)
                    {
                        channelStatusType = data.SampleData[channelIndex].Values[0].Status;
                    }
                }
                else
                {
                    channelStatusType = data.SampleData[channelIndex].Values[1].Status != StatusType.Ok
                        ? data.SampleData[channelIndex].Values[1].Status
                        : data.SampleData[channelIndex].Values[0].Status;
                }

                // A change in status, colour B or zone B triggers writes: Ok to Bad opens a new
                // interval only, Bad to Ok closes the old one only, and Bad to Error closes one
                // and opens another.
                if (channelStatusType != _channelsStatuses[channelIndex] ||
                    (data.SampleData[channelIndex].PenColourAb != _colourB[channelIndex]) ||
                    (data.SampleData[channelIndex].ZoneAb != _zoneB[channelIndex]))
                {
                    // We must always write the previous status record BEFORE
                    // writing the data sample record since writing the data record
                    // will fail if a status record with a somewhat later date is written!
                    if (_channelsStatuses[channelIndex] != StatusType.Ok || _colourB[channelIndex] ||
                        _zoneB[channelIndex])
                    {
                        // save the now ending status
                        var statusDoc = new SampleStatus("", "", new DateTime(), new DateTime(), "", StatusType.Ok, false, false)
                        {
                            GroupId = _segmentRecord.GroupId,
                            StartTime = _dataStatusStartTime[channelIndex].DateTime,
                            EndTime = _previousSampleDateTime,
                            Status = _channelsStatuses[channelIndex],
                            ChannelNumber = $"ch_{_segmentRecord.ChannelHeaders[channelIndex].ChanNo,3:D3}{channelSuffix}",
                            FileId = FileId,
                            ColourB = _colourB[channelIndex],
                            SpanZoneScaleB = _zoneB[channelIndex]
                        };

                        AsyncUtil.RunSync(async () => await UpdateDataStatus(statusDoc).ConfigureAwait(false));
                    }

                    // A new interval is opened only when the current sample is non-Ok or has a B
                    // flag; its start time is recorded after the add so the next close can find
                    // it.
                    if (channelStatusType != StatusType.Ok || data.SampleData[channelIndex].PenColourAb ||
                        data.SampleData[channelIndex].ZoneAb)
                    {
                        // save the current as a status record
                        var statusDoc = new SampleStatus("", "", new DateTime(), new DateTime(), "", StatusType.Ok, false, false)
                        {
                            GroupId = _segmentRecord.GroupId,
                            StartTime = data.Timestamp.DateTime,
                            EndTime = new DateTime(),
                            Status = channelStatusType,
                            ChannelNumber =
                                $"ch_{_segmentRecord.ChannelHeaders[channelIndex].ChanNo,3:D3}{channelSuffix}",
                            FileId = FileId,
                            ColourB = data.SampleData[channelIndex].PenColourAb,
                            SpanZoneScaleB = data.SampleData[channelIndex].ZoneAb
                        };

                        AsyncUtil.RunSync(async () => await AddDataStatus(statusDoc).ConfigureAwait(false));
                        _dataStatusStartTime[channelIndex] = new DateTimeOffset(data.Timestamp.DateTime, TimeSpan.Zero);
                    }
                }
            }
        }

        /// <summary>
        /// Closes a stored status interval. The matching stored status must exist or a
        /// DataException is thrown, and the end is written only when it is later than the stored
        /// one: a stored end of 10:05 is kept when the new end is 10:00.
        /// </summary>
        public async Task UpdateDataStatus(SampleStatus sampleStatus)
        {
            if (sampleStatus == null)
            {
                throw new DataException("Null sample status");
            }

            KeyValuePair<string, SampleStatus> record =
                await _groupSampleData.GetDataStatus(sampleStatus).ConfigureAwait(false);

            if (record.Value == null)
            {
                throw new DataException(FormattableString.Invariant($"SampleStatus not found for group id {sampleStatus.GroupId} channel {sampleStatus.ChannelNumber} at {sampleStatus.StartTime} while updating"));
            }

            if (record.Value.EndTime < sampleStatus.EndTime)
            {
                await _groupSampleData.UpdateDataStatus(sampleStatus, record.Key).ConfigureAwait(false);
            }
        }

        public void LostDataRecord(UhhLostDataRecord data)
        {
        }

        /// <summary>
        /// Adds a phase to the batch started in this file, and only when the stored batch exists
        /// and does not yet hold this phase number; with no tracked batch the record is ignored.
        /// </summary>
        public void BatchPhaseRecord(UhhBatchPhaseRecord data)
        {
            if (data == null)
            {
                throw new DataException("Null batch phase record");
            }

            var batchPhase = new BatchPhase("", new DateTime(), "", "", 0)
            {
                TimeStamp = DateTime.Now.ToUniversalTime(), //data.Timestamp is not used to allow it to conform to elastic expectations.
                PhaseStartTime = data.Timestamp.DateTime,
                ActionBy = data.ActionedBy,
                PhaseName = data.PhaseName,
                PhaseNo = data.PhaseNo
            };

            if (_batch != null)
            {
                AsyncUtil.RunSync(async () =>
                {
                    var fullBatchDoc = await _batchData.GetBatch(_batch.GroupId, _batch.StartTime).ConfigureAwait(false);

                    // Get all the batches phases up to where we are we and if necessary just add it or add in place
                    IEnumerable<int> lastPhaseNos = fullBatchDoc == null
                        ? new List<int>()
                        : !fullBatchDoc.BatchPhases.Any()
                            ? new List<int>()
                            : fullBatchDoc.BatchPhases.Select(btch => btch.PhaseNo);

                    if (fullBatchDoc != null && !lastPhaseNos.Contains(data.PhaseNo))
                    {
                        // The batch start is read as UTC when looking up the stored batch to
                        // insert the phase into.
                        await UpdateBatchPhase(_batch.GroupId, new DateTimeOffset(_batch.StartTime, TimeSpan.Zero), batchPhase).ConfigureAwait(false);
                    }
                });
            }
        }

        // if using annotations then there will be comment keywords overriding Channel 1 in the group data.
        private AnnotationType ExtractAnnotationType(ref string sMsg)
        {
            // Messages without a keyword stay ManageUserActions. Keywords are checked in the order
            // shown and only the first found is removed, at its first position and with case
            // mattering: "Reviewed: ok by QA" gives Reviewed with "ok by QA", and "Note: x Fail:
            // y" gives UsrDefined with "x Fail: y".
            AnnotationType annType = AnnotationType.ManageUserActions;
            int iPos;

            if (((iPos = sMsg.IndexOf("Note:")) >= 0))
            {
                annType = AnnotationType.UsrDefined;
                sMsg = sMsg.Remove(iPos, 5);
            }
            else if ((iPos = sMsg.IndexOf("Reviewed:")) >= 0)
            {
                annType = AnnotationType.Reviewed;
                sMsg = sMsg.Remove(iPos, 9);
            }
            else if ((iPos = sMsg.IndexOf("Approved:")) >= 0)
            {
                annType = AnnotationType.Approved;
                sMsg = sMsg.Remove(iPos, 9);
            }
            else if ((iPos = sMsg.IndexOf("Fail:")) >= 0)
            {
                annType = AnnotationType.Fail;
                sMsg = sMsg.Remove(iPos, 5);
            }
            else if ((iPos = sMsg.IndexOf("Released:")) >= 0)
            {
                annType = AnnotationType.Released;
                sMsg = sMsg.Remove(iPos, 9);
            }
            // Trimming removes the space left where the keyword was, as well as any outer
            // whitespace of the message.
            sMsg = sMsg.Trim();
            return annType;
        }

        /// <summary>
        /// Builds a message document from the record, parses annotation keywords where needed, tags
        /// cluster messages and buffers the message when it is newer than _latestValue.
        /// SegmentRecord must have run, since the segment's timezone rules are read here.
        /// </summary>
        public void MessageRecord(UhhMessageRecord data)
        {
            if (data == null)
            {
                throw new DataException("Null message record");
            }

            // The first message records its local time for comparison with the first sample, and
            // sets the file start itself if no sample has been seen yet.
            if (_firstMessageRecord)
            {
                _firstMessageTime = TimeZoneAndDst.ConvertToLocalTime(data.Timestamp,
                    _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                    _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd);
                if (_firstDataSampleRecord)
                {
                    _fileStartTime = new DateTimeOffset(data.Timestamp.Ticks, TimeSpan.Zero).DateTime;
                    Response.StartTime = TimeZoneAndDst.ConvertToLocalTime(data.Timestamp.UtcDateTime,
                        _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                        _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd);
                }

                _firstMessageRecord = false;
            }
            // Every message moves the response end time to its own local time, after any earlier
            // sample or message end.
            Response.EndTime = TimeZoneAndDst.ConvertToLocalTime(data.Timestamp, _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd);

            //Messages have annotation parsing from header done here if coming from data at this point. Annotations might be overriding in
            //Channel 1.So you need to check for the GroupDataChanFlag and then whether Annotation is populated before using the message filter data.
            AnnotationType annotationType = AnnotationType.ManageUserActions;
            string Message = data.Message;
            // Keywords are parsed for every message of a review annotation file, and otherwise
            // only for messages without categories.
            if ((_isReviewAnnotation) || (data.CategoryList.Count == 0))
            {
                annotationType = ExtractAnnotationType(ref Message);
            }

            MessageRecord messageRecord = new MessageRecord("", new DateTime(), "", null, XxxAlarmType.Unknown, false, false, null, AnnotationType.ManageUserActions)
            {
                GroupId = _groupRecord.Id,
                Message = Message
            };

            messageRecord.Timestamp = data.Timestamp.DateTime;
            messageRecord.AlarmType = ConvertAlarm.XxxAlarmFrom(data.UhhAlarmType1);
            messageRecord.AlarmActive = data.AlarmActive;
            messageRecord.AlarmAcknowledge = data.AlarmAcknowledge;
            messageRecord.CatList = new List<int>(data.CategoryList.Cast<int>());
            messageRecord.ChannelIds = new List<int>(data.ChannelIds);
            // The sequence number rises for every message handled, including those not written
            // because they are older than _latestValue.
            messageRecord.Sequence = _messageSequence++;
            messageRecord.AnnotationType = annotationType;

            if (_isClusterFile)
            {
                if (_recStatus.Contains(RecordingStatus.Left))
                {
                    messageRecord.Simplex = "L";
                }
                else if (_recStatus.Contains(RecordingStatus.Right))
                {
                    messageRecord.Simplex = "R";
                }

                if (_recStatus.Contains(RecordingStatus.Primary))
                {
                    messageRecord.RecStatus = "P";
                }
                else if (_recStatus.Contains(RecordingStatus.Standby))
                {
                    messageRecord.RecStatus = "S";
                    // Standby messages are also marked by a fixed leading character and a space
                    // before their text.
                    messageRecord.Message = "\u00B2 " + messageRecord.Message;
                }
            }


            _fileEndTime = new DateTimeOffset(data.Timestamp.Ticks, TimeSpan.Zero).DateTime;

            // Compares the two DateTimeOffset values as instants, so offsets do not affect which
            // messages count as already imported.
            if (data.Timestamp > _latestValue)
            {
                AsyncUtil.RunSync(async () => await AddMessage(messageRecord).ConfigureAwait(false));
            }
        }

        /// <summary>
        /// Buffers a message and bulk writes on reaching the limit; _anyMessageRecords is set only
        /// here, so messages skipped as already imported do not count as message records for
        /// CloseFile.
        /// </summary>
        public async Task AddMessage(MessageRecord message)
        {
            if (_messageList == null) { _messageList = new List<MessageRecord>(); }

            _messageList.Add(message);
            _anyMessageRecords = true;
            if (_messageList.Count >= MaximumNumberOfRecords)
            {
                var records = _messageList;
                if (records == null || records.Count == 0)
                {
                    return;
                }

                var error = await _messageData.RefreshMessageRecords(_messageList, true).ConfigureAwait(false);
                _messageList.Clear();
                _messageList = null;

                if (error)
                {
                    throw new BulkInsertException("Bulk Message Write Failed");
                }
            }
        }

        /// <summary>
        /// True when there is nothing to write: no samples and no messages, or no buffered messages
        /// and a file start equal to its end, as with a file holding a single sample.
        /// </summary>
        private bool NoSamplesOrSameStartAndEndTime()
        {
            return (_anyDataSampleRecords == false && _anyMessageRecords == false) ||
                   _fileStartTime == _fileEndTime && _anyMessageRecords == false;
        }

        /// <summary>
        /// A batch counts as open only if it is not yet complete and the file is not a review
        /// annotation, so review annotations never close batches.
        /// </summary>
        private bool WithinBatch()
        {
            return _batch != null && !_batch.Completed && !_isReviewAnnotation; //review annotations must not close batch or can alter what gets imported.
        }

        private bool NeedToCreateOrUpdateGroup()
        {
            // False only for a review annotation whose group already exists; such files leave the
            // group and segment untouched.
            return (_isReviewAnnotation == false) || (_groupAlreadyExists == false);
        }

        private bool UpdateFileEnd(GroupRecord existingGroup)
        {
            // The group end moves forward when it is unset (MinValue) or earlier than this file's
            // end.
            return existingGroup.EndTime == DateTime.MinValue || existingGroup.EndTime < _fileEndTime.DateTime;
        }

        /// <summary>
        /// True once all channel headers have been read and the file is not a review annotation.
        /// </summary>
        private bool ChannelStatues()
        {
            return _channelsStatuses != null && !_isReviewAnnotation;
        }

        /// <summary>
        /// Finishes a file: closes an open batch, then writes the group range, channels, segment
        /// range, buffered samples and messages, the DataFile document and the final status
        /// intervals. It writes nothing when NoSamplesOrSameStartAndEndTime is true, and nothing
        /// past the batch step when no segment was built.
        /// </summary>
        public void CloseFile(DateTimeOffset closeTime)
        {
            if (NoSamplesOrSameStartAndEndTime())
            {
                return;
            }

            if (WithinBatch())
            {
                DateTimeOffset batchEndTime = new DateTimeOffset(_batch.EndTime, TimeSpan.Zero);
                // The batch ends at the later of its stored end and the close time: with a stored
                // end of 11:00 and a close at 10:30 it ends at 11:00.
                var latestEndTime = batchEndTime > closeTime ? batchEndTime : closeTime;
                DateTimeOffset localStopTime = TimeZoneAndDst.ConvertToLocalTime(latestEndTime.DateTime, _segmentRecord.TzOffset, _segmentRecord.TzDstUse,
                 _segmentRecord.TzDstStart, _segmentRecord.TzDstEnd);
                var partialBatchStop = new PartialBatchStop
                {
                    Completed = _batch.Completed,
                    EndTime = latestEndTime.UtcDateTime,
                    GroupId = _groupRecord.Id,
                    StopActionBy = _batch.StopActionBy,
                    LocalEndTime = localStopTime.DateTime,
                    EndTimeOffset = localStopTime.Offset.TotalHours,
                    TimezoneOffset = _segmentRecord.TzOffset,
                    DaylightSavingsStart = _segmentRecord.TzDstStart,
                    DaylightSavingsEnd = _segmentRecord.TzDstEnd,
                    DaylightSavingsUse = _segmentRecord.TzDstUse
                };

                UpdateBatchStop(_groupRecord.Id, _batch.StartTime, partialBatchStop);
            }

            // Trailer ticks become a span: 7525 ticks at 100 ticks per second give 75 whole
            // seconds, so 1 min 15 s, and a remainder of 25 ticks, so 250 ms. _ticksPerSec must be
            // non-zero, as set by HistoryRecord.
            ulong tTime = _trailerTicks / (ulong)_ticksPerSec;
            int tMin = (int)(tTime / 60);
            int tSec = (int)(tTime % 60);
            int tSmSec = (int)(((double)(_trailerTicks % (ulong)_ticksPerSec)) / _ticksPerSec * 1000);

            if (_segmentRecord != null)
            {

                DataFile importFile = new DataFile("", "", "", new DateTime(), new DateTime(), new DateTime(), 0, 0)
                {
                    TimeStamp = DateTime.Now.ToUniversalTime(),
                    GroupId = _groupRecord.Id,
                    Id = FileId,
                    SegmentId = _segmentRecord.Id,
                    Seqno = _fileSeqNo,
                    TimeSeg = _timeSeg,
                    StartTime = _fileStartTime.DateTime,
                    EndTime = _fileEndTime.DateTime,
                    // JCS uses local time for the trailer time !!!!
                    TrailerTime =
                        new DateTimeOffset(closeTime.DateTime.Ticks + new TimeSpan(0, 0, tMin, tSec, tSmSec).Ticks,
                            TimeSpan.Zero).DateTime
                };

                AsyncUtil.RunSync(async () =>
                {
                    // Marks every stored channel inactive, then reactivates or adds the channels
                    // of this segment, matched on both channel number and header type.
                    void UpdateChannels(GroupRecord group, bool bp)
                    {
                        group.Channels.ForEach(x => x.Active = false);
                        foreach (ElasticSearch.DataModels.ChannelHeader channel in _segmentRecord.ChannelHeaders)
                        {
                            GroupChannel by = group.Channels.FirstOrDefault(x => x.ChanNo == channel.ChanNo && x.ChannelHeaderType == channel.ChannelHeaderType);
                            UpdateEndDateOnDocument(by, channel, group, bp);
                        }
                    }

                    if (_isReviewAnnotation)
                    {
                        // An annotation file already recorded returns here, so neither its
                        // messages nor its file record are written again.
                        if (await AnnotationFileAlreadyImported(importFile).ConfigureAwait(false))
                        {
                            return;
                        }
                    }

                    // Review annotations whose group already exists skip this block, so their
                    // buffered samples are not flushed here; only messages and the file record are
                    // written below.
                    if (NeedToCreateOrUpdateGroup())
                    {
                        // this should update the end time
                        bool updateOpcTree = CreateOrUpdateGroupAndSegmentInElastic();

                        // The group is read after CreateOrUpdateGroupAndSegmentInElastic, so a
                        // newly added group is found here.
                        GroupRecord existingGroup = await _groupData.GetGroup(_groupRecord.Id).ConfigureAwait(false);
                        DateTime groupStart = GetCurrentStart(existingGroup.StartTime, _fileStartTime.DateTime);
                        bool groupEndDateHasBeenExtended = false;

                        DateTime groupEnd;
                        if (UpdateFileEnd(existingGroup))
                        {
                            groupEnd = _fileEndTime.DateTime;
                            groupEndDateHasBeenExtended = true;
                        }
                        else
                        {
                            groupEnd = existingGroup.EndTime;
                        }

                        // Buffered samples are flushed before the group range and channels are
                        // updated.
                        await CloseAllRecords().ConfigureAwait(false);
                        UpdateChannels(existingGroup, groupEndDateHasBeenExtended);
                        SegmentRecord currentSegment = await _groupSampleData.GetSegment(_groupRecord.Id, _segmentRecord.Id).ConfigureAwait(false);

                        // Get the daylight savings settings and the timezone offset for the dates. These are ABSOLUTE for the dates as the TZ offset is not controlled by DST.
                        DaylightSavings settings = new DaylightSavings
                        {
                            StartRules = _segmentRecord.TzDstStart,
                            EndRules = _segmentRecord.TzDstEnd,
                            Use = _segmentRecord.TzDstUse
                        };
                        // The group range, timezone settings and the updated channel list are
                        // written in one call.
                        await _groupData.UpdateGroupRangeAndChannels(_groupRecord.Id, groupStart, groupEnd, settings, _segmentRecord.TzOffset, existingGroup.Channels).ConfigureAwait(false);
                        // The segment range widens to the earliest start and latest end of the
                        // stored segment and this file.
                        DateTime segmentStart = GetCurrentStart(currentSegment.StartTime, _fileStartTime.DateTime);
                        DateTime segmentEnd = GetCurrentEnd(currentSegment.EndTime, _fileEndTime.DateTime);
                        await _groupSampleData.UpdateSegmentRange(_segmentRecord.Id, segmentStart, segmentEnd).ConfigureAwait(false);

                        Response.SegmentWasUpdated = true;
                        Response.SegmentId = _segmentRecord.Id;
                        Response.SegmentStart = segmentStart;
                        Response.SegmentEnd = segmentEnd;
                        // this tells the opc tree in JCS to update itself (for the moment it is crude and updates the whole tree!!)
                        if (updateOpcTree)
                        {
                            // Called only when a group or segment was added or the group names
                            // changed.
                            _groupData.UpdateOpcTree();
                        }
                    }

                    // Messages and the file record are written for every file that gets this far,
                    // including review annotations of existing groups.
                    await CloseAllMessageRecords().ConfigureAwait(false);
                    await AddOrUpdateImportFile(importFile).ConfigureAwait(false);
                    // Intervals still open at the end of the file are closed at the trailer time.
                    if (ChannelStatues())
                    {
                        // now we have to add channel status records for the final open channels
                        await UpdateChannelStatuses(importFile).ConfigureAwait(false);
                    }
                });
            }
        }

        /// <summary>
        /// Adds the file record when none is stored; otherwise only its end time and time segment
        /// are updated.
        /// </summary>
        public async Task AddOrUpdateImportFile(DataFile dataFile)
        {
            if (dataFile == null)
            {
                throw new DataException("Null datafile");
            }

            if (!await _importData.SampleFileExists(dataFile).ConfigureAwait(false))
            {
                await _importData.AddSampleFile(dataFile).ConfigureAwait(false);
            }
            else
            {
                await _importData.UpdateSampleFileEndTime(dataFile.Id, dataFile.EndTime).ConfigureAwait(false);
                await _importData.UpdateSampleFileTimeSegment(dataFile.Id, dataFile.TimeSeg).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Returns whether a file record with this id is already stored.
        /// </summary>
        public async Task<bool> AnnotationFileAlreadyImported(DataFile dataFile)
        {
            var retrievedDataFile = await _importData.SampleFileExists(dataFile).ConfigureAwait(false);
            if (!retrievedDataFile)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the remaining buffered samples. For cluster files, a primary file first asks the
        /// store to remove the group's samples between its first and last buffered timestamps, and
        /// a standby file drops buffered samples that fall inside the stored min and max bounds, or
        /// writes nothing when only a min is returned.
        /// </summary>
        public async Task CloseAllRecords()
        {
            if (_dataRecordList == null || _dataRecordList.Count == 0)
            {
                return;
            }

            if (_isClusterFile)
            {
                if (_recStatus.Contains(RecordingStatus.Primary))
                {
                    DateTime firstSampleTime = Convert.ToDateTime(_dataRecordList.First()["@timestamp"]).ToUniversalTime();
                    DateTime lastSampleTime = Convert.ToDateTime(_dataRecordList.Last()["@timestamp"]).ToUniversalTime();

                    //If Primary remove all samples that simplex = L and therefore replace with standby _left_right file.
                    await _groupSampleData.RemoveAllSamples(_segmentRecord.GroupId, firstSampleTime,
                        lastSampleTime);
                }
                else if (_recStatus.Contains(RecordingStatus.Standby ))
                {
                    //Remove from the "A" file since we want to keep only what does not overlap from that .UHH
                    //And add it to the "_left_right file eventually to be merged
                    DateTime firstSampleTime = Convert.ToDateTime(_dataRecordList.First()["@timestamp"]).ToUniversalTime();
                    DateTime lastSampleTime = Convert.ToDateTime(_dataRecordList.Last()["@timestamp"]).ToUniversalTime();

                    DateTime? min = await _groupSampleData
                        .GetMinSamples(_segmentRecord.GroupId, firstSampleTime);
                    DateTime? max = await _groupSampleData
                        .GetMaxSamples(_segmentRecord.GroupId, lastSampleTime);

                    if (min.HasValue && max.HasValue)
                    {
                        // Both bounds are inclusive: with stored bounds 10:00 and 11:00, buffered
                        // samples at 10:00 and 11:00 are removed and one at 11:01 is kept.
                        _dataRecordList.RemoveAll(x =>
                            Convert.ToDateTime(x["@timestamp"]).ToUniversalTime() >= min.Value &&
                            Convert.ToDateTime(x["@timestamp"]).ToUniversalTime() <= max.Value);
                    }
                    else if (min.HasValue && !max.HasValue)
                    {
                        //First Standby file encountered since don't have any samples that overlap
                        return; //don't save the standby samples in the "A" file
                    }
                }
            }

            // write the last of the samples out
            var error = await _groupSampleData.RefreshDataRecords(_dataRecordList).ConfigureAwait(false);
            _dataRecordList.Clear();
            _dataRecordList = null;

            // As with AddDataRecord, the buffer is cleared before the error check, so the failed
            // rows are not kept.
            if (error)
            {
                throw new BulkInsertException("Bulk Data Write Failed (CloseAllRecords)");
            }
        }

        /// <summary>
        /// Writes the remaining buffered messages; an empty or missing buffer writes nothing.
        /// </summary>
        public async Task CloseAllMessageRecords()
        {
            if (_messageList == null || _messageList.Count == 0)
            {
                return;
            }

            var error = await _messageData.RefreshMessageRecords(_messageList, true).ConfigureAwait(false);
            _messageList.Clear();
            _messageList = null;

            if (error)
            {
                throw new BulkInsertException("Bulk Message Write Failed (CloseAllMessage)");
            }
        }

        /// <summary>
        /// For each channel still non-Ok or with a B flag after the last sample, closes its open
        /// interval at the file's trailer time. UpdateDataStatus throws when the matching open
        /// status is not stored.
        /// </summary>
        private async Task UpdateChannelStatuses(DataFile importFile)
        {
            int channelIndex = 0;
            while (channelIndex < _channelsStatuses.Length)
            {
                if (GenerateNewSampleStatus(_channelsStatuses[channelIndex], _colourB[channelIndex], _zoneB[channelIndex]))
                {
                    string channelSuffix = GetChannelSuffix(_currentChannelHeaderTypes[channelIndex]);

                    var statusDoc = new SampleStatus("", "", new DateTime(), new DateTime(), "", StatusType.Ok, false, false) { ChannelNumber = $"ch_{_segmentRecord.ChannelHeaders[channelIndex].ChanNo,3:D3}{channelSuffix}" };

                    statusDoc.StartTime = _dataStatusStartTime[channelIndex].DateTime;
                    statusDoc.GroupId = _segmentRecord.GroupId;
                    statusDoc.Status = _channelsStatuses[channelIndex];
                    statusDoc.FileId = FileId;
                    statusDoc.EndTime = importFile.TrailerTime;
                    statusDoc.ColourB = _colourB[channelIndex];
                    statusDoc.SpanZoneScaleB = _zoneB[channelIndex];
                    await UpdateDataStatus(statusDoc).ConfigureAwait(false);
                }

                ++channelIndex;
            }
        }

        /// <summary>
        /// A channel new to the group is added as active, with its normal and alternative colours
        /// from the first two display settings. An existing channel is reactivated, and its names
        /// and colours are overwritten only when this file extended the group end, so an older file
        /// cannot replace newer values.
        /// </summary>
        private void UpdateEndDateOnDocument(GroupChannel groupChannel, ElasticSearch.DataModels.ChannelHeader channel, GroupRecord group, bool groupEndDateHasBeenExtended)
        {
            if (groupChannel == null)
            {
                group.Channels.Add(new GroupChannel
                {
                    Descriptor = channel.Descriptor,
                    Units = channel.Units,
                    ChanNo = channel.ChanNo,
                    Active = true,
                    ChannelHeaderType = channel.ChannelHeaderType,
                    NormalColor = channel.AbPars[0].Colour,
                    AlternativeColor = channel.AbPars[1].Colour
                });


                return;
            }

            groupChannel.Active = true;
            if (groupEndDateHasBeenExtended)
            {
                groupChannel.Descriptor = channel.Descriptor;
                groupChannel.Units = channel.Units;
                groupChannel.ChanNo = channel.ChanNo;
                groupChannel.ChannelHeaderType = channel.ChannelHeaderType;
                groupChannel.NormalColor = channel.AbPars[0].Colour;
                groupChannel.AlternativeColor = channel.AbPars[1].Colour;
            }
        }

        private DateTime GetCurrentStart(DateTime currentStart, DateTime fileStartTime)
        {
            // MinValue counts as unset: with a stored start of 09:00 and a file start of 08:00 the
            // result is 08:00, and an unset start gives the file start.
            return currentStart == DateTime.MinValue || currentStart > fileStartTime ? fileStartTime : currentStart;
        }

        private DateTime GetCurrentEnd(DateTime currentStart, DateTime fileEndTime)
        {
            // Picks the later end, treating MinValue as unset: a stored end of 10:00 and a file
            // end of 11:00 give 11:00.
            return currentStart == DateTime.MinValue || currentStart < fileEndTime ? fileEndTime : currentStart;
        }

        private bool GenerateNewSampleStatus(StatusType status, bool colourB, bool zoneB)
        {
            // A channel needs a status interval when its status is not Ok or either B flag is set.
            return status != StatusType.Ok || colourB || zoneB;
        }
    }
}
