/*
 * Holds global settings in a plain settable object and turns them into the ElasticSearch data
 * model's GlobalOptions through ToElasticModel, which assigns each of its ten properties by name
 * with no checks or defaults of its own.
 */
using System.Collections.Generic;
using ElasticDataModel = Evritor.Reviewer.Data.ElasticSearch.DataModels;

namespace Evritor.Reviewer.Data
{
    public class GlobalOptions
    {
        public string Id { get; set; }
        public string CountryCode { get; set; }
        public string OutputLanguage { get; set; }
        public bool ShowTimeZone { get; set; }
        public int NumSpreadsheetRows { get; set; }
        public bool CustomGroupsEnabled { get; set; }
        public bool UsersCantSeeUnassignedViews { get; set; }
        public bool DisableAllBatches { get; set; }

        /// <summary>
        /// Ordered string keys, each with a boolean flag; being a list rather than a dictionary, it
        /// can hold the same key more than once.
        /// </summary>
        public List<KeyValuePair<string, bool>> PrintDetailFeatures { get; set; }
        /// <summary>
        /// Already of the ElasticSearch model type, so ToElasticModel assigns it with no conversion
        /// step.
        /// </summary>
        public ElasticSearch.DataModels.SyslogConfig SyslogConfig { get; set; }

        /// <summary>
        /// Any property never set carries its default value into the result: null for the strings,
        /// the list and SyslogConfig, false for the flags and 0 for NumSpreadsheetRows.
        /// </summary>
        public ElasticDataModel.GlobalOptions ToElasticModel()
        {
            return new ElasticDataModel.GlobalOptions("")
            {
                Id = Id,
                CountryCode = CountryCode,
                OutputLanguage = OutputLanguage,
                ShowTimeZone = ShowTimeZone,
                NumSpreadsheetRows = NumSpreadsheetRows,
                CustomGroupsEnabled = CustomGroupsEnabled,
                PrintDetailFeatures = PrintDetailFeatures,
                SyslogConfig = SyslogConfig,
                UsersCantSeeUnassignedViews = UsersCantSeeUnassignedViews,
                DisableAllBatches = DisableAllBatches
            };
        }
    }
}
