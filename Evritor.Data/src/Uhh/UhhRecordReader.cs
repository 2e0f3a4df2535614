using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Evritor.Data.Uhh.FileRecord;
using log4net;

namespace Evritor.Data.Uhh
{
    /// <summary>
    /// Parses contents of UHH file
    /// </summary>
    public class UhhRecordReader
    {
        readonly EnumerationMappings enumMap;
        readonly UhhMessageParser messageParser;

        public UhhRecordReader()
        {
            enumMap = new EnumerationMappings();
            messageParser = new UhhMessageParser();
        }

        /// <summary>
        /// Gets UHH File data stream.
        /// </summary>
        /// <value>An UHH File data stream object</value>
        public UhhArchiveStream UhhStream { get; set; }

        /// <summary>
        /// Sets the stream.
        /// </summary>
        /// <param name="pStream">The UHH File data stream.</param>
        /// <returns></returns>
        internal UhhRecordReader SetStream(UhhArchiveStream pStream)
        {
            UhhStream = pStream;
            return this;
        }

        /// <summary>
        /// Sets the stream.
        /// </summary>
        /// <param name="pDataStream">Data contained in a UHH file.</param>
        /// <returns>Returns an UhhRecordReader with stream successfully set</returns>
        internal UhhRecordReader SetStream(BinaryReader pDataStream)
        {
            return SetStream(new UhhArchiveStream().SetStream(pDataStream));

        }

        /// <summary>
        /// Parses the  UHH interval increase record.
        /// </summary>
        /// <returns>Object of type UhhIntervalIncreaseRecord</returns>
        internal UhhIntervalIncreaseRecord ParseIntervalIncreaseRecord()
        {
            var intervalIncreaseRecord = new UhhIntervalIncreaseRecord();
            intervalIncreaseRecord.Increment = UhhStream.ReadUIntF();
            UhhStream.ReadChecksumFromStream();
            return intervalIncreaseRecord;
        }

        /// <summary>
        /// Parses the UHH interval decrease record.
        /// </summary>
        /// <returns>Object of type UhhIntervalDecreaseRecord</returns>
        internal UhhIntervalDecreaseRecord ParseIntervalDecreaseRecord()
        {
            var intervalDecreaseRecord = new UhhIntervalDecreaseRecord();
            intervalDecreaseRecord.Decrement = UhhStream.ReadUIntF();
            UhhStream.ReadChecksumFromStream();
            return intervalDecreaseRecord;
        }

        /// <summary>
        /// Parses the UHH start record.
        /// </summary>
        /// <returns>Object of type UhhStartRecord</returns>
        /// <exception cref="RecordedDataFileInvalidException">File doesn't start with 'UHH\0'</exception>
        internal UhhStartRecord ParseStartRecord()
        {
			var startRec = new UhhStartRecord
			{
				RecStatus = new HashSet<RecordingStatus>()
			};

            if (UhhStream.ReadByte() != 'U' || UhhStream.ReadByte() != 'H' || UhhStream.ReadByte() != 'H' || UhhStream.ReadByte() != '\0')
            {
                throw new RecordedDataFileInvalidException("File doesn't start with 'UHH\\0'");
            }

            startRec.UhhSeq = UhhStream.ReadByte();
            startRec.Ticks = UhhStream.ReadUIntF();
            startRec.LeaderTime = UhhStream.ReadUIntF();
            startRec.TimeSeg = UhhStream.ReadSInt32();
            startRec.SeqNo = UhhStream.ReadUInt24();

            if (startRec.UhhSeq >= 35)
            {
                var status = UhhStream.ReadUInt8();

                foreach (var statusValue in ((RecordingStatus[])Enum.GetValues(typeof(RecordingStatus))).Where(statusValue => (status & (int)statusValue) != 0))
                {
                    startRec.RecStatus.Add(statusValue);
                }
            }
            UhhStream.ReadChecksumFromStream();

            return startRec;
        }

        /// <summary>
        /// Sets the start record start time.
        /// </summary>
        /// <param name="pUhhStartRecord">The UHH start record object.</param>
        /// <param name="pBaseYear">The base year (2000).</param>
        /// <param name="pTicksPerSecond">The ticks per second.</param>
        /// <exception cref="System.ArgumentNullException">uhhStartRecord</exception>
        internal void SetStartRecordStartTime(UhhStartRecord pUhhStartRecord, int pBaseYear, int pTicksPerSecond)
        {
            if (pUhhStartRecord == null)
            {
                throw new ArgumentNullException("uhhStartRecord");
            }

            //Modification - set start time from the start record.
            pUhhStartRecord.Timestamp = ArchiveStream.GetDateTime(pBaseYear, (ulong)pUhhStartRecord.Ticks, pTicksPerSecond);
        }

