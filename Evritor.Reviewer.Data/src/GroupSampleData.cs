/*
 * Maps search-store batch and sample records into domain objects. GetBatch turns one stored batch
 * into a domain batch. GetGroupSampleStatistics gathers channel statistics for several groups over
 * one time window. Each group's non-zero data statuses are passed into its statistics query, and
 * each resulting row is tagged with its source group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evritor.Reviewer.Data.ElasticSearch.Interfaces;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;

namespace Evritor.Reviewer.Data
{
    public class GroupSampleData : IGroupSampleData
    {
        private readonly IElasticGroupSampleData _groupSampleData;
        private readonly IElasticBatchData _batchData;

        public GroupSampleData(IElasticGroupSampleData groupSampleData,  IElasticBatchData batchData)
        {
            _groupSampleData = groupSampleData;
            _batchData = batchData;
        }

        public async Task<Domain.Batch> GetBatch(string batchId)
        {
            // A missing batch gives null rather than throwing.
            var batch = await _batchData.GetBatch(batchId).ConfigureAwait(false);

            if (batch == null)
            {
                return null;
            }

            return new Domain.Batch
            {
                
                Start = batch.StartTime,
                End = batch.EndTime,
                GroupId = batch.GroupId,
                BatchName = batch.FieldData.Count > 0 ? batch.FieldData[0] :  string.Empty,
                Printed = batch.Printed

            };
        }

        public async Task<List<ChannelStatistics>> GetGroupSampleStatistics(List<Domain.Group> sourceGroups, DateTime start, DateTime end, int sampleInterval)
        {
            if (sourceGroups == null) throw new ArgumentNullException("Missing argument");

            var result = new List<ChannelStatistics>();

            foreach (var sourceGroup in sourceGroups)
            {
                var data = await _groupSampleData.GetDataStatuses(sourceGroup.GroupId, start, end).ConfigureAwait(false);
                // Only entries whose status is not zero are passed on. If the lookup returns null,
                // the `?.` carries null through to the statistics query.
                var dataStatus = data?.Where(st => st.Status != 0).ToList();

                var groupStats = await _groupSampleData.GetGroupSampleStatistics(sourceGroup.GroupId, sourceGroup.Channels, dataStatus, start, end, sampleInterval)
                    .ConfigureAwait(false);

                // Each statistic points back to the group object that was passed in, not to a
                // copy.
                groupStats.ForEach(x => x.Group = sourceGroup);

                // Results are appended group by group, so the output follows the order of
                // sourceGroups.
                result.AddRange(groupStats);
            }

            return result;
        }

    }
}
