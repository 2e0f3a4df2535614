/*
 * Maps custom groups, which are named sets of channels taken from one or more source groups,
 * between domain Group objects and Elasticsearch records, and loads single batches. Creating a
 * group flattens its channels into channel records, plus one instrument record per distinct source
 * group, filled in from a lookup of those source groups. Each read loads the custom group record,
 * collects the parent group ids of its channels, fetches those source groups in one query and
 * passes both to ConvertCustomGroup. Deleting removes the group's channel properties and printing
 * options first and the custom group record last.
 */
using AspNetCore.Identity.ElasticSearch;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Exceptions;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using Microsoft.AspNetCore.Identity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Batch = Evritor.Reviewer.Data.ElasticSearch.DataModels.Batch;
using CustomInstrumentRecord = Evritor.Reviewer.Data.ElasticSearch.DataModels.CustomInstrumentRecord;

namespace Evritor.Reviewer.Data
{
    public partial class GroupData : IGroupData
    {
        private readonly IElasticGroupData _elasticGroupData;
        private readonly IElasticGroupSampleData _groupSampleData;
        private readonly IElasticChannelPropertiesData _elasticChannelPropertiesData;
        private readonly IElasticBatchData _elasticBatchData;
        private readonly IElasticPrintingData _elasticPrintingData;
        private readonly IMessageData _messageData;
        private IChannelData _channelData;
        private readonly ElasticSiteStore<ReviewerUser, ReviewerRole> _siteManager;
        private readonly UserManager<ReviewerUser> _userManager;

        public GroupData(IElasticGroupData elasticGroupData, IElasticGroupSampleData groupSampleData, IElasticChannelPropertiesData elasticChannelPropertiesData, IElasticBatchData elasticBatchData, IElasticPrintingData elasticPrintingData, IMessageData messageData, IChannelData channelData, ElasticSiteStore<ReviewerUser, ReviewerRole> siteManager, UserManager<ReviewerUser> userManager)
        {
            _elasticGroupData = elasticGroupData;
            _groupSampleData = groupSampleData;
            _elasticChannelPropertiesData = elasticChannelPropertiesData;
            _elasticBatchData = elasticBatchData;
            _elasticPrintingData = elasticPrintingData;
            _messageData = messageData;
            _channelData = channelData;
            _siteManager = siteManager;
            _userManager = userManager;
        }

        /// <summary>
        /// Returns the id string produced by the Elasticsearch store. Every channel must have a
        /// non-null Group, since both the channel records and the id lookup read x.Group.GroupId.
        /// </summary>
        public async Task<string> CreateCustomGroup(Group group)
        {
            if (group == null)
            {
                throw new ArgumentNullException($"Missing argument");
            }

            var channels = group.Channels.Select(x => new CustomChannelRecord()
            {
                ChannelId = x.ChannelNumber,
                ParentGroupId = x.Group.GroupId,
                ChannelType = x.ChannelType.ToString()

            }).ToList();

            // This list can repeat ids when several channels share a source group. The lookup
            // results are only matched by GroupId, so repeats do no harm.
            var groupIds = group.Channels.Select(x => x.Group.GroupId).ToList();
            var groupList = await GetGroupsByGroupIdsList(groupIds).ConfigureAwait(false);

            // Produces exactly one instrument record per distinct source group id, keeping the
            // first. For example, channels from groups A, A and B give two records, A and B. A
            // group missing from the lookup still gets a record, with empty name, instrument name
            // and MAC address.
            var customInstrumentRecord = group.Channels.Select(x =>
            {
                var sourceGroup = groupList?.FirstOrDefault(y => y.GroupId == x.Group.GroupId);
                return new CustomInstrumentRecord()
                {
                    GroupId = x.Group.GroupId,
                    GroupName = sourceGroup != null ? sourceGroup.GroupName : string.Empty,
                    InstrumentName = sourceGroup != null ? sourceGroup.Instrument.InstrumentName : string.Empty,
                    MacAddr = sourceGroup != null ? sourceGroup.Instrument.MacAddress : string.Empty,
                };
            }).GroupBy(x => x.GroupId).Select(g => g.First()).ToList();


            // The timestamp is stored in UTC. The site values "all" and "none" are saved as an
            // empty SiteId, and any other value is saved as given.
            var retVal = await _elasticGroupData.CreateCustomGroup(new CustomGroupRecord()
            {
                TimeStamp = DateTime.Now.ToUniversalTime(),
                Deleted = group.Deleted,
                Name = group.GroupName,
                Channels = channels,
                CustomInstruments = customInstrumentRecord,
                MessagesTypes = group.MessageTypes,
                BatchScope = group.BatchScope,
                SiteId = group.SiteId != "all" && group.SiteId != "none" ? group.SiteId : string.Empty,
            }).ConfigureAwait(false);

            return retVal;
        }