        /// <summary>
        /// Parses the history  record.
        /// </summary>
        /// <param name="pVersion">The  version number of the uhh file.</param>
        /// <returns>Object of type UhhHistoryRecord</returns>
        internal UhhHistoryRecord ParseHistoryRecord(uint pVersion)
        {
            UhhHistoryRecord historyRecord = new UhhHistoryRecord();
            historyRecord.UhhVersion = (UhhStream.ReadString());
            var instrModel = UhhStream.ReadUIntF();
            historyRecord.InstrumentModel = enumMap.GetEnumFor<InstrumentModel>((byte)instrModel);
            historyRecord.MacAddr = UhhStream.ReadMacAddress(6);
            
            historyRecord.GroupNo = UhhStream.ReadByte();
            historyRecord.BaseYear = UhhStream.ReadUInt16();
            historyRecord.TicksPerSec = UhhStream.ReadByte();

            if (pVersion >= 64)
            {
                historyRecord.InstrumentAddress = UhhStream.ReadMacAddress(4);
            }

            UhhStream.ReadChecksumFromStream();
            return historyRecord;
        }

        /// <summary>
        /// Parses the batch header  record.
        /// </summary>
        /// <param name="pVersion">The  version number of the uhh file.</param>
        /// <param name="pBaseYear">The base year (2000).</param>
        /// <param name="pTicksPerSecond">The ticks per second.</param>
        /// <param name="language">The language.</param>
        /// <returns>Object of type UhhBatchHeaderRecord</returns>
        internal UhhBatchHeaderRecord ParseBatchHeaderRecord(uint pVersion, int pBaseYear, int pTicksPerSecond, UhhLanguage language)
        {
            UhhBatchHeaderRecord batchHeaderRecord = new UhhBatchHeaderRecord();
            batchHeaderRecord.Start = UhhStream.ReadByte() == 1;
            batchHeaderRecord.StartTime = ArchiveStream.GetDateTime(pBaseYear, UhhStream.ReadUIntF(), pTicksPerSecond);
            batchHeaderRecord.TimeSeg = UhhStream.ReadSInt32();
            batchHeaderRecord.ActionedBy = UhhStream.ReadString();
            if (string.IsNullOrEmpty(batchHeaderRecord.ActionedBy) || string.IsNullOrWhiteSpace(batchHeaderRecord.ActionedBy))
            {
                batchHeaderRecord.ActionedBy = messageParser.GetTranslation(language, "batchStartedByJob");
            }
            batchHeaderRecord.BatchFieldCount = UhhStream.ReadUIntF();

            var initialDescriptors = new List<string>();
            var initialDataValues = new List<string>();

            var noOfFields = batchHeaderRecord.BatchFieldCount;

            for (ulong fieldCount = 0; fieldCount < noOfFields; fieldCount++)
            {
                initialDescriptors.Add(UhhStream.ReadString());
            }

            for (ulong fieldCount = 0; fieldCount < noOfFields; fieldCount++)
            {
                initialDataValues.Add(UhhStream.ReadString());
            }

            batchHeaderRecord.Fields = new List<BatchField>();

            for (ulong fieldCount = 0; fieldCount < noOfFields; fieldCount++)
            {
                var field = new BatchField();
                field.Descriptor = initialDescriptors[(int)fieldCount];
                field.Data = initialDataValues[(int)fieldCount];
                batchHeaderRecord.Fields.Add(field);
            }


            if (pVersion >= 64)
            {
                batchHeaderRecord.PhaseNo = UhhStream.ReadUInt16();
                batchHeaderRecord.PhaseTime = ArchiveStream.GetDateTime(pBaseYear, UhhStream.ReadUIntF(), pTicksPerSecond);
                batchHeaderRecord.PhaseName = UhhStream.ReadString();
                batchHeaderRecord.PhaseActBy = UhhStream.ReadString();
            }
            else
            {
                batchHeaderRecord.PhaseNo = -1;
            }
            
            UhhStream.ReadChecksumFromStream();
            return batchHeaderRecord;
        }

        /// <summary>
        /// Parses the batch stop record.
        /// </summary>
        /// <param name="pVersion">The  version number of the uhh file.</param>
        /// <param name="pBaseYear">The base year (2000).</param>
        /// <param name="pTicksPerSecond">The ticks per second.</param>
        /// <param name="pStartTicks">The start ticks in seconds.</param>
        /// <param name="language">The language.</param>
        /// <returns>Object of type UhhBatchStopRecord</returns>
        internal UhhBatchStopRecord ParseBatchStopRecord(uint pVersion, int pBaseYear, int pTicksPerSecond, ulong pStartTicks,
                                                         UhhLanguage language)
        {
            UhhBatchStopRecord batchStopRecord = new UhhBatchStopRecord();
            batchStopRecord.Ticks = UhhStream.ReadUIntF();
            batchStopRecord.StopTime = ArchiveStream.GetDateTime(pBaseYear, batchStopRecord.Ticks + pStartTicks, pTicksPerSecond);
            batchStopRecord.ActionedBy = UhhStream.ReadString();
            if (string.IsNullOrEmpty(batchStopRecord.ActionedBy) || string.IsNullOrWhiteSpace(batchStopRecord.ActionedBy))
            {
                batchStopRecord.ActionedBy = messageParser.GetTranslation(language, "batchStartedByJob");
            }

            if (pVersion >= 64)
            {
                var phaseNumber = UhhStream.ReadUIntF();
            }

            UhhStream.ReadChecksumFromStream();
            return batchStopRecord;
        }

