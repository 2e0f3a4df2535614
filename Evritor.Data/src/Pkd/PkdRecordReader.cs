/*
 * Decodes single PKD records from a PkdArchiveStream, so SetStream must run before any Extract or
 * Parse method. Header records are read field by field in a fixed order, and each ends by
 * consuming a checksum. A standard data record is read with the previous record's timestamp and
 * per-channel lists as inputs. The results are merged into fresh channel objects and deep-copied
 * as the next baseline. Every per-channel list is indexed in parallel with pvTypes. Only real and
 * math channels get four alarm slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evritor.Data.Pkd.FileRecord;

namespace Evritor.Data.Pkd;
public class PkdRecordReader
{

	#region Private Data Members
	/// <summary>
	/// Maps raw header bytes to enum values for pen colour, scale type, value format and channel
	/// type.
	/// </summary>
	private readonly EnumerationMappings enumMap;
	/// <summary>
	/// Null until SetStream is called. Every read method dereferences it.
	/// </summary>
	private PkdArchiveStream pkdStream;
	#endregion

	#region Public properties
	/// <summary>
	/// Exposed so the importer can test for end of stream and read record ids between records.
	/// </summary>
	public PkdArchiveStream PkdStream { get { return this.pkdStream; } }
	#endregion
	public PkdRecordReader()
	{
		this.enumMap = new EnumerationMappings();
	}

	#region Helper methods
	internal PkdRecordReader SetStream(PkdArchiveStream stream)
	{
		this.pkdStream = stream;
		return this;
	}

	internal PkdRecordReader SetStream(BinaryReader dataStream)
	{
		return SetStream(new PkdArchiveStream().SetStream(dataStream));
	}

	/// <summary>
	/// Builds one new PkdChannelData per entry of values, so values.Count sets the channel count.
	/// The other lists must be at least that long and indexed by the same channel. Flags are copied
	/// without StatusByte. Alarm states are copied into new objects only for real and math
	/// channels, and other types keep ChannelAlarms null. Example: pvtypes [RealChannel, other]
	/// gives channel 0 four alarms and channel 1 no ChannelAlarms.
	/// </summary>
	private List<PkdChannelData> MergeChannelData(IReadOnlyList<double> values, IReadOnlyList<PkdChannelAlarms> alarms, IReadOnlyList<PkdChannelBoolData> boolData, IReadOnlyList<StatusType> status, IReadOnlyList<PkdPvType> pvtypes)
	{
		// Pre-filled with nulls so the loop can assign by index.
		List<PkdChannelData> channelsData = new List<PkdChannelData>(new PkdChannelData[values.Count]);
		for (int i = 0; i < values.Count; i++)
		{
			channelsData[i] = new PkdChannelData { Value = values[i], Status = status[i], BoolData = new PkdBoolData { TraceEnabled = boolData[i].TraceEnabled, PenColourB = boolData[i].PenColourB, ZoneB = boolData[i].ZoneB } };
			if (pvtypes[i] == PkdPvType.RealChannel || pvtypes[i] == PkdPvType.MathChannel)
			{
				// Fixed at four slots, so alarms[i].Alarms must hold at least four entries.
				channelsData[i].ChannelAlarms = new PkdChannelAlarms { Alarms = new List<PkdSampleAlarm>(new PkdSampleAlarm[4]) };
				for (int j = 0; j < channelsData[i].ChannelAlarms.Alarms.Count; j++)
				{
					PkdSampleAlarm pkdSampleAlarm = new PkdSampleAlarm { Active = alarms[i].Alarms[j].Active, Ack = alarms[i].Alarms[j].Ack };
					channelsData[i].ChannelAlarms.Alarms[j] = pkdSampleAlarm;
				}
			}
		}

		return channelsData;
	}

	/// <summary>
	/// The reads below consume the stream in order: tick difference, stored-data descriptors,
	/// values, alarms, flags, status, then checksum. Reordering them would misread the record.
	/// </summary>
	internal PkdStandardDataRecordPair ParseStandardDataRecord(PkdStandardDataRecord previousStandardDataRecord, PkdCompressionType compressionType, List<PkdPvType> pvTypes, int baseYear, int ticksPerSecond)
	{
		if (previousStandardDataRecord == null)
		{
			throw new ArgumentNullException(nameof(previousStandardDataRecord));
		}

		PkdStandardDataRecordPair result = new PkdStandardDataRecordPair { Current = new PkdStandardDataRecord() };

		ulong ticksDifference = pkdStream.ReadTicksDifference();
		// Previous ticks are recomputed from the previous timestamp rather than taken from its
		// Ticks field. Example: previous at 40 ticks plus a difference of 8 gives 48 ticks, which
		// GetDateTime turns back into the new timestamp.
		ulong previousTicks = ArchiveStream.CalculateTicks(previousStandardDataRecord.Timestamp, baseYear, (byte)ticksPerSecond);

		// One entry per channel. Its byte counts size the value reads, and the list is reused for
		// the alarm and flag reads.
		List<PkdStoredData> storedData = pkdStream.ReadStoredData(compressionType, pvTypes);

		// Each of these reads receives the previous record's matching per-channel list as an
		// input.
		double[] values = pkdStream.ReadStandardDataRecordValues(compressionType, pvTypes, storedData.Select(s => s.NumberOfBytes).ToList(), previousStandardDataRecord.ChannelsData.Select(c => c.Value).ToList());
		List<PkdChannelAlarms> alarms = pkdStream.ReadChannelsAlarms(storedData, previousStandardDataRecord.ChannelsData.Select(c => c.ChannelAlarms).ToList(), pvTypes);
		List<PkdChannelBoolData> boolData = pkdStream.ReadChannelBoolData(storedData, previousStandardDataRecord.ChannelsData.Select(c => c.BoolData).ToList());
		// Status is read using the flags just read, which still include StatusByte, and the
		// previous statuses.
		StatusType[] status = pkdStream.ReadStatusTypes(boolData,previousStandardDataRecord.ChannelsData.Select(c => c.Status).ToList());

		result.Current.ChannelsData = MergeChannelData(values, alarms, boolData, status, pvTypes);
		result.Current.Timestamp = ArchiveStream.GetDateTime(baseYear, ticksDifference + previousTicks, ticksPerSecond);
		// Ticks are recalculated from the stored timestamp, matching how the next call derives
		// previousTicks.
		result.Current.Ticks = ArchiveStream.CalculateTicks(result.Current.Timestamp, baseYear, (byte)ticksPerSecond);
		// A deep copy, so Current and Previous share no channel, flag or alarm objects.
		result.Previous = CopyPkdStandardDataRecord(result.Current, pvTypes);

		// Consumes the trailing checksum so the stream sits at the next record id.
		pkdStream.ReadChecksumFromStream();

		return result;
	}

	/// <summary>
	/// Deep-copies channel data by index against pvTypes. Every channel needs non-null BoolData.
	/// Real and math channels need at least four alarms. Other channel types get null
	/// ChannelAlarms, and the source's alarms are ignored.
	/// </summary>
	private static List<PkdChannelData> CopyChannelsData(List<PkdChannelData> channelsData, List<PkdPvType> pvTypes)
	{
		if (channelsData == null)
		{
			throw new ArgumentNullException(nameof(channelsData));
		}

		if (pvTypes == null)
		{
			throw new ArgumentNullException(nameof(pvTypes));
		}

		List<PkdChannelData> copiedChannelsData = new List<PkdChannelData>(new PkdChannelData[channelsData.Count]);
		for (int i = 0; i < copiedChannelsData.Count; i++)
		{
			copiedChannelsData[i] = new PkdChannelData { Value = channelsData[i].Value, Status = channelsData[i].Status, BoolData = new PkdBoolData { TraceEnabled = channelsData[i].BoolData.TraceEnabled, PenColourB = channelsData[i].BoolData.PenColourB, ZoneB = channelsData[i].BoolData.ZoneB } };
			if (pvTypes[i] == PkdPvType.RealChannel || pvTypes[i] == PkdPvType.MathChannel)
			{
				copiedChannelsData[i].ChannelAlarms = new PkdChannelAlarms { Alarms = new List<PkdSampleAlarm>(new PkdSampleAlarm[4]) };
				for (int j = 0; j < copiedChannelsData[i].ChannelAlarms.Alarms.Count; j++)
				{
					PkdSampleAlarm pkdSampleAlarm = new PkdSampleAlarm { Ack = channelsData[i].ChannelAlarms.Alarms[j].Ack, Active = channelsData[i].ChannelAlarms.Alarms[j].Active };
					copiedChannelsData[i].ChannelAlarms.Alarms[j] = pkdSampleAlarm;
				}
			}
		}

		return copiedChannelsData;
	}

	/// <summary>
	/// Copies Ticks and Timestamp as stored and deep-copies the channel list.
	/// </summary>
	private static PkdStandardDataRecord CopyPkdStandardDataRecord(PkdStandardDataRecord originalRecord, List<PkdPvType> pvTypes)
	{
		if (originalRecord == null)
		{
			throw new ArgumentNullException(nameof(originalRecord));
		}

		if (pvTypes == null)
		{
			throw new ArgumentNullException(nameof(pvTypes));
		}

		PkdStandardDataRecord standardDataRecord = new PkdStandardDataRecord
		{
			ChannelsData = CopyChannelsData(originalRecord.ChannelsData, pvTypes),
			Ticks = originalRecord.Ticks,
			Timestamp = originalRecord.Timestamp,
		};

		return standardDataRecord;
	}

	/// <summary>
	/// Builds the baseline used before any data record: default values, statuses and flags for
	/// numberOfChannels channels. pvTypes must have at least that many entries. Every channel gets
	/// a PkdChannelAlarms object, but only real and math channels get four default alarms. Others
	/// keep Alarms null, whereas records decoded later leave ChannelAlarms itself null for those
	/// channels.
	/// </summary>
	internal PkdStandardDataRecord GetZeroStandardDataRecord(int numberOfChannels, DateTimeOffset startTime, int baseYear, byte ticksPerSecond, List<PkdPvType> pvTypes)
	{
		if (pvTypes == null)
		{
			throw new ArgumentNullException(nameof(pvTypes));
		}

		PkdStandardDataRecord result = new PkdStandardDataRecord { ChannelsData = new List<PkdChannelData>(new PkdChannelData[numberOfChannels]) };
		for (int i = 0; i < result.ChannelsData.Count; i++)
		{
			result.ChannelsData[i] = new PkdChannelData { ChannelAlarms = new PkdChannelAlarms() };
			if (pvTypes[i] == PkdPvType.MathChannel || pvTypes[i] == PkdPvType.RealChannel)
			{
				result.ChannelsData[i].ChannelAlarms.Alarms = new List<PkdSampleAlarm>(new PkdSampleAlarm[4]);
				for (int j = 0; j < 4; j++)
				{
					result.ChannelsData[i].ChannelAlarms.Alarms[j] = new PkdSampleAlarm();
				}
			}

			result.ChannelsData[i].BoolData = new PkdBoolData();
		}

		result.Timestamp = startTime;
		result.Ticks = ArchiveStream.CalculateTicks(startTime, baseYear, ticksPerSecond);

		return result;
	}

	/// <summary>
	/// Fields are read in stream order. The base year and tick rate are read before the 32-bit
	/// start ticks because converting the ticks needs both.
	/// </summary>
	internal PkdFileHeader ExtractFileHeader()
	{
		PkdFileHeader fileHeader = new PkdFileHeader();
		fileHeader.InstrumentIdentifier = pkdStream.ReadString();
		fileHeader.SwVersion = pkdStream.ReadString();
		fileHeader.FileTypeCode = pkdStream.ReadByte();
		fileHeader.Version1 = pkdStream.ReadByte();
		fileHeader.FileType = pkdStream.ReadString();
		fileHeader.BaseYear = pkdStream.ReadUInt16();
		fileHeader.TicksPerSecond = pkdStream.ReadByte();
		uint ticks = pkdStream.ReadUInt32();
		fileHeader.TimeAsDateTime = ArchiveStream.GetDateTime(fileHeader.BaseYear, ticks, fileHeader.TicksPerSecond);
		// Cast directly from the byte rather than mapped through enumMap.
		fileHeader.Compression = (PkdCompressionType)pkdStream.ReadByte();
		fileHeader.Group = pkdStream.ReadString();
		fileHeader.NumberOfChannels = pkdStream.ReadUInt16();
		// The channel count read just before decides how many value types are read.
		fileHeader.PvTypes = pkdStream.ReadPvTypes(fileHeader.NumberOfChannels);
		pkdStream.ReadChecksumFromStream();

		return fileHeader;
	}

	internal PkdRealChannelHeader ExtractRealChannelHeader()
	{
		PkdRealChannelHeader result = new PkdRealChannelHeader();
		ExtractChannelHeader(result);

		return result;
	}

	internal PkdDerivedChannelHeader ExtractDerivedChannelHeader()
	{
		PkdDerivedChannelHeader result = new PkdDerivedChannelHeader();
		ExtractChannelHeader(result);
		return result;
	}

	/// <summary>
	/// Same byte layout as the counter header: 16-bit channel number, format byte, three strings,
	/// checksum.
	/// </summary>
	internal PkdTotaliserHeader ParseTotaliserHeader()
	{
		PkdTotaliserHeader totaliserHeader = new PkdTotaliserHeader();
		totaliserHeader.ChannelNumber = pkdStream.ReadUInt16();
		totaliserHeader.PvFormat = enumMap.GetEnumFor<PkdPvFormat>(pkdStream.ReadByte());
		totaliserHeader.Descriptor = pkdStream.ReadString();
		totaliserHeader.Tag = pkdStream.ReadString();
		totaliserHeader.Units = pkdStream.ReadString();
		pkdStream.ReadChecksumFromStream();


		return totaliserHeader;
	}

	internal PkdCounterHeader ParseCounterHeader()
	{
		PkdCounterHeader counterHeader = new PkdCounterHeader();
		counterHeader.ChannelNumber = pkdStream.ReadUInt16();
		counterHeader.PvFormat = enumMap.GetEnumFor<PkdPvFormat>(pkdStream.ReadByte());
		counterHeader.Descriptor = pkdStream.ReadString();
		counterHeader.Tag = pkdStream.ReadString();
		counterHeader.Units = pkdStream.ReadString();
		pkdStream.ReadChecksumFromStream();

		return counterHeader;
	}

	/// <summary>
	/// Only the text and checksum are stored. The timestamp comes from the caller.
	/// </summary>
	internal PkdTextDataRecord ParseTextDataRecord(DateTimeOffset timestamp)
	{
		PkdTextDataRecord textDataRecord = new PkdTextDataRecord();
		textDataRecord.Text = pkdStream.ReadString();
		textDataRecord.Timestamp = timestamp;
		pkdStream.ReadChecksumFromStream();

		return textDataRecord;
	}

	/// <summary>
	/// Shared layout for real and derived channel headers, where each float takes 4 bytes. A real
	/// header has an extra channel-type byte after the channel number, plus active and inactive
	/// strings after units. Derived headers skip both, so the real-header checks decide the byte
	/// positions that follow.
	/// </summary>
	private void ExtractChannelHeader(PkdBaseChannelHeader channelHeader)
	{
		channelHeader.ChannelNumber = pkdStream.ReadUInt16();
		PkdRealChannelHeader realChannelHeader = channelHeader as PkdRealChannelHeader;
		if (realChannelHeader != null)
		{
			realChannelHeader.ChannelType = enumMap.GetEnumFor<ChannelType>(pkdStream.ReadByte());
		}

		channelHeader.ColourA = enumMap.GetEnumFor<PkdPenColor>(pkdStream.ReadByte());
		channelHeader.ColourB = enumMap.GetEnumFor<PkdPenColor>(pkdStream.ReadByte());
		channelHeader.SpanLowA = pkdStream.ReadFloat(4);
		channelHeader.SpanHighA = pkdStream.ReadFloat(4);
		channelHeader.ZoneLowA = pkdStream.ReadFloat(4);
		channelHeader.ZoneHighA = pkdStream.ReadFloat(4);
		channelHeader.ScaleTypeA = enumMap.GetEnumFor<PkdScaleType>(pkdStream.ReadByte());
		channelHeader.ScaleIndexA = pkdStream.ReadByte();
		channelHeader.ScaleTextA = pkdStream.ReadString();
		channelHeader.SpanLowB = pkdStream.ReadFloat(4);
		channelHeader.SpanHighB = pkdStream.ReadFloat(4);
		channelHeader.ZoneLowB = pkdStream.ReadFloat(4);
		channelHeader.ZoneHighB = pkdStream.ReadFloat(4);
		channelHeader.ScaleTypeB = enumMap.GetEnumFor<PkdScaleType>(pkdStream.ReadByte());
		channelHeader.ScaleIndexB = pkdStream.ReadByte();
		channelHeader.ScaleTextB = pkdStream.ReadString();
		channelHeader.PvFormat = enumMap.GetEnumFor<PkdPvFormat>(pkdStream.ReadByte());
		channelHeader.Descriptor = pkdStream.ReadString();
		channelHeader.Tag = pkdStream.ReadString();
		channelHeader.Units = pkdStream.ReadString();
		if (realChannelHeader != null)
		{
			realChannelHeader.Active = pkdStream.ReadString();
			realChannelHeader.Inactive = pkdStream.ReadString();
		}
		channelHeader.AlarmTypes = pkdStream.ReadAlarmTypes();
		pkdStream.ReadChecksumFromStream();
	}
	#endregion
}
