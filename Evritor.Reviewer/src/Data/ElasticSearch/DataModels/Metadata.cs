#pragma warning disable CS1591
namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    using Nest;
    using static Nest.Infer;
}
#pragma warning restore CS1591