        /// <summary>
        /// Parses the segment record.
        /// </summary>
        /// <param name="uhhSeqNo">The uhh seq no.</param>
        /// <param name="instrumentModel">The instrument model.</param>
        /// <returns>Object of type UhhSegmentRecord</returns>
        internal UhhSegmentRecord ParseSegmentRecord(uint uhhSeqNo = 65, InstrumentModel instrumentModel = InstrumentModel.Nanodac)
        {
            UhhSegmentRecord segmentRecord = new UhhSegmentRecord();
            segmentRecord.SwVersion = (UhhStream.ReadString());
            segmentRecord.NameProperties = UhhStream.ReadByte();
            segmentRecord.InstrumentName = UhhStream.ReadString();
            segmentRecord.GroupName = UhhStream.ReadString();
            segmentRecord.BatchName = UhhStream.ReadString();
            segmentRecord.NumPts = UhhStream.ReadUInt16();
            segmentRecord.SampleTypes = UhhStream.ReadPointTypes(segmentRecord.NumPts);
            segmentRecord.IntervalA = UhhStream.ReadUIntF();
            segmentRecord.IntervalB = UhhStream.ReadUIntF();
            segmentRecord.TrendUnits = UhhStream.ReadByte();
            segmentRecord.Language = (UhhStream.ReadString());
            segmentRecord.Country = UhhStream.ReadString();
            segmentRecord.TzId = UhhStream.ReadString();
            segmentRecord.TzOffset = UhhStream.ReadSInt32();
            segmentRecord.TzDstStart = UhhStream.ReadString();
            segmentRecord.TzDstEnd = UhhStream.ReadString();
            segmentRecord.TzDstUse = UhhStream.ReadByte() > 0x00;

            if (uhhSeqNo >= 36)
            {
                segmentRecord.GridType = enumMap.GetEnumFor<GridType>(UhhStream.ReadByte());
                segmentRecord.GridDivsOrDecades = UhhStream.ReadByte();
                segmentRecord.GridMinorDivs = UhhStream.ReadByte();
                segmentRecord.GridScaleType = enumMap.GetEnumFor<GridScaleType>(UhhStream.ReadByte());
                segmentRecord.GridSpanLow = UhhStream.ReadDouble(8);
                segmentRecord.GridSpanHigh = UhhStream.ReadDouble(8);
                segmentRecord.GridZoneLow = UhhStream.ReadFloat(4);
                segmentRecord.GridZoneHigh = UhhStream.ReadFloat(4);
            }

            if (uhhSeqNo >= 37)
            {
                segmentRecord.GridSpanLowB = UhhStream.ReadDouble(8);
                segmentRecord.GridSpanHighB = UhhStream.ReadDouble(8);
                segmentRecord.GridZoneLowB = UhhStream.ReadFloat(4);
                segmentRecord.GridZoneHighB = UhhStream.ReadFloat(4);
            }

            if (uhhSeqNo >= 64)
            {
                if (instrumentModel == InstrumentModel.Eycon10 || instrumentModel == InstrumentModel.Eycon20)
                {
                    segmentRecord.OtherMacAddr = UhhStream.ReadMacAddress(3);
                }
                else
                {
                    segmentRecord.OtherMacAddr = UhhStream.ReadMacAddress(6);
                }

                segmentRecord.OtherInstAddr = UhhStream.ReadMacAddress(4);
            }

            UhhStream.ReadChecksumFromStream();
            return segmentRecord;
        }

        /// <summary>
        /// Parses the channel header  record.
        /// </summary>
        /// <param name="uhhSeq">The uhh seq.</param>
        /// <returns>Object of type ChannelHeader</returns>
        internal ChannelHeader ParseChannelHeaderRecord(uint uhhSeq)
        {
            ChannelHeader channelHeader = new ChannelHeader();
            channelHeader.ChanNo = (uint)UhhStream.ReadUInt16();
            channelHeader.ChanType = enumMap.GetEnumFor<ChannelType>(UhhStream.ReadByte());
            channelHeader.AbPars = UhhStream.ReadAbBlocks();
            channelHeader.PvRep = UhhStream.ReadPvRep();
            channelHeader.PvOffset = UhhStream.ReadDouble(8);
            channelHeader.PvFmt = enumMap.GetEnumFor<PvDisplayFormat>(UhhStream.ReadByte());
            channelHeader.PvDecPl = UhhStream.ReadByte();
            channelHeader.Descriptor = UhhStream.ReadString();
            channelHeader.Units = UhhStream.ReadString();
            channelHeader.Active = UhhStream.ReadString();
            channelHeader.Inactive = UhhStream.ReadString();
            channelHeader.NumAlms = UhhStream.ReadByte();
            channelHeader.AlarmTypes = UhhStream.ReadPvAlarmTypes(channelHeader.NumAlms);
            if (uhhSeq >= 36)
            {
                channelHeader.ScaleDivsMinorA = UhhStream.ReadByte();
                channelHeader.ScaleDivsMinorB = UhhStream.ReadByte();
            }
            if (uhhSeq >= 64)
            {
                channelHeader.Block = UhhStream.ReadString();
                channelHeader.Field = UhhStream.ReadString();
                channelHeader.Subfield = UhhStream.ReadString();
            }
            
            UhhStream.ReadChecksumFromStream();
            return channelHeader;
        }

