using Evritor.Data.Uhh.FileRecord;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// How a channel's process value is represented: which of the recorded values is the one shown.
    /// </summary>
    public class PvRep
    {
        public PvRep()
        {
        }

        /// <summary>
        /// A copy of another representation; null gives the default.
        /// </summary>
        public PvRep(PvRep pvRep)
        {
            if (pvRep != null)
            {
                ChannelDataValue = pvRep.ChannelDataValue;
            }
        }

        public ChannelValueConfiguration ChannelDataValue { get; set; }

        public override string ToString()
        {
            return ChannelDataValue.ToStringOrEmpty();
        }
    }
}
