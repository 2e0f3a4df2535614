/*
 * Updates channel point properties on behalf of a given user, asynchronously.
 */
using System.Threading.Tasks;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Domain;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IChannelPropertiesService
    {
        Task UpdateChannelsProperties(ReviewerUser user, PointProperties pointProperties);
    }
}
