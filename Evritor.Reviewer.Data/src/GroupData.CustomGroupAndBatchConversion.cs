/*
 * Turns stored group and batch records into the domain Group and GroupBatch objects that GroupData
 * returns. ConvertCustomGroup merges several source group records into one virtual group. That
 * group's time range covers all the sources, and its timezone comes from the source that ends
 * latest. The three batch converters copy each batch's timing, instrument and field data onto a
 * GroupBatch and attach channels from the batch's group. The dictionary overload needs its groups
 * passed in, while the other two fetch them through GetGroupsByGroupIdsList and drop batches whose
 * group is not found. The hit-based overload also estimates each group's raw sample interval from
 * its last data segment.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using Nest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Batch = Evritor.Reviewer.Data.ElasticSearch.DataModels.Batch;

namespace Evritor.Reviewer.Data
{
    public partial class GroupData: IGroupData
    {
        /// <summary>
        /// Here we build a virtual group from its source groups. The source group with the latest end time supplies
        /// the timezone and daylight savings settings
        /// </summary>
        private Group ConvertCustomGroup(
            CustomGroupRecord group,
            List<GroupRecord> sourceGroups)
        {
            //Select only the list of group records that will match the ids in this custom group record
            var customSourceGroups = sourceGroups.Where(x => group.CustomInstruments.Select(y => y.GroupId)
                .Contains(x.Id))
                .ToList();

            //Collate all the channels in the virtual group
            var sourceChannels = group.Channels.Select(x =>
            {
                // The parent group is looked up only among the filtered source groups, so a
                // channel whose parent is not listed in CustomInstruments yields null. This Select
                // is deferred: the lookups run when Channels is built below, once for Any and
                // again for the Where.
                var sourceGroup = customSourceGroups.FirstOrDefault(y => y.Id == x.ParentGroupId);

                if (sourceGroup != null)
                {
                    // A channel matches on number and on the header type's name as text, so it
                    // only matches a source channel with the same ChanNo whose ChannelHeaderType
                    // prints as the same string.
                    return sourceGroup.Channels.FirstOrDefault(z =>
                        x.ChannelId == z.ChanNo && x.ChannelType == z.ChannelHeaderType.ToString());
                }
                else
                {
                    // Null marks a channel that could not be resolved; such entries are filtered
                    // out when the Channels list is built.
                    return null;
                }
            });

            // The source group that ends latest supplies the timezone and daylight savings. First
            // throws InvalidOperationException when no source group matched the custom group's
            // ids, so at least one match is required; Min, Max and the [0] index below rely on the
            // same.
            var targetRecord = customSourceGroups.OrderByDescending(x => x.EndTime).First();

            List<Domain.CustomInstrumentRecord> customInstrumentRecords = new List<Domain.CustomInstrumentRecord>();

            // Each custom instrument entry is copied one to one, in order, into a domain record;
            // these become OriginalInstruments.
            group.CustomInstruments.ForEach(ci =>
            {
                customInstrumentRecords.Add(new Domain.CustomInstrumentRecord
                {
                    GroupId = ci.GroupId,
                    GroupName = ci.GroupName,
                    InstrumentName = ci.InstrumentName,
                    MacAddr = ci.MacAddr
                });
            });

            // More than one distinct (InstrumentName, MacAddr) pair means the source groups come
            // from different instruments. For example, two source groups with the same name and
            // MAC give one key, so the real name and MAC of the first are kept; adding a group
            // from another instrument gives two keys and the placeholder values below.
            var instrunentGroup = customSourceGroups.GroupBy(b => new { b.InstrumentName, b.MacAddr }).Count() > 1;
            var instrumentName = instrunentGroup ? "Virtual Instrument" : customSourceGroups[0].InstrumentName;
            var macAddress = instrunentGroup ? "Virtual" : customSourceGroups[0].MacAddr;

            // The data range spans all source groups, from the earliest StartTime to the latest
            // EndTime. Channels is null when the custom group lists no channels; otherwise it
            // holds only the resolved ones, each marked active and tied to its own source group
            // through ConvertGroup. Enum.Parse throws if a header type's name is not a ChannelType
            // member.
            return new Group
            {
                GroupId = group.Id,
                GroupName = group.Name,
                Deleted = false,
                IsCustomGroup = true,
                DataStart = customSourceGroups.Min(x => x.StartTime),
                DataEnd = customSourceGroups.Max(x => x.EndTime),
                DaylightSavings = new DaylightSavings
                {
                    StartRules = targetRecord.DaylightSavingsStart,
                    EndRules = targetRecord.DaylightSavingsEnd,
                    Use = targetRecord.DaylightSavingsUse
                },
                TimezoneOffset = targetRecord.TimezoneOffset,
                Instrument = new Instrument
                {
                    InstrumentName = instrumentName,
                    MacAddress = macAddress
                },
                Channels = sourceChannels != null && sourceChannels.Any() ? sourceChannels.Where(x => x != null).Select(x => new ChannelDescription
                {
                    Active = true,
                    ChannelType = (ChannelType)Enum.Parse(typeof(ChannelType), x.ChannelHeaderType.ToString()),
                    ChannelNumber = x.ChanNo,
                    NormalColor = ConvertColor(x.NormalColor),
                    AlternativeColor = ConvertColor(x.AlternativeColor),
                    ChannelName = x.Descriptor,
                    Group = ConvertGroup(customSourceGroups.Find(y => y.Channels.Contains(x))),
                    Units = x.Units
                }).ToList() : null,
                MessageTypes = group.MessagesTypes,
                SiteId = group.SiteId,
                OriginalGroups = group.CustomInstruments.Select(x => x.GroupId).ToList(),
                OriginalInstruments = customInstrumentRecords,
                BatchScope = group.BatchScope
            };
        }

        /// <summary>
        /// Maps stored batches to GroupBatch using a preloaded map of group records. Each batch's
        /// GroupId must be a key in groups, otherwise the indexer throws KeyNotFoundException.
        /// BatchId is not set here. The tick fields hold milliseconds since DateTime.MinValue: one
        /// second past it is 10,000,000 ticks / 10,000 = 1000.
        /// </summary>
        private List<GroupBatch> ConvertBatches(List<Batch> batches, Dictionary<string, GroupRecord> groups)
        {
            // BatchName is the first field datum, or empty when there is none. Channels are
            // rebuilt from the group record for every batch, so batches of the same group each get
            // their own list.
            return batches.Select(x =>
                new GroupBatch
                {
                    BatchAutoPrinted = x.Printed,
                    BatchStart = x.StartTime,
                    BatchStartTicks = x.StartTime.Ticks / TimeSpan.TicksPerMillisecond,
                    BatchEnd = x.EndTime,
                    BatchEndTicks = x.EndTime.Ticks / TimeSpan.TicksPerMillisecond,
                    DataStart = x.StartTime,
                    DataEnd = x.EndTime,
                    GroupId = x.GroupId,
                    GroupName = x.GroupName,
                    IsCustomGroup = false,
                    Instrument = new Instrument
                    {
                        InstrumentName = x.InstrumentName,
                        MacAddress = x.MacAddr
                    },
                    TimezoneOffset = x.TimezoneOffset,
                    DaylightSavings = new DaylightSavings
                    {
                        StartRules = x.DaylightSavingsStart,
                        EndRules = x.DaylightSavingsEnd,
                        Use = x.DaylightSavingsUse
                    },
                    BatchName = x.FieldData.Count > 0 ? x.FieldData[0] : string.Empty,
                    Channels = groups[x.GroupId].Channels.Select(c => ConvertGroupChannelNoPointProps(groups[x.GroupId], c)).ToList(),
                    DataPartialyRemoved = x.DataPartialyRemoved,
                    DataPartialyRemovedBefore = x.DataPartialyRemovedBefore,
                    BatchFieldData = x.FieldData,
                    BatchFieldDescriptors = x.FieldDescriptors
                }).ToList();
        }

        /// <summary>
        /// Convert the batches passed in.  We need to query each group to get the segment - if this group doesn't already include
        /// its segments in the group record being queried for.  This is easyer and slower
        /// </summary>
        /// <param name="batchesHit"></param>
        /// <returns></returns>
        private async Task<List<GroupBatch>> ConvertBatches(IReadOnlyCollection<IHit<Batch>> batchesHit)
        {
            // This Select is deferred; ToList in the call below reads it once, and the hits are
            // read again directly when the result is built.
            var batches = batchesHit.Select(x => x.Source);

            // One id is passed per batch, so the same group id can appear several times.
            var groups = await GetGroupsByGroupIdsList(batches.Select(x => x.GroupId).ToList()).ConfigureAwait(false);

            // Holds the smallest sample interval per group id, so segments are fetched once per id
            // even if groups contains the same id more than once.
            var cachedGroupInfo = new Dictionary<string, int>();

            foreach (var group in groups)
            {
                int minSampleInterval;

                if (cachedGroupInfo.ContainsKey(group.GroupId))
                {
                    minSampleInterval = cachedGroupInfo[group.GroupId];
                }
                else
                {
                    // Segments are requested across the group's whole data range.
                    var sampleSegments = await _groupSampleData.GetSegments(group.GroupId, group.DataStart, group.DataEnd).ConfigureAwait(false);

                    // Only the segment that ends last counts; Last throws
                    // InvalidOperationException if the group has no segments in that range.
                    var lastSegment = sampleSegments.OrderBy(g => g.EndTime).Last();

                    // Takes the smaller of the segment's two intervals, e.g. IntervalA 1000 and
                    // IntervalB 250 give 250.
                    minSampleInterval = Math.Min(lastSegment.IntervalA, lastSegment.IntervalB);

                    cachedGroupInfo.Add(group.GroupId, minSampleInterval);
                }

                // Zero means there is no estimate yet, so the segment's value is taken as is;
                // otherwise the smaller value wins, e.g. an existing 500 and a segment minimum of
                // 250 leave 250. The value is written onto the group object, which the result
                // below reads.
                if (group.EstimatedRawDataSampleInterval == 0)
                {
                    group.EstimatedRawDataSampleInterval = minSampleInterval;
                }
                else
                {
                    group.EstimatedRawDataSampleInterval = Math.Min(group.EstimatedRawDataSampleInterval,
                        minSampleInterval);
                }
            }

            // Results keep the order of the hits; a batch whose group was not returned maps to
            // null and is then removed.
            return batchesHit.Select(hit =>
                {
                    var x = hit.Source;

                    var selectedGroup = groups.FirstOrDefault(y => y.GroupId == x.GroupId);

                    if (selectedGroup != null)
                    {
                        // BatchId comes from the search hit, not from the batch source. Channels
                        // is assigned from the group's Channels, so batches of the same group
                        // share that value.
                        return new GroupBatch
                        {
                            BatchId = hit.Id,
                            BatchAutoPrinted = x.Printed,
                            BatchStart = x.StartTime,
                            BatchStartTicks = x.StartTime.Ticks / TimeSpan.TicksPerMillisecond,
                            BatchEnd = x.EndTime,
                            BatchEndTicks = x.EndTime.Ticks / TimeSpan.TicksPerMillisecond,
                            DataStart = x.StartTime,
                            DataEnd = x.EndTime,
                            GroupId = x.GroupId,
                            GroupName = x.GroupName,
                            IsCustomGroup = false,
                            Instrument = new Instrument
                            {
                                InstrumentName = x.InstrumentName,
                                MacAddress = x.MacAddr
                            },
                            TimezoneOffset = x.TimezoneOffset,
                            DaylightSavings = new DaylightSavings
                            {
                                StartRules = x.DaylightSavingsStart,
                                EndRules = x.DaylightSavingsEnd,
                                Use = x.DaylightSavingsUse
                            },
                            BatchName = x.FieldData.Count > 0 ? x.FieldData[0] : string.Empty,
                            Channels = selectedGroup.Channels,
                            DataPartialyRemoved = x.DataPartialyRemoved,
                            DataPartialyRemovedBefore = x.DataPartialyRemovedBefore,
                            BatchFieldData = x.FieldData,
                            BatchFieldDescriptors = x.FieldDescriptors,
                            EstimatedRawDataSampleInterval = selectedGroup.EstimatedRawDataSampleInterval,
                        };
                    }
                    else
                    {
                        return null;
                    }
                }).Where(x => x != null).ToList();
        }

        /// <summary>
        /// Convert the batches passed in, together with their statuses and phases, using the channels of their groups
        /// </summary>
        /// <param name="batches"></param>
        /// <returns></returns>
        private async Task<List<GroupBatch>> ConvertBatchesWithAnnotations(List<Batch> batches)
        {
            // Groups are fetched once for all batches; batches whose group is not found are
            // dropped further down.
            var groups = await GetGroupsByGroupIdsList(batches.Select(x => x.GroupId).ToList()).ConfigureAwait(false);

            return batches.Select(x =>
            {
                var selectedGroup = groups.FirstOrDefault(y => y.GroupId == x.GroupId);

                if (selectedGroup != null)
                {
                    // Phases are copied into domain objects; a null or empty BatchPhases gives an
                    // empty list, never null.
                    var phaseList = new List<Domain.BatchPhase>();

                    if (x.BatchPhases != null && x.BatchPhases.Count > 0)
                    {
                        phaseList.AddRange(x.BatchPhases.Select(bp => new Domain.BatchPhase
                        {
                            ActionBy = bp.ActionBy,
                            PhaseName = bp.PhaseName,
                            PhaseNo = bp.PhaseNo,
                            PhaseStartTime = bp.PhaseStartTime
                        }));
                    }

                    // Unlike the hit-based overload, BatchId comes from the stored batch and no
                    // sample interval is set. Statuses are ordered with the newest Date first, and
                    // a null BatchStatuses becomes an empty list.
                    return new GroupBatch
                    {
                        BatchId = x.Id,
                        BatchAutoPrinted = x.Printed,
                        BatchStart = x.StartTime,
                        BatchStartTicks = x.StartTime.Ticks / TimeSpan.TicksPerMillisecond,
                        BatchEnd = x.EndTime,
                        BatchEndTicks = x.EndTime.Ticks / TimeSpan.TicksPerMillisecond,
                        DataStart = x.StartTime,
                        DataEnd = x.EndTime,
                        GroupId = x.GroupId,
                        GroupName = x.GroupName,
                        IsCustomGroup = false,
                        Instrument = new Instrument
                        {
                            InstrumentName = x.InstrumentName,
                            MacAddress = x.MacAddr
                        },
                        TimezoneOffset = x.TimezoneOffset,
                        DaylightSavings = new DaylightSavings
                        {
                            StartRules = x.DaylightSavingsStart,
                            EndRules = x.DaylightSavingsEnd,
                            Use = x.DaylightSavingsUse
                        },
                        BatchName = x.FieldData.Count > 0 ? x.FieldData[0] : string.Empty,
                        Channels = selectedGroup.Channels,
                        DataPartialyRemoved = x.DataPartialyRemoved,
                        DataPartialyRemovedBefore = x.DataPartialyRemovedBefore,
                        BatchFieldData = x.FieldData,
                        BatchFieldDescriptors = x.FieldDescriptors,
                        BatchStatuses = x.BatchStatuses != null ? x.BatchStatuses.OrderByDescending(s => s.Date).ToList() : new List<Domain.BatchStatus>(),
                        BatchPhases = phaseList,
                        StartActionBy = x.StartActionBy,
                        StopActionBy = x.StopActionBy
                    };
                }
               
                // This is reached when the batch's group was not found. The Where below removes
                // it, so the output can be shorter than the input but keeps its order.
                return null;
            }).Where(x => x != null).ToList();
        }
    }
}
