using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    public class ChannelValues
    {
        /// <summary>
        /// The channel PV values.
        /// </summary>
        [Nested(IncludeInParent = true)]
        public List<double> PvValues { get; set; }
    }
}