        public async Task<bool> CustomGroupExists(string groupId)
        {
            var retVal = await _elasticGroupData.CustomGroupExists(groupId).ConfigureAwait(false);
            return retVal;
        }

        public async Task<bool> CustomGroupExistsByName(string name)
        {
            var retVal = await _elasticGroupData.CustomGroupExistsByName(name).ConfigureAwait(false);
            return retVal;
        }

        /// <summary>
        /// Does nothing when no custom group exists for groupId. Otherwise it deletes the dependent
        /// data before the group record.
        /// </summary>
        public async Task DeleteCustomGroup(string groupId)
        {
            var customGroup = await _elasticGroupData.GetCustomGroup(groupId).ConfigureAwait(false);
            if (customGroup != null)
            {
                // also delete the channel properties of the channels for the custom group                
                foreach (var channel in customGroup.Channels)
                {
                    // Channel properties are keyed by the custom group id together with the
                    // channel's parent group, header type and channel number. Enum.Parse throws if
                    // the stored ChannelType string does not name a ChannelHeaderType member, and
                    // that stops the deletion partway.
                    var chProp = await _elasticChannelPropertiesData.GetSingleChannelPropertiesByChannelId(new PointProperties()
                    {
                        GroupId = groupId,
                        ParentGroupId = channel.ParentGroupId,
                        ChannelType = Enum.Parse<Evritor.Data.Uhh.FileRecord.ChannelHeaderType>(channel.ChannelType),
                        ChanNo = channel.ChannelId,
                    }).ConfigureAwait(false);
                    if (chProp != null)
                    {
                        await _elasticChannelPropertiesData.DeleteChannelProperties(chProp).ConfigureAwait(false);
                    }
                }

                // also delete the printing options of the custom group
                var printingOptions = await _elasticPrintingData.GetPrintingOptions(groupId).ConfigureAwait(false);
                if (printingOptions != null)
                {
                    await _elasticPrintingData.DeletePrintingOptions(printingOptions).ConfigureAwait(false);
                }

                // Runs only after the channel properties and printing options have been removed.
                await _elasticGroupData.DeleteCustomGroup(customGroup).ConfigureAwait(false);
            }
        }

        public async Task<CustomGroupRecord?> GetCustomGroupRecordByGroupId(string groupId)
        {
            var res = await _elasticGroupData.GetCustomGroup(groupId).ConfigureAwait(false);
            return res;
        }

        /// <summary>
        /// Loads every custom group, then fetches all referenced source groups in a single query
        /// over their distinct parent ids.
        /// </summary>
        public async Task<List<Group>> GetCustomGroups()
        {
            var newCustomGroups = await _elasticGroupData.GetCustomGroups().ConfigureAwait(false);
            var customGroups = newCustomGroups.ToList();
            var sourceGroupIds = customGroups.SelectMany(x => x.Channels.Select(y => y.ParentGroupId)).Distinct().ToList();
            var newSourceGroups = await _elasticGroupData.GetGroups(sourceGroupIds).ConfigureAwait(false);
            var sourceGroups = newSourceGroups.ToList();


            // only return custom groups that have 1 or more sourcegroups
            var retVal = customGroups.Where(x => x.Channels.Exists(y => sourceGroups.Exists(z => z.Id == y.ParentGroupId))).Select(x => ConvertCustomGroup(x, sourceGroups.Where(y => x.Channels.Select(z => z.ParentGroupId).Contains(y.Id)).ToList())).OrderByDescending(x => x.DataEnd).ToList();

            // The returned groups exclude any whose channels point to no existing source group.
            // Each remaining group is converted with only its own source groups and sorted by
            // DataEnd, newest first. For example, a group with channels from X and a deleted Y is
            // kept and built from X alone, while one with channels only from Y is dropped.
            return retVal;
        }

