/*
 * Wraps one networked recorder behind a single object. The constructor picks a series
 * implementation from the instrument family, probing the device over Modbus when the family is not
 * yet known. Alarm, batch and response calls are then passed straight to that series object.
 * GetUpdateInstrumentInfo re-reads identity registers into the shared info record. For matching
 * devices it also pulls a full description from the series object and merges it in, so stored
 * database Ids survive. The info record is the state the members share: it is changed in place or
 * swapped for the merged copy, and Dispose releases the series object and drops the record.
 */
using Evritor.Reviewer;
using ReviewerServices.Client.ModbusMaster.Evritor6000_Series;
using ReviewerServices.Client.ModbusMaster.Nanodac;
using ReviewerServices.Client.ModbusMaster.Versadac;
using ReviewerServices.Data.Models;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ReviewerServices.Client.ModbusMaster
{
    public class ModbusInstrumentAdapter : IDisposable
    {
        /// <summary>
        /// Set once in the constructor and never replaced; the constructor throws rather than leave
        /// it null, so the passing-through methods call it without a check.
        /// </summary>
        private readonly IEvritorInstrumentSeries _instrument;

        private static readonly int[] InstrumentType5000 = { 32, 33 };
        private static readonly int[] InstrumentType6000 = { 34, 35, 36, 37, 38, 39, 40 };
        private static readonly int[] InstrumentTypeNanodac = { 60 };

        /// <summary>
        /// Shared record of address, identity and group layout. The constructor and
        /// GetUpdateInstrumentInfo write identity fields into the caller's own object, and
        /// UpdateModbusInstrumentInfo may replace it with a merged copy.
        /// </summary>
        private ModbusInstrumentInfo _info;

        public ModbusInstrumentAdapter(ModbusInstrumentInfo info)
        {
            _info = info;
            switch (_info.InstrumentFamily)
            {
                case InstrumentFamily.EvritorSeries:
                    _instrument = new Evritor6000Series(_info);
                    break;
                case InstrumentFamily.Nanodac:
                    _instrument = new EvritorNanodacSeries(_info);
                    break;
                case InstrumentFamily.Versadac:
                    _instrument = new EvritorVersadacSeries(_info);
                    break;
                // When the family is not known up front, a short-lived client is opened with the
                // stored address, port and slave address to read the vendor register; no vendor
                // value means the device is rejected.
                default:
                    using (var client = new ModbusClient(_info.NetAddr, _info.NetPort, _info.ModbusSlaveAddr))
                    {
                        var vendorId = client.ReadVendorRegister();
                        if (vendorId.HasValue)
                        {
                            _info.CompanyId = (int)vendorId;
                            // Register 122 gives the product id, and a failed read stores 0. The
                            // family is then checked again on the updated record, and only the
                            // Evritor branch also reads register 1 into ProductType.
                            _info.ProductId = client.ReadInt16(122) ?? 0;
                            switch (_info.InstrumentFamily)
                            {
                                case InstrumentFamily.EvritorSeries:
                                    _info.ProductType = client.ReadInt16(1) ?? 0;
                                    _instrument = new Evritor6000Series(_info);
                                    break;
                                case InstrumentFamily.Nanodac:
                                    _instrument = new EvritorNanodacSeries(_info);
                                    break;
                                case InstrumentFamily.Versadac:
                                    _instrument = new EvritorVersadacSeries(_info);
                                    break;
                                default:
                                    throw new Exception("Unknown instrument");
                            }
                        }
                        else
                            throw new Exception("Unknown instrument");
                    }
                    break;
            }
            // Final guard so that no path leaves the adapter without a series object.
            if (_instrument == null)
            {
                throw new Exception("Unknown instrument");
            }
        }

        /// <summary>
        /// Opens its own client on each call, so it can run at any time after construction; if the
        /// vendor register cannot be read, the record is returned unchanged.
        /// </summary>
        public ModbusInstrumentInfo GetUpdateInstrumentInfo()
        {
            using (var client = new ModbusClient(_info.NetAddr, _info.NetPort, _info.ModbusSlaveAddr))
            {
                var vendorId = client.ReadVendorRegister();
                if (vendorId.HasValue)
                {
                    _info.CompanyId = (int)vendorId;
                    _info.ProductId = client.ReadInt16((ushort)122) ?? 0;
                    var productType = client.ReadInt16((ushort)1);
                    // A product type of 32768 triggers two extra probes. If both registers read 1,
                    // the second assignment wins and ProductType ends as 9990; if the read of
                    // register 1 itself failed, ProductType becomes 0 below.
                    if (productType == 32768)
                    {
                        if (client.ReadInt16((ushort)0x10A2) == 1)
                        {
                            productType = 60;
                        }
                        if (client.ReadInt16(0xE8000407) == 1)
                        {
                            productType = 9990;
                        }
                    }

                    _info.ProductType = productType ?? 0;
                    // Only these two company ids, with IsEvritor true, lead to the full
                    // description fetch; for any other device only CompanyId, ProductId and
                    // ProductType are refreshed.
                    if (_info.CompanyId == 500 || _info.CompanyId == 1280)
                    {
                        if (_info.IsEvritor)
                        {
                            var info_new = _instrument.GetInstrumentInfo();
                            UpdateModbusInstrumentInfo(info_new);
                        }
                    }
                }
            }
            return _info;
        }

        /// <summary>
        /// Any exception from the series object is swallowed and reported as null, so callers must
        /// treat null as no reading. AckAlarm and the batch calls let exceptions through instead.
        /// </summary>
        public ReviewerModbusInstrumentResponse GetInstrumentResponse()
        {
            try
            {
                return _instrument.GetInstrumentResponse();
            }
            catch { return null; }
        }

        public bool AckAlarm(ReviewerModbusAlarmResponse alarm)
        {
            return _instrument.AckAlarm(alarm);
        }
        public uint StartBatch(int groupNo, string[] texts)
        {
            return _instrument.StartBatch(groupNo, texts);
        }

        public uint StopBatch(int groupNo, string[] texts)
        {
            return _instrument.StopBatch(groupNo, texts);
        }

        /// <summary>
        /// Keeps the configuration and identity fields of the current record while adopting the
        /// device's freshly read group, channel and alarm structure.
        /// </summary>
        private void UpdateModbusInstrumentInfo(ModbusInstrumentInfo update)
        {
            update.CompanyId = _info.CompanyId;
            update.FtpServerId = _info.FtpServerId;
            update.Enable = _info.Enable;
            update.Id = _info.Id;
            update.IsOnline = _info.IsOnline;
            update.ModbusSlaveAddr = _info.ModbusSlaveAddr;
            update.NetAddr = _info.NetAddr;
            update.NetPort = _info.NetPort;
            update.OffsetCount = _info.OffsetCount;
            update.ProductId = _info.ProductId;
            update.ProductType = _info.ProductType;
            update.RecordingTimespan = _info.RecordingTimespan;
            update.SampleRate = _info.SampleRate;
            update.ServiceId = _info.ServiceId;
            // With no stored groups there are no Ids to carry over, so the fresh record is taken
            // as it is, without the stored data source values either.
            if (_info.ModbusGroupsInfo == null ||
                !_info.ModbusGroupsInfo.Any())
            {
                _info = update;
                return;
            }
            // Data source values are copied into a new list owned by the fresh record.
            if (_info.DataSourceValues != null)
            {
                update.DataSourceValues = new();
                foreach (var dsv in _info.DataSourceValues)
                {
                    update.DataSourceValues.Add(dsv);
                }
            }

            // Ids are matched level by level: group by GroupNo, then channel by ChannelNo inside
            // that group, then alarm by AlarmNo inside that channel. For example, if stored group
            // 2 has Id 15 and its channel 3 has Id 40, the fresh group 2 and its channel 3 take
            // those Ids. A fresh group 5 with no stored match keeps whatever Id it came with, and
            // so do its channels.
            foreach (var group in update.ModbusGroupsInfo)
            {
                var g = _info.ModbusGroupsInfo.FirstOrDefault(x => x.GroupNo == group.GroupNo);
                if (g != null)
                {
                    group.Id = g.Id;
                    foreach (var channel in group.ModbusChannels)
                    {
                        var c = g.ModbusChannels.FirstOrDefault(x => x.ChannelNo == channel.ChannelNo);
                        if (c != null)
                        {
                            channel.Id = c.Id;
                            foreach (var alarm in channel.Alarms)
                            {
                                var a = c.Alarms.FirstOrDefault(x => x.AlarmNo == alarm.AlarmNo);
                                if (a != null)
                                {
                                    alarm.Id = a.Id;
                                }
                            }
                        }
                    }
                }
            }
            _info = update;
        }

        /// <summary>
        /// Afterwards the record is null and the series object is released, and the other members
        /// depend on both.
        /// </summary>
        public void Dispose()
        {
            _instrument.Dispose();
            _info = null;
        }
    }
}
