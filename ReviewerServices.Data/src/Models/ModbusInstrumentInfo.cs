/*
 * Holds a Modbus instrument entity: connection and identity fields, groups of channels with
 * alarms, and data source values. UpdateInstrumentInfo merges a model instance into an existing
 * one in place, copying scalars, then reconciling each child list by key: matched items are
 * updated, unmatched stored items removed, and model items not yet present added. InstrumentFamily
 * is derived from ProductId through fixed lookup tables and decides whether the instrument counts
 * as compatible. Properties marked NotMapped carry per-request test data and are not part of the
 * stored shape.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Drawing;
using Evritor.Reviewer.Data;
using ReviewerServices.Data.Models;

namespace ReviewerServices.Data.Models
{
    public class ModbusInstrumentInfo : GenericInstrument
    {
        /// <summary>
        /// These defaults only affect fresh instances; UpdateInstrumentInfo overwrites both with
        /// the model's values.
        /// </summary>
        public ModbusInstrumentInfo()
        {
            ModbusGroupsInfo = new List<ModbusGroupInfo>();
            DataSourceValues = new List<ModbusDataSourceValue>();
            SampleRate = 2000;
            RecordingTimespan = 60;
        }

        /// <summary>
        /// Keys used for matching: data source values by Id, groups by GroupNo, batch fields by
        /// FieldNo, channels by ChannelNo together with ChannelType, alarms by AlarmNo. Stored
        /// objects are edited rather than replaced, so their identity survives the merge.
        /// </summary>
        public static void UpdateInstrumentInfo(ModbusInstrumentInfo modbusInstrumentInfo,
            ModbusInstrumentInfo model)
        {
            // Id, Message and the NotMapped test properties are not copied and keep the target's
            // values.
            modbusInstrumentInfo.CompanyId = model.CompanyId;
            modbusInstrumentInfo.ConfigCounter = model.ConfigCounter;
            modbusInstrumentInfo.Enable = model.Enable;
            modbusInstrumentInfo.FtpServerId = model.FtpServerId;
            modbusInstrumentInfo.InstrumentName = model.InstrumentName;
            modbusInstrumentInfo.IsOnline = model.IsOnline;
            modbusInstrumentInfo.ModbusSlaveAddr = model.ModbusSlaveAddr;
            modbusInstrumentInfo.NetAddr = model.NetAddr;
            modbusInstrumentInfo.NetPort = model.NetPort;
            modbusInstrumentInfo.MacAddr = model.MacAddr;
            modbusInstrumentInfo.OffsetCount = model.OffsetCount;
            modbusInstrumentInfo.ProductId = model.ProductId;
            modbusInstrumentInfo.ProductType = model.ProductType;
            modbusInstrumentInfo.RecordingTimespan = model.RecordingTimespan;
            modbusInstrumentInfo.SampleRate = model.SampleRate;
            modbusInstrumentInfo.ServiceId = model.ServiceId;
            // Keys are gathered first and removed after the loop, because removing from a List
            // while enumerating it throws InvalidOperationException; the same pattern repeats for
            // groups, batch fields, channels and alarms.
            var datasourcesToRemove = new List<int>();
            foreach (var dataSource in modbusInstrumentInfo.DataSourceValues)
            {
                // Example: stored Ids {1,2}, model Ids {2,0}: 1 is removed, 2 updated in place,
                // and 0 is added by the loop below.
                var existingSource = model.DataSourceValues.FirstOrDefault(x => x.Id == dataSource.Id);
                if (existingSource != null)
                {
                    // Only addressing, type, precision, length, name, namespace, node id and
                    // history flag are copied; the remaining fields keep their stored values.
                    dataSource.Address = existingSource.Address;
                    dataSource.DataSourceValueType = existingSource.DataSourceValueType;
                    dataSource.DigitalPrecision = existingSource.DigitalPrecision;
                    dataSource.Length = existingSource.Length;
                    dataSource.Name = existingSource.Name;
                    dataSource.Namespace = existingSource.Namespace;
                    dataSource.NodeId = existingSource.NodeId;
                    dataSource.WithHistory = existingSource.WithHistory;
                }
                else
                {
                    datasourcesToRemove.Add(dataSource.Id);
                }

            }

            modbusInstrumentInfo.DataSourceValues.RemoveAll(x => datasourcesToRemove.Contains(x.Id));

            // Runs after removals, so the Id check sees only surviving values. The new entity gets
            // the model's data fields but no Id or foreign keys.
            foreach (var newDS in model.DataSourceValues.Where(x => !modbusInstrumentInfo.DataSourceValues.Select(y => y.Id).Contains(x.Id)))
            {
                modbusInstrumentInfo.DataSourceValues.Add(new ModbusDataSourceValue()
                {
                    Address = newDS.Address,
                    DataSourceValueType = newDS.DataSourceValueType,
                    DigitalPrecision = newDS.DigitalPrecision,
                    Length = newDS.Length,
                    Name = newDS.Name,
                    Namespace = newDS.Namespace,
                    NodeId = newDS.NodeId,
                    WithHistory = newDS.WithHistory,
                });
            }

            // Groups are matched by GroupNo alone, so renumbering a group in the model removes the
            // old one and adds a new one.
            var groupNoToRemove = new List<int>();
            foreach (var group in modbusInstrumentInfo.ModbusGroupsInfo)
            {
                var existingGroup = model.ModbusGroupsInfo.FirstOrDefault(x => x.GroupNo == group.GroupNo);
                if (existingGroup != null)
                {
                    group.GroupName = existingGroup.GroupName;
                    group.GroupNo = existingGroup.GroupNo;
                    group.BatchActive = existingGroup.BatchActive;
                    group.BatchField1Type = existingGroup.BatchField1Type;
                    group.BatchMode = existingGroup.BatchMode;
                    // A group's batch field list can be null; it is created here so the RemoveAll
                    // and Add calls below can run.
                    if (group.ModbusBatchFields == null)
                    {
                        group.ModbusBatchFields = new List<ModbusBatchField>();
                    }
                    var batchFieldsToRemove = new List<int>();
                    foreach (var batchField in group.ModbusBatchFields)
                    {
                        // With a null model list, `?.` gives no match, so every stored batch field
                        // is marked for removal.
                        var existingBatchField = existingGroup.ModbusBatchFields?.FirstOrDefault(x => x.FieldNo == batchField.FieldNo);
                        if (existingBatchField != null)
                        {
                            batchField.Description = existingBatchField.Description;
                        }
                        else
                        {
                            batchFieldsToRemove.Add(batchField.FieldNo);
                        }
                    }

                    group.ModbusBatchFields.RemoveAll(x => batchFieldsToRemove.Contains(x.FieldNo));

                    // A null model list is treated as empty, so nothing is added.
                    foreach (var newBatchField in (existingGroup.ModbusBatchFields ?? new List<ModbusBatchField>()).Where(x => !group.ModbusBatchFields.Select(y => y.FieldNo).Contains(x.FieldNo)))
                    {
                        group.ModbusBatchFields.Add(new ModbusBatchField()
                        {
                            FieldNo = newBatchField.FieldNo,
                            Description = newBatchField.Description,
                        });
                    }

                    var channelsToRemove = new List<ModbusChannel>();
                    // Channels of the same number but different type are separate entries: channel
                    // 3 of type 1 and channel 3 of type 2 each need their own match.
                    foreach (var channel in group.ModbusChannels)
                    {
                        var existingChannel = existingGroup.ModbusChannels.FirstOrDefault(x => x.ChannelNo == channel.ChannelNo && x.ChannelType == channel.ChannelType);
                        if (existingChannel != null)
                        {
                            channel.ChannelName = existingChannel.ChannelName;
                            channel.ChannelType = existingChannel.ChannelType;
                            channel.Color = existingChannel.Color;
                            channel.DP = existingChannel.DP;
                            channel.Unit = existingChannel.Unit;
                            var alarmsToRemove = new List<int>();
                            // Alarms are matched within the channel by AlarmNo; set point, type
                            // and enable status are copied onto the stored alarm.
                            foreach (var alarm in channel.Alarms)
                            {
                                var existingAlarm =
                                    existingChannel.Alarms.FirstOrDefault(x => x.AlarmNo == alarm.AlarmNo);
                                if (existingAlarm != null)
                                {
                                    alarm.AlarmSetPoint = existingAlarm.AlarmSetPoint;
                                    alarm.AlarmType = existingAlarm.AlarmType;
                                    alarm.EnableStatus = existingAlarm.EnableStatus;
                                }
                                else
                                {
                                    alarmsToRemove.Add(alarm.AlarmNo);
                                }
                            }
                            channel.Alarms.RemoveAll(x => alarmsToRemove.Contains(x.AlarmNo));

                            // Missing model alarms are added as new ModbusAlarm objects holding
                            // copied values.
                            foreach (var newAlarm in existingChannel.Alarms.Where(x => !channel.Alarms.Select(y => y.AlarmNo).Contains(x.AlarmNo)))
                            {
                                channel.Alarms.Add(new ModbusAlarm()
                                {
                                    AlarmNo = newAlarm.AlarmNo,
                                    AlarmSetPoint = newAlarm.AlarmSetPoint,
                                    AlarmType = newAlarm.AlarmType,
                                    EnableStatus = newAlarm.EnableStatus,
                                });
                            }
                        }
                        else
                        {
                            // Removal is by the channel object itself, so a matched channel of
                            // another type that shares the number stays.
                            channelsToRemove.Add(channel);
                        }
                    }

                    group.ModbusChannels.RemoveAll(x => channelsToRemove.Any(c => ReferenceEquals(c, x)));
                    //add new channels to group
                    List<ModbusChannel> newChannelsToAdd = new List<ModbusChannel>();
                    // Candidates are collected before adding, so each check runs against the
                    // group's channels as they stand after removals.
                    foreach (var channel in existingGroup.ModbusChannels)
                    {
                        if (!group.ModbusChannels.Any(x => x.ChannelNo == channel.ChannelNo && x.ChannelType == channel.ChannelType))
                        {
                            newChannelsToAdd.Add(channel);
                        }
                    }
                    foreach (var channel in newChannelsToAdd)
                    {
                        // The new channel takes the model channel's Alarms list object itself
                        // rather than copies of its alarms.
                        group.ModbusChannels.Add(new ModbusChannel()
                        {
                            Alarms = channel.Alarms,
                            ChannelName = channel.ChannelName,
                            ChannelNo = channel.ChannelNo,
                            ChannelType = channel.ChannelType,
                            Color = channel.Color,
                            DP = channel.DP,
                            Unit = channel.Unit,
                        });
                    }
                }
                else
                {
                    // Collected by number and removed after the loop; every stored group with that
                    // GroupNo goes.
                    groupNoToRemove.Add(group.GroupNo);
                }
            }

            modbusInstrumentInfo.ModbusGroupsInfo.RemoveAll(x => groupNoToRemove.Contains(x.GroupNo));

            // New groups take name, number, batch settings, copies of the batch fields and the
            // model's channel list itself.
            foreach (var newGroup in model.ModbusGroupsInfo.Where(x => !modbusInstrumentInfo.ModbusGroupsInfo.Select(y => y.GroupNo).Contains(x.GroupNo)))
            {
                modbusInstrumentInfo.ModbusGroupsInfo.Add(new ModbusGroupInfo()
                {
                    GroupName = newGroup.GroupName,
                    GroupNo = newGroup.GroupNo,
                    BatchActive = newGroup.BatchActive,
                    BatchField1Type = newGroup.BatchField1Type,
                    BatchMode = newGroup.BatchMode,
                    ModbusBatchFields = (newGroup.ModbusBatchFields ?? new List<ModbusBatchField>())
                        .Select(f => new ModbusBatchField()
                        {
                            FieldNo = f.FieldNo,
                            Description = f.Description,
                        }).ToList(),
                    ModbusChannels = newGroup.ModbusChannels,
                });
            }
        }

        public int Id { get; set; }
        public bool Enable { get; set; }
        public bool IsOnline { get; set; }
        public int SampleRate { get; set; }
        public int RecordingTimespan { get; set; }
        public string NetAddr { get; set; }
        public int NetPort { get; set; }
        public string MacAddr { get; set; }
        public int ModbusSlaveAddr { get; set; }
        public int? ServiceId { get; set; }
        [ForeignKey(nameof(ServiceId))]
        public virtual ModbusService Service { get; set; }
        public string Message { get; set; }
        public int CompanyId { get; set; }
        public int ProductId { get; set; }
        public int ProductType { get; set; }
        public string InstrumentName { get; set; }
        public int ConfigCounter { get; set; }
        /// <summary>
        /// True for any family other than NotReviewerCompatible, i.e. whenever ProductId appears in
        /// one of the four tables below.
        /// </summary>
        public bool IsEvritor => InstrumentFamily != InstrumentFamily.NotReviewerCompatible;

        /// <summary>
        /// ProductId is checked against the tables in order 6000, 5000, Nanodac, Versadac and the
        /// first hit wins; the tables share no values, so order does not change the result.
        /// ProductId 59280 gives EvritorVersadac, while an unlisted id gives NotReviewerCompatible.
        /// </summary>
        public InstrumentFamily InstrumentFamily
        {
            get
            {
                if (InstrumentType6000.Any(x => x == ProductId))
                {
                    return InstrumentFamily.Evritor6000Series;
                }
                if (InstrumentType5000.Any(x => x == ProductId))
                {
                    return InstrumentFamily.Evritor5000Series;
                }
                if (InstrumentTypeNanodac.Any(x => x == ProductId))
                {
                    return InstrumentFamily.EvritorNanodac;
                }
                if (InstrumentTypeVersadac.Any(x => x == ProductId))
                {
                    return InstrumentFamily.EvritorVersadac;
                }
                return InstrumentFamily.NotReviewerCompatible;
            }
        }
        
        /// <summary>
        /// Lookup tables for InstrumentFamily; a product id belongs to a family only if it is
        /// listed here.
        /// </summary>
        private static readonly int[] InstrumentType5000 = { 20736, 20737, 20864, 20481 };
        private static readonly int[] InstrumentType6000 = { 24832, 24960, 24833, 24961 };
        private static readonly int[] InstrumentTypeNanodac = { 59264 };
        private static readonly int[] InstrumentTypeVersadac = { 59280 };

        /// <summary>
        /// Reconciled by GroupNo in UpdateInstrumentInfo; starts empty in the constructor.
        /// </summary>
        public virtual List<ModbusGroupInfo> ModbusGroupsInfo { get; set; }
        
        public int OffsetCount { get; set; }
        public int? FtpServerId { get; set; }
        /// <summary>
        /// The NotMapped properties are not persisted and are not touched by UpdateInstrumentInfo.
        /// </summary>
        [NotMapped]
        public TestedChannelType TestedChannelType { get; set; }
        [NotMapped]
        public int TestedChannelNo { get; set; }
        [NotMapped]
        public bool ForceTest { get; set; }
        [NotMapped]
        public string Uid { get; set; }

       
    }
}
