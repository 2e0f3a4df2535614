using Evritor.Reviewer.Common.EsMigration;
using Nest;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// The program-wide settings document of the metadata index; the newest one (by TimeStamp)
    /// counts. ToDataModel gives the settings as the rest of the program uses them.
    /// </summary>
    public class GlobalOptions : BaseRecord
    {
        public GlobalOptions(string id)
        {
            Id = id;
        }

        [Keyword]
        public string Id { get; set; }

        [Date(Name = "@timestamp")]
        public DateTime TimeStamp { get; set; }

        public string CountryCode { get; set; }
        public string OutputLanguage { get; set; }
        public bool ShowTimeZone { get; set; }
        public int NumSpreadsheetRows { get; set; }
        public bool CustomGroupsEnabled { get; set; }
        public bool UsersCantSeeUnassignedViews { get; set; }
        public bool DisableAllBatches { get; set; }
        public List<KeyValuePair<string, bool>> PrintDetailFeatures { get; set; }
        public SyslogConfig SyslogConfig { get; set; }

        /// <summary>
        /// The same lists and syslog settings are handed over, not copied.
        /// </summary>
        public Data.GlobalOptions ToDataModel()
        {
            return new Data.GlobalOptions
            {
                Id = Id,
                CountryCode = CountryCode,
                OutputLanguage = OutputLanguage,
                ShowTimeZone = ShowTimeZone,
                NumSpreadsheetRows = NumSpreadsheetRows,
                CustomGroupsEnabled = CustomGroupsEnabled,
                UsersCantSeeUnassignedViews = UsersCantSeeUnassignedViews,
                DisableAllBatches = DisableAllBatches,
                PrintDetailFeatures = PrintDetailFeatures,
                SyslogConfig = SyslogConfig
            };
        }
    }
}