        /// <summary>
        /// Parses the reference data record.
        /// </summary>
        /// <param name="pPvValues">The pv values.</param>
        /// <param name="numberOfAlarms">The number of alarms.</param>
        /// <param name="pBaseYear">The base year (2000).</param>
        /// <param name="pTicksPerSecond">The ticks per second.</param>
        /// <param name="pStartTicks">The start ticks in seconds.</param>
        /// <returns>Object of type UhhReferenceDataRecord</returns>
        /// <exception cref="ArgumentNullException">
        /// pvValues
        /// or
        /// status
        /// or
        /// numberOfAlarms
        /// </exception>
        internal UhhReferenceDataRecord ParseReferenceDataRecord(PvRepresentation[] pPvValues, int[] numberOfAlarms,
                                                                 int pBaseYear, int pTicksPerSecond, ulong pStartTicks)
        {
            if (pPvValues == null)
            {
                throw new ArgumentNullException("pvValues");
            }

            if (numberOfAlarms == null)
            {
                throw new ArgumentNullException("numberOfAlarms");
            }

            UhhReferenceDataRecord referenceDataRecord = new UhhReferenceDataRecord();

            UhhStream.ReadUIntF(); //skip checkword
            referenceDataRecord.Ticks = UhhStream.ReadUIntF();
            referenceDataRecord.Timestamp = ArchiveStream.GetDateTime(pBaseYear, pStartTicks + referenceDataRecord.Ticks, pTicksPerSecond);
            referenceDataRecord.Interval = UhhStream.ReadUIntF();
            referenceDataRecord.Elapsed = UhhStream.ReadUIntF();
            var values = UhhStream.ReadChannelValuesRefData(pPvValues);
            var boolData = UhhStream.ReadBoolData(pPvValues.Length);
            var status = UhhStream.ReadStatusTypes(pPvValues);

            referenceDataRecord.ChannelAlarms = UhhStream.ReadAlarmData(numberOfAlarms);
            referenceDataRecord.Data = MergeChannelsData(pPvValues, values, status, boolData);

            UhhStream.ReadChecksumFromStream();

            ConvertNanChannelValuesToNoData(referenceDataRecord.Data);

            return referenceDataRecord;
        }

        /// <summary>
        /// Merges the channels data.
        /// </summary>
        /// <param name="pPvValues">The pv values.</param>
        /// <param name="pValues">The values.</param>
        /// <param name="pStatus">The status.</param>
        /// <param name="pBoolData">The bool data.</param>
        /// <returns>Object of type System.Collections.Generic.List.ChannelData</returns>
        /// <exception cref="System.ArgumentNullException">
        /// pvValues
        /// or
        /// status
        /// or
        /// values
        /// or
        /// boolData
        /// </exception>
        /// <exception cref="RecordedDataFileInvalidException">
        /// Length of status array ({0}) does not match PV values array length ({1})
        /// or
        /// Length of values array ({0}) does not match PV values array length ({1})
        /// </exception>
        internal List<ChannelData> MergeChannelsData(PvRepresentation[] pPvValues, double[] pValues, StatusType[] pStatus, UhhBoolData[] pBoolData)
        {
            if (pPvValues == null)
            {
                throw new ArgumentNullException("pvValues");
            }

            if (pValues == null)
            {
                throw new ArgumentNullException("values");
            }

            if (pStatus == null)
            {
                throw new ArgumentNullException("status");
            }

            if (pBoolData == null)
            {
                throw new ArgumentNullException("boolData");
            }

            //total number of channels including exta channels if min max channels are present in PvValues
            List<ChannelData> data = new List<ChannelData>(new ChannelData[pPvValues.Length]);

            int totalChannels = pPvValues.Sum(pvrep => pvrep.ChannelValueConfiguration == ChannelValueConfiguration.MinMaxChannel ? 2 : 1);
            if (pStatus.Length != totalChannels)
            {
                throw new RecordedDataFileInvalidException(string.Format(CultureInfo.InvariantCulture, "Length of status array ({0}) does not match PV values array length ({1})", pStatus.Length, totalChannels));
            }

            if (pValues.Length != totalChannels)
            {
                throw new RecordedDataFileInvalidException(string.Format(CultureInfo.InvariantCulture, "Length of values array ({0}) does not match PV values array length ({1})", pValues.Length, totalChannels));
            }

            int k = 0;

            for (int i = 0; i < pPvValues.Length; i++)
            {
                data[i] = new ChannelData();
                // for MinMaxChannel having 2 values min vs max else 1 value always
                int numberOfChannelValues = pPvValues[i].ChannelValueConfiguration == ChannelValueConfiguration.MinMaxChannel ? 2 : 1;
                data[i].Values = new List<ChannelValue>(new ChannelValue[numberOfChannelValues]);

                for (int j = 0; j < numberOfChannelValues; j++)
                {
                    data[i].Values[j] = new ChannelValue();
                    data[i].Values[j].Value = pValues[k];
                    data[i].Values[j].Status = pStatus[k];
                    k++;
                }
                data[i].PenColourAb = pBoolData[i].PenColourAb;
                data[i].ZoneAb = pBoolData[i].ZoneAb;
                data[i].TraceEnabled = pBoolData[i].TraceEnabled;
            }

            return data;
        }

