/*
 * Carries the display state of one index's migration, with its size as preformatted text and
 * separate flags for running, completed, automatic start, deletion and validity.
 */
using Nest;

namespace Evritor.Reviewer.Api.Migration.Data
{
    public class MigrationStatusTaskModel
    {
        public string IndexName { get; set; }

        public int Month { get; set; }

        public int Year { get; set; }

        public string Size { get; set; }

        public long DocCount { get; set; }

        public long MigratedDocumentsCount { get; set; }

        public string Status { get; set; }

        public bool Running { get; set; }
        public bool Completed { get; set; }

        public bool Automatic { get; set; }

        public bool Deleted { get; set; }

        public bool IsValid { get; set; }

        public string ErrorMessage { get; set; }
    }
}
