/*
 * Declares async queries that build a group sample from a query object, with a separate variant
 * for scheduled reports. It also covers sample statistics and batch lookup by id.
 */
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Domain.GroupSamples;
using Evritor.Reviewer.Domain.Queries;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IGroupSamples
    {
        Task<GroupSample> GetGroupSample(GroupSampleQuery groupSampleQuery);
        Task<GroupSample> GetGroupSampleForScheduledReport(GroupSampleQuery groupSampleQuery);
        Task<GroupSampleStatistics> GetGroupSampleStatistics(GroupSampleStatisticsQuery groupSampleStatisticsQuery);
        Task<Batch> GetBatch(string batchId);
    }
}
