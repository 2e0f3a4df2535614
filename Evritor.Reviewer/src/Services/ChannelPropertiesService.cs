using System.Threading.Tasks;
using Evritor.Reviewer.Data;
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Services.Interfaces;

namespace Evritor.Reviewer.Services
{
    /// <summary>
    /// Class to manage the properties of the channels
    /// </summary>
    public class ChannelPropertiesService : IChannelPropertiesService
    {

        private IChannelData _channelData;

        /// <summary>
        /// Constructor for the ChannelPropertiesService
        /// </summary>
        /// <param name="channelData"></param>
        public ChannelPropertiesService(
            IChannelData channelData
            )
        {
            _channelData = channelData;
        }

        /// <summary>
        /// public method to update the ChannelsProperties
        /// </summary>
        /// <param name="user"></param>
        /// <param name="pointProperties"></param>
        /// <returns></returns>
        public async Task UpdateChannelsProperties(ReviewerUser user,PointProperties pointProperties)
        {
               await _channelData.UpdateGroupChannelsPointProperties(pointProperties).ConfigureAwait(false);
        }
    }
}
