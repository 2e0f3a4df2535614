/*
 * Reads a Uhh binary file record by record and hands each parsed record to an optional
 * IUhhDataConsumer. ReadUhhFile reads each record id from UhhStream and dispatches on it to a
 * Process method. That method asks UhhRecordReader to parse the record body and updates a per-file
 * UhhFileState with what later records depend on: start ticks, ticks per second, base year,
 * channel representations and offsets, the sample interval and the previous samples. Language and
 * time zone data from the segment record are kept in fields and passed to later parses. Validation
 * and format detection go through a ValidateFile instance on the same stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using log4net;
using Evritor.Data.Uhh.FileRecord;

namespace Evritor.Data.Uhh
{
    /// <summary>
    /// Import a Uhh file.
    /// </summary>
    public class UhhFileImporter : IUhhFileImporter
    {
        readonly ValidateFile validateFile;
        UhhRecordReader uhhRecordReader;
        private ILog logger;
        private UhhLanguage lang;
        /// <summary>
        /// Id of the record being processed, set by the read loop and passed on by
        /// ProcessSingleAlarmRecord.
        /// </summary>
        private uint recordId;
        /// <summary>
        /// Reset for each file read, so the channel lookup into SegmentChannelTypes starts at
        /// that file's own list.
        /// </summary>
        int channelHeaderIndex;
        /// <summary>
        /// True when lang came from a segment record rather than from SetLanguage; ReadUhhFile then
        /// clears lang so that each file picks up its own language.
        /// </summary>
        private bool langFromSegment;
        /// <summary>
        /// Time zone and daylight saving data from the most recent segment record, passed to
        /// message record parsing.
        /// </summary>
        private UhhTimezoneDstInfo tzDstInfo;
        private int groupNo;

        /// <summary>
        /// Initializes a new instance of the <see cref="UhhFileImporter"/> class.
        /// </summary>
        public UhhFileImporter()
        {
            uhhRecordReader = new UhhRecordReader();
            lang = UhhLanguage.None;
            validateFile = new ValidateFile();
        }

        public UhhRecordReader UhhRecordReader => uhhRecordReader;
        public UhhArchiveStream UhhStream { get; set; }

        /// <summary>
        /// Sets input stream
        /// </summary>
        /// <returns>Instance of parser</returns>
        internal UhhFileImporter SetStream(UhhArchiveStream stream)
        {
            // The reader and UhhStream are pointed at the same stream, so record ids read in
            // ReadUhhFile and the bodies parsed by uhhRecordReader come from one source.
            uhhRecordReader.SetStream(stream);
            UhhStream = stream;

            return this;
        }

        /// <summary>
        /// Sets input stream
        /// </summary>
        /// <returns>Instance of parser</returns>
        internal UhhFileImporter SetStream(BinaryReader dataStream)
        {
            // Wraps the reader in a new UhhArchiveStream on every call, so each public read or
            // check starts on a fresh wrapper.
            return SetStream(new UhhArchiveStream().SetStream(dataStream));
        }

        /// <summary>
        /// Sets language for importer
        /// </summary>
        /// <param name="language">Language to set</param>
        internal void SetLanguage(UhhLanguage language)
        {
            lang = language;
            // An explicit language counts as fixed: clearing the flag stops ReadUhhFile from
            // resetting it for the next file, and a value other than None stops a segment record
            // from overriding it.
            langFromSegment = false;
        }

        /// <summary>
        /// Set logger for importer
        /// </summary>
        /// <param name="log">Logger to be set</param>
        public void SetLogger(ILog log)
        {
            logger = log;
        }

        public void ValidateUhhFile(BinaryReader dataStream, string fileName)
        {
            SetStream(dataStream);

            // Only EndOfStreamException is absorbed, so running out of data during validation is
            // not reported; any other exception from the check reaches the caller.
            try
            {
                validateFile.IsValidUhhFile(UhhStream, fileName);
            }
            catch (EndOfStreamException)
            {
                // OK
            }
        }

        /// <summary>
        /// Check if the file is Uhh format
        /// </summary>
        /// <param name="dataStream">Uhh file binary stream</param>
        /// <param name="fileName">Uhh file name</param>
        /// <returns>True if uhh</returns>
        public bool IsUhhFile(BinaryReader dataStream, string fileName)
        {
            SetStream(dataStream);

            return validateFile.IsUhh(UhhStream, fileName);
        }

        /// <summary>
        /// Read an Uhh file, pass its records to a consumer.
        /// </summary>
        /// <param name="dataStream">Uhh file binary stream</param>
        /// <param name="fileName">Uhh file name</param>
        /// <param name="consumer">The consumer of the records.</param>
        public void ReadUhhFile(BinaryReader dataStream, string fileName, IUhhDataConsumer consumer = null)
        {
            if (dataStream == null)
            {
                throw new ArgumentNullException("dataStream");
            }
            SetStream(dataStream);
            channelHeaderIndex = 0;
            // A language taken from the previous file's segment record is dropped so this file's
            // segment record can set its own; a language set through SetLanguage is kept.
            if (langFromSegment)
            {
                lang = UhhLanguage.None;
            }
            logger?.Debug("Begin processing Uhh file: " + fileName);

            UhhBatchStartRecord batchStartRecord = null;
            bool recordFoundInternalToUhhFile = false;

            // A fallback batch start record is prepared only for names with a .uhh extension, in
            // any letter case, and no '~' in the base name. Its single field carries the base name
            // with an empty descriptor. Example: "Line3.UHH" gives a field with Data "Line3",
            // while "Line3~1.uhh" gives none.
            if (!Path.GetFileNameWithoutExtension(fileName).Contains("~") && Path.GetExtension(fileName).ToLower() == ".uhh")
            {
                batchStartRecord = new UhhBatchStartRecord();
                BatchField field = new BatchField();
                field.Descriptor = string.Empty;
                field.Data = Path.GetFileNameWithoutExtension(fileName);

                batchStartRecord.Fields = new List<BatchField>();
                batchStartRecord.Fields.Add(field);
            }

            // All per-file state starts fresh here, so tick, interval and channel bookkeeping from
            // an earlier file does not carry over.
            UhhFileState uhhFileState = new UhhFileState();
            // Decides in finally whether CloseFile is called: it stays false for the data errors
            // that are absorbed below and becomes true for those that are rethrown.
            bool failure = false;

            try
            {
                while(! UhhStream.IsEndOfStream())
                {
                    recordId = UhhStream.ReadNext();

                    switch (recordId)
                    {
                        case 256:
                            // The start record is only stored here; the consumer receives it
                            // later, together with the history record, once its timestamp has been
                            // computed.
                            ProcessStartRecord(uhhFileState);
                            break;
                        case 258:
                        {
                            UhhHistoryRecord u = ProcessHistoryRecord(uhhFileState);
                            if (consumer != null)
                            {
                                consumer.FileId = fileName;
                                // StartRecord is passed now because ProcessHistoryRecord has just
                                // set its timestamp from the base year and ticks per second.
                                consumer.StartRecord(uhhFileState.StartRecord);
                                consumer.HistoryRecord(u);
                                groupNo = u.GroupNo;
                            }
                            // Example: a start timestamp 400 days after the current UTC time gives
                            // TotalDays of about 400 and throws; the check runs whether or not a
                            // consumer is attached.
                            TimeSpan sinceNow = uhhFileState.StartRecord.Timestamp.UtcDateTime - DateTime.UtcNow;
                            if (sinceNow.TotalDays > 365)
                            {
                                // Fail on a File more than a year in the future
                                throw new FutureTimeException("Start time more than 1 year in the future");
                            }
                            break;
                        }
                        case 259:
                        {
                            UhhSegmentRecord u = ProcessSegmentRecord(uhhFileState);
                            // Types are appended in order, so the n-th channel header read later
                            // pairs with the n-th type through channelHeaderIndex.
                            foreach (PointType type in u.SampleTypes)
                            {
                                // add the types found in the Segment Record
                                uhhFileState.SegmentChannelTypes.Add((int)type);
                            }
                            if (consumer != null)
                            {
                                consumer.SegmentRecord(u);
                            }
                            break;
                        }
                        case 260:
                        case 261:
                        case 262:
                        case 263:
                        {
                            ChannelHeader channelHeader = ProcessChannelHeader(uhhFileState);
                            if (consumer != null)
                            {
                                // Resolves the header kind from the record id, which here is one
                                // of 260 to 263.
                                ChannelHeaderType channelHeaderType = uhhRecordReader.GetChannelHeaderType(recordId);
                                // This is just a string representation for now
                                logger?.Debug("Channel Type: " + channelHeaderType.ToString());
                                consumer.ChannelHeader(channelHeader, channelHeaderType);
                            }
                            break;
                        }
                        case 282:
                        {
                            // Finding any batch record in the file (282, 284, 283 or 286)
                            // suppresses the pseudo batch start and stop records added after the
                            // loop.
                            recordFoundInternalToUhhFile = true;
                            UhhBatchStartRecord u = ProcessBatchStartRecord(uhhFileState);
                            if (consumer != null)
                            {
                                consumer.BatchStartRecord(u);
                            }
                            break;
                        }
                        case 273:
                        {
                            UhhIntervalDecreaseRecord u = ProcessIntervalDecreaseRecord(uhhFileState);
                            if (consumer != null)
                            {
                                consumer.IntervalDecreaseRecord(u);
                            }
                            break;
                        }
                        case 272:
                        {
                            UhhIntervalIncreaseRecord u = ProcessIntervalIncreaseRecord(uhhFileState);
                            if (consumer != null)
                            {
                                consumer.IntervalIncreaseRecord(u);
                            }
                            break;
                        }
                        case 284:
                        {
                            recordFoundInternalToUhhFile = true;
                            UhhBatchHeaderRecord u = ProcessBatchHeaderRecord(uhhFileState);
                            if (consumer != null)
                            {
                                consumer.BatchHeaderRecord(u);
                            }
                            break;
                        }
                        case 274:
                        {
                            UhhReferenceDataRecord u = ProcessReferenceDataRecord(uhhFileState);
                            if (consumer != null)
                            {
                                consumer.ReferenceDataRecord(u);
                            }
                            break;
                        }
                        case 283:
                        {
                            recordFoundInternalToUhhFile = true;
                            UhhBatchStopRecord u = ProcessBatchStopRecord(uhhFileState);
                            if (consumer != null)
                            {
                                consumer.BatchStopRecord(u);
                            }
                            break;
                        }
                        case 275:
                        {
                            UhhFullAlarmRecord u = ProcessFullAlarmRecord(uhhFileState);
                            if (consumer != null)
                            {
                                consumer.FullAlarmRecord(u);
                            }

                            break;
                        }
                        case 257:
                        {
                            UhhEndRecord u = ProcessEndRecord(uhhFileState);
                            if (consumer != null)
                            {
                                consumer.EndRecord(u);
                            }
                            break;
                        }
                        case 508:
                        {
                            UhhSampleDataRecordPair u = ProcessSampleDataRecord(uhhFileState);
                            if (consumer != null)
                            {
                                // Only the current half of the pair goes to the consumer; the
                                // previous samples stay in UhhFileState to decode the next sample
                                // record.
                                consumer.SampleDataRecord(u.Current);
                            }
                            break;
                        }
                        case 276:
                        case 277:
                        case 278:
                        case 279:
                        {
                            UhhSingleAlarmRecord u = ProcessSingleAlarmRecord(uhhFileState);
                            if (consumer != null)
                            {
                                consumer.SingleAlarmRecord(u);
                            }
                            break;
                        }
                        case 281:
                        {
                            UhhLostDataRecord u = ProcessLostDataRecord();
                            if (consumer != null)
                            {
                                consumer.LostDataRecord(u);
                            }
                            break;
                        }
                        case 286:
                        {
                            recordFoundInternalToUhhFile = true;
                            UhhBatchPhaseRecord u = ProcessBatchPhaseRecord(uhhFileState);
                            if (consumer != null)
                            {
                                consumer.BatchPhaseRecord(u);
                            }
                            break;
                        }
                        case 280:
                        {
                            UhhMessageRecord u = ProcessMessageRecord(uhhFileState);
                            if (consumer != null)
                            {
                                consumer.MessageRecord(u);
                            }
                            // Message timestamps advance LastTime, which later becomes the pseudo
                            // batch stop time and the CloseFile time.
                            uhhFileState.LastTime = u.Timestamp;
                            break;
                        }
                        case 285:
                        {
                            // Parsed only to move past it; nothing reaches the consumer.
                            ProcessMessageReferenceRecord();
                            break;
                        }
                        default:
                        {
                            // Unknown ids are only logged, and the loop goes on to read the next
                            // record id.
                            logger?.Debug("Parser out of sync - record: " + recordId.ToString());
                            break;
                        }
                    }
                }

                // Add pseudo start and stop records to Uhh files to indicate the start and end of a batch
                // If we have not already parsed a start and end - e.g. only see end of batch and beginning
                if (! recordFoundInternalToUhhFile && batchStartRecord != null)
                {
                    // The pseudo batch runs from the file start time to the last value LastTime
                    // received from a history, sample, message or end record.
                    batchStartRecord.StartTime = uhhFileState.StartRecord.Timestamp;

                    UhhBatchStopRecord batchStopRecord =
                        new UhhBatchStopRecord { StopTime = uhhFileState.LastTime };

                    if (consumer != null)
                    {
                        consumer.BatchStartRecord(batchStartRecord);
                    }
                    
                    if (consumer != null)
                    {
                        consumer.BatchStopRecord(batchStopRecord);
                    }
                }
            }
            catch (RecordedDataFileInvalidException)
            {
                // Invalid data, checksum errors and a truncated stream end the read without an
                // exception. The consumer is told which kind occurred through Response.IssueInfo
                // and still gets CloseFile for the data read so far.
                failure = false;
                if (consumer != null)
                {
                    consumer.Response.IssueInfo = "RecordedDataFileInvalidException";
                }
            }
            catch (ChecksumErrorException)
            {
                failure = false;
                if (consumer != null)
                {
                    consumer.Response.IssueInfo = "ChecksumErrorException";
                }
            }
            catch (EndOfStreamException)
            {
                failure = false;
                if (consumer != null)
                {
                    consumer.Response.IssueInfo = "EndOfStreamException";
                }
            }
            catch (ParserException p)
            {
                // Parser errors and all other errors are logged and rethrown; because failure is
                // set, the consumer's file is not closed.
                logger?.Error("Parse exception in ReadUhhFile: " + p.Message);
                failure = true;
                throw;
            }
            catch (ArgumentNullException an)
            {
                logger?.Error("Argument Null Exception in ReadUhhFile: " + an.Message, an);
                failure = true;
                throw;
            }
            catch (Exception ex)
            {
                logger?.Error("Exception in ReadUhhFile: " + ex.Message, ex);
                failure = true;
                throw;
            }
            finally
            {
                // Runs after normal completion and after absorbed errors alike, closing the
                // consumer's file at LastTime.
                if (! failure && consumer != null)
                {
                    consumer.CloseFile(uhhFileState.LastTime);
                }
            }
        }

        private void ProcessMessageReferenceRecord()
        {
            uhhRecordReader.ParseMessageReferenceRecord();
        }

        private UhhMessageRecord ProcessMessageRecord(UhhFileState uhhFileState)
        {
            // Uses tzDstInfo from the latest segment record and the alarm types gathered from the
            // channel headers read so far.
            return uhhRecordReader.ParseMessageRecord(uhhFileState.StartRecord.UhhSeq, uhhFileState.BaseYear,
                    uhhFileState.TicksPerSecond, lang, uhhFileState.StartTicks, tzDstInfo, uhhFileState.ChannelAlarmTypes);
        }


        private UhhBatchPhaseRecord ProcessBatchPhaseRecord(UhhFileState uhhFileState)
        {
            return uhhRecordReader.ParseBatchPhaseRecord(uhhFileState.BaseYear, uhhFileState.TicksPerSecond, lang);
        }

        private UhhLostDataRecord ProcessLostDataRecord()
        {
            return uhhRecordReader.ParseLostDataRecord();
        }

        private UhhSingleAlarmRecord ProcessSingleAlarmRecord(UhhFileState uhhFileState)
        {
            // All four single alarm ids go through the same parse call, which receives recordId;
            // only 276 is also logged.
            if (recordId == 276)
            {
                logger?.Info("Single Alarm 114 Record has been found");
            }

            return uhhRecordReader.ParseSingleAlarmRecord(recordId, uhhFileState.BaseYear,
                    uhhFileState.TicksPerSecond, uhhFileState.StartTicks);
        }

        private UhhSampleDataRecordPair ProcessSampleDataRecord(UhhFileState uhhFileState)
        {
            // Decoding depends on state left by earlier records. The per-channel representations
            // and offsets come from channel headers, and PrevTicks, Interval and
            // PreviousSampleData come from the reference record or the previous sample record. The
            // results are written back so the next sample record continues from this one.
            UhhSampleDataRecordPair u = uhhRecordReader.ParseSampleDataRecord(uhhFileState.PvrepList.ToArray(),
                uhhFileState.BaseYear,
                uhhFileState.TicksPerSecond, uhhFileState.PrevTicks, uhhFileState.Interval,
                uhhFileState.PreviousSampleData,
                uhhFileState.OffsetList.ToArray());
            uhhFileState.PreviousSampleData = u.PreviousSamples;
            uhhFileState.LastTime = u.Current.Timestamp;
            uhhFileState.PrevTicks = u.Current.Ticks;

            return u;
        }

        private UhhEndRecord ProcessEndRecord(UhhFileState uhhFileState)
        {
            UhhEndRecord endRecord = uhhRecordReader.ParseEndRecord(uhhFileState.StartRecord.UhhSeq,
                uhhFileState.BaseYear,
                uhhFileState.TicksPerSecond);
            logger?.Debug("End Record. End time: " + endRecord.Timestamp.ToString("o", CultureInfo.InvariantCulture));
            uhhFileState.LastTime = endRecord.Timestamp;

            return endRecord;
        }

        private UhhFullAlarmRecord ProcessFullAlarmRecord(UhhFileState uhhFileState)
        {
            UhhFullAlarmRecord u = uhhRecordReader.ParseFullAlarmRecord(uhhFileState.BaseYear,
                uhhFileState.TicksPerSecond,
                uhhFileState.AlarmList.ToArray(), uhhFileState.StartTicks);

            return u;
        }

        private UhhBatchStopRecord ProcessBatchStopRecord(UhhFileState uhhFileState)
        {
            UhhBatchStopRecord result = uhhRecordReader.ParseBatchStopRecord(uhhFileState.StartRecord.UhhSeq,
                uhhFileState.BaseYear,
                uhhFileState.TicksPerSecond, uhhFileState.StartTicks, lang);
            return result;
        }
        
        private UhhReferenceDataRecord ProcessReferenceDataRecord(UhhFileState uhhFileState)
        {
            UhhReferenceDataRecord u = uhhRecordReader.ParseReferenceDataRecord(uhhFileState.PvrepList.ToArray(), 
                uhhFileState.AlarmList.ToArray(),
                uhhFileState.BaseYear, uhhFileState.TicksPerSecond, uhhFileState.StartTicks);
            // Re-bases the tick counter for the sample records that follow, in ulong arithmetic:
            // Ticks 500 with StartTicks 1000 and Elapsed 200 gives PrevTicks 1300.
            uhhFileState.PrevTicks = u.Ticks + uhhFileState.StartTicks - u.Elapsed;
            // The interval and data read here seed the sample chain; interval increase and
            // decrease records adjust the interval afterwards.
            uhhFileState.Interval = u.Interval;
            uhhFileState.PreviousSampleData = u.Data;

            return u;
        }

        private UhhBatchHeaderRecord ProcessBatchHeaderRecord(UhhFileState uhhFileState)
        {
            UhhBatchHeaderRecord result = uhhRecordReader.ParseBatchHeaderRecord(uhhFileState.StartRecord.UhhSeq,
                uhhFileState.BaseYear,
                uhhFileState.TicksPerSecond, lang);

            // The batch name is used only for logging; a header with no fields logs a placeholder
            // instead.
            string batchName = result.Fields.Count > 0 ? result.Fields[0].Data : "No batch name found";
            logger?.Debug("Batch Header Record: " + batchName);
            logger?.Debug("Batch start time: " + result.StartTime.ToString("o", CultureInfo.InvariantCulture));
            return result;
        }

        private UhhIntervalIncreaseRecord ProcessIntervalIncreaseRecord(UhhFileState uhhFileState)
        {
            logger?.Debug("Interval Increase");

            UhhIntervalIncreaseRecord u = uhhRecordReader.ParseIntervalIncreaseRecord();
            // Changes the interval applied to the sample records that follow.
            uhhFileState.Interval += u.Increment;
            
            return u;
        }

        private UhhIntervalDecreaseRecord ProcessIntervalDecreaseRecord(UhhFileState uhhFileState)
        {
            logger?.Debug("Interval decrease");
            UhhIntervalDecreaseRecord u = uhhRecordReader.ParseIntervalDecreaseRecord();
            // Interval is a ulong, so the result of a decrement can never be a negative interval.
            uhhFileState.Interval -= u.Decrement;

            return u;
        }

        private UhhBatchStartRecord ProcessBatchStartRecord(UhhFileState uhhFileState)
        {
            return uhhRecordReader.ParseBatchStartRecord(uhhFileState.BaseYear, uhhFileState.TicksPerSecond, uhhFileState.StartTicks, lang);
        }

        private ChannelHeader ProcessChannelHeader(UhhFileState uhhFileState)
        {
            logger?.Debug("Channel Header Record");
            ChannelHeader header = uhhRecordReader.ParseChannelHeaderRecord(uhhFileState.StartRecord.UhhSeq);
            // PvrepList, AlarmList and OffsetList each get one entry per channel header, so their
            // indexes line up by header order.
            uhhFileState.PvrepList.Add(header.PvRep);
            uhhFileState.AlarmList.Add((int)header.NumAlms);
            Dictionary<string, List<UhhAlarmType>> segToChanAlarmTypes =
                new Dictionary<string, List<UhhAlarmType>> { { header.Descriptor.Trim(), header.AlarmTypes } };
            // The key joins the channel number with the segment sample type at this header's
            // position; channel 3 with type 2 gives "3,2". The inner map goes from the trimmed
            // descriptor to the alarm types. A header with no matching type position, or a
            // repeated key, makes this line throw.
            uhhFileState.ChannelAlarmTypes.Add($"{header.ChanNo},{uhhFileState.SegmentChannelTypes[channelHeaderIndex]}",
                segToChanAlarmTypes);
            uhhFileState.OffsetList.Add(header.PvOffset);
            channelHeaderIndex++;
            
            return header;
        }

        private UhhSegmentRecord ProcessSegmentRecord(UhhFileState uhhFileState)
        {
            UhhSegmentRecord record = uhhRecordReader.ParseSegmentRecord(uhhFileState.StartRecord.UhhSeq,
                uhhFileState.InstrType);
            logger?.Debug("Segment Record:" + record.GroupName);
            // Replaces any earlier time zone data, so later message records use whichever segment
            // record came last.
            tzDstInfo = new UhhTimezoneDstInfo
            {
                Offset = record.TzOffset,
                StartRule = record.TzDstStart,
                EndRule = record.TzDstEnd,
                UseDst = record.TzDstUse,
                CountryCode = record.Country,
                Language = record.Language
            };

            // Fills in a language only when none is set. Example: " FR " trims and lowers to "fr"
            // and selects French, while an empty or unlisted code selects English.
            if (lang == UhhLanguage.None)
            {
                string language = tzDstInfo.Language.Trim().ToLower();
                switch (language)
                {
                    case "de":
                        SetLanguage(UhhLanguage.German);
                        break;
                    case "es":
                        SetLanguage(UhhLanguage.Spanish);
                        break;
                    case "fr":
                        SetLanguage(UhhLanguage.French);
                        break;
                    case "it":
                        SetLanguage(UhhLanguage.Italian);
                        break;
                    case "nl":
                        SetLanguage(UhhLanguage.Dutch);
                        break;
                    case "pt":
                        SetLanguage(UhhLanguage.Portuguese);
                        break;
                    case "ru":
                        SetLanguage(UhhLanguage.Russian);
                        break;
                    case "zh":
                        SetLanguage(UhhLanguage.Chinese);
                        break;
                    default:
                        SetLanguage(UhhLanguage.English);
                        break;
                }
                // Set after SetLanguage, because SetLanguage clears the flag; this lets the next
                // ReadUhhFile know the language came from the file.
                langFromSegment = true;
            }
            return record;
        }

        private UhhHistoryRecord ProcessHistoryRecord(UhhFileState uhhFileState)
        {
            UhhHistoryRecord historyRecord = uhhRecordReader.ParseHistoryRecord(uhhFileState.StartRecord.UhhSeq);
            // Ticks per second and base year arrive here, and UhhFileState holds -1 for both until
            // then; records that convert ticks to time use these values.
            uhhFileState.InstrType = historyRecord.InstrumentModel;
            uhhFileState.TicksPerSecond = historyRecord.TicksPerSec;
            uhhFileState.BaseYear = historyRecord.BaseYear;
            // Update Start Record Timestamp
            uhhRecordReader.SetStartRecordStartTime(uhhFileState.StartRecord, uhhFileState.BaseYear, uhhFileState.TicksPerSecond);

            logger?.Debug("History record found.  Start record start time: " + uhhFileState.StartRecord.Timestamp.ToString("o", CultureInfo.InvariantCulture));
            // LastTime starts at the file start time, so a file with no later timed records closes
            // at its start.
            uhhFileState.LastTime = uhhFileState.StartRecord.Timestamp;

            return historyRecord;
        }

        private void ProcessStartRecord(UhhFileState uhhFileState)
        {
            uhhFileState.StartRecord = uhhRecordReader.ParseStartRecord();
            logger?.Debug("Start Record found");
            // StartTicks is passed on to the alarm, batch, reference and message parses.
            uhhFileState.StartTicks = uhhFileState.StartRecord.Ticks;
        }
    }
}
