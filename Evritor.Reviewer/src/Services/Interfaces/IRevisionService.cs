/*
 * Declares reading the current security-addon revisions and incrementing the security or
 * configuration revision, each increment returning a string. It also lists revisions between two
 * dates.
 */
using Evritor.Reviewer.Data.ElasticSearch;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IRevisionService
    {
        Task<SecurityAddonRevisions> GetRevisionsAsync();
        Task<string> IncrementSecurityRevisionAsync();
        Task<string> IncrementConfigurationRevisionAsync();
        Task<List<SecurityAddonRevisions>> GetRevisionsAsync(DateTime start, DateTime end);
    }
}
