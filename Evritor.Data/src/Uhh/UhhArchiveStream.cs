/*
 * Decodes an escaped byte stream into integers, variable-length integers, truncated big-endian
 * doubles, UTF-16 strings, bit- and nibble-packed fields and XOR-delta sample records. ReadNext
 * undoes the 0xFE/0xFF escaping and yields meta values above 0xFF; ReadByte rejects those, and the
 * typed readers here take their bytes through it. Sample records are decoded against the previous
 * channel data. ReadStoredDataFromSampleRecord yields per-value byte counts and flags, which
 * ReadBoolDataSamples and ReadPvDataSampleRecord consume. The status bits built by
 * ReadBoolDataSamples then decide which status bytes ReadStatusTypesInDataSample reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Evritor.Data.Uhh.FileRecord;

namespace Evritor.Data.Uhh
{
    public class UhhArchiveStream : ArchiveStream
    {
        /// <summary>
        /// Returns this instance so a freshly bound stream can be chained straight into a read
        /// call.
        /// </summary>
        public UhhArchiveStream SetStream(BinaryReader binaryStream)
        {
            base.SetStream(binaryStream);
            return this;
        }

        /// <summary>
        /// Returns a value in 0..0x1FC: 0..0xFF are data bytes, anything higher is a meta value.
        /// 0xFE starts a two-byte escape, so a literal 0xFE or 0xFF never appears unescaped in the
        /// data. Callers that need plain data go through ReadByte, which rejects meta values.
        /// </summary>
        public uint ReadNext()
        {
            var next = ReadByteFromStream();
            uint nextByte;

            // Escape pairs: FE FC gives data 0xFE and FE FD gives data 0xFF. Any other second byte
            // v gives meta value 0x100 + v, for example FE 05 gives 0x105.
            if (next == 0xFE)
            {
                var val = ReadByteFromStream();
                if (val == 0xFC)
                {
                    nextByte = 0xFE;
                }
                else if (val == 0xFD)
                {
                    nextByte = 0xFF;
                }
                else
                {
                    // Second bytes 0xFC and 0xFD are taken above, so this branch yields
                    // 0x100..0x1FB or 0x1FE..0x1FF. It never yields 0x1FC, which is kept for a
                    // bare 0xFF below.
                    nextByte = (uint)(0x100 + val);
                    SetChecksum(297 + val);
                }
            }
            else if (next == 0xFF)
            {
                // A bare 0xFF decodes to 508 (0x1FC), which no FE escape can produce, so it stays
                // distinguishable from every other meta value.
                nextByte = 508;
                SetChecksum(298);
            }
            else
            {
                nextByte = next;
            }

            return nextByte;
        }

        /// <summary>
        /// Any meta value aborts the read with RecordedDataFileInvalidException, so all typed
        /// readers built on this fail fast on a stray escape inside their data.
        /// </summary>
        public override byte ReadByte()
        {
            var nextByte = ReadNext();
            if (nextByte > 0xFF)
            {
                throw new RecordedDataFileInvalidException(FormattableString.Invariant($"Unexpected meta-byte '{nextByte:X}'"));
            }

            return (byte) nextByte;
        }

        /// <summary>
        /// Uses ReadNext rather than ReadByte, so a meta value in the checksum position surfaces as
        /// a checksum mismatch instead of an invalid-data exception.
        /// </summary>
        public void ReadChecksumFromStream()
        {
            // Only the low 8 bits of the accumulated Checksum are compared. A meta value above
            // 0xFF can never match, so it always throws here.
            var chksum = Checksum & 0xFF;
            var read = ReadNext();
            if (read != chksum)
            {
                var extraMessage = "UHH checksum failure";
                // The position is added to the message only when the base stream can seek.
                if (Stream.BaseStream.CanSeek)
                {
                    extraMessage = string.Format(CultureInfo.InvariantCulture,
                        "UHH checksum failure at position {0}", Position);
                }

                throw new ChecksumErrorException(extraMessage);
            }
        }

        /// <summary>
        /// Reads straight from Stream, bypassing ReadNext. Escape pairs are therefore not decoded
        /// and no meta values are seen.
        /// </summary>
        public byte RawReadByte()
        {
            return Stream.ReadByte();
        }

        /// <summary>
        /// Little-endian base-128 integer: each byte gives 7 bits, lowest group first, and the high
        /// bit means another byte follows. Example: 0x96 0x01 gives 0x16 + (0x01 &lt;&lt; 7) = 150.
        /// </summary>
        public ulong ReadUIntF()
        {
            var shift = 7;
            var currByte = ReadByte();
            var result = (ulong) (currByte & 0x7F);
            while ((currByte & 0x80) > 0)
            {
                currByte = ReadByte();
                ulong resTemp = (ulong) (currByte & 0x7F) << shift;
                result +=  resTemp;
                shift += 7;
            }

            return result;
        }

        internal byte ReadUInt8()
        {
            // alias to match original function which is also a wrapper
            return ReadByte();
        }

        /// <summary>
        /// Big-endian 32-bit read. The first byte is shifted into bits 24..31 of an int, so a first
        /// byte of 0x80 or more yields a negative result. Example: FF FF FF FE gives -2.
        /// </summary>
        public int ReadSInt32()
        {
            var item4 = ReadByte();
            var item3 = ReadByte();
            var item2 = ReadByte();
            var item1 = ReadByte();
            var result = (item4 << 24) + (item3 << 16) + (item2 << 8) + item1;

            return result;
        }

        /// <summary>
        /// Big-endian 24-bit read, so the result is always in 0..16777215. Example: 01 00 02 gives
        /// 65538.
        /// </summary>
        public int ReadUInt24()
        {
            var item3 = ReadByte();
            var item2 = ReadByte();
            var item1 = ReadByte();
            var result = (item3 << 16) + (item2 << 8) + item1;

            return result;
        }

        /// <summary>
        /// Reads numberOfBytes big-endian bytes into the most significant end of a double. Missing
        /// low-order mantissa bytes stay zero. Zero or negative counts read nothing and return 0.
        /// </summary>
        public double ReadDouble(int numberOfBytes = 8)
        {
            if (numberOfBytes > 8)
            {
                throw new RecordedDataFileInvalidException(FormattableString.Invariant($"Number of Bytes ({numberOfBytes}) is greater than 8 in reading a double"));
            }

            var bytes = new byte[8];
            for (var i = 0; i < numberOfBytes; i++)
            {
                // The first byte read lands in index 7, which BitConverter treats as the top byte
                // (sign and exponent) on a little-endian host. Example with 2 bytes: 3F F0 fills
                // indices 7 and 6 and yields 1.0.
                bytes[7 - i] = ReadByte();
            }

            var result = System.BitConverter.ToDouble(bytes, 0);
            // Infinities are clamped to the finite extremes rather than passed on.
            if (double.IsNegativeInfinity(result))
            {
                result = double.MinValue;
            }
            else if (double.IsPositiveInfinity(result))
            {
                result = double.MaxValue;
            }

            return result;
        }

        /// <summary>
        /// Reads len bytes and returns them as contiguous upper-case hex without separators, two
        /// characters per byte. Example: 00 1A 2B gives "001A2B". A len of 0 reads nothing and
        /// returns an empty string.
        /// </summary>
        public string ReadMacAddress(int len)
        {
            var mac = new byte[len];

            for (var i = 0; i < len; i++)
            {
                mac[i] = ReadByte();
            }

            var sbMac = new StringBuilder(2 * len);

            // Loop through each byte in the array
            foreach (var m in mac)
            {
                // Format the byte as a hexadecimal string with "x2"
                sbMac.AppendFormat(CultureInfo.InvariantCulture, "{0:x2}", m);
            }


            // Return the formatted MAC address in upper case
            return (sbMac.ToString()).ToUpper(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads two-byte code units until a 00 00 pair, which is consumed but not included. The
        /// first byte of each pair becomes the high byte, so 00 41 gives 'A'.
        /// </summary>
        public override string ReadString()
        {
            var sb = new StringBuilder();
            byte lsb, msb;
            do
            {
                lsb = ReadByte();
                msb = ReadByte();
                if (lsb > 0 || msb > 0)
                {
                    // combine the two bytes into one UTF-16 character
                    var temp = (char)((lsb << 8) + msb);
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0}", temp);
                }
            } while (!(lsb == 0 && msb == 0));

            // Make sure that we do not return any Unicode or null character not assigned as it breaks the library
            var res = string.Empty;
            // Only the clean-up step is guarded. A stream failure inside the read loop above still
            // propagates to the caller.
            try
            {
                res = sb.ToString();
                var resArray = res.ToCharArray();

                //Replace any unassigned character by '?'
                for (var i = 0; i < resArray.Length; i++)
                {
                    if (char.GetUnicodeCategory(resArray[i]) == System.Globalization.UnicodeCategory.OtherNotAssigned)
                    {
                        resArray[i] = '?';
                    }
                }

                res = new string(resArray);

                // Normalize with no argument uses form C. Any exception raised in this block, for
                // example from unpaired surrogates, is caught below and the result becomes an
                // empty string.
                res = res.Normalize();
            }
            catch
            {
                res = string.Empty;
            }

            return res;
        }

        /// <summary>
        /// Each point type takes 2 bits, four per byte, lowest bits first. Example with pointsNo 5:
        /// two bytes are read; byte 0 gives points 0..3 from bits 0-1, 2-3, 4-5 and 6-7, and byte 1
        /// gives point 4 from bits 0-1. Its remaining bits are ignored.
        /// </summary>
        public List<PointType> ReadPointTypes(int pointsNo)
        {
            List<PointType> channelTypes = new List<PointType>(new PointType[pointsNo]);
            // Rounds up to whole bytes: (5 + 3) / 4 = 2. A pointsNo of 0 reads no bytes and
            // returns an empty list.
            int numberOfBytes = (pointsNo + 3) / 4;
            int count = 0;
            for (var i = 0; i < numberOfBytes && count < pointsNo; i++)
            {
                byte pointType = ReadByte();
                channelTypes[count] = (PointType)(pointType & 3);
                count++;
                // Shifting pointType right by 2 each time moves the next point's pair of bits into
                // the low bits.
                for (var j = 0; j < 3 && count < pointsNo; count++, j++)
                {
                    pointType >>= 2;
                    channelTypes[count] = (PointType)(pointType & 3);
                }
            }

            return channelTypes;
        }

        public List<AbBlock> ReadAbBlocks()
        {
            // Exactly two blocks are always read. C# evaluates object initializer members in
            // written order, so the field order in the initializer is the stream order. It must
            // not be rearranged.
            var abBlocks = new List<AbBlock>();
            // The two AB Blocks...
            for (int i = 0; i < 2; i++)
            {
                // AB_SPEC
                AbBlock ad = new AbBlock
                {
                    // Pen Colour
                    Color = EnumMap.GetEnumFor<UhhPenColor>(ReadByte()),
                    // Span Lo, Hi
                    SpanLo = ReadDouble(8),
                    SpanHi = ReadDouble(8),
                    ZoneLo = ReadFloat(4),
                    ZoneHi = ReadFloat(4),
                    ScaleType = EnumMap.GetEnumFor<AbScaleType>(ReadByte()),
                    ScaleDivsMajor = ReadByte()
                };
                // AbBlocks item 
                abBlocks.Add(ad);
            }

            return abBlocks;
        }

        /// <summary>
        /// Unpacks one byte: bits 0..3 are the byte count, bits 4..5 the float type code and bits
        /// 6..7 the value configuration code. Example: 0x58 gives NoOfBytes 8, float type code 1
        /// and configuration code 1.
        /// </summary>
        public PvRepresentation ReadPvRep()
        {
            var pvRep = new PvRepresentation();
            var nextByte = ReadByte();          
            // The mask allows 0..15, so a count larger than the float width can come through here.
            // The per-type checks happen in the readers that use it.
            pvRep.NoOfBytes = (byte)(nextByte & 15);
            pvRep.FloatType = EnumMap.GetEnumFor<FloatType>((byte)((nextByte >> 4) & 3));
            pvRep.ChannelValueConfiguration = EnumMap.GetEnumFor<ChannelValueConfiguration>((byte)((nextByte >> 6) & 3));
            
            return pvRep;
        }

        /// <summary>
        /// Reads one nibble per alarm, mapped to UhhAlarmType. A count of 0 reads nothing.
        /// </summary>
        public List<UhhAlarmType> ReadPvAlarmTypes(byte numberOfAlarms)
        {
            var pvAlarmTypes = new List<UhhAlarmType>(new UhhAlarmType[numberOfAlarms]);
            // Every nibble-packed section in this class starts with ResetNibbleReader before its
            // first ReadNibble.
            ResetNibbleReader();
            for (var alarm = 0; alarm < numberOfAlarms; alarm++)
            {
                byte nibble = ReadNibble();
                pvAlarmTypes[alarm] = EnumMap.GetEnumFor<UhhAlarmType>(nibble);
            }

            return pvAlarmTypes;
        }

        /// <summary>
        /// <c>ReadBoolData</c> the sample record
        /// </summary>
        /// <param name="numberOfPoints"> The number of points. </param>
        /// <returns> UhhBoolData </returns>
        public UhhBoolData[] ReadBoolData(int numberOfPoints)
        {
            // Nibble bits per point: 1 pen colour, 2 zone, 4 trace enabled, 8 unused. Example:
            // nibble 0x5 sets PenColourAb and TraceEnabled only.
            var boolData = new UhhBoolData[numberOfPoints];
            ResetNibbleReader();
            for (int i = 0; i < numberOfPoints; i++)
            {
                byte next = ReadNibble();
                boolData[i] = new UhhBoolData
                {
                    PenColourAb = (next & 1) > 0,
                    ZoneAb = (next & 2) > 0,
                    TraceEnabled = (next & 4) > 0,
                    Unused = (next & 8) > 0
                };
            }

            return boolData;
        }

        /// <summary>
        /// <c>ReadStatusTypes</c> gets the status types.
        /// </summary>
        /// <param name="pvValues"> The pv values. </param>
        /// <returns> StatusType </returns>
        public StatusType[] ReadStatusTypes(PvRepresentation[] pvValues)
        {
            // A min/max channel holds two values and every other channel one, so three channels
            // with one min/max give 4 values. One status byte is read per value.
            var numPoints = pvValues.Sum(s => s.ChannelValueConfiguration == ChannelValueConfiguration.MinMaxChannel ? 2 : 1);
            var statusList = new StatusType[numPoints];
            for (var i = 0; i < numPoints; i++)
            {
                var status = ReadByte();
                statusList[i] = EnumMap.GetEnumFor<StatusType>(status);
            }

            return statusList;
        }

        /// <summary>
        /// Alarm states are 2 bits each, packed four per byte and running on across channel
        /// boundaries. Bit 1 is active and bit 2 unacknowledged. Example with counts {3, 2}: byte 0
        /// holds channel 0 alarms 0..2 and channel 1 alarm 0, and byte 1 bits 0-1 hold channel 1
        /// alarm 1.
        /// </summary>
        public List<ChannelAlarms> ReadAlarmData([NotNull]int[] numberOfAlarms)
        {
            if (numberOfAlarms == null)
            {
                throw new System.ArgumentNullException(nameof(numberOfAlarms));
            }

            List <ChannelAlarms> channelAlarmsList = new List<ChannelAlarms>(new ChannelAlarms[numberOfAlarms.Length]);
            int totalAlarms = 0;
            // Kept outside the channel loop so a partly used byte carries over to the next
            // channel. A channel with zero alarms consumes no bits.
            int alarmByte = 0;
            for (var i = 0; i < channelAlarmsList.Count; i++)
            {
                channelAlarmsList[i] = new ChannelAlarms()
                {
                    Alarms = new List<UhhAlarmData>(new UhhAlarmData[numberOfAlarms[i]])
                };

                var alarms = 0;
                while (alarms < numberOfAlarms[i])
                {
                    channelAlarmsList[i].Alarms[alarms] = new UhhAlarmData();
                    byte currAlarm;
                    // A new byte is read only when the running total reaches a multiple of 4.
                    // Otherwise the pair at bit offset (total % 4) * 2 of the held byte is used.
                    if (totalAlarms % 4 == 0)
                    {
                        alarmByte = ReadByte();

                        currAlarm = (byte)(alarmByte & 3);
                    }
                    else
                    {
                        currAlarm = (byte)((alarmByte >> ((totalAlarms % 4) * 2)) & 3);
                    }

                    // currAlarm holds the two bits of the current alarm
                    channelAlarmsList[i].Alarms[alarms].Active = (currAlarm & 1) > 0;
                    channelAlarmsList[i].Alarms[alarms].Unacknowledge = (currAlarm & 2) > 0;
                    alarms++;
                    totalAlarms++;
                }
            }

            return channelAlarmsList;
        }

        /// <summary>
        /// Reads full reference values, one or two per channel in channel order, with no XOR
        /// against earlier data. These are the kind of values the later delta samples are applied
        /// to.
        /// </summary>
        public double[] ReadChannelValuesRefData([NotNull]PvRepresentation[] pvValues)
        {
            if (pvValues == null)
            {
                throw new System.ArgumentNullException(nameof(pvValues));
            }

            var numPoints = pvValues.Sum(s => s.ChannelValueConfiguration == ChannelValueConfiguration.MinMaxChannel ? 2 : 1);
            var chanVals = new double[numPoints];
            var currentCount = 0;
            foreach (var pvrep in pvValues)
            {            
                // A 32-bit channel may give at most 4 bytes and a 64-bit channel at most 8. Larger
                // counts throw before anything is read for that channel.
                if (pvrep.FloatType == FloatType.ChanFloat32 && pvrep.NoOfBytes > 4)
                {
                    throw new RecordedDataFileInvalidException(FormattableString.Invariant($"Number of bytes ({pvrep.NoOfBytes}) is greater than 4 for 32bit float type"));
                }

                if (pvrep.FloatType == FloatType.ChanFloat64 && pvrep.NoOfBytes > 8)
                {
                    throw new RecordedDataFileInvalidException(FormattableString.Invariant($"Number of bytes ({pvrep.NoOfBytes}) is greater than 8 for 64bit double type"));
                }


                // Min and max scale
                for (int j = pvrep.ChannelValueConfiguration == ChannelValueConfiguration.MinMaxChannel ? 2 : 1, k = 0; k < j; k++)
                {
                    // Only ChanFloat64 goes to ReadDouble. Every other float type, not only
                    // ChanFloat32, is read through ReadFloat with the same byte count.
                    chanVals[currentCount] = (pvrep.FloatType == FloatType.ChanFloat64) ? ReadDouble(pvrep.NoOfBytes) : ReadFloat(pvrep.NoOfBytes);
                    currentCount++;
                }
            }

            return chanVals;
        }

        /// <summary>
        /// Each new value is the previous value with its low-order stored bytes XORed by the delta
        /// bytes in the stream. The result array is sized from pvValues, so previousData and
        /// storedData need at least pvValues.Length entries. Each channel's value count in
        /// previousData must match its configuration and not exceed its ChannelStoredData count.
        /// </summary>
        public double[] ReadPvDataSampleRecord([NotNull]PvRepresentation[] pvValues, [NotNull]UhhStoredData[] storedData, [NotNull]List<ChannelData> previousData)
        {
            if (pvValues == null)
            {
                throw new System.ArgumentNullException(nameof(pvValues));
            }

            if (storedData == null)
            {
                throw new System.ArgumentNullException(nameof(storedData));
            }

            if (previousData == null)
            {
                throw new System.ArgumentNullException(nameof(previousData));
            }

            var numPoints = pvValues.Sum(s => s.ChannelValueConfiguration == ChannelValueConfiguration.MinMaxChannel ? 2 : 1);
            var samples = new double[numPoints];

            var chanDsPnt = 0;
            for (var chanPnt = 0; chanPnt < pvValues.Length; chanPnt++)
            {
                // The loop bound comes from the previous values rather than the configuration. The
                // two must agree, or the writes into samples run out of step.
                for (var j = 0; j < previousData[chanPnt].Values.Count; j++)
                {
                    samples[chanDsPnt] = ReadSampleValue(pvValues[chanPnt], storedData[chanPnt].ChannelStoredData[j].NoOfBytes,  previousData[chanPnt].Values[j].Value);
                    chanDsPnt++;
                }
            }

            return samples;
        }

        /// <summary>
        /// Reads one nibble per value, two per min/max channel. Bits 0..2 give the delta byte count
        /// (0..7) and bit 3 the boolean-data flag.
        /// </summary>
        internal UhhStoredData[] ReadStoredDataFromSampleRecord(int numberOfChannels, ChannelValueConfiguration[] channelValueConfiguration, bool[] valueHasEightByte)
        {
            ResetNibbleReader();
            UhhStoredData[] ret = new UhhStoredData[numberOfChannels];
            for (var i = 0; i < numberOfChannels; i++)
            {
                ret[i] = new UhhStoredData();
                var valuesCount = channelValueConfiguration[i] == ChannelValueConfiguration.MinMaxChannel ? 2 : 1;
                ret[i].ChannelStoredData = new List<UhhChannelStoredData>(new UhhChannelStoredData[valuesCount]);
                for (var j = 0; j < valuesCount; j++)
                {
                    var currentSample = new UhhChannelStoredData
                    {
                        ValueConfiguration = channelValueConfiguration[i]
                    };
                    var ubyte = ReadNibble();
                    currentSample.NoOfBytes = ubyte & 7;
                    // For eight-byte values a non-zero count is raised by one, so counts 1..7
                    // become 2..8. A zero stays zero, which means no delta bytes and the value is
                    // unchanged. Example: nibble 0xF gives 8 bytes with BooleanData set.
                    if (valueHasEightByte[i] && currentSample.NoOfBytes > 0)
                    {
                        (currentSample.NoOfBytes) += 1;
                    }

                    currentSample.BooleanData = (ubyte & 8) > 0;
                    ret[i].ChannelStoredData[j] = currentSample;
                }
            }

            return ret;
        }

        /// <summary>
        /// Applies a big-endian XOR delta to the previous value. pvValues.NoOfBytes is the stored
        /// width N, which occupies indices 8-N..7 as in ReadDouble, and numberOfBytes is the delta
        /// length n.
        /// </summary>
        public double ReadSampleDoubleValue([NotNull]PvRepresentation pvValues, int numberOfBytes, double previousValue)
        {
            if (pvValues == null)
            {
                throw new System.ArgumentNullException(nameof(pvValues));
            }

            // The check reduces to n > N: a delta can't be longer than the stored width.
            if (8 - pvValues.NoOfBytes + numberOfBytes > 8)
            {
                throw new RecordedDataFileInvalidException(FormattableString.Invariant($"Incorrect Number of Bytes ({8 - pvValues.NoOfBytes + numberOfBytes}) when reading a sample double (maxiumum value is 8)"));
            }

            var byteArray = System.BitConverter.GetBytes(previousValue);
            for (var i = 0; i < numberOfBytes; i++)
            {
                var xorValue = ReadByte();
                // The delta covers the lowest n bytes of the N-byte value, highest first. Example
                // with N 4 and n 2: the first byte XORs index 5 and the second index 4.
                byteArray[8 - pvValues.NoOfBytes + numberOfBytes - 1 - i] ^= xorValue;
            }

            var doubleValue = System.BitConverter.ToDouble(byteArray, 0);
            // An infinite result becomes NaN here, unlike ReadDouble, which clamps infinities to
            // the finite extremes.
            if (double.IsInfinity(doubleValue))
            {
                doubleValue = double.NaN;
            }

            return doubleValue;
        }

        /// <summary>
        /// Same XOR delta scheme as the double version, on a 4-byte float whose stored width N sits
        /// at indices 4-N..3. The previous value is cast to float before its bytes are taken.
        /// Infinite results are returned as they are.
        /// </summary>
        public double ReadSampleFloatValue([NotNull]PvRepresentation pvValues, int numberOfBytes, double previousValue)
        {
            if (pvValues == null)
            {
                throw new System.ArgumentNullException(nameof(pvValues));
            }

            if (4 - pvValues.NoOfBytes + numberOfBytes > 4)
            {
                throw new RecordedDataFileInvalidException(FormattableString.Invariant($"Incorrect Number of Bytes ({4 - pvValues.NoOfBytes + numberOfBytes}) when reading a sample float (maxiumum value is 4)"));
            }

            var byteArray = System.BitConverter.GetBytes((float)previousValue);
            for (var i = 0; i < numberOfBytes; i++)
            {
                var xorValue = ReadByte();
                byteArray[4 - pvValues.NoOfBytes + numberOfBytes - 1 - i] ^= xorValue;
            }

            return System.BitConverter.ToSingle(byteArray, 0);
        }

        /// <summary>
        /// Chooses the delta decoder by float type. Any type other than the two float widths throws
        /// instead of reading.
        /// </summary>
        internal double ReadSampleValue([NotNull]PvRepresentation pvValues, int numberOfBytes, double previousValue)
        {
            if (pvValues == null)
            {
                throw new System.ArgumentNullException(nameof(pvValues));
            }

            switch (pvValues.FloatType)
            {
                case FloatType.ChanFloat32:
                    return ReadSampleFloatValue(pvValues, numberOfBytes, previousValue);
                case FloatType.ChanFloat64:
                    return ReadSampleDoubleValue(pvValues, numberOfBytes, previousValue);
                default:
                    throw new RecordedDataFileInvalidException(FormattableString.Invariant($"Unknown FloatType '{pvValues.FloatType}'"));
            }
        }

        /// <summary>
        /// The nibble is read only when the first value's BooleanData flag is set, so the flags
        /// from ReadStoredDataFromSampleRecord decide how many nibbles this section consumes.
        /// Example: previous PenColourAb true with nibble 0x9 gives PenColourAb false and
        /// StatusBit[0] true.
        /// </summary>
        public UhhBoolDataSample[] ReadBoolDataSamples([NotNull]UhhStoredData[] storedData, [NotNull]PvRepresentation[] pvValues, [NotNull]List<ChannelData> previousData)
        {
            if (storedData == null)
            {
                throw new System.ArgumentNullException(nameof(storedData));
            }

            if (pvValues == null)
            {
                throw new System.ArgumentNullException(nameof(pvValues));
            }

            if (previousData == null)
            {
                throw new System.ArgumentNullException(nameof(previousData));
            }

            var boolData = new UhhBoolDataSample[pvValues.Length];
            ResetNibbleReader();
            for (var chanPnt = 0; chanPnt < pvValues.Length; chanPnt++)
            {
                boolData[chanPnt] = new UhhBoolDataSample();
                var valuesCount = pvValues[chanPnt].ChannelValueConfiguration == ChannelValueConfiguration.MinMaxChannel ? 2 : 1;
                boolData[chanPnt].StatusBit = new List<bool>();
                for (int count = 0; count < valuesCount; count++)
                    boolData[chanPnt].StatusBit.Add(false);

                // Without the flag the three booleans carry over from the previous data and the
                // first status bit is cleared.
                if (storedData[chanPnt].ChannelStoredData[0].BooleanData)
                {
                    byte bool1 = ReadNibble();                                       
                    boolData[chanPnt].PenColourAb = previousData[chanPnt].PenColourAb ^ ((bool1 & 1) > 0);
                    boolData[chanPnt].ZoneAb = previousData[chanPnt].ZoneAb ^ ((bool1 & 2) > 0);
                    boolData[chanPnt].TraceEnabled = previousData[chanPnt].TraceEnabled ^ ((bool1 & 4) > 0);
                    boolData[chanPnt].StatusBit[0] = ((bool1 & 8) > 0);
                }
                else
                {
                    boolData[chanPnt].PenColourAb = previousData[chanPnt].PenColourAb;
                    boolData[chanPnt].ZoneAb = previousData[chanPnt].ZoneAb;
                    boolData[chanPnt].TraceEnabled = previousData[chanPnt].TraceEnabled;
                    boolData[chanPnt].StatusBit[0] = false;
                }

                // The second status bit of a min/max channel comes straight from the second
                // value's BooleanData flag. No nibble is read for it.
                if (pvValues[chanPnt].ChannelValueConfiguration == ChannelValueConfiguration.MinMaxChannel)
                {
                    boolData[chanPnt].StatusBit[1] = storedData[chanPnt].ChannelStoredData[1].BooleanData;
                }
            }

            return boolData;
        }

        /// <summary>
        /// Uses the StatusBit lists from ReadBoolDataSamples. Each set bit reads one byte that is
        /// XORed with the previous status, and each clear bit keeps the previous status. Example:
        /// previous 0x02 and byte 0x03 give 0x01.
        /// </summary>
        public StatusType[] ReadStatusTypesInDataSample([NotNull]PvRepresentation[] pvValues, [NotNull]UhhBoolDataSample[] boolData, [NotNull]List<ChannelData> previousData)
        {
            if (pvValues == null)
            {
                throw new System.ArgumentNullException(nameof(pvValues));
            }

            if (boolData == null)
            {
                throw new System.ArgumentNullException(nameof(boolData));
            }

            if (previousData == null)
            {
                throw new System.ArgumentNullException(nameof(previousData));
            }

            // The lengths must match because the per-channel StatusBit counts, built from the same
            // configurations, fill the array sized from pvValues.
            if (pvValues.Length != boolData.Length)
            {
                throw new RecordedDataFileInvalidException(FormattableString.Invariant($"PV values array length {pvValues.Length} does not match bool data array length {boolData.Length}"));
            }

            var numPoints = pvValues.Sum(s => s.ChannelValueConfiguration == ChannelValueConfiguration.MinMaxChannel ? 2 : 1);
            var statusTypes = new StatusType[numPoints];
            var countStatus = 0;
            for (var i = 0; i < boolData.Length; i++)
            {
                for (var j = 0; j < boolData[i].StatusBit.Count; j++)
                {
                    if (boolData[i].StatusBit[j])
                    {
                        // Status bytes are read only for set bits, so the bytes consumed equal the
                        // number of true StatusBit entries.
                        byte status = ReadByte();
                        byte previousStatus = (byte)previousData[i].Values[j].Status;
                        statusTypes[countStatus] = (StatusType)(previousStatus ^ status);
                    }
                    else
                    {
                        statusTypes[countStatus] = previousData[i].Values[j].Status;
                    }

                    countStatus++;
                }
            }

            return statusTypes;
        }
    }
}
