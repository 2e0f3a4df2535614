using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    public class ChannelValues
    {
        /// <summary>
        /// The channel PV values.
        /// </summary>
        [Number(NumberType.Double)]
        public List<double> PvValues { get; set; }
    }
}
