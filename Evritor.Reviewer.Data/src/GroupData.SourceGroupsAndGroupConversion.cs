/*
 * Looks up the source groups behind a group id, saves custom groups, moves annotation messages
 * into batch status lists, and turns stored group records into domain groups and channel
 * descriptions. GetSourceGroups first asks for a custom group; if one exists it loads the custom
 * group's parent groups and trims their channels to the custom group's channel list, otherwise it
 * loads the single ordinary group. UpdateCustomGroup does the reverse, writing a group's channels
 * as custom channel records whose type strings match the comparison GetSourceGroups uses when
 * reading them back. The conversion helpers share one channel builder, which gives each channel a
 * small copy of its group made by ConvertGroupBASIC; ConvertGroup also attaches point properties.
 */
using Evritor.Data.Uhh.FileRecord;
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
using CustomInstrumentRecord = Evritor.Reviewer.Data.ElasticSearch.DataModels.CustomInstrumentRecord;

namespace Evritor.Reviewer.Data
{
    public partial class GroupData : IGroupData
    {
        /// <summary>
        /// Returns null when neither a custom nor an ordinary group matches the id, otherwise a
        /// list of groups. groupNameResolved is called once, before any channel filtering, so it
        /// must not be null.
        /// </summary>
        public async Task<List<Group>> GetSourceGroups(string groupId, List<string> channels, Action<string> groupNameResolved)
        {
            // A null result here means the id does not name a custom group, and the ordinary group
            // path below is taken.
            var group = await _elasticGroupData.GetCustomGroup(groupId).ConfigureAwait(false);

            if (group != null)
            {
                List<Group> groups = new List<Group>();
                groupNameResolved(group.Name);
                // Distinct so that each parent group is fetched and converted once, however many
                // of its channels the custom group holds.
                var parentGroupIds = group.Channels.Select(y => y.ParentGroupId).Distinct().ToList();
                groups = (await _elasticGroupData.GetGroups(parentGroupIds).ConfigureAwait(false)).Select(x => ConvertGroupNoPointProps(x)).ToList();
                // A parent channel survives only if the custom list holds the same number, the
                // same type name and the same parent id. For example, with the custom entry (3,
                // "Analog", A), parent A's channel 4 is dropped, and so is a channel 3 of another
                // type.
                groups.ForEach(x => x.Channels = x.Channels.Where(y => group.Channels.Exists(z => z.ChannelId == y.ChannelNumber && z.ChannelType == y.ChannelType.ToString() && z.ParentGroupId == y.Group.GroupId)).ToList()); // clean up based on custom channel collection, since it might not contain all of the parent channels
                if (channels != null && channels.Count > 0)
                {
                    // Channels are matched by their ToString form, and a null or empty list leaves
                    // the channels unfiltered.
                    groups.ForEach(x => x.Channels = x.Channels.Where(y => channels.Contains(y.ToString())).ToList());
                }
                // Parents left with no channels are removed, so the result can be an empty list,
                // though it is not null.
                return groups.Where(x => x.Channels.Any()).ToList();
            }
            else
            {
                List<Group> groups = new List<Group>();
                var groupRecord = await _elasticGroupData.GetGroup(groupId).ConfigureAwait(false);
                var grp = ConvertGroupNoPointProps(groupRecord);
                // ConvertGroupNoPointProps returns null for a null record, which is how a missing
                // ordinary group is detected.
                if (grp == null)
                {
                    return null;
                }
                groupNameResolved(grp.GroupName);
                // Unlike the custom branch, only null skips the filter here, and an empty list
                // leaves the group with no channels.
                if (channels != null)
                {
                    grp.Channels = grp.Channels.Where(x => channels.Contains(x.ToString())).ToList();
                }
                groups.Add(grp);
                return groups;
            }
        }

        public async Task<List<Group>> GetSourceGroups(string groupId)
        {
            return await GetSourceGroups(groupId, null).ConfigureAwait(false);
        }