        /// <summary>
        /// Parses the end record -EEOH.
        /// </summary>
        /// <param name="uhhSeq">The  sequence number</param>
        /// <param name="pBaseYear">The base year (2000).</param>
        /// <param name="pTicksPerSecond">The ticks per second.</param>
        /// <returns>Object of type UhhEndRecord</returns>
        internal UhhEndRecord ParseEndRecord(uint uhhSeq, int pBaseYear, int pTicksPerSecond)
        {
            UhhEndRecord endRecord = new UhhEndRecord();
            endRecord.RecStatus = new HashSet<RecordingStatus>();

            UhhStream.ReadUIntF();
            endRecord.Ticks = UhhStream.ReadUIntF();
            endRecord.Timestamp = ArchiveStream.GetDateTime(pBaseYear, endRecord.Ticks, pTicksPerSecond);
            endRecord.TrailerTime = UhhStream.ReadUIntF();

            if (uhhSeq >= 34)
            {
                var seqNo = UhhStream.ReadUIntF();
                if (uhhSeq >= 35)
                {
                    var status = UhhStream.ReadUInt8();

                    foreach (var statusValue in ((RecordingStatus[])Enum.GetValues(typeof(RecordingStatus))).Where(statusValue => (status & (int) statusValue) != 0))
                    {
                        endRecord.RecStatus.Add(statusValue);
                    }

                    if (uhhSeq >= 64)
                    {
                        var phaseNumber = UhhStream.ReadUIntF();
                    }
                }
            }

            UhhStream.ReadChecksumFromStream();
            return endRecord;
        }


        /// <summary>
        /// Parses the batch start record.
        /// </summary>
        /// <param name="pBaseYear">The base year (2000).</param>
        /// <param name="pTicksPerSecond">The ticks per second.</param>
        /// <param name="pStartTicks">The start ticks in seconds.</param>
        /// <param name="language">The language.</param>
        /// <returns>
        /// Object of type UhhBatchStartRecord
        /// </returns>
        internal UhhBatchStartRecord ParseBatchStartRecord(int pBaseYear, int pTicksPerSecond, ulong pStartTicks, UhhLanguage language)
        {
            UhhBatchStartRecord batchStartRecord = new UhhBatchStartRecord();

            //Read the time (From here to details) start
            var ticks = UhhStream.ReadUIntF();

            //Modification - Adding start ticks to the number of ticks
            ticks = ticks + pStartTicks;

            batchStartRecord.StartTime = ArchiveStream.GetDateTime(pBaseYear, ticks, pTicksPerSecond);
            batchStartRecord.ActionedBy = UhhStream.ReadString();
            if (string.IsNullOrEmpty(batchStartRecord.ActionedBy) || string.IsNullOrWhiteSpace(batchStartRecord.ActionedBy))
            {
                batchStartRecord.ActionedBy = messageParser.GetTranslation(language, "batchStartedByJob");
            }
            batchStartRecord.BatchFieldCount = UhhStream.ReadUIntF();
            //Read the time (From here to details) end

            batchStartRecord.Fields = new List<BatchField>();
            var descriptors = new List<string>();
            var dataValues = new List<string>();

            int numberOfFields = (int)batchStartRecord.BatchFieldCount;

            //read all the descriptors
            for (int fieldCount = 0; fieldCount < numberOfFields; fieldCount++)
            {
                descriptors.Add(UhhStream.ReadString());
            }

            //read all the data values
            for (int fieldCount = 0; fieldCount < numberOfFields; fieldCount++)
            {
                dataValues.Add(UhhStream.ReadString());
            }

            //now associate the descriptor/id with the data
            for (int fieldCount = 0; fieldCount < numberOfFields; fieldCount++)
            {
                var field = new BatchField();
                field.Descriptor = descriptors[fieldCount];
                field.Data = dataValues[fieldCount];
                batchStartRecord.Fields.Add(field);
            }

            UhhStream.ReadChecksumFromStream();
            return batchStartRecord;
        }

