/*
 * Role document stored under the "roles" relation. Its Name setter also derives Normalized through
 * GenerateSlug, so the two stay in step, and a null name gives a null Normalized.
 */
using AspNetCore.Identity.ElasticSearch;
using Nest;

namespace AspNetCore.Identity.ElasticSearch
{
    [ElasticsearchType(RelationName = "roles", IdProperty = "Id")]
    public class ElasticRole : ElasticBaseRecord
    {
        private string _name = string.Empty;

        [Text]
        public string Name
        {
            // This is needed to calculate Normalized automatically
            set
            {
                _name = value;
                Normalized = _name?.GenerateSlug();
            }
            get => _name;
        }
    }
}
