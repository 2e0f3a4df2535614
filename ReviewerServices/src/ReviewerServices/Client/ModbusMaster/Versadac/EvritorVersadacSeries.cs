/*
 * Reads configuration and live data from one instrument over Modbus, opening a fresh ModbusClient
 * per call from the network address, port and slave address held in _info. GetInstrumentInfo
 * discovers enabled groups, their channels with name, unit, decimal places, colour and up to two
 * alarms, and batch field descriptions, and returns them as a new ModbusInstrumentInfo.
 * GetInstrumentResponse walks the groups and channels held in _info, which have that same shape,
 * and reads value and status registers in bulk per channel type before slicing them per channel by
 * channel number. The offset between the instrument's clock and server UTC is kept in
 * _instrumentTimestampAdjust; it is measured on construction, refreshed by GetInstrumentInfo, and
 * applied to each response timestamp.
 */
using Evritor.Data;
using Evritor.Reviewer;
using NModbus.Utility;
using ReviewerServices.Data.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace ReviewerServices.Client.ModbusMaster.Versadac
{
    public class EvritorVersadacSeries : EvritorInstrumentSeriesBase, IEvritorInstrumentSeries
    {
        /// <summary>
        /// Measures the clock offset straight away, so constructing an instance already opens a
        /// connection to the instrument.
        /// </summary>
        public EvritorVersadacSeries(ModbusInstrumentInfo info)
        {
            _info = info;
            UpdateInstrumentTimestampAdjust();
        }

        public void UpdateInstrumentTimestampAdjust()
        {
            // Positive when the instrument clock runs ahead of server UTC: an instrument reading
            // 10:00:05 against a UtcNow of 10:00:00 gives +50,000,000 ticks (5 s). The instrument
            // value is read first, so connection and read time count into the offset.
            _instrumentTimestampAdjust = GetInstrumentDateTime().Ticks - DateTime.UtcNow.Ticks;
        }

        public DateTime GetInstrumentDateTime()
        {
            using (ModbusClient client = new ModbusClient(_info.NetAddr, _info.NetPort, _info.ModbusSlaveAddr))
            {
                // Chooses the pattern for parsing the date string; a null read or any value other
                // than 0, 1 or 2 keeps ddMMyy.
                int? dateFormat = client.ReadInt16(3892314625);
                var format = "ddMMyy";
                if (dateFormat != null)
                {
                    switch (dateFormat)
                    {
                        case 0:
                            format = "ddMMyy";
                            break;
                        case 1:
                            format = "MMddyy";
                            break;
                        case 2:
                            format = "yyMMdd";
                            break;
                    }
                }

                try
                {
                    // Slashes are removed so the text matches the six-letter patterns, e.g.
                    // 25/12/23 becomes 251223, parsed as 25 December 2023 under format 0.
                    // ParseExact throws on any other shape, and the catch below absorbs it.
                    var dateString = client.ReadString(24621, 8, false).Replace("/", string.Empty);
                    var dateTime = DateTime.ParseExact(dateString, format, CultureInfo.InvariantCulture);
                    // Taken as milliseconds into the day and added to the parsed date, so
                    // 3,600,000 adds one hour.
                    var timeMs = client.ReadInt32(61686);
                    if (timeMs != null)
                    {
                        TimeSpan time = new TimeSpan(0, 0, 0, 0, (int)timeMs);
                        return dateTime.Add(time);
                    }
                }
                catch (Exception) { }
            }

            // Reached when the time read is null or any read or parse inside the try failed; the
            // offset computed from this value is then roughly zero.
            return DateTime.UtcNow;
        }

        /// <summary>
        /// Builds one snapshot of every configured channel in _info: values, status, alarm flags
        /// and, when batching is on, batch state and texts. The bulk reads all happen inside the
        /// stopwatch window; the per-group batch reads come after the timestamp is fixed.
        /// </summary>
        ReviewerModbusInstrumentResponse IEvritorInstrumentSeries.GetInstrumentResponse()
        {
            ReviewerModbusInstrumentResponse response = new ReviewerModbusInstrumentResponse();
            using (ModbusClient client = new ModbusClient(_info.NetAddr, _info.NetPort, _info.ModbusSlaveAddr))
            {
                response.StartServerDateTime = DateTime.UtcNow;
                response.Id = _info.Id;

                Stopwatch timeStamp = new Stopwatch();
                timeStamp.Start();

                //read all measurement channel data from instrument
                List<ushort> allMeasurementChannelsData = GetChannelsResponse(client, _info, ModbusChannelTypeVersadac.MeasurementChannel);

                //read all PID channel data from instrument
                List<ushort> allPidChannelsData = GetChannelsResponse(client, _info, ModbusChannelTypeVersadac.PIDChannel);
                // Status blocks are read after both value blocks, all within the window that dates
                // the snapshot.
                List<ushort> allMeasurementChannelsStatus = GetChannelsStatus(client, _info, ModbusChannelTypeVersadac.MeasurementChannel);
                List<ushort> allPidChannelsStatus = GetChannelsStatus(client, _info, ModbusChannelTypeVersadac.PIDChannel);
                timeStamp.Stop();

                // The timestamp is placed at the middle of the read window and shifted by the
                // measured clock offset, so the reads are stamped with the instrument's time.
                // Elapsed.Ticks is in DateTime ticks whatever Stopwatch.Frequency is.
                response.TimeStamp = DateTime.UtcNow.AddTicks(_instrumentTimestampAdjust - timeStamp.Elapsed.Ticks / 2);
                response.EndServerDateTime = DateTime.UtcNow;

                foreach (ModbusGroupInfo group in _info.ModbusGroupsInfo)
                {
                    ReviewerModbusGroupResponse groupResponse = new ReviewerModbusGroupResponse
                    {
                        GroupNo = group.GroupNo,
                        GroupName = group.GroupName,
                        Channels = new ReviewerModbusChannelResponseCollection()
                    };

                    foreach (ModbusChannel modbusChannel in group.ModbusChannels)
                    {
                        List<ushort> allChannelsData = null;
                        List<ushort> allChannelsStatus = null;

                        // Channel types other than the two known ones are served from the
                        // measurement blocks.
                        ModbusChannelTypeVersadac type = (ModbusChannelTypeVersadac)modbusChannel.ChannelType;
                        switch (type)
                        {
                            case ModbusChannelTypeVersadac.MeasurementChannel:
                                allChannelsData = allMeasurementChannelsData;
                                allChannelsStatus = allMeasurementChannelsStatus;
                                break;
                            case ModbusChannelTypeVersadac.PIDChannel:
                                allChannelsData = allPidChannelsData;
                                allChannelsStatus = allPidChannelsStatus;
                                break;
                            default:
                                allChannelsData = allMeasurementChannelsData;
                                allChannelsStatus = allMeasurementChannelsStatus;
                                break;
                        }

                        // StatusText is the StatusType name for the raw value; a value not defined
                        // in the enum prints as its number, as enum ToString does.
                        int channelStatus = GetChannelStatus(allChannelsStatus, modbusChannel);
                        ReviewerModbusChannelResponse channelResponse = new ReviewerModbusChannelResponse
                        {
                            ChannelNo = modbusChannel.ChannelNo,
                            PVData = GetChannelValue(allChannelsData, modbusChannel),
                            Status = channelStatus,
                            StatusText = ((StatusType)channelStatus).ToString(),
                            TimeStamp = response.TimeStamp,
                            StartServerDateTime = response.StartServerDateTime,
                            EndServerDateTime = response.EndServerDateTime,
                            ChannelName = modbusChannel.ChannelName,
                            ChannelUnit = modbusChannel.Unit,
                            ChannelType = modbusChannel.ChannelType,
                            RgbColor = modbusChannel.RgbColor,
                            ReviewerChannelNo = modbusChannel.ChannelNo,
                            ReviewerChannelType = modbusChannel.ChannelType
                        };

                        foreach (ModbusAlarm modbusAlarm in modbusChannel.Alarms)
                        {
                            // The status value acts as two bits, bit 0 active and bit 1
                            // unacknowledged: 3 sets Active and Unacknoledged, 2 sets Inactive and
                            // Unacknoledged, 0 sets Inactive only.
                            int alarmStatus = GetAlarmStatus(allChannelsStatus, modbusChannel, modbusAlarm.AlarmNo);
                            ReviewerModbusAlarmResponse alarmResponse = new ReviewerModbusAlarmResponse
                            {
                                ChannelNo = modbusChannel.ChannelNo,
                                ChannelType = modbusChannel.ChannelType,
                                AlarmNo = modbusAlarm.AlarmNo,
                                Active = alarmStatus == 1 || alarmStatus == 3,
                                Inactive = alarmStatus == 0 || alarmStatus == 2,
                                Unacknoledged = alarmStatus == 2 || alarmStatus == 3
                            };

                            channelResponse.Alarms.Add(alarmResponse);
                        }

                        groupResponse.Channels.Add(channelResponse);

                    }

                    // Read once per group although the address does not depend on the group.
                    // Without batch separation every group uses slot index 1.
                    int? batchingMode = client.ReadInt16(3892315152);
                    if (batchingMode == 1)
                    {
                        int? batchSeperation = client.ReadInt16(3892316928);
                        int groupIndex = 1;
                        if (batchSeperation == 1)
                        {
                            groupIndex = (int)group.GroupNo;
                        }

                        // Batch slots are 16 registers apart, so group 3 with separation reads
                        // 0x4620. groupIndex comes from GroupNo, which discovery numbers from 1.
                        int? batchRunningStatus = client.ReadInt16((ushort)(0x4600 + ((groupIndex - 1) * 16)));
                        groupResponse.BatchRunning = batchRunningStatus == 1;

                        foreach (ModbusBatchField item in group.ModbusBatchFields)
                        {
                            // Field texts are one register apart inside the slot: group 2, field 3
                            // reads 0xE400 + 16 + 2 = 0xE412. FieldNo comes from discovery and
                            // counts from 1.
                            int address = 0xE400 + ((groupIndex - 1) * 16) + (item.FieldNo - 1);
                            string batchText = client.ReadString((ushort)address, 60, false);

                            groupResponse.BatchFields.Add(new ReviewerModbusBatchFieldResponse
                            {
                                FieldNo = item.FieldNo,
                                Description = item.Description,
                                Value = batchText,
                            });
                        }
                    }

                    response.Groups.Add(groupResponse);
                }

            }

            return response;
        }

        /// <summary>
        /// Returns the float values of all channels of one type as a flat register list, two
        /// registers per channel, so channel n sits at indexes 2(n-1) and 2(n-1)+1 as
        /// GetChannelValue expects. The highest channel number of that type across all groups sets
        /// how far to read; a group without such channels contributes 0 through DefaultIfEmpty.
        /// </summary>
        private List<ushort> GetChannelsResponse(ModbusClient client, ModbusInstrumentInfo info, ModbusChannelTypeVersadac type)
        {
            List<ushort> result = new List<ushort>();

            ushort maxChannels = 0;
            foreach (var group in info.ModbusGroupsInfo)
            {
                ushort checkMaxChannels = (ushort)(group.ModbusChannels.Where(x => x.ChannelType == (int)type).Select(x => x.ChannelNo).DefaultIfEmpty(0).Max());
                if (checkMaxChannels > maxChannels)
                {
                    maxChannels = checkMaxChannels;
                }
            }

            ushort startReadRegister = 0xF200;
            if (type == ModbusChannelTypeVersadac.PIDChannel)
            {
                startReadRegister = 0xF400;
            }

            ushort count = 0;
            // Reads blocks of 120 registers (60 channels), within the Modbus limit of 125
            // registers per read request. The do-while reads at least one block even when
            // maxChannels is 0. Example: maxChannels 75 reads at 0xF200 and 0xF278, then stops at
            // count 120 with 240 registers covering channels 1 to 120.
            do
            {
                result.AddRange(client.ReadHoldingRegisters((ushort)(startReadRegister + (count * 2)), 120).ToList());
                count = (ushort)(count + 60);
            } while (count < maxChannels);
            return result;
        }

        /// <summary>
        /// Same scheme as GetChannelsResponse, but each channel owns 16 status registers: the first
        /// holds the channel status and the following ones the alarm states read by GetAlarmStatus.
        /// </summary>
        private List<ushort> GetChannelsStatus(ModbusClient client, ModbusInstrumentInfo info, ModbusChannelTypeVersadac type)
        {
            List<ushort> result = new List<ushort>();

            ushort maxChannels = 0;
            foreach (var group in info.ModbusGroupsInfo)
            {
                ushort checkMaxChannels = (ushort)(group.ModbusChannels.Where(x => x.ChannelType == (int)type).Select(x => x.ChannelNo).DefaultIfEmpty(0).Max());
                if (checkMaxChannels > maxChannels)
                {
                    maxChannels = checkMaxChannels;
                }
            }

            ushort startAddress = 0x0800; //2048
            if (type == ModbusChannelTypeVersadac.PIDChannel)
            {
                startAddress = 0x1800; //6144
            }

            ushort count = 0;
            // Each 112-register block holds 7 channels. Example: maxChannels 10 reads at 0x0800
            // and 0x0870, stopping at count 14 with 224 registers.
            do
            {
                result.AddRange(client.ReadHoldingRegisters((ushort)(startAddress + (count * 16)), 112).ToList());
                count = (ushort)(count + 7);
            } while (count < maxChannels);

            return result;
        }

        /// <summary>
        /// Decodes the channel's float from its two registers with ModbusUtility.GetSingle and
        /// rounds it to the channel's decimal places; channel 75 uses indexes 148 and 149.
        /// </summary>
        private double GetChannelValue(List<ushort> valueRegister, ModbusChannel channel)
        {
            int startIndex = (channel.ChannelNo - 1) * 2;
            var value = ModbusUtility.GetSingle(valueRegister[startIndex], valueRegister[startIndex + 1]);
            return Math.Round(value, channel.DP);
        }

        private int GetChannelStatus(List<ushort> valueRegister, ModbusChannel channel)
        {
            int startIndex = (channel.ChannelNo - 1) * 16;
            return valueRegister[startIndex];
        }

        /// <summary>
        /// alarmNo is 1 or 2 as set during discovery, so it lands right after the channel status
        /// register in the channel's 16-register block.
        /// </summary>
        private int GetAlarmStatus(List<ushort> valueRegister, ModbusChannel channel, int alarmNo)
        {
            int startIndex = (channel.ChannelNo - 1) * 16 + alarmNo;
            return valueRegister[startIndex];
        }

        /// <summary>
        /// Discovers the configuration from scratch and returns it without changing _info. Reads
        /// converted with .Value or a cast throw InvalidOperationException if the client returns
        /// null: the configuration counter, group count, group enable flag, decimal places and
        /// batch mode.
        /// </summary>
        ModbusInstrumentInfo IEvritorInstrumentSeries.GetInstrumentInfo()
        {
            ModbusInstrumentInfo instrumentInfo = new ModbusInstrumentInfo();
            using (ModbusClient client = new ModbusClient(_info.NetAddr, _info.NetPort, _info.ModbusSlaveAddr))
            {
                instrumentInfo.ModbusGroupsInfo = new List<ModbusGroupInfo>();
                instrumentInfo.InstrumentName = client.ReadString(24576, 20, false);
                instrumentInfo.ConfigCounter = client.ReadInt16(3892315140).Value;

                // Refreshes the clock offset through a second connection opened while this one is
                // still held.
                UpdateInstrumentTimestampAdjust();

                int? chReadCount = client.ReadInt16(3892315149);
                int groupCount = (int)(chReadCount);
                uint groupAddress = 3875537411;

                // Group settings are 0x10000 apart in the 32-bit address space; only groups whose
                // enable register reads 1 are kept, numbered i + 1 regardless of gaps before them.
                for (int i = 0; i < groupCount; i++)
                {
                    long checkAddress = groupAddress + (i * 0x10000);
                    int? checkGroup = client.ReadInt16((uint)checkAddress);
                    if (checkGroup.Value == 1)
                    {
                        ModbusGroupInfo group = new ModbusGroupInfo();

                        int groupNameAddress = 0xC100 + (i * 32);
                        group.GroupNo = i + 1;
                        group.GroupName = client.ReadString((ushort)groupNameAddress, 20, false);
                        int startReadRegister = 0x2800 + (i * 256);

                        // Each group has a 240-register channel table read in two 120-register
                        // requests; every non-zero entry assigns one channel to the group, so
                        // table order sets channel order.
                        List<ushort> allChannelData = client.ReadHoldingRegisters((ushort)startReadRegister, 120).ToList();
                        allChannelData.AddRange(client.ReadHoldingRegisters((ushort)(startReadRegister + 120), 120).ToList());

                        for (int ch = 0; ch < 240; ch++)
                        {
                            if (allChannelData[ch] > 0)
                            {
                                // BitConverter follows the host byte order; on little-endian hosts
                                // byte 0 is the register's low byte and byte 1 its high byte.
                                byte[] registerBytes = BitConverter.GetBytes(allChannelData[ch]);

                                ModbusChannel modbusChannel = new ModbusChannel();
                                // An entry whose high byte is 33 becomes a type 1 channel numbered
                                // by its low byte alone.
                                if (registerBytes[1] == 33)
                                {
                                    modbusChannel.ChannelNo = (int)(registerBytes[0]);
                                    modbusChannel.ChannelType = 1;

                                    int nameAddress = 0x9100 + ((modbusChannel.ChannelNo - 1) * 48);
                                    modbusChannel.ChannelName = client.ReadString((ushort)nameAddress, 20, false);

                                    // Decimal places sit at offset 9 in the channel's 16-register
                                    // block, the same layout GetChannelsStatus reads from 0x1800.
                                    int dpRegister = 0x1809 + ((modbusChannel.ChannelNo - 1) * 16);
                                    modbusChannel.DP = (int)client.ReadInt16((ushort)dpRegister);

                                    // Colour and alarm settings live in per-channel pages 0x10000
                                    // apart, indexed by the entry's low byte.
                                    long colorAddress = 0xE6000207 + (registerBytes[0] - 1) * 65536;
                                    modbusChannel.Color = (int)client.ReadHoldingRegisters((uint)(colorAddress), 1)[0];

                                    int unitAddress = 0x9120 + ((modbusChannel.ChannelNo - 1) * 48);
                                    modbusChannel.Unit = client.ReadString((ushort)unitAddress, 5, false);

                                    //alarms
                                    for (var alarm = 0; alarm < 2; alarm++)
                                    {
                                        // Two alarm slots per channel, 256 addresses apart; a slot
                                        // counts as configured when its first register is
                                        // non-zero, and its setpoint is the float in registers 6
                                        // and 7.
                                        long alarmAddress = 0xE6000300 + (registerBytes[0] - 1) * 65536 + (alarm * 256);
                                        ushort[] alarmRegisters = client.ReadHoldingRegisters((uint)alarmAddress, 10);
                                        if (alarmRegisters[0] > 0)
                                        {
                                            ModbusAlarm modbusAlarm = new ModbusAlarm
                                            {
                                                AlarmNo = alarm + 1,
                                                EnableStatus = 1,
                                                AlarmType = alarmRegisters[0],
                                                AlarmSetPoint = ModbusUtility.GetSingle(alarmRegisters[6], alarmRegisters[7])
                                            };
                                            modbusChannel.Alarms.Add(modbusAlarm);
                                        }
                                    }
                                }
                                else
                                {
                                    // Other entries number channels in banks of 16 per high byte:
                                    // high byte 2, low byte 3 gives 3 + 16 = 19.
                                    modbusChannel.ChannelNo = (int)(registerBytes[0] + ((registerBytes[1] - 1) * 16));
                                    modbusChannel.ChannelType = 0;

                                    int nameAddress = 0x6100 + ((modbusChannel.ChannelNo - 1) * 48);
                                    modbusChannel.ChannelName = client.ReadString((ushort)nameAddress, 20, false);

                                    // Offset 9 in the same 16-register block that
                                    // GetChannelsStatus reads from 0x0800.
                                    int dpRegister = 0x0809 + ((modbusChannel.ChannelNo - 1) * 16);
                                    modbusChannel.DP = (int)client.ReadInt16((ushort)dpRegister);

                                    // Pages step 0x10000 per low byte and 0x1000000 per high byte:
                                    // high 2, low 3 gives 0x8E000200 + 0x20000 + 0x1000000 =
                                    // 0x8F020200.
                                    long colorAddress = 0x8E000200 + (((registerBytes[0] - 1) * 65536) + ((registerBytes[1] - 1) * 16777216));
                                    modbusChannel.Color = (int)client.ReadHoldingRegisters((uint)(colorAddress), 1)[0];

                                    // Unit text starts 0x20 registers after the name, inside the
                                    // same 48-register stride per channel.
                                    int unitAddress = 0x6120 + ((modbusChannel.ChannelNo - 1) * 48);
                                    modbusChannel.Unit = client.ReadString((ushort)unitAddress, 5, false);

                                    //alarms
                                    for (var alarm = 0; alarm < 2; alarm++)
                                    {
                                        // Same slot layout as for type 1 channels, starting 0x100
                                        // above this channel's colour address.
                                        long alarmAddress = 0x8E000300 + (((registerBytes[0] - 1) * 65536) + ((registerBytes[1] - 1) * 16777216)) + (alarm * 256);
                                        ushort[] alarmRegisters = client.ReadHoldingRegisters((uint)alarmAddress, 10);
                                        if (alarmRegisters[0] > 0)
                                        {
                                            ModbusAlarm modbusAlarm = new ModbusAlarm
                                            {
                                                AlarmNo = alarm + 1,
                                                EnableStatus = 1,
                                                AlarmType = alarmRegisters[0],
                                                AlarmSetPoint = ModbusUtility.GetSingle(alarmRegisters[6], alarmRegisters[7])
                                            };
                                            modbusChannel.Alarms.Add(modbusAlarm);
                                        }
                                    }
                                }

                                group.ModbusChannels.Add(modbusChannel);
                            }
                        }

                        //get batch information
                        int? batchingMode = client.ReadInt16(3892315152);
                        // Uses the same separation rule as GetInstrumentResponse, so the fields
                        // listed here are the ones it later reads from the 0xE400 slots.
                        if (batchingMode == 1)
                        {
                            int? batchSeperation = client.ReadInt16(3892316928);
                            int groupIndex = 1;
                            if (batchSeperation == 1)
                            {
                                groupIndex = group.GroupNo;
                            }

                            group.BatchMode = (int)client.ReadInt16((uint)(0xf1000005 + ((groupIndex - 1) * 0x10000)));
                            group.BatchField1Type = 0;

                            // A null count makes the loop test false, so no fields are added.
                            // Field descriptions are one address apart: group 2, field 3 reads
                            // 0xF1000008 + 0x10000 + 2 = 0xF101000A.
                            int? batchFieldCount = client.ReadInt16((uint)(0xf1000001 + ((groupIndex - 1) * 0x10000)));
                            for (int x = 0; x < batchFieldCount; x++)
                            {
                                long batchTextAddress = 0xF1000008 + ((groupIndex - 1) * 0x10000) + (ushort)x;
                                group.ModbusBatchFields.Add(new ModbusBatchField
                                {
                                    FieldNo = x + 1,
                                    Description = client.ReadString((uint)batchTextAddress, 20, false)
                                });
                            }
                        }

                        instrumentInfo.ModbusGroupsInfo.Add(group);
                    }

                }
            }

            return instrumentInfo;
        }

        bool IEvritorInstrumentSeries.AckAlarm(ReviewerModbusAlarmResponse alarm)
        {
            return false;
        }

        uint IEvritorInstrumentSeries.StartBatch(int groupNo, string[] texts)
        {
            return 0x80000000;
        }

        uint IEvritorInstrumentSeries.StopBatch(int groupNo, string[] texts)
        {
            return 0x80000000;
        }
    }
}