        /// <summary>
        /// Merges the channels data.
        /// </summary>
        /// <param name="pPvValues">The pv values.</param>
        /// <param name="pValues">The values.</param>
        /// <param name="pStatus">The status.</param>
        /// <param name="pBoolData">The bool data.</param>
        /// <returns>Object of type System.Collections.Generic.List.ChannelData</returns>
        /// <exception cref="System.ArgumentNullException">pvValues
        /// or
        /// status
        /// or
        /// values
        /// or
        /// boolData</exception>
        /// <exception cref="Evritor.Data.Uhh.RecordedDataFileInvalidException">Length of status array ({0}) does not match PV values array length ({1})
        /// or
        /// Length of values array ({0}) does not match PV values array length ({1})</exception>
        internal List<ChannelData> MergeSampleChannelsData(PvRepresentation[] pPvValues, double[] pValues, StatusType[] pStatus, UhhBoolDataSample[] pBoolData)
        {
            if (pPvValues == null)
            {
                throw new ArgumentNullException("pvValues");
            }

            if (pValues == null)
            {
                throw new ArgumentNullException("values");
            }

            if (pStatus == null)
            {
                throw new ArgumentNullException("status");
            }

            if (pBoolData == null)
            {
                throw new ArgumentNullException("boolData");
            }

            List<ChannelData> data = new List<ChannelData>(new ChannelData[pPvValues.Length]);

            int k = 0;
            for (int i = 0; i < pPvValues.Length; i++)
            {
                data[i] = new ChannelData();
                data[i].PenColourAb = pBoolData[i].PenColourAb;
                data[i].TraceEnabled = pBoolData[i].TraceEnabled;
                data[i].ZoneAb = pBoolData[i].ZoneAb;

                int numberOfChannelValues = pPvValues[i].ChannelValueConfiguration == ChannelValueConfiguration.MinMaxChannel ? 2 : 1;

                data[i].Values = new List<ChannelValue>(new ChannelValue[numberOfChannelValues]);

                // If length = 2 - min max type channel
                for (int j = 0; j < numberOfChannelValues; j++)
                {
                    data[i].Values[j] = new ChannelValue();
                    data[i].Values[j].Value = pValues[k];
                    data[i].Values[j].Status = pStatus[k];
                    k++;
                }
            }

            return data;
        }

        /// <summary>
        /// Subtracts the channel offset.
        /// </summary>
        /// <param name="channelDataBeforeOffset">The channel data before offset.</param>
        /// <param name="offset">The offset.</param>
        /// <returns>List of type System.Collections.Generic.List.ChannelData</returns>
        /// <exception cref="ArgumentNullException">
        /// channelDataBeforeOffset
        /// or
        /// offset
        /// </exception>
        /// <exception cref="RecordedDataFileInvalidException">Length of offset array ({0}) does not match the channel data array length ({1})</exception>
        internal List<ChannelData> SubtractChannelOffset(List<ChannelData> channelDataBeforeOffset, double[] offset)
        {
            if (channelDataBeforeOffset == null)
            {
                throw new ArgumentNullException("channelDataBeforeOffset");
            }

            if (offset == null)
            {
                throw new ArgumentNullException("offset");
            }

            if (channelDataBeforeOffset.Count != offset.Length)
            {
                throw new RecordedDataFileInvalidException(string.Format(CultureInfo.InvariantCulture, "Length of offset array ({0}) does not match the channel data array length ({1})", channelDataBeforeOffset.Count, offset.Length));
            }

            List<ChannelData> result = channelDataBeforeOffset;

            for (int i = 0; i < offset.Length; i++)
            {
                var channelValue = result[i];
                foreach (var singleChanneleValue in channelValue.Values)
                {
                    singleChanneleValue.Value -= offset[i];
                }
            }

            return result;
        }

        /// <summary>
        /// Parses the sample data record.
        /// </summary>
        /// <param name="pPvValues">The pv values.</param>
        /// <param name="pBaseYear">The base year (2000).</param>
        /// <param name="pTicksPerSecond">The ticks per second.</param>
        /// <param name="pPreviousTicks">The previous ticks in seconds.</param>
        /// <param name="pInterval">The record interval.</param>
        /// <param name="previousSampleData">The previous sample data.</param>
        /// <param name="offset">The offset.</param>
        /// <returns>Object of type UhhSampleDataRecordPair</returns>
        internal UhhSampleDataRecordPair ParseSampleDataRecord(PvRepresentation[] pPvValues,
            int pBaseYear, int pTicksPerSecond, ulong pPreviousTicks, ulong pInterval, List<ChannelData> previousSampleData, double[] offset)
        {
            UhhSampleDataRecordPair samplePair = new UhhSampleDataRecordPair();
            samplePair.Current = new UhhSampleDataRecord();

            UhhStoredData[] storedData = UhhStream.ReadStoredDataFromSampleRecord(pPvValues.Length,
                pPvValues.Select(v => v.ChannelValueConfiguration).ToArray(), pPvValues.Select(v => v.NoOfBytes == 8).ToArray());

            var pvData = UhhStream.ReadPvDataSampleRecord(pPvValues, storedData, previousSampleData);

            //Now read the trace enable, zones, penColours for each channel.
            var boolData = UhhStream.ReadBoolDataSamples(storedData, pPvValues, previousSampleData);

            var status = UhhStream.ReadStatusTypesInDataSample(pPvValues, boolData, previousSampleData);

            samplePair.Current.SampleData = MergeSampleChannelsData(pPvValues, pvData, status, boolData);
            samplePair.PreviousSamples = CopyChannelsData(samplePair.Current.SampleData);

            //Subtract the offset from the values to bring them to the range before the offset was applied if any
            samplePair.Current.SampleData = SubtractChannelOffset(samplePair.Current.SampleData, offset);

            samplePair.Current.Ticks = pPreviousTicks + pInterval;
            samplePair.Current.Timestamp = ArchiveStream.GetDateTime(pBaseYear, samplePair.Current.Ticks, pTicksPerSecond);

            //Converting to no data (NaN)
            ConvertNanChannelValuesToNoData(samplePair.Current.SampleData);
            UhhStream.ReadChecksumFromStream();

            return samplePair;
        }

