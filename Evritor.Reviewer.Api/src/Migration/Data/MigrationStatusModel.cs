/*
 * Summarises a migration for display as one row per index in Tasks. Totals and flags are derived
 * from those rows on every read: document totals are sums over the rows, and Running is true if
 * any row is running. ES5ServiceId is the only value stored besides the list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evritor.Reviewer.Api.Migration.Data
{
    public class MigrationStatusModel
    {
        public MigrationStatusModel()
        {
            this.Tasks = new List<MigrationStatusTaskModel>();
        }

        public List<MigrationStatusTaskModel> Tasks { get; set; }

        public long? DocumentsCount
        {
            get
            {
                return this.Tasks == null ? 0 : this.Tasks.Sum(x => x.DocCount);
            }
        }

        public long? MigratedDocumentsCount
        {
            get
            {
                return this.Tasks == null ? 0 : this.Tasks.Sum(x => x.MigratedDocumentsCount);
            }
        }

        public string ES5ServiceId { get; set; }

        public bool Running
        {
            get
            {
                return this.Tasks != null && this.Tasks.Any(x => x.Running);
            }
        }

        public bool IsValid
        {
            get
            {
                // An empty or null task list counts as valid; a single row with IsValid false
                // makes the whole model invalid.
                return this.Tasks == null ? true : this.Tasks.Any(x => x.IsValid == false) == false;
            }
        }
    }
}
