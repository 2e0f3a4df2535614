namespace Evritor.Reviewer.Common.EsMigration
{
    /// <summary>
    /// Where the identity stores keep their documents, and the docType names of the documents the
    /// stores search for.
    /// </summary>
    public class ElasticOptions
    {
        public const string Groups = "groups";
        public const string Sites = "sites";
        public const string UserLogs = "logs";
        public const string IdentityOptionType = "identityOptions";
        public const string GlobalOptions = "globalOptions";

        /// <summary>
        /// Most hits one search returns, the largest result window Elasticsearch allows by default.
        /// </summary>
        public const int DefaultQuerySize = 10000;

        /// <summary>
        /// The index holding users, roles, groups, sites, logs and identity settings.
        /// </summary>
        public string Index { get; set; } = "identity";

        /// <summary>
        /// The program's data folder; the user audit log is written below it.
        /// </summary>
        public string DataPath { get; set; }
    }
}
