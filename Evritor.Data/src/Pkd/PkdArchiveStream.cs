/*
 * Decodes the fields of PKD archive records from a byte stream, one field at a time, on top of the
 * byte, nibble and checksum helpers of ArchiveStream. ReadRecordId must come first in a record: it
 * seeds the running checksum and stores the raw id byte that ReadTicksDifference later unpacks,
 * and ReadChecksumFromStream compares the checksum with the byte that ends the record. Per-channel
 * results chain from one call to the next. ReadStoredData's byte counts and boolean flags drive
 * how much the value, bool-data and alarm readers consume. ReadChannelBoolData's StatusByte flags
 * decide which channels ReadStatusTypes reads a byte for.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;

namespace Evritor.Data.Pkd;

[SuppressMessage("StyleCop.CSharp.LayoutRules", "SA1516:Elements should be separated by blank line", Justification = "Reviewed.")]
[SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1611:ElementParametersMustBeDocumented", Justification = "Reviewed.")]
[SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1615:ElementReturnValueMustBeDocumented", Justification = "Reviewed.")]
[SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1604:ElementDocumentationMustHaveSummary", Justification = "Reviewed.")]
public class PkdArchiveStream : ArchiveStream
{
  /// <summary>
  /// Starting value added to the record id byte when the checksum is reset at the start of each
  /// record.
  /// </summary>
  private const byte ChecksumSeed = 42;

  /// <summary>
  /// Full raw id byte of the current record; ReadRecordId returns only its low three bits, but
  /// ReadTicksDifference needs bits 4 to 7.
  /// </summary>
  private byte recordId;

  /// <summary>
  /// Hides the base SetStream so chained calls keep the PkdArchiveStream type.
  /// </summary>
  public new PkdArchiveStream SetStream(BinaryReader binaryStream)
  {
    base.SetStream(binaryStream);

    return this;
  }

  public byte ReadRecordId()
  {
    byte temp = ReadByteFromStream();
    recordId = temp;

    // Resets the running checksum to the seed plus this id byte, so the checksum covers the record
    // from its first byte.
    SetChecksum(ChecksumSeed + temp);

    // Only bits 0 to 2 form the id; for example 0x95 returns 5.
    return (byte)(temp & 0x07);
  }

  public override byte ReadByte()
  {
    return ReadByteFromStream();
  }

  /// <summary>
  /// Reads four bytes most significant first (big-endian); bytes 00 00 01 02 give 258.
  /// </summary>
  public uint ReadUInt32()
  {
    byte byte1 = ReadByte();
    byte byte2 = ReadByte();
    byte byte3 = ReadByte();
    byte byte4 = ReadByte();
    return (uint)((byte1 << 24) + (byte2 << 16) + (byte3 << 8) + byte4);
  }

  /// <summary>
  /// Builds the tick gap from bits 4 to 6 of the stored id byte and, when bit 7 is set, from up to
  /// four more bytes. Each extra byte adds seven bits above the three already taken. The high bit
  /// of each extra byte marks that another follows. Example: id 0x95 gives 1 from bits 4 to 6; bit
  /// 7 is set, so byte 0x05 is read, adding 5 &lt;&lt; 3 = 40 for 41, and reading stops because its
  /// high bit is clear.
  /// </summary>
  public ulong ReadTicksDifference()
  {
    ulong difference = (ulong)((recordId >> 4) & 0x07);

    if ((recordId & 0x80) > 0)
    {
      // At most four continuation bytes are read even if the fourth still has its high bit set.
      for (int i = 0; i < 4; ++i)
      {
        byte temp = ReadByte();
        difference += (ulong)((temp & 0x7f) << (3 + (i * 7)));

        if ((temp & 0x80) == 0)
        {
          break;
        }
      }
    }

    return difference;
  }

  /// <summary>
  /// Reads one nibble per channel, in pvTypes order: the low three bits give the stored byte count
  /// and bit 3 the boolean-data flag. For example nibble 0xB gives 3 bytes with BooleanData true.
  /// </summary>
  public List<Pkd.FileRecord.PkdStoredData> ReadStoredData(FileRecord.PkdCompressionType compressionType, List<FileRecord.PkdPvType> pvTypes)
  {
    if (pvTypes == null)
    {
      throw new ArgumentNullException(nameof(pvTypes));
    }

    // Restarts nibble pairing so the first channel takes a fresh nibble rather than a half-used
    // byte from earlier reads.
    ResetNibbleReader();
    // Pre-sizes the list with null slots so each index can be assigned in the loop.
    List<Pkd.FileRecord.PkdStoredData> retVal = new List<FileRecord.PkdStoredData>(new Pkd.FileRecord.PkdStoredData[pvTypes.Count]);
    for (int i = 0; i < retVal.Count; ++i)
    {
      retVal[i] = new Pkd.FileRecord.PkdStoredData();
      int temp = ReadNibble();
      retVal[i].NumberOfBytes = (byte)(temp & 0x07);

      // Validation runs on the raw count, before the lossless non-real adjustment below.
      CheckChannelIsValid(compressionType, pvTypes[i], retVal[i]);

      if ((compressionType == FileRecord.PkdCompressionType.Lossless) && (pvTypes[i] != FileRecord.PkdPvType.RealChannel))
      {
        // Bizarre fix here - can't figure out why PKDs need this fix:
        if (retVal[i].NumberOfBytes > 0)
        {
          retVal[i].NumberOfBytes++;
        }
      }

      // The flag later tells ReadChannelBoolData and ReadChannelsAlarms whether this channel has
      // new data in the stream or reuses the previous sample.
      retVal[i].BooleanData = (temp & 0x08) > 0;
    }

    return retVal;
  }

  /// <summary>
  /// Rejects byte counts that would overflow the bytes a value reader overwrites. Lossless real
  /// channels allow at most 4 (a float). Lossy real channels allow at most 3, because
  /// ReadLossyValue skips the lowest byte. Lossy non-real channels allow at most 5, because it
  /// skips the lowest three of a double's eight. Lossless non-real counts need no check: three bits
  /// give at most 7, and the later increment gives 8.
  /// </summary>
  private static void CheckChannelIsValid(FileRecord.PkdCompressionType compressionType, FileRecord.PkdPvType pvType, FileRecord.PkdStoredData pkdStoreData)
  {
    if ((compressionType == FileRecord.PkdCompressionType.Lossless) && (pvType == FileRecord.PkdPvType.RealChannel) && (pkdStoreData.NumberOfBytes > 4))
    {
      throw new RecordedDataFileInvalidException(FormattableString.Invariant($"Invalid number of bytes '{pkdStoreData.NumberOfBytes}' for a lossless real channel in PKD file (should not be greater than 4)"));
    }
    if ((compressionType == FileRecord.PkdCompressionType.Lossy) && (pvType == FileRecord.PkdPvType.RealChannel) && (pkdStoreData.NumberOfBytes > 3))
    {
      throw new RecordedDataFileInvalidException(FormattableString.Invariant($"Invalid number of bytes '{pkdStoreData.NumberOfBytes}' for a lossy real channel in PKD file (should not be greater than 3)"));
    }
    if ((compressionType == FileRecord.PkdCompressionType.Lossy) && (pvType != FileRecord.PkdPvType.RealChannel) && (pkdStoreData.NumberOfBytes > 5))
    {
      throw new RecordedDataFileInvalidException(FormattableString.Invariant($"Invalid number of bytes '{pkdStoreData.NumberOfBytes}' for a lossy non-real channel in PKD file (should not be greater than 5)"));
    }
  }

  /// <summary>
  /// Rebuilds a value by taking the previous value's bytes and overwriting the lowest numberOfBytes
  /// positions with bytes from the stream. Real channels work in 4-byte floats and other channels
  /// in 8-byte doubles. A count of 0 reads nothing and returns the previous value unchanged.
  /// </summary>
  private double ReadLosslessValue(int numberOfBytes, FileRecord.PkdPvType pvtype, double prevValue)
  {
    byte[] valueInTable = pvtype == FileRecord.PkdPvType.RealChannel ? BitConverter.GetBytes((float)prevValue) : BitConverter.GetBytes(prevValue);

    // Fills from the highest replaced index down to 0, so the stream holds the most significant
    // replaced byte first. For example, 2 bytes on a real channel set index 1 and then index 0,
    // keeping indices 2 and 3 from the previous value.
    for (int i = numberOfBytes - 1; i >= 0; i--)
    {
      byte nextValue = ReadByte();
      valueInTable[i] = nextValue;
    }

    if (pvtype == FileRecord.PkdPvType.RealChannel)
    {
      return BitConverter.ToSingle(valueInTable, 0);
    }

    return BitConverter.ToDouble(valueInTable, 0);
  }

  /// <summary>
  /// Like ReadLosslessValue, but the replaced range starts above the lowest pos bytes. Those low
  /// bytes always keep the previous value's contents, so a float loses one byte of precision and a
  /// double three.
  /// </summary>
  private double ReadLossyValue(int numberOfBytes, FileRecord.PkdPvType pvtype, double prevValue)
  {
    byte[] valueInTable = pvtype == FileRecord.PkdPvType.RealChannel ? BitConverter.GetBytes((float)prevValue) : BitConverter.GetBytes(prevValue);
    int pos = pvtype == FileRecord.PkdPvType.RealChannel ? 1 : 3;

    // Example: a real channel with 3 bytes writes indices 3, 2, 1 and keeps index 0; a non-real
    // channel with 5 bytes writes indices 7 down to 3.
    for (int i = numberOfBytes + pos - 1; i >= pos; i--)
    {
      valueInTable[i] = ReadByte();
    }

    if (pvtype == FileRecord.PkdPvType.RealChannel)
    {
      return BitConverter.ToSingle(valueInTable, 0);
    }

    return BitConverter.ToDouble(valueInTable, 0);
  }

  /// <summary>
  /// Decodes one value per channel in order, each as a delta over that channel's previous value.
  /// The channel count comes from previousChannelValue, so pvTypes and numberOfBytes must be at
  /// least as long.
  /// </summary>
  public double[] ReadStandardDataRecordValues(FileRecord.PkdCompressionType compressionType, List<FileRecord.PkdPvType> pvTypes, List<byte> numberOfBytes, List<double> previousChannelValue)
  {
    if (pvTypes == null)
    {
      throw new ArgumentNullException(nameof(pvTypes));
    }

    if (numberOfBytes == null)
    {
      throw new ArgumentNullException(nameof(numberOfBytes));
    }

    if (previousChannelValue == null)
    {
      throw new ArgumentNullException(nameof(previousChannelValue));
    }

    double[] channelValues = new double[previousChannelValue.Count];

    for (int i = 0; i < channelValues.Length; ++i)
    {
      if (compressionType == FileRecord.PkdCompressionType.Lossless)
      {
        channelValues[i] = ReadLosslessValue(numberOfBytes[i], pvTypes[i], previousChannelValue[i]);
      }
      else
      {
        channelValues[i] = ReadLossyValue(numberOfBytes[i], pvTypes[i], previousChannelValue[i]);
      }
    }

    return channelValues;
  }

  /// <summary>
  /// Reads the channel alarms from the stream
  /// </summary>
  /// <returns></returns>
  private Pkd.FileRecord.PkdChannelAlarms ReadAlarms()
  {
    // Always four alarms per channel, sized up front so each slot can be assigned by index.
    Pkd.FileRecord.PkdChannelAlarms retVal = new()
    {
      Alarms = new List<Pkd.FileRecord.PkdSampleAlarm>(new Pkd.FileRecord.PkdSampleAlarm[4])
    };
    byte alarmData = ReadByte();

    // Each alarm takes two bits, lowest first: bit 0 active, bit 1 acknowledged. For example 0x06
    // gives alarm 0 acknowledged only and alarm 1 active only, with alarms 2 and 3 clear.
    for (int i = 0; i < retVal.Alarms.Count; ++i)
    {
      retVal.Alarms[i] = new Pkd.FileRecord.PkdSampleAlarm
      {
        Active = (alarmData & 0x01) > 0,
        Ack = (alarmData & 0x02) > 0
      };
      alarmData >>= 2;
    }

    return retVal;
  }

  /// <summary>
  /// Produces one bool-data entry per channel, using previousChannelBoolData for the count.
  /// storedData must be at least that long. A nibble is read only for channels whose stored data
  /// has BooleanData set; other channels carry their previous pen, zone and trace flags forward.
  /// </summary>
  public List<Pkd.FileRecord.PkdChannelBoolData> ReadChannelBoolData(List<Pkd.FileRecord.PkdStoredData> storedData, List<Pkd.FileRecord.PkdBoolData> previousChannelBoolData)
  {
    if (storedData == null)
    {
      throw new ArgumentNullException(nameof(storedData));
    }

    if (previousChannelBoolData == null)
    {
      throw new ArgumentNullException(nameof(previousChannelBoolData));
    }

    // Nibble pairing restarts here, independent of where ReadStoredData left off.
    ResetNibbleReader();
    List<Pkd.FileRecord.PkdChannelBoolData> channelBoolData = new();

    for (int i = 0; i < previousChannelBoolData.Count; ++i)
    {
      Pkd.FileRecord.PkdChannelBoolData boolData = new();

      if (storedData[i].BooleanData)
      {
        int temp = ReadNibble();
        boolData.PenColourB = (temp & 0x01) > 0;
        boolData.ZoneB = (temp & 0x02) > 0;
        boolData.TraceEnabled = (temp & 0x04) > 0;

        // 1 indicates there is a status byte to follow
        boolData.StatusByte = (temp & 0x08) > 0;
      }
      else
      {
        boolData.PenColourB = previousChannelBoolData[i].PenColourB;
        boolData.ZoneB = previousChannelBoolData[i].ZoneB;
        boolData.TraceEnabled = previousChannelBoolData[i].TraceEnabled;
        // Status bit is always zero when booleanData is 0
        boolData.StatusByte = false;
      }

      channelBoolData.Add(boolData);
    }

    return channelBoolData;
  }

  /// <summary>
  /// Only real and math channels carry alarms. A flagged channel reads one alarm byte. An unflagged
  /// one reuses the same PkdChannelAlarms instance from the previous sample. Every other channel
  /// type gets a fresh PkdChannelAlarms with no byte read. The channel count comes from
  /// previousChannelAlarm.
  /// </summary>
  public List<Pkd.FileRecord.PkdChannelAlarms> ReadChannelsAlarms(List<Pkd.FileRecord.PkdStoredData> storedData, List<Pkd.FileRecord.PkdChannelAlarms> previousChannelAlarm, List<Pkd.FileRecord.PkdPvType> pvTypes)
  {
    if (storedData == null)
    {
      throw new ArgumentNullException(nameof(storedData));
    }

    if (previousChannelAlarm == null)
    {
      throw new ArgumentNullException(nameof(previousChannelAlarm));
    }

    if (pvTypes == null)
    {
      throw new ArgumentNullException(nameof(pvTypes));
    }

    List<Pkd.FileRecord.PkdChannelAlarms> channelsAlarms = new(new Pkd.FileRecord.PkdChannelAlarms[previousChannelAlarm.Count]);

    for (int i = 0; i < channelsAlarms.Count; ++i)
    {
      channelsAlarms[i] = new Pkd.FileRecord.PkdChannelAlarms();
      if ((pvTypes[i] == FileRecord.PkdPvType.RealChannel) || (pvTypes[i] == FileRecord.PkdPvType.MathChannel))
      {
        if (storedData[i].BooleanData)
        {
          channelsAlarms[i] = ReadAlarms();
        }
        else
        {
          channelsAlarms[i] = previousChannelAlarm[i];
        }
      }
    }

    return channelsAlarms;
  }

  /// <summary>
  /// Reads one status byte for each channel whose bool data has StatusByte set, in channel order,
  /// and keeps the previous status for the rest. It therefore depends on the output of
  /// ReadChannelBoolData for the same record.
  /// </summary>
  public StatusType[] ReadStatusTypes(List<Pkd.FileRecord.PkdChannelBoolData> channelsBoolData, List<StatusType> previousChannelStatus)
  {
    if (channelsBoolData == null)
    {
      throw new ArgumentNullException(nameof(channelsBoolData));
    }

    if (previousChannelStatus == null)
    {
      throw new ArgumentNullException(nameof(previousChannelStatus));
    }

    StatusType[] statusTypes = new StatusType[previousChannelStatus.Count];

    for (int i = 0; i < statusTypes.Length; ++i)
    {
      if (channelsBoolData[i].StatusByte)
      {
        // The byte is cast straight to StatusType, so an unlisted byte value becomes an unnamed
        // enum value, not an error.
        statusTypes[i] = (StatusType)ReadByte();
      }
      else
      {
        statusTypes[i] = previousChannelStatus[i];
      }
    }

    return statusTypes;
  }

  /// <summary>
  /// Unpacks two-bit channel types, four per byte, lowest bits first. For 5 items, loopMax is 2:
  /// the first byte gives four types and the second gives one before the break. A count of 0 reads
  /// no bytes and returns an empty list.
  /// </summary>
  public List<Pkd.FileRecord.PkdPvType> ReadPvTypes(int numberOfItems)
  {
    List<Pkd.FileRecord.PkdPvType> items = new();

    int itemsFound = 0;

    decimal loopMax = Math.Ceiling((decimal)numberOfItems / 4);
    for (int i = 0; i < loopMax; ++i)
    {
      byte temp = ReadByte();
      for (int j = 0; j < 4; ++j)
      {
        items.Add((FileRecord.PkdPvType)((temp >> (j * 2)) & 0x03));
        itemsFound++;

        // Stops mid-byte so the list never exceeds numberOfItems; the outer loop then ends on its
        // own bound.
        if (itemsFound >= numberOfItems)
        {
          break;
        }
      }
    }

    return items;
  }

  /// <summary>
  /// Compares the low byte of the running checksum with the next stream byte. The checksum value is
  /// captured before that byte is read.
  /// </summary>
  public void ReadChecksumFromStream()
  {
    int checksum = Checksum;
    byte fileBytes = ReadByte();

    if ((byte)(checksum & 255) != fileBytes)
    {
      string msg = "PKD checksum failure";
      // The position is included in the message only when the underlying stream can seek.
      if (Stream.BaseStream.CanSeek)
      {
        msg = string.Format(CultureInfo.InvariantCulture, "PKD checksum failure at position {0}", Position);
      }

      throw new ChecksumErrorException(msg);
    }
  }

  /// <summary>
  /// Reads a zero-terminated string and maps each byte directly to the char with the same code. The
  /// terminator is not included, so a leading 0 byte yields an empty string. The result is
  /// normalized to Unicode form C.
  /// </summary>
  public override string ReadString()
  {
    byte nextByte;
    StringBuilder str = new StringBuilder();

    do
    {
      nextByte = ReadByte();

      if (nextByte > 0)
      {
        char c = (char)nextByte;
        str.AppendFormat(CultureInfo.InvariantCulture, "{0}", c);
      }
    }
    while (nextByte > 0);

    return str.ToString().Normalize();
  }

  /// <summary>
  /// Unpacks four 4-bit alarm type codes from two bytes, low nibble first, and maps each through
  /// EnumMap.
  /// </summary>
  public List<Pkd.FileRecord.PkdAlarmType> ReadAlarmTypes()
  {
    byte first = ReadByte();
    byte second = ReadByte();

    return new List<Pkd.FileRecord.PkdAlarmType>
    {
      EnumMap.GetEnumFor<Pkd.FileRecord.PkdAlarmType>((byte)(first & 15)),
      EnumMap.GetEnumFor<Pkd.FileRecord.PkdAlarmType>((byte)((first >> 4) & 15)),
      EnumMap.GetEnumFor<Pkd.FileRecord.PkdAlarmType>((byte)(second & 15)),
      EnumMap.GetEnumFor<Pkd.FileRecord.PkdAlarmType>((byte)((second >> 4) & 15))
    };
  }
}
