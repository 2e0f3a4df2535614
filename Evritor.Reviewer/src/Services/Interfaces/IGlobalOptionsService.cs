/*
 * Declares paired async get and set calls for the global options and for the syslog configuration;
 * each setter takes the same type its getter returns.
 */
using Evritor.Reviewer.Data;

namespace Evritor.Reviewer.Services.Interfaces
{
    public interface IGlobalOptionsService
    {
        Task<GlobalOptions> GetGlobalOptions();
        Task SetGlobalOptions(GlobalOptions globalOptions);
        Task<Evritor.Reviewer.Data.ElasticSearch.DataModels.SyslogConfig> GetSyslogConfig();
        Task SetSyslogConfig(Evritor.Reviewer.Data.ElasticSearch.DataModels.SyslogConfig syslogConfig);
    }
}
