/*
 * Declares asynchronous storage for channel property records: one read that returns a single
 * record from point properties, one that lists a group's records, and whole-record create, update
 * and delete calls.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Evritor.Reviewer.Domain;

namespace Evritor.Reviewer.Data.ElasticSearch.Interfaces
{
    /// <summary>
    /// Per-channel settings, looked up by group id and optional custom group id.
    /// </summary>
    public interface IElasticChannelPropertiesData
    {
        /// <summary>
        /// The key passed here is a whole PointProperties value, not a bare channel id string.
        /// </summary>
        Task<ChannelPropertiesRecord> GetSingleChannelPropertiesByChannelId(PointProperties pointProperties);

        Task<List<ChannelPropertiesRecord>> GetAllChannelPropertiesByGroupId(string groupId, string customGroupId = null);

        Task CreateChannelProperties(ChannelPropertiesRecord channelProperties);

        Task UpdateChannelProperties(ChannelPropertiesRecord channelProperties);

        Task DeleteChannelProperties(ChannelPropertiesRecord channelProperties);
    }
}