        private void ConvertNanChannelValuesToNoData(List<ChannelData> channelDatas)
        {
            for (int channelCount = 0; channelCount < channelDatas.Count; channelCount++)
            {
                var singleChannelData = channelDatas[channelCount];
                for (int internalCount = 0; internalCount < singleChannelData.Values.Count; internalCount++)
                {
                    var singleChannelValue = singleChannelData.Values[internalCount];
                    if (Double.IsNaN(singleChannelValue.Value))
                    {
                        singleChannelValue.Value = 0.0;
                        singleChannelValue.Status = StatusType.NoData;
                    }
                }
            }
        }

        private List<ChannelData> CopyChannelsData(List<ChannelData> channelsData)
        {
            if (channelsData == null)
            {
                throw new ArgumentNullException("channelsData");
            }

            List<ChannelData> result = new List<ChannelData>(new ChannelData[channelsData.Count]);

            for (int i = 0; i < result.Count; i++)
            {
                result[i] = new ChannelData();
                result[i].Values = new List<ChannelValue>(new ChannelValue[channelsData[i].Values.Count]);
                for (int j = 0; j < result[i].Values.Count; j++)
                {
                    result[i].Values[j] = new ChannelValue();
                    result[i].Values[j].Value = channelsData[i].Values[j].Value;
                    result[i].Values[j].Status = channelsData[i].Values[j].Status;
                }
                result[i].PenColourAb = channelsData[i].PenColourAb;
                result[i].TraceEnabled = channelsData[i].TraceEnabled;
                result[i].ZoneAb = channelsData[i].ZoneAb;
            }

            return result;
        }

        /// <summary>
        /// Parses the full alarm record.
        /// </summary>
        /// <param name="pBaseYear">The base year (2000).</param>
        /// <param name="pTicksPerSecond">The ticks per second.</param>
        /// <param name="pAlarms">The alarms.</param>
        /// <param name="pStartTicks">The start ticks in seconds.</param>
        /// <returns>Object of type UhhFullAlarmRecord</returns>
        internal UhhFullAlarmRecord ParseFullAlarmRecord(int pBaseYear, int pTicksPerSecond, int[] pAlarms, ulong pStartTicks)
        {
            UhhFullAlarmRecord result = new UhhFullAlarmRecord();

            //Modification - Adding start ticks to the number of ticks
            ulong ticks = UhhStream.ReadUIntF();
            ticks = ticks + pStartTicks;

            result.Timestamp = ArchiveStream.GetDateTime(pBaseYear, ticks, pTicksPerSecond);

            result.Alarms = UhhStream.ReadAlarmData(pAlarms);
            UhhStream.ReadChecksumFromStream();
            return result;
        }

        /// <summary>
        /// Parses the single alarm record.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="pBaseYear">The base year (2000).</param>
        /// <param name="pTicksPerSecond">The ticks per second.</param>
        /// <param name="pStartTicks">The start ticks in seconds.</param>
        /// <returns>Object of type UhhSingleAlarmRecord</returns>

        internal UhhSingleAlarmRecord ParseSingleAlarmRecord(uint id, int pBaseYear, int pTicksPerSecond, ulong pStartTicks)
        {
            UhhSingleAlarmRecord result = new UhhSingleAlarmRecord();
            result.Data = new UhhAlarmData();

			switch (id)
			{
				case 0x114:
					result.Data.Active = false;
					result.Data.Unacknowledge = false;
					break;
				case 0x115:
					result.Data.Active = true;
					result.Data.Unacknowledge = false;
					break;
				case 0x116:
					result.Data.Active = false;
					result.Data.Unacknowledge = true;
					break;
				case 0x117:
					result.Data.Active = true;
					result.Data.Unacknowledge = true;
					break;
			}

			//Modification - Adding start ticks to the number of ticks
			var ticks = UhhStream.ReadUIntF();
            ticks = ticks + pStartTicks;
            result.Timestamp = ArchiveStream.GetDateTime(pBaseYear, ticks, pTicksPerSecond);

            result.Alarm = (int)UhhStream.ReadUIntF();
            UhhStream.ReadChecksumFromStream();

            return result;
        }

        /// <summary>
        /// Parses the lost data record.
        /// </summary>
        /// <returns>Object of type UhhLostDataRecord</returns>
        internal UhhLostDataRecord ParseLostDataRecord()
        {
            UhhLostDataRecord record = new UhhLostDataRecord();

            UhhStream.ReadChecksumFromStream();
            return record;
        }