        /// <summary>
        /// Same filtering, conversion and ordering as the parameterless overload, limited to the
        /// custom groups whose ids are given.
        /// </summary>
        public async Task<List<Group>> GetCustomGroups(List<string> groupIds)
        {
            var newCustomGroups = await _elasticGroupData.GetCustomGroups(groupIds).ConfigureAwait(false);
            var customGroups = newCustomGroups.ToList();
            var sourceGroupIds = customGroups.SelectMany(x => x.Channels.Select(y => y.ParentGroupId)).Distinct().ToList();
            var newSourceGroups = await _elasticGroupData.GetGroups(sourceGroupIds).ConfigureAwait(false);
            var sourceGroups = newSourceGroups.ToList();


            // only return custom groups that have 1 or more sourcegroups
            var retVal = customGroups.Where(x => x.Channels.Exists(y => sourceGroups.Exists(z => z.Id == y.ParentGroupId))).Select(x => ConvertCustomGroup(x, sourceGroups.Where(y => x.Channels.Select(z => z.ParentGroupId).Contains(y.Id)).ToList())).OrderByDescending(x => x.DataEnd).ToList();

            return retVal;
        }

        /// <summary>
        /// Returns null when the record is missing. Unlike the list overloads, a group whose source
        /// groups no longer exist is still converted rather than filtered out.
        /// </summary>
        public async Task<Group?> GetCustomGroup(string groupId)
        {
            var customGroup = await _elasticGroupData.GetCustomGroup(groupId).ConfigureAwait(false);
            if (customGroup == null)
                return null;

            var sourceGroupIds = customGroup.Channels.Select(x => x.ParentGroupId).ToList();
            var sourceGroups = (await _elasticGroupData.GetGroups(sourceGroupIds).ConfigureAwait(false)).ToList();

            var retVal = ConvertCustomGroup(customGroup, sourceGroups);
            return retVal;
        }

        public async Task<Group?> GetCustomGroupWithPointPropertiesForChannelsList(string groupId)
        {
            var customGroup = await _elasticGroupData.GetCustomGroup(groupId).ConfigureAwait(false);
            if (customGroup == null)
                return null;

            var sourceGroupIds = customGroup.Channels.Select(x => x.ParentGroupId).ToList();
            var sourceGroups = (await _elasticGroupData.GetGroups(sourceGroupIds).ConfigureAwait(false)).ToList();
            ConvertCustomGroup(customGroup, sourceGroups);

            // add custom group info to the point properties if defined
            foreach (var group in sourceGroups)
            {
                // Runs one query per source group. It returns the properties stored for that
                // source group under this custom group's id.
                var props = await _elasticChannelPropertiesData.GetAllChannelPropertiesByGroupId(group.Id, customGroup.Id).ConfigureAwait(false);
                foreach (var ch in group.Channels)
                {
                    // With no stored properties, every channel of this source group has its
                    // property info cleared.
                    if (!props.Any())
                    {
                        ch.GroupChannelPropertyInfo = null;
                    }
                    else
                    {
                        // A channel matches a property on both header type and channel number. If
                        // several properties match, the last one wins. A channel with no match
                        // keeps whatever GroupChannelPropertyInfo it already had.
                        foreach (var prop in props)
                        {
                            if (ch.ChannelHeaderType == prop.ChannelHeaderType && ch.ChanNo == prop.ChanNo)
                            {
                                ch.GroupChannelPropertyInfo = prop;
                            }
                        }
                    }
                }
            }

            // Builds the result from the source groups whose channels now carry the custom group's
            // point properties.
            var retVal = ConvertCustomGroupWithPointProperties(customGroup, sourceGroups.ToList());
            return retVal;
        }

        /// <summary>
        /// Returns null when no batch has this id. Otherwise it returns the batch converted
        /// together with its owning group.
        /// </summary>
        public async Task<GroupBatch?> GetBatch(string batchId)
        {
            var batch = await _elasticBatchData.GetBatch(batchId).ConfigureAwait(false);
            if (batch == null)
                return null;

            // The batch Id is overwritten with the requested batchId before conversion.
            batch.Id = batchId;

            // Source groups are keyed by Id for ConvertBatches. ToDictionary throws if the store
            // returns two groups with the same Id.
            var groups = (await _elasticGroupData.GetGroups(new List<string> { batch.GroupId }).ConfigureAwait(false)).ToDictionary(x => x.Id);

            // The batch is wrapped in a one-item list to reuse the list converter. FirstOrDefault
            // yields null if the conversion produces no result.
            return ConvertBatches(new List<Batch> { batch }, groups).FirstOrDefault();
        }
    }
}
