/*
 * Declares two asynchronous reads: channel statistics over a list of source groups for a time
 * window and sample interval, and a batch by id.
 */
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.Channels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Data.Interfaces
{
    public interface IGroupSampleData
    {
        Task<List<ChannelStatistics>> GetGroupSampleStatistics(List<Group> sourceGroups, DateTime start, DateTime end, int sampleInterval);
        Task<Batch> GetBatch(string batchId);
    }
}
