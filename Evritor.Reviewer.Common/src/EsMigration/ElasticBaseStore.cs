using Microsoft.Extensions.Options;
using Nest;

namespace Evritor.Reviewer.Common.EsMigration
{
    /// <summary>
    /// Base of the identity stores: the NEST client built from the configured Elasticsearch
    /// location, and the options naming the index.
    /// </summary>
    public abstract class ElasticBaseStore<TUser, TRole>
        where TUser : class
        where TRole : class
    {
        protected ElasticBaseStore(IElasticClient nestClient, IOptions<ElasticOptions> options)
            : this(nestClient, options?.Value)
        {
        }

        protected ElasticBaseStore(IElasticClient nestClient, ElasticOptions options)
        {
            NestClient = nestClient;
            Options = options;
        }

        protected IElasticClient NestClient { get; }

        protected ElasticOptions Options { get; }

        /// <summary>
        /// The store's class and method, for error messages, for example
        /// "ElasticSiteStore`2.SetAsync".
        /// </summary>
        protected string GetMethodName(string methodName)
        {
            return GetType().Name + "." + methodName;
        }
    }
}