        public async Task<bool> GroupExists(string groupId)
        {
            return await _elasticGroupData.GroupExists(groupId).ConfigureAwait(false);
        }

        /// <summary>
        /// Every channel must carry a non-null Group, because its GroupId is read for the lookup,
        /// the channel records and the instrument records.
        /// </summary>
        public async Task UpdateCustomGroup(Group group)
        {
            if (group == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            // Loads the full parent groups of the channels, only to fill in instrument names and
            // MAC addresses below.
            var groupList = await GetGroupsByGroupIdsList(group.Channels.Select(x => x.Group.GroupId).ToList()).ConfigureAwait(false);
            var custGroup = new CustomGroupRecord
            {
                Name = group.GroupName,
                Id = group.GroupId,
                Channels = group.Channels.Select(x => {
                    // One record per channel. The type is stored as the enum name, the same form
                    // that GetSourceGroups compares against when reading the custom group back.
                    return new CustomChannelRecord
                    {
                        ChannelId = x.ChannelNumber,
                        ChannelType = x.ChannelType.ToString(),
                        ParentGroupId = x.Group.GroupId
                    };
                }).ToList(),
                CustomInstruments = group.Channels.Select(x =>
                {
                    // When no parent is found, the instrument fields below fall back to empty
                    // strings. A found parent must have a non-null Instrument.
                    var parent = groupList.FirstOrDefault(y => y.GroupId == x.Group.GroupId);
                    // One record is built per channel, then GroupBy keeps the first per parent id.
                    // For example, channels 1 and 2 of group A and channel 5 of group B give two
                    // instrument records, one for A and one for B.
                    return new CustomInstrumentRecord
                    {
                        GroupId = x.Group.GroupId,
                        GroupName = parent != null ? parent.GroupName : string.Empty,
                        InstrumentName = parent != null ? parent.Instrument.InstrumentName : string.Empty,
                        MacAddr = parent != null ? parent.Instrument.MacAddress : string.Empty
                    };
                }).GroupBy(x => x.GroupId).Select(g => g.First()).ToList(),
                MessagesTypes = group.MessageTypes,
                SiteId = group.SiteId,
            };
            custGroup.BatchScope = group.BatchScope;
            // Saves the whole record built above, including BatchScope.
            await _elasticGroupData.UpdateCustomGroup(custGroup).ConfigureAwait(false);
        }


        /// <summary>
        /// Migrates annotations to be stored in batch doc by pulling the annotations for the source groups of the batch and finding the latest status change for that batch, then
        /// storing that value in a batch status.
        /// Does nothing if the first batch already has statuses.
        /// </summary>
        public async Task MigrateAnnotationsToBatchDocumentIfNotYetDone()
        {
            var batches = await _elasticBatchData.GetAllBatches().ConfigureAwait(false);
            // A null response or one with no hits ends the call without writing anything.
            if (batches != null && batches.Hits.Any())
            {
                // Only the first hit is checked. When its statuses are null, every hit is rebuilt,
                // including any that already had statuses.
                if (batches.Hits.FirstOrDefault().Source.BatchStatuses == null)
                {
                    var batchHits = batches.Hits;
                    // Groups for all batches are loaded in one call. Below, each group's messages
                    // are fetched once and shared by every batch in that group.
                    var groups = await GetGroupsByGroupIdsList(batchHits.Select(y => y.Source).Select(x => x.GroupId).ToList()).ConfigureAwait(false);
                    // These are the only message types read, and the ternary chain below maps each
                    // of them to a status type.
                    var annotationsTypeList = new List<MessageType> { MessageType.TrendNoteAnnotation, MessageType.TrendNoteAnnotation_v2, MessageType.BatchStatusChange, MessageType.BatchStart, MessageType.BatchEnd };
                    var messagesPerGroup = new Dictionary<string, List<Message>>();
                    foreach (var group in groups)
                    {
                        // Messages are fetched over the group's whole data range, and each batch
                        // then narrows them to its own time window.
                        var groupAnnotations = await _messageData.GetMessages(group, group.DataStart, group.DataEnd, annotationsTypeList).ConfigureAwait(false);
                        // Dictionary.Add throws if the group list holds the same GroupId twice.
                        messagesPerGroup.Add(group.GroupId, groupAnnotations.ToList());
                    }
                    foreach (var batchHit in batchHits)
                    {
                        var batch = batchHit.Source;
                        // Replaces whatever statuses the batch had before.
                        batch.BatchStatuses = new List<BatchStatus>();
                        // The batch's own group supplies the messages.
                        var group = groups.FirstOrDefault(x => x.GroupId == batch.GroupId);
                        // A batch whose group was not returned is still saved, with an empty
                        // status list.
                        if (group != null)
                        {
                            // Keeps messages inside the batch window, where a default EndTime
                            // means the batch is still open, and orders them newest first. For a
                            // batch from 10:00 to 12:00, messages at 09:00, 11:00 and 13:00 leave
                            // only the one at 11:00.
                            foreach (var message in messagesPerGroup[group.GroupId].Where(x => x.Created >= batch.StartTime && (batch.EndTime == default || x.Created <= batch.EndTime)).OrderByDescending(m => m.Created).ToList())
                            {
                                // BatchStatusChange, and any type not named in the chain, becomes
                                // RejectOpen.
                                var statusType = message.MessageType == MessageType.TrendNoteAnnotation ? BatchStatusType.Raised :
                                                                                    message.MessageType == MessageType.TrendNoteAnnotation_v2 ? BatchStatusType.Open :
                                                                                    message.MessageType == MessageType.BatchEnd ? BatchStatusType.Review :
                                                                                    message.MessageType == MessageType.BatchStart ? BatchStatusType.Downloaded :
                                                                                    BatchStatusType.RejectOpen;
                                var latestStatus = batch.BatchStatuses.FirstOrDefault(x => x.BatchStatusType == statusType);

                                // Because messages arrive newest first, the first message of each
                                // status type adds its status, and older ones fail the Date test.
                                // Two BatchEnd messages at 11:30 and 11:00 give a single Review
                                // status dated 11:30, and equal timestamps also add only one.
                                if (latestStatus == null || latestStatus.Date < message.Created)
                                {
                                    batch.BatchStatuses.Add(new BatchStatus
                                    {
                                        Date = message.Created,
                                        BatchStatusType = statusType,
                                        User = "Unknown"
                                    });
                                }
                            }
                        }
                        // Writes each batch back under its hit id, one awaited call per batch in
                        // turn.
                        await _elasticBatchData.AddStatusesToBatch(batchHit.Id, batch);
                    }
                }
            }
        }

        /// <summary>
        /// Full conversion with point properties, returning null for a null record.
        /// MissedScheduledReports is true only when the misfired report list is non-empty.
        /// InstrumentType is the ChannelType-style enum name of InstrType, which Enum.GetName gives
        /// as null for an undefined value. group.Channels must not be null.
        /// </summary>
        private Group ConvertGroup(GroupRecord group)
        {
            if (group == null)
            {
                return null;
            }

            return new Group
            {
                GroupId = group.Id,
                GroupName = group.GroupName,
                GroupNo = group.GroupNo,
                Deleted = false,
                IsCustomGroup = false,
                DataStart = group.StartTime,
                DataEnd = group.EndTime,
                DaylightSavings = new DaylightSavings
                {
                    StartRules = group.DaylightSavingsStart,
                    EndRules = group.DaylightSavingsEnd,
                    Use = group.DaylightSavingsUse,
                },
                TimezoneOffset = group.TimezoneOffset,
                SiteId = group.SiteId,
                MissedScheduledReports = group.MisfiredReports != null && group.MisfiredReports.Count > 0,
                EstimatedRawDataSampleInterval = group.EstimatedRawDataSampleInterval,
                Instrument = new Instrument
                {
                    InstrumentName = group.InstrumentName,
                    MacAddress = group.MacAddr,
                    InstrumentType = Enum.GetName(typeof(InstrumentModel), group.InstrType)
                },
                Channels = group.Channels.Select(x =>
                {
                    // Each channel gets its point properties from the saved record or from the
                    // channel's defaults.
                    return ConvertGroupChannel(group, x);
                }).ToList()
            };
        }

        /// <summary>
        /// A channel of a group as the client shows it, with its point properties: the channel's
        /// saved properties where it has any, otherwise its own span, zone and scale with every
        /// override off and plain deviation markers.
        /// </summary>
        private ChannelDescription ConvertGroupChannel(GroupRecord group, GroupChannel channel)
        {
            // Starts from the plain description and then adds point properties, so both
            // conversions share the same channel fields.
            var channelDescription = ConvertGroupChannelNoPointProps(group, channel);
            var saved = channel.GroupChannelPropertyInfo;
            // In the saved branch, GroupId and ParentGroupId come from the saved record rather
            // than the group, and GroupName is left unset. The default span, zone and scale values
            // always come from the channel itself.
            channelDescription.PointProperties = saved == null ? new PointProperties
            {
                GroupId = group.Id,
                GroupName = group.GroupName,
                ChannelName = channel.Descriptor,
                ChanNo = channel.ChanNo,
                ChannelType = channel.ChannelHeaderType,
                EnablePointPropsDeviationMarkers = false,
                PointPropsDeviationMarker1 = 0,
                PointPropsDeviationMarker2 = 0,
                PointPropsDeviationMarkerStyle = "1,1",
                PointPropsDeviationMarkerWidth = "1",
                EnablePointPropsDeviationMarkerColor = false,
                PointPropsDeviationMarkerColor = null,
                EnablePointPropsChangeSpan = false,
                PointPropsSpanHigh = channel.PointPropsSpanHighDefault,
                PointPropsSpanLow = channel.PointPropsSpanLowDefault,
                PointPropsSpanHighDefault = channel.PointPropsSpanHighDefault,
                PointPropsSpanLowDefault = channel.PointPropsSpanLowDefault,
                EnablePointPropsChangeZone = false,
                PointPropsZoneHigh = channel.PointPropsZoneHighDefault,
                PointPropsZoneLow = channel.PointPropsZoneLowDefault,
                PointPropsZoneHighDefault = channel.PointPropsZoneHighDefault,
                PointPropsZoneLowDefault = channel.PointPropsZoneLowDefault,
                EnablePointPropsChangeColor = false,
                PointPropsColorA = null,
                PointPropsColorB = null,
                EnablePointPropsChangeScaleType = false,
                PointPropsIsLogarithmic = channel.PointPropsIsLogarithmicDefault,
                PointPropsIsLogarithmicDefault = channel.PointPropsIsLogarithmicDefault,
            } : new PointProperties
            {
                GroupId = saved.GroupId,
                ParentGroupId = saved.ParentGroupId,
                ChannelName = channel.Descriptor,
                ChanNo = channel.ChanNo,
                ChannelType = channel.ChannelHeaderType,
                EnablePointPropsDeviationMarkers = saved.ShowDeviationMarkers,
                PointPropsDeviationMarker1 = saved.DeviationMarker1,
                PointPropsDeviationMarker2 = saved.DeviationMarker2,
                PointPropsDeviationMarkerStyle = saved.DeviationMarkerStyle,
                PointPropsDeviationMarkerWidth = saved.DeviationMarkerWidth,
                EnablePointPropsDeviationMarkerColor = saved.EnablePointPropsDeviationMarkerColor,
                PointPropsDeviationMarkerColor = saved.DeviationMarkerColor,
                EnablePointPropsChangeSpan = saved.EnablePointPropsChangeSpan,
                PointPropsSpanHigh = saved.PointPropsSpanHigh,
                PointPropsSpanLow = saved.PointPropsSpanLow,
                PointPropsSpanHighDefault = channel.PointPropsSpanHighDefault,
                PointPropsSpanLowDefault = channel.PointPropsSpanLowDefault,
                EnablePointPropsChangeZone = saved.EnablePointPropsChangeZone,
                PointPropsZoneHigh = saved.PointPropsZoneHigh,
                PointPropsZoneLow = saved.PointPropsZoneLow,
                PointPropsZoneHighDefault = channel.PointPropsZoneHighDefault,
                PointPropsZoneLowDefault = channel.PointPropsZoneLowDefault,
                EnablePointPropsChangeColor = saved.EnablePointPropsChangeColor,
                PointPropsColorA = saved.PointPropsColorA,
                PointPropsColorB = saved.PointPropsColorB,
                EnablePointPropsChangeScaleType = saved.EnablePointPropsChangeScaleType,
                PointPropsIsLogarithmic = saved.PointPropsIsLogarithmic,
                PointPropsIsLogarithmicDefault = channel.PointPropsIsLogarithmicDefault,
            };
            return channelDescription;
        }

        /// <summary>
        /// A channel of a group as the client shows it, without point properties. The channel's
        /// group carries only its id, name, number and data range, and the pen colours are given as
        /// "rgb(r,g,b)".
        /// </summary>
        private ChannelDescription ConvertGroupChannelNoPointProps(GroupRecord group, GroupChannel channel)
        {
            // ChannelType is parsed from the header type's name, and Enum.Parse throws if that
            // name has no ChannelType member. Each channel gets its own new basic group instance.
            return new ChannelDescription
            {
                Active = channel.Active,
                ChannelType = (ChannelType)Enum.Parse(typeof(ChannelType), channel.ChannelHeaderType.ToString()),
                ChannelNumber = channel.ChanNo,
                NormalColor = ConvertColor(channel.NormalColor),
                AlternativeColor = ConvertColor(channel.AlternativeColor),
                ChannelName = channel.Descriptor,
                Units = channel.Units,
                Group = ConvertGroupBASIC(group),
            };
        }

        /// <summary>
        /// Has no null check, so the record must be non-null. It copies no channels, which keeps
        /// each channel's back-reference to its group from nesting the group's channels again.
        /// </summary>
        private Group ConvertGroupBASIC(GroupRecord group)
        {
            return new Group
            {
                GroupId = group.Id,
                GroupName = group.GroupName,
                GroupNo = group.GroupNo,
                DataStart = group.StartTime,
                DataEnd = group.EndTime,
            };
        }

        /// <summary>
        /// Used by GetSourceGroups. Compared with ConvertGroup, it leaves out GroupNo,
        /// MissedScheduledReports and EstimatedRawDataSampleInterval, and its channels carry no
        /// point properties.
        /// </summary>
        private Group ConvertGroupNoPointProps(GroupRecord group)
        {
            if (group == null)
            {
                return null;
            }

            return new Group
            {
                GroupId = group.Id,
                GroupName = group.GroupName,
                Deleted = false,
                IsCustomGroup = false,
                DataStart = group.StartTime,
                DataEnd = group.EndTime,
                DaylightSavings = new DaylightSavings
                {
                    StartRules = group.DaylightSavingsStart,
                    EndRules = group.DaylightSavingsEnd,
                    Use = group.DaylightSavingsUse,
                },
                TimezoneOffset = group.TimezoneOffset,
                SiteId = group.SiteId,
                Instrument = new Instrument
                {
                    InstrumentName = group.InstrumentName,
                    MacAddress = group.MacAddr,
                    InstrumentType = Enum.GetName(typeof(InstrumentModel), group.InstrType)
                },
                Channels = group.Channels.Select(x =>
                {
                    // Each channel's back-reference is a separate basic copy, not the group being
                    // built here.
                    return ConvertGroupChannelNoPointProps(group, x);
                }).ToList()
            };
        }
    }
}
