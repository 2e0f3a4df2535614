/*
 * Reads live channel values, alarm states and batch fields from an instrument over Modbus, reads
 * its channel, alarm and batch configuration into a single-group ModbusInstrumentInfo, and writes
 * alarm acknowledgements and batch start and stop commands. The constructor stores the connection
 * settings and measures the offset between the instrument clock and server UTC;
 * GetInstrumentResponse later applies that offset to the reading timestamps. Each public method
 * opens its own ModbusClient from _info's address, port and slave address and disposes it before
 * returning. GetInstrumentInfo builds and returns a new info object rather than changing _info.
 * The batch methods accept a group number only if it appears in _info.ModbusGroupsInfo.
 */
using Evritor.Data;
using Evritor.Reviewer;
using Evritor.Reviewer.Common;
using NModbus.Utility;
using ReviewerServices.Data.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ReviewerServices.Client.ModbusMaster.Nanodac
{
    /// <summary>
    /// Instrument series that reaches the instrument over Modbus TCP using the address, port, slave
    /// address and group layout in _info.
    /// </summary>
    public class EvritorNanodacSeries : EvritorInstrumentSeriesBase, IEvritorInstrumentSeries, IDisposable
    {
        /// <summary>
        /// _info must be assigned before the offset update, because GetInstrumentDateTime connects
        /// using _info. Creating an instance therefore already talks to the instrument.
        /// </summary>
        public EvritorNanodacSeries(ModbusInstrumentInfo info)
        {
            this._info = info;
            UpdateInstrumentTimestampAdjust();
        }


        /// <summary>
        /// Stores instrument time minus server UTC in ticks; for example, an instrument two seconds
        /// ahead gives +20,000,000. If GetInstrumentDateTime falls back to DateTime.UtcNow, the
        /// offset is close to zero.
        /// </summary>
        public void UpdateInstrumentTimestampAdjust()
        {
            _instrumentTimestampAdjust = (GetInstrumentDateTime() - DateTime.UtcNow).Ticks;
        }

        public ReviewerModbusInstrumentResponse GetInstrumentResponse()
        {
            return GetInstrumentResponse(_info);
        }

        /// <summary>
        /// For each configured group, reads the packed channel block, builds one channel response
        /// per configured channel (with alarm states where alarms are set up) and reads the batch
        /// state and field values, all over a single connection.
        /// </summary>
        private ReviewerModbusInstrumentResponse GetInstrumentResponse(ModbusInstrumentInfo modbusInfo)
        {
            var iResponse = new ReviewerModbusInstrumentResponse();
            // Taken before any register is read, so it marks the start of the whole request.
            iResponse.StartServerDateTime = DateTime.UtcNow;

            iResponse.Id = modbusInfo.Id;

            var register = (ushort)33280;

            using (var modbusClient = new ModbusClient(modbusInfo.NetAddr, modbusInfo.NetPort, modbusInfo.ModbusSlaveAddr))
            {
                foreach (var group in modbusInfo.ModbusGroupsInfo)
                {
                    var groupResponse = new ReviewerModbusGroupResponse()
                    {
                        GroupNo = group.GroupNo,
                        GroupName = group.GroupName,
                        Channels = new ReviewerModbusChannelResponseCollection(),
                        BatchFields = new ReviewerModbusBatchFieldResponseCollection(),
                    };

                    // Max throws on a group with no channels, and the result decides whether the
                    // second register block is needed.
                    var maxChannel = group.ModbusChannels.Max(x => x.ChannelNo);

                    var timer = new System.Diagnostics.Stopwatch();
                    timer.Start();

                    // A second block of 121 registers is appended for channels above 7, so indexes
                    // up to 241 are valid in readVals.
                    var readVals = modbusClient.ReadHoldingRegisters(register, 121).ToList();
                    if (maxChannel > 7)
                        readVals.AddRange(modbusClient.ReadHoldingRegisters((ushort)(register + 121), 121).ToList());

                    timer.Stop();
                    // Subtracts half the elapsed read time from the offset-adjusted clock, so the
                    // timestamp falls at the midpoint of the register reads.
                    iResponse.TimeStamp = DateTime.UtcNow.AddTicks(_instrumentTimestampAdjust - timer.Elapsed.Ticks / 2);

                    // TimeStamp and EndServerDateTime are overwritten for every group, and each
                    // group's channels copy the values set at this point.
                    iResponse.EndServerDateTime = DateTime.UtcNow;

                    foreach (var channel in group.ModbusChannels)
                    {
                        // Channels 1 to 4 start at 0, 8, 16 and 24, and channel 5 onward restart
                        // at 64 with the same 8-register stride. For example, channel 3 gives 16
                        // and channel 6 gives 72. Each channel uses three registers: two for the
                        // float value and one for the status.
                        var i = channel.ChannelNo < 5 ?
                            ((channel.ChannelNo - 1) * 8) :
                            (64 + (channel.ChannelNo - 5) * 8);

                        // ReviewerChannelNo maps channels 5 and up back to 1 and up (channel 6
                        // gives 2). ReviewerChannelType removes the +10 that GetInstrumentInfo
                        // adds for those channels, so type 12 gives 2 and types up to 10 give 0. A
                        // status with no StatusType member prints as its number.
                        var channelResponse = new ReviewerModbusChannelResponse()
                        {
                            ChannelNo = channel.ChannelNo,
                            PVData = Math.Round(ModbusUtility.GetSingle(readVals[i], readVals[i + 1]), channel.DP),
                            Status = readVals[i + 2],
                            StatusText = ((StatusType)readVals[i + 2]).ToString(),
                            TimeStamp = iResponse.TimeStamp,
                            StartServerDateTime = iResponse.StartServerDateTime,
                            EndServerDateTime = iResponse.EndServerDateTime,
                            ChannelName = channel.ChannelName,
                            ChannelUnit = channel.Unit,
                            ChannelType = channel.ChannelType,
                            RgbColor = channel.RgbColor,
                            ReviewerChannelNo = channel.ChannelNo < 5 ? channel.ChannelNo : channel.ChannelNo - 4,
                            ReviewerChannelType = channel.ChannelType < 11 ? 0 : channel.ChannelType - 10,
                        };

                        channelResponse.Alarms = new ReviewerModbusAlarmResponseCollection();

                        // When every configured alarm has type 0, no alarm registers are read and
                        // Alarms stays empty.
                        if (channel.Alarms.Any(x => x.AlarmType != 0))
                        {
                            if (channel.ChannelNo < 5)
                            {
                                // Channel 1 reads from 6219 and channel 2 from 6347, using the
                                // 128-register stride of the channel blocks at 6144 that
                                // GetInstrumentInfo reads.
                                var alarmNo = 6219 + (channel.ChannelNo - 1) * 128;
                                var alarmResponse = modbusClient.ReadHoldingRegisters((ushort)alarmNo, 37);

                                // The two alarms are 32 registers apart, so alarm 2 uses offsets
                                // 32, 35 and 36, which is why 37 registers are read.
                                for (var index = 0; index < 2; index++)
                                {
                                    var alarmResp = new ReviewerModbusAlarmResponse()
                                    {
                                        ChannelNo = channel.ChannelNo,
                                        ChannelType = channel.ChannelType,
                                        AlarmNo = index + 1,
                                        Active = alarmResponse[index * 32 + 0] == 1,
                                        Inactive = alarmResponse[index * 32 + 3] == 1,
                                        Unacknoledged = alarmResponse[index * 32 + 4] == 1
                                    };

                                    channelResponse.Alarms.Add(alarmResp);
                                }

                            }

                            // Channels 5 and above use the second alarm range.
                            if (channel.ChannelNo > 4 && channel.ChannelNo < 16)
                            {
                                // Channel 5 reads from 7243 and channel 6 from 7371. Channels 16
                                // and above get no alarm entries even when alarms are configured.
                                var alarmNo = 7243 + (channel.ChannelNo - 5) * 128;
                                var alarmResponse = modbusClient.ReadHoldingRegisters((ushort)alarmNo, 37);

                                for (var index = 0; index< 2; index++)
                                {
                                    var alarmResp = new ReviewerModbusAlarmResponse()
                                    {
                                        ChannelNo = channel.ChannelNo,
                                        ChannelType = channel.ChannelType,
                                        AlarmNo = index + 1,
                                        Active = alarmResponse[index * 32 + 0] == 1,
                                        Inactive = alarmResponse[index * 32 + 3] == 1,
                                        Unacknoledged = alarmResponse[index * 32 + 4] == 1
                                    };

                                    channelResponse.Alarms.Add(alarmResp);
                                }

                            }
                        }

                        groupResponse.Channels.Add(channelResponse);
                    }

                    // A failed read gives null, which is not equal to 1, so the batch is then
                    // reported as not running.
                    groupResponse.BatchRunning = modbusClient.ReadInt16(12368) == 1;

                    // Field 1 reads from 30727 and field 2 from 30728, whereas GetInstrumentInfo
                    // reads the field descriptions from 30721 onward.
                    var batchReg = 30727;

                    foreach (var field in group.ModbusBatchFields)
                    {
                        groupResponse.BatchFields.Add(new ReviewerModbusBatchFieldResponse()
                        {
                            FieldNo = field.FieldNo,
                            Description = field.Description,
                            Value = modbusClient.ReadString((ushort)(batchReg + field.FieldNo - 1), 20, false),
                        });
                    }

                    iResponse.Groups.Add(groupResponse);
                }
            }

            return iResponse;
        }

        /// <summary>
        /// Reads the instrument name and configuration counter, refreshes the clock offset, and
        /// then builds group 1 from the channel numbers listed in six slot registers, together with
        /// each channel's name, unit, type, colour and alarm settings and the batch form fields.
        /// </summary>
        public ModbusInstrumentInfo GetInstrumentInfo()
        {
            var modbusInstrumentInfo = new ModbusInstrumentInfo();

            using (var modbusClient = new ModbusClient(_info.NetAddr, _info.NetPort, _info.ModbusSlaveAddr))
            {
                modbusInstrumentInfo.InstrumentName = modbusClient.ReadString(17503, 20, false);
                // .Value throws when the counter read returns no value, and so does each later
                // .Value read.
                modbusInstrumentInfo.ConfigCounter = modbusClient.ReadInt32(41280).Value;
                // GetInstrumentDateTime opens its own connection while this one is still open.
                UpdateInstrumentTimestampAdjust();

                var defaultGroup = new ModbusGroupInfo()
                {
                    GroupNo = 1,
                    GroupName = modbusClient.ReadString(23296, 20, false),
                    ModbusChannels = new List<ModbusChannel>()
                };

                // Registers 4102 to 4107 each hold a channel number. A failed read is skipped here
                // and a zero is skipped below.
                for (ushort i = 4102; i < 4108; i++)
                {
                    var no = modbusClient.ReadInt16(i);

                    if (!no.HasValue)
                        continue;

                    // Text blocks use a 27-register stride and settings blocks a 128-register
                    // stride: channel 1 gives 18688 and 6144, channel 2 gives 18715 and 6272, and
                    // channel 5 restarts at 19200 and 7168.
                    var reg = no <= 4 ? 
                        (18688 + ((no.Value - 1) * 27)) : 
                        (19200 + ((no.Value - 5) * 27));

                    var channelreg = no <= 4 ? 
                        (6144 + ((no.Value - 1) * 128)) : 
                        (7168 + ((no.Value - 5) * 128));

                    if (no != 0)
                    {
                        // The name comes from the first 20 text registers and the unit from
                        // registers 21 to 25. Channels above 4 get 10 added to their type, which
                        // GetInstrumentResponse subtracts again.
                        var intResponse = modbusClient.ReadHoldingRegisters((ushort)channelreg, 125);
                        var strResponse = modbusClient.ReadHoldingRegisters((ushort)reg, 27);

                        var channel = new ModbusChannel()
                        {
                            ChannelNo = no.Value,
                            ChannelName = modbusClient.UshortsToString(strResponse.SubArray(0, 20), false),
                            ChannelType = no <= 4 ? intResponse[0] : (intResponse[0] + 10),
                            DP = intResponse[0] + 1,
                            Unit = modbusClient.UshortsToString(strResponse.SubArray(21, 5), false),
                            Color = intResponse[32],
                        };
                        channel.Alarms = new List<ModbusAlarm>();

                        if (no <= 20)
                        {
                            for (var alarmNo = 0; alarmNo < 2; alarmNo++)
                            {
                                // Alarm settings sit 64 registers into the channel block, 32
                                // apart: channel 1 gives 6208 for alarm 1 and 6240 for alarm 2.
                                // Type and enable status are the first two registers.
                                var alReg = channelreg + 64 + alarmNo * 32;

                                var intAlarmResponse = modbusClient.ReadHoldingRegisters((ushort)alReg, 17);

                                var alarm = new ModbusAlarm()
                                {
                                    AlarmNo = alarmNo + 1,
                                    AlarmType = intAlarmResponse[0],
                                    EnableStatus = intAlarmResponse[1],
                                };

                                // For alReg 6208 the setpoint address is (6211 × 2) + 32768 =
                                // 45190. A missing value makes .Value throw.
                                var setPoint = modbusClient.ReadFloat32((ushort)((alReg + 3) * 2 + 32768), 2);

                                alarm.AlarmSetPoint = (float)setPoint.Value;

                                channel.Alarms.Add(alarm);
                            }
                        }

                        defaultGroup.ModbusChannels.Add(channel);
                    }
                }

                defaultGroup.BatchActive = true;
                defaultGroup.BatchMode = modbusClient.ReadInt16(12369).Value;
                defaultGroup.BatchField1Type = modbusClient.ReadInt16(12370).Value;
                // When the count cannot be read it is treated as zero, so no fields are added and
                // BatchActive ends up false whatever it was set to above.
                var numFormFields = modbusClient.ReadInt16(12378) ?? 0;
                defaultGroup.BatchActive = (numFormFields > 0);

                defaultGroup.ModbusBatchFields = new List<ModbusBatchField>();

                // Field numbers are 1-based, and field n's description is read from 30720 + n.
                for (var field = 0; field < numFormFields; field++)
                {
                    defaultGroup.ModbusBatchFields.Add(new ModbusBatchField()
                    {
                        FieldNo = field + 1,
                        Description = modbusClient.ReadString((ushort)(30721 + field), 20, false),
                    });
                }

                modbusInstrumentInfo.ModbusGroupsInfo = new List<ModbusGroupInfo>
                {
                    defaultGroup
                };
            }

            return modbusInstrumentInfo;
        }

        /// <summary>
        /// Register 4273 chooses the date order: 0, 1 or 2 select a format, and any other value or
        /// a failed read keeps ddMMyy. Slashes are removed so that an eight-character date becomes
        /// six digits for ParseExact. The time register is taken as milliseconds since midnight, so
        /// 3,600,000 adds one hour. The parsed date has an unspecified kind, which ToUniversalTime
        /// treats as server local time. A parse or read exception, or a missing time, falls through
        /// to the current UTC time.
        /// </summary>
        public DateTime GetInstrumentDateTime()
        {
            using (var modbusClient = new ModbusClient(_info.NetAddr, _info.NetPort, _info.ModbusSlaveAddr))
            {
                var dateCulture = modbusClient.ReadInt16(4273);

                var format = "ddMMyy";

                switch (dateCulture)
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

                try
                {
                    var date = DateTime.ParseExact(modbusClient.ReadString(17408, 8, false).Replace("/", string.Empty), format, CultureInfo.InvariantCulture);

                    var time = modbusClient.ReadInt32(41218);

                    if (time != null)
                    {
                        var t = new TimeSpan(0, 0, 0, 0, (int)time);

                        var fdate = date.Add(t);

                        return fdate.ToUniversalTime();
                    }
                }
                catch { }
            }

            return DateTime.UtcNow;
        }

        /// <summary>
        /// Channel numbers 20 and above throw NotSupportedException. Otherwise it writes 1 to
        /// register 432 + ChannelNo − 1, so channel 3 gives 434 and channel 6 gives 437, and
        /// returns whether the write succeeded. The alarm number does not affect the register.
        /// </summary>
        public bool AckAlarm(ReviewerModbusAlarmResponse alarm)
        {
            if (alarm.ChannelNo >= 20)
            {
                throw new NotSupportedException();
            }
            else
            {
                var ackReg = 432 + (alarm.ChannelNo - 1);

                if (alarm.ChannelNo > 4)
                    ackReg = 432 + (alarm.ChannelNo - 1);

                using (var modbusClient = new ModbusClient(_info.NetAddr, _info.NetPort, _info.ModbusSlaveAddr))
                {
                    return modbusClient.WriteSingleRegister((ushort)ackReg, 1);
                }
            }
        }

        /// <summary>
        /// Returns 0 on success, 2155151360 for an unknown group, 2155216896 when any text is null
        /// or empty and 2147483648 when a write fails. Register 12380 is written before the texts
        /// are checked, so an empty text returns after that first write. Register 12376 is written
        /// only after every text has been written.
        /// </summary>
        public uint StartBatch(int groupNo, string[] texts)
        {
            using (var modbusClient = new ModbusClient(_info.NetAddr, _info.NetPort, _info.ModbusSlaveAddr))
            {
                if (_info.ModbusGroupsInfo.FirstOrDefault(x => x.GroupNo == groupNo) != null)
                {
                    if (!modbusClient.WriteSingleRegister((ushort)12380, 1))
                    {
                        return 2147483648u;
                    }

                    if (texts.Any(x => string.IsNullOrEmpty(x)))
                    {
                        return 2155216896u;
                    }

                    var batchReg = 30727;

                    for (var index = 0; index < texts.Length; index++)
                    {
                        // Each text is written at one register per index from 30727, the same base
                        // GetInstrumentResponse reads field values from. A failed text write
                        // returns without starting the batch.
                        if (!modbusClient.WriteString((ushort)(batchReg + index), texts[index], System.Text.Encoding.BigEndianUnicode, 30))
                        {
                            return 2147483648u;
                        }
                    }

                    if (!modbusClient.WriteSingleRegister((ushort)12376, 1))
                    {
                        return 2147483648u;
                    }

                    return 0u;
                }
            }

            return 2155151360u;
        }

        /// <summary>
        /// Writes 1 to register 12377 for a known group, returning 0 on success, 2147483648 on a
        /// failed write and 2155151360 for an unknown group.
        /// </summary>
        public uint StopBatch(int groupNo, string[] texts)
        {
            using (var modbusClient = new ModbusClient(_info.NetAddr, _info.NetPort, _info.ModbusSlaveAddr))
            {
                if (_info.ModbusGroupsInfo.FirstOrDefault(x => x.GroupNo == groupNo) != null)
                {
                    // texts is not used.
                    if (!modbusClient.WriteSingleRegister((ushort)12377, 1))
                    {
                        return 2147483648u;
                    }

                    return 0u;
                }
            }

            return 2155151360u;
        }
    }
}