        /// <summary>
        /// Parses the batch state record.
        /// </summary>
        /// <param name="pBaseYear">The base year (2000).</param>
        /// <param name="pTicksPerSecond">The ticks per second.</param>
        /// <param name="language">The language.</param>
        /// <returns>Object of type UhhBatchPhaseRecord</returns>
        internal UhhBatchPhaseRecord ParseBatchPhaseRecord(int pBaseYear, int pTicksPerSecond, UhhLanguage language)
        {
            UhhBatchPhaseRecord result = new UhhBatchPhaseRecord();
            result.Timestamp = ArchiveStream.GetDateTime(pBaseYear, UhhStream.ReadUIntF(), pTicksPerSecond);
            result.PhaseNo = UhhStream.ReadUInt16();
            result.PhaseName = UhhStream.ReadString();
            result.ActionedBy = UhhStream.ReadString();
            if (string.IsNullOrEmpty(result.ActionedBy) || string.IsNullOrWhiteSpace(result.ActionedBy))
            {
                result.ActionedBy = messageParser.GetTranslation(language, "batchStartedByJob");
            }
            result.Offset = UhhStream.ReadUIntF();

            UhhStream.ReadChecksumFromStream();
            return result;
        }

        /// <summary>
        /// Parses the message reference record.
        /// </summary>
        internal void ParseMessageReferenceRecord()
        {
            // read first 2 fields
            UhhStream.ReadUIntF();
            UhhStream.ReadUIntF();
            
            UhhStream.ReadChecksumFromStream();
        }

        /// <summary>
        /// Gets the UHH channel header type from the channel header record id.
        /// </summary>
        /// <param name="channelHeaderRecordId">The channel header record id.</param>
        /// <returns>UHH Channel Header Type</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">channelHeaderRecordId</exception>
        internal ChannelHeaderType GetChannelHeaderType(uint channelHeaderRecordId)
        {
            switch (channelHeaderRecordId)
            {
                case 0x104:
                    return ChannelHeaderType.RealChannel;
                case 0x105:
                    return ChannelHeaderType.DerivedChannel;
                case 0x106:
                    return ChannelHeaderType.TotaliserChannel;
                case 0x107:
                    return ChannelHeaderType.CounterChannel;
                default:
                    throw new ArgumentOutOfRangeException("channelHeaderRecordId");
            }
        }

        /// <summary>
        /// Parses the message record.
        /// </summary>
        /// <param name="pVersion">The version.</param>
        /// <param name="pBaseYear">The base year (2000).</param>
        /// <param name="pTicksPerSecond">The ticks per second.</param>
        /// <param name="language">The language.</param>
        /// <param name="pStartTicks">The start ticks.</param>
        /// <param name="destinationTimezone">The destination timezone.</param>
        /// <param name="channelAlarmTypes">The channel alarm types.</param>
        /// <returns>Object of type UhhMessageRecord</returns>
        internal UhhMessageRecord ParseMessageRecord(uint pVersion, int pBaseYear, int pTicksPerSecond, UhhLanguage language,
                                            ulong pStartTicks, UhhTimezoneDstInfo destinationTimezone, 
                                            Dictionary<string, Dictionary<string, List<UhhAlarmType>>> channelAlarmTypes)
        {
            UhhMessageRecord result = new UhhMessageRecord();
            var ticks = Convert.ToInt64(UhhStream.ReadUIntF());
            if (ticks > Int32.MaxValue)
            {
                //overflow
                ticks = -(4294967296L - ticks);
            }
            var ticks2 = Convert.ToUInt64(ticks + Convert.ToInt64(pStartTicks));
            result.Timestamp = ArchiveStream.GetDateTime(pBaseYear, ticks2, pTicksPerSecond);

            messageParser.Parse(UhhStream, language, destinationTimezone, result, channelAlarmTypes);



            if (pVersion >= 35)
            {
                var b2 = UhhStream.ReadUIntF();
                var b3 = UhhStream.ReadUIntF();
                result.CategoryList = new List<MessageCategories>();
                if ((b3 & 1) > 0)
                {
                    result.CategoryList.Add(MessageCategories.System);
                }
                if ((b3 & 2) > 0)
                {
                    result.CategoryList.Add(MessageCategories.Alarm);
                }
                if ((b3 & 4) > 0)
                {
                    result.CategoryList.Add(MessageCategories.Power);
                }
                if ((b3 & 8) > 0)
                {
                    result.CategoryList.Add(MessageCategories.General);
                }
                if ((b3 & 16) > 0)
                {
                    result.CategoryList.Add(MessageCategories.Batch);
                }
                if ((b3 & 32) > 0)
                {
                    result.CategoryList.Add(MessageCategories.Login);
                }
                if ((b3 & 64) > 0)
                {
                    result.CategoryList.Add(MessageCategories.Signing);
                }
                if ((b3 & 128) > 0)
                {
                    result.CategoryList.Add(MessageCategories.Audit);
                }
                if ((b3 & 256) > 0)
                {
                    result.CategoryList.Add(MessageCategories.Report);
                }
                if ((b3 & 512) > 0)
                {
                    result.CategoryList.Add(MessageCategories.Ams2750D);
                }
                if ((b3 & 0x80000000) > 0)
                {
                    result.CategoryList.Add(MessageCategories.Annotation);
                }
            }

            result.ChannelIds = messageParser.DetectedChannelIds;

            UhhStream.ReadChecksumFromStream();
            return result;
        }
    }
}
