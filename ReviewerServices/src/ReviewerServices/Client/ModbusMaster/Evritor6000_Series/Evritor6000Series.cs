/*
 * Reads an instrument's group and channel configuration over a Modbus connection, polls live
 * values, alarm states and batch texts, and writes alarm acknowledgements and batch start and stop
 * commands. Every public operation opens its own ModbusClient from the network address, port and
 * slave address in _info and disposes it before returning, so no connection is held between calls.
 * GetInstrumentInfo finds up to 16 groups and their channels. GetInstrumentResponse uses such a
 * configuration to read one register span per channel type and decode four registers per channel
 * from it. An instrument-minus-server clock offset in _instrumentTimestampAdjust is refreshed at
 * construction and on each configuration read, and is applied to every poll timestamp. Polling,
 * alarm acknowledgement and batch commands all use the configuration passed to the constructor,
 * not the object GetInstrumentInfo returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Evritor;
using Evritor.Data;
using Evritor.Reviewer;
using Evritor.Reviewer.Common;
using NModbus.Utility;
using ReviewerServices.Data.Models;

namespace ReviewerServices.Client.ModbusMaster.Evritor6000_Series
{
    public class Evritor6000Series : EvritorInstrumentSeriesBase, IEvritorInstrumentSeries, IDisposable
    {
        /// <summary>
        /// Construction already does network I/O, because the clock offset is computed here by
        /// reading the instrument date.
        /// </summary>
        public Evritor6000Series(ModbusInstrumentInfo info) 
        {
            _info = info;

            UpdateInstrumentTimestampAdjust();
        }

        public void UpdateInstrumentTimestampAdjust()
        {
            // Stores instrument time minus server UTC in ticks, so a positive value means the
            // instrument clock is ahead. If the date read returns null, GetInstrumentDateTime
            // falls back to DateTime.UtcNow and the offset is only the few ticks between the two
            // calls.
            _instrumentTimestampAdjust = (GetInstrumentDateTime() - DateTime.UtcNow).Ticks;
        }

        public ModbusInstrumentInfo GetInstrumentInfo()
        {            
            var modbusInfo = new ModbusInstrumentInfo();

            using (var client = new ModbusClient(_info.NetAddr, _info.NetPort, _info.ModbusSlaveAddr))
            {
                modbusInfo.ModbusGroupsInfo = new List<ModbusGroupInfo>();

                // The instrument name is the 20-register text from register 2, and the
                // configuration counter is register 23.
                modbusInfo.InstrumentName = client.ReadString(2, 20, true);
                modbusInfo.ConfigCounter = (int)client.ReadInt16(23);

                UpdateInstrumentTimestampAdjust();

                for (int i = 0; i < 16; i++)
                {
                    // Each of the 16 groups has a 629-register block starting at 42198, so group 3
                    // starts at 42198 + 2 * 629 = 43456.
                    var groupReadIndex = 42198 + i * 629;

                    var groupEnableStatus = client.ReadInt16((ushort)groupReadIndex).Value;

                    // Only status values 0 and 1 count as a configured group; any other value
                    // skips the group without reading further.
                    if (groupEnableStatus == 0 || groupEnableStatus == 1)
                    {
                        var channel6000 = client.ReadHoldingRegisters((ushort)(groupReadIndex + 25), 16);
                        var boolStore = new List<bool>();

                        for (int y = 0; y < 16; y++)
                        {
                            // Sixteen registers at block offset 25 form a 256-bit channel mask.
                            // Each register is widened to int for BitArray and only its low 16
                            // bits are copied, so mask position y * 16 + j is bit j of register y.
                            var bits = new BitArray(new int[] { channel6000[y] });

                            for (int j = 0; j < 16; j++)
                            {
                                boolStore.Add(bits[j]);
                            }
                        }

                        // This checks all 256 mask bits, including bits outside the four slices
                        // used below, so a group can be added with an empty channel list.
                        if (AnyChannel(boolStore))
                        {
                            var group = new ModbusGroupInfo();
                            group.GroupNo = i + 1;
                            group.GroupName = client.ReadString((ushort)(groupReadIndex + 5), 10, true);

                            // Mask slices map to channel types: positions 0-47 are Channel1,
                            // 75-110 Channel2, 175-186 Channel3 and 225-236 Channel4. Within each
                            // slice, index k becomes channel number k + 1 because firstChannelNo
                            // is 1.
                            group.ModbusChannels.AddRange(ReadChannels(boolStore.Take(48).ToList(), 1, ModbusChannelType6000.Channel1, client));
                            group.ModbusChannels.AddRange(ReadChannels(boolStore.Skip(75).Take(36).ToList(), 1, ModbusChannelType6000.Channel2, client));
                            group.ModbusChannels.AddRange(ReadChannels(boolStore.Skip(175).Take(12).ToList(), 1, ModbusChannelType6000.Channel3, client));
                            group.ModbusChannels.AddRange(ReadChannels(boolStore.Skip(225).Take(12).ToList(), 1, ModbusChannelType6000.Channel4, client));

                            for (int j = 0; j < 6; j++)
                            {
                                // Six 60-register text fields follow at block offset 169, which is
                                // register 42367 plus the group offset. StartBatch writes these
                                // same registers and GetInstrumentResponse reads them back. Each
                                // non-empty field becomes batch field 1-6 and sets the group to
                                // BatchField1Type 0 and BatchMode 1.
                                var textField = client.ReadString((ushort)(groupReadIndex + 169 + j * 60), 60, true);
                                if (!string.IsNullOrEmpty(textField))
                                {
                                    group.BatchField1Type = 0;
                                    group.BatchMode = 1;

                                    group.ModbusBatchFields.Add(new ModbusBatchField()
                                    {
                                        FieldNo = j + 1,
                                        Description = "TextField" + (j + 1)
                                    });
                                }
                            }

                            modbusInfo.ModbusGroupsInfo.Add(group);
                        }
                    }
                    
                }
            }

            return modbusInfo;
        }

        /// <summary>
        /// Reports whether any of the first 16 bits is set; positions beyond 16 are not examined.
        /// </summary>
        bool AnyChannel(BitArray array)
        {
            for (int i = 0; i < 16; i++)
            {
                if (array[i])
                    return true;
            }

            return false;
        }

        bool AnyChannel(List<bool> array) => array.Any(x => x);

        /// <summary>
        /// Reads the configuration for every set position in the mask slice, where list position i
        /// is channel firstChannelNo + i. Each type has two bases: a channel-settings area with 162
        /// registers per channel and a data-settings area with 36 per channel.
        /// </summary>
        List<ModbusChannel> ReadChannels(List<bool> array, int firstChannelNo, ModbusChannelType6000 type, ModbusClient client)
        {
            int channelSettingTopRegister = 123;
            int dataSettingTopRegister = 54503;

            // Channel1 keeps the initial bases, and any type not listed in the switch falls back
            // to them as well.
            switch (type)
            {
                case ModbusChannelType6000.Channel2:
                    channelSettingTopRegister = 12273;
                    dataSettingTopRegister = 57203;
                    break;
                case ModbusChannelType6000.Channel3:
                    channelSettingTopRegister = 28473;
                    dataSettingTopRegister = 60803;
                    break;
                case ModbusChannelType6000.Channel4:
                    channelSettingTopRegister = 36573;
                    dataSettingTopRegister = 62603;
                    break;
            }

            var channels = new List<ModbusChannel>();

            for (int i = 0; i < array.Count; i++)
            {
                if (array[i]) 
                {
                    // For Channel2 with i = 3 (channel 4), channel settings start at 12273 + 3 *
                    // 162 = 12759 and data settings at 57203 + 3 * 36 = 57311.
                    var channelReadIndex = channelSettingTopRegister + (firstChannelNo - 1 + i) * 162;
                    var dataSettingReadIndex = dataSettingTopRegister + (firstChannelNo - 1 +i) * 36;

                    // The first 50 registers hold decimal places at offset 5, colour at 6, unit
                    // text in offsets 7-11 and name text in offsets 28-47.
                    var bytes = client.ReadHoldingRegisters((ushort)channelReadIndex, 50);

                    var channel = new ModbusChannel();
                    channel.ChannelNo = firstChannelNo + i;
                    channel.ChannelType = (int)type;

                    var channelNameBytes = Utils.SubArray(bytes, 28, 20);
                    channel.ChannelName = client.UshortsToString(channelNameBytes, true);

                    channel.DP = bytes[5];
                    channel.Color = bytes[6];

                    var unitNameBytes = Utils.SubArray(bytes, 7, 5);
                    channel.Unit = client.UshortsToString(unitNameBytes, true);

                    // This second read starts 110 registers further on and covers four 13-register
                    // alarm blocks. It reuses bytes, so the offsets above no longer apply after
                    // this line.
                    bytes = client.ReadHoldingRegisters((ushort)(channelReadIndex + 110), 42);
                    var alarmsDataSettingsBytes = client.ReadHoldingRegisters((ushort)dataSettingReadIndex, 16);

                    // All four alarms are always added. Enable and type come from offsets j * 13
                    // and j * 13 + 1 of the alarm block. The set point is a float built from
                    // data-settings registers 8 + 2j and 9 + 2j, so alarm 4 uses registers 14 and
                    // 15.
                    for (int j = 0; j < 4; j++)
                    {
                        var index = j * 13;

                        var alarmSP = ModbusUtility.GetSingle(alarmsDataSettingsBytes[j * 2 + 8], alarmsDataSettingsBytes[j * 2 + 9]);

                        var alarm = new ModbusAlarm()
                        {
                            AlarmNo = j + 1,
                            EnableStatus = bytes[index],
                            AlarmType = bytes[index + 1],                           
                            AlarmSetPoint = alarmSP
                        };

                        channel.Alarms.Add(alarm);
                    }

                    channels.Add(channel);
                }
            }

            return channels;
        }

        /// <summary>
        /// Opens one connection for the whole poll and decodes it against _info, the configuration
        /// given to the constructor.
        /// </summary>
        public ReviewerModbusInstrumentResponse GetInstrumentResponse()
        {
            using (var client = new ModbusClient(_info.NetAddr, _info.NetPort, _info.ModbusSlaveAddr))
            {
                return GetInstrumentResponse(client, _info);
            }
        }

        /// <summary>
        /// The first data register of a channel type's channels (4 registers a channel).
        /// </summary>
        static int DataSettingReadIndex(ModbusChannelType6000 channelType)
        {
            // Channel1 and any unlisted type share the default base. AckAlarm uses these same
            // bases, so polling and acknowledgement address the same registers.
            switch(channelType)
            {
                case ModbusChannelType6000.Channel4:
                    return 64583;
                case ModbusChannelType6000.Channel2:
                    return 63983;
                case ModbusChannelType6000.Channel3:
                    return 64383;
                default:
                    return 63683;
            }
        }

        /// <summary>
        /// Reads one contiguous span from the lowest to the highest configured channel of the given
        /// type across all groups, then pads the front so that (ChannelNo - 1) * 4 indexes a
        /// channel directly. Channel numbers start at 1, so 0 means none found yet, and an empty
        /// list means the type has no channels.
        /// </summary>
        List<ushort> GetChannelsResponse(ModbusClient client, ModbusInstrumentInfo modbusInfo, ModbusChannelType6000 channelType)
        {
            int minChannelNo = 0;
            int maxChannelNo = 0;

            int dataSettingReadIndex = DataSettingReadIndex(channelType);

            foreach (var groupInfo in modbusInfo.ModbusGroupsInfo)
            {
                foreach (var channel in groupInfo.ModbusChannels.Where(x => x.ChannelType == (int)channelType))
                {
                    if (minChannelNo == 0 || minChannelNo > channel.ChannelNo)
                        minChannelNo = channel.ChannelNo;

                    if (maxChannelNo == 0 || maxChannelNo < channel.ChannelNo)
                        maxChannelNo = channel.ChannelNo;
                }                
            }

            if (minChannelNo == 0 && maxChannelNo == 0)
                return new List<ushort>();

            // For Channel1 with channels 3 to 40: low = 63683 + 8 = 63691 and high = 63683 + 160 =
            // 63843. That is 152 registers, read as 125 plus 27, and 8 zeros are inserted in
            // front, giving 160 entries with channel 3 at index 8.
            var low = dataSettingReadIndex + (minChannelNo - 1) * 4;
            var high = dataSettingReadIndex + maxChannelNo * 4;

            List<ushort> registersList = null;

            // A Modbus holding-register read is limited to 125 registers, so a larger span is
            // split into a 125-register read and a read of the remainder.
            if (high - low > 125)
            {
                registersList = client.ReadHoldingRegisters((ushort)low, 125).ToList();
                registersList.AddRange(client.ReadHoldingRegisters((ushort)(low + 125), (ushort)(high - low - 125)).ToList());
            }
            else
            {
                registersList = client.ReadHoldingRegisters((ushort)low, (ushort)(high - low)).ToList();
            }

            registersList.InsertRange(0, new ushort[(minChannelNo - 1) * 4]);

            return registersList;
        }

        /// <summary>
        /// Reads the four channel-type spans inside a timed window, then builds one group response
        /// per configured group, taking each channel's values from the span that matches its type.
        /// </summary>
        ReviewerModbusInstrumentResponse GetInstrumentResponse(ModbusClient client, ModbusInstrumentInfo modbusInfo)
        {
            var response = new ReviewerModbusInstrumentResponse();
            response.StartServerDateTime = DateTime.UtcNow;
            response.Id = modbusInfo.Id;

            Stopwatch watch = new Stopwatch();
            watch.Start();

            var channel1bytes = GetChannelsResponse(client, modbusInfo, ModbusChannelType6000.Channel1);
            var channel2bytes = GetChannelsResponse(client, modbusInfo, ModbusChannelType6000.Channel2);
            
            var channel4bytes = GetChannelsResponse(client, modbusInfo, ModbusChannelType6000.Channel4);

            var massBalanceBytes = GetChannelsResponse(client, modbusInfo, ModbusChannelType6000.Channel3);

            watch.Stop();

            // The timestamp is server time at the midpoint of the reads, shifted by the instrument
            // clock offset. With a +2 s offset and 400 ms spent reading, it is now + 2 s - 200 ms.
            // Every channel in the poll shares this value.
            response.TimeStamp = DateTime.UtcNow.AddTicks(_instrumentTimestampAdjust - watch.Elapsed.Ticks / 2);
            response.EndServerDateTime = DateTime.UtcNow;

            foreach (var group in modbusInfo.ModbusGroupsInfo)
            {
                var gr = new ReviewerModbusGroupResponse()
                {
                    GroupNo = group.GroupNo,
                    GroupName = group.GroupName,
                    Channels = new ReviewerModbusChannelResponseCollection(),
                    BatchFields = new ReviewerModbusBatchFieldResponseCollection()
                };

                foreach (var channel in group.ModbusChannels)
                {
                    List<ushort> channelRegisters = null;
                    // Each channel has four registers: the PV float in the first two, status in
                    // the third and alarm bits in the fourth.
                    int index = (channel.ChannelNo - 1) * 4;

                    switch((ModbusChannelType6000)channel.ChannelType)
                    {
                        case ModbusChannelType6000.Channel4:
                            channelRegisters = channel4bytes;
                            break;
                        case ModbusChannelType6000.Channel2:
                            channelRegisters = channel2bytes;
                            break;
                        case ModbusChannelType6000.Channel3:
                            channelRegisters = massBalanceBytes;
                            break;
                        default:
                            channelRegisters = channel1bytes;
                            break;
                    }

                    // PV is rounded to the channel's decimal places. StatusText is the enum member
                    // name for the status value, or the number itself if no member matches.
                    var channelResponse = new ReviewerModbusChannelResponse()
                    {
                        ChannelNo = channel.ChannelNo,
                        PVData = Math.Round(ModbusUtility.GetSingle(channelRegisters[index], channelRegisters[index + 1]), channel.DP),
                        Status = (int)channelRegisters[index + 2],
                        StatusText = ((Evritor.Data.StatusType)channelRegisters[index + 2]).ToString(),
                        TimeStamp = response.TimeStamp,
                        StartServerDateTime = response.StartServerDateTime,
                        EndServerDateTime = response.EndServerDateTime,
                        ChannelName = channel.ChannelName,
                        ChannelUnit = channel.Unit,
                        ChannelType = channel.ChannelType,
                        RgbColor = channel.RgbColor,
                        ReviewerChannelNo = channel.ChannelNo,
                        ReviewerChannelType = channel.ChannelType - 1
                    };

                    // The padded binary string is most-significant bit first, so character 15 - k
                    // holds bit k. Alarm n uses a 4-bit nibble where bit (n - 1) * 4 is active and
                    // the next bit is unacknowledged, so alarm 2 reads bits 4 and 5.
                    var alarmsBits = Convert.ToString((int)channelRegisters[index + 3], 2).PadLeft(16, '0');

                    for(int i = 0; i < 4; i++)
                    {
                        // Only alarms present in the channel configuration are reported;
                        // ReadChannels fills in all four.
                        if (channel.Alarms.Any(x => x.AlarmNo == i + 1))
                        {
                            var alarm = new ReviewerModbusAlarmResponse()
                            {
                                ChannelNo = channel.ChannelNo,
                                ChannelType = channel.ChannelType,
                                AlarmNo = i + 1,
                                Active = alarmsBits[15 - (i * 4)] == '1',
                                Inactive = alarmsBits[15 - (i * 4)] != '1',
                                Unacknoledged = alarmsBits[15 - (i * 4 + 1)] == '1'
                            };

                            channelResponse.Alarms.Add(alarm);
                        }
                    }

                    gr.Channels.Add(channelResponse);
                }

                // Batch state is 361 registers from 42366 plus the group offset. Register 0 is the
                // running flag, and field n occupies 60 registers from 1 + (n - 1) * 60. It is
                // read in chunks of 120, 120 and 121 to stay under the 125-register limit.
                var batchReadIndex = 42366 + (group.GroupNo - 1) * 629;

                var batchRegisters = client.ReadHoldingRegisters((ushort)batchReadIndex, 120).ToList();
                batchRegisters.AddRange(client.ReadHoldingRegisters((ushort)(batchReadIndex + 120), 120).ToList());
                batchRegisters.AddRange(client.ReadHoldingRegisters((ushort)(batchReadIndex + 240), 121).ToList());

                var batchBytes = batchRegisters.ToArray();

                gr.BatchRunning = (batchBytes[0] == 1);

                // Only batch fields listed in the configuration are returned, each located by its
                // field number.
                foreach (var batchField in group.ModbusBatchFields)
                {
                    gr.BatchFields.Add(new ReviewerModbusBatchFieldResponse()
                    {
                        FieldNo = batchField.FieldNo,
                        Description = batchField.Description,
                        Value = client.UshortsToString(Utils.SubArray(batchBytes, 1 + (batchField.FieldNo - 1) * 60, 60), true)
                    });
                }

                response.Groups.Add(gr);
            }

            return response;
        }

        public DateTime GetInstrumentDateTime()
        {
            using (var client = new ModbusClient(_info.NetAddr, _info.NetPort, _info.ModbusSlaveAddr))
            { 
                // The instrument clock is read from register 28. A null date falls back to server
                // UTC, which makes the stored offset near zero.
                var date = client.ReadDate(28);

                if (date != null)
                    return date.Value;

                return DateTime.UtcNow;
            }
        }

        public bool AckAlarm(ReviewerModbusAlarmResponse alarm)
        {
            //get register for channel no - configuration from channelNo
            var channelNo = alarm.ChannelNo;
            // Points at the channel's fourth register, its alarm-status word, in the same area
            // GetChannelsResponse polls.
            var index = DataSettingReadIndex((ModbusChannelType6000)alarm.ChannelType) + (channelNo - 1) * 4 + 3;

            var AlarmNo = alarm.AlarmNo - 1;

            using (var client = new ModbusClient(_info.NetAddr, _info.NetPort, _info.ModbusSlaveAddr))
            {
                var bytes = client.ReadHoldingRegisters((ushort)index, 1);

                var alarmBinary = Convert.ToString((int)bytes[0], 2).PadLeft(16, '0');

                // For alarm n (AlarmNo = n - 1), the write happens only if unacknowledged bit
                // AlarmNo * 4 + 1 is set; otherwise nothing is written and false is returned. The
                // bit then set is AlarmNo * 4 + 2.
                if (alarmBinary[15 - (AlarmNo * 4 + 1)] == '1')
                {
                    var sb = new StringBuilder(alarmBinary);
                    sb[15 - (AlarmNo * 4 + 2)] = '1';
                    var newAlarmBinary = sb.ToString();

                    // The string is turned back into a register value with all other bits kept,
                    // character p mapping to bit 15 - p. For alarm 1 with status 0x0003 (active
                    // and unacknowledged), bit 2 is added and 0x0007 is written.
                    var bit = new BitArray(16, false);

                    for (int i = 0; i < 16; i++)
                    {
                        if (newAlarmBinary[i] == '1')
                        {
                            bit[i] = true;
                        }
                    }                    

                    ushort bytes2send = 0;

                    for (int i = 15; i >= 0; i--)
                    {
                        if (bit[15 - i])
                            bytes2send |= (ushort)(1 << i);
                    }                    

                    // The result is whatever the single-register write reports.
                    return client.WriteSingleRegister((ushort)index, bytes2send);
                }               
            }
            
            return false;
        }

        /// <summary>
        /// Bit numbers are 1-based with bit 1 as least significant, so SetBit(0, 3, true) returns 4
        /// and GetBit(4, 3) returns true. Values outside 1-16 throw.
        /// </summary>
        public static ushort SetBit(ushort b, int bitNumber, bool state)
        {
            if (bitNumber < 1 || bitNumber > 16)
                throw new ArgumentOutOfRangeException("bitNumber", "Must be 1 - 16");

            return (!state) ? (ushort)(b & ~(1 << (bitNumber - 1))) : (ushort)(b | 1 << (bitNumber - 1));
        }

        public static bool GetBit(ushort b, int bitNumber)
        {
            if (bitNumber < 1 || bitNumber > 16)
                throw new ArgumentOutOfRangeException("bitNumber", "Must be 1 - 16");

            return (b & (1 << (bitNumber - 1))) != 0;
        }

        /// <summary>
        /// Starts a batch for a group found in _info. It rejects groups with BatchField1Type 1 and
        /// any null or empty text, writes each text into its field, then writes 1 to the group's
        /// start register. It returns 0 on success and a distinct nonzero code for each rejection
        /// or write failure.
        /// </summary>
        public uint StartBatch(int groupNo, string[] texts)
        {
            using (var client = new ModbusClient(_info.NetAddr, _info.NetPort, _info.ModbusSlaveAddr))
            {
                var group = _info.ModbusGroupsInfo.FirstOrDefault(x => x.GroupNo == groupNo);

                if (group != null)
                {
                    if (group.BatchField1Type == 1)
                    {
                        return 0x80AF0000;
                    }

                    if (texts.Any(x => string.IsNullOrEmpty(x)))
                    {
                        return 0x80760000;
                    }

                    //set texts
                    var texts6000 = 42364 + 3 + (group.GroupNo - 1) * 629;

                    for (int i = 0; i < texts.Length; i++)
                    {
                        // A failed write returns at once, leaving earlier fields already written
                        // and the start register untouched.
                        if (!client.WriteString((ushort)(texts6000 + i * 60), texts[i], Encoding.ASCII, 60))
                        {
                            //Modbus writestring error
                            return 0x80AB0000; ;
                        }
                    }

                    // The start register is block offset 0. StopBatch uses offset 1, and the
                    // running flag read by GetInstrumentResponse is at offset 2.
                    var registerIndex = 42364 + (group.GroupNo - 1) * 629;

                    if (client.WriteSingleRegister((ushort)(registerIndex), (ushort)1))
                    {
                        return 0;
                    }
                    else
                    {
                        return 0x80000000;
                    }
                }
                else
                {
                    //batch group not found
                    return 0x80750000;
                }
            }
        }

        public uint StopBatch(int groupNo, string[] texts)
        {

            using (var client = new ModbusClient(_info.NetAddr, _info.NetPort, _info.ModbusSlaveAddr))
            {
                // Uses the same group lookup as StartBatch. Returns 0 when the write succeeds,
                // 0x80000000 when it fails, and the same group-not-found code as StartBatch.
                var group = _info.ModbusGroupsInfo.FirstOrDefault(x => x.GroupNo == groupNo);

                if (group != null)
                {
                    var registerIndex = 42364 + (group.GroupNo - 1) * 629;

                    //1 - stop batch
                    if (client.WriteSingleRegister((ushort)(registerIndex + 1), (ushort)1))
                    {
                        return 0;
                    }
                    else
                    {
                        return 0x80000000;
                    }
                }
                else
                {
                    return 0x80750000;
                }
            }
        }
    }
}
