/*
 * Pairs a channel number with a ChannelHeaderType, and maps both as keyword fields, including the
 * number.
 */
using Evritor.Data.Uhh.FileRecord;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    public class ChannelMatch
    {
        [Keyword]
        public int ChannelNo { get; set; }

        [Keyword]
        public ChannelHeaderType ChannelType { get; set; }
    }
}
