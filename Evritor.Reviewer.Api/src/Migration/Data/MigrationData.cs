/*
 * Stores one migration run as an Elasticsearch document of type migrationData. It holds the source
 * indices to move, the per-index tasks that track progress, who started the run, and when.
 * Progress figures are computed from those two lists on every read rather than stored, so they
 * follow the tasks as they are updated. Null lists read as zero counts or as no current task.
 */
using Evritor.Reviewer.Data.ElasticSearch.DataModels;
using Nest;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evritor.Reviewer.Api.Migration.Data
{
    [ElasticsearchType(Name = "migrationData")]
    public class MigrationData : BaseGroupRecord
    {
        private DateTime _migrationStartDate;
        private DateTime _migrationEndDate;
        private string _userName;
        private string _email;

        public MigrationData()
        {
            this.Indices = new List<IndicesResponse>();
            this.Tasks = new List<MigrationTask>();
            // Every new instance gets a fresh GUID string as its Id, including instances created
            // empty.
            this.Id = Guid.NewGuid().ToString();
        }

        public MigrationData(List<IndicesResponse> indices)
        {
            // Copies the list, so later changes to the caller's list do not affect this record,
            // though both lists share the same IndicesResponse items. A null argument throws
            // ArgumentNullException from the List constructor.
            this.Indices = new List<IndicesResponse>(indices);
            this.Tasks = new List<MigrationTask>();
            this.Id = Guid.NewGuid().ToString();
        }

        public bool StartedAutomatic { get; set; }

        public DateTime MigrationStartDate
        {
            get
            {
                return _migrationStartDate;
            }
            set
            {
                _migrationStartDate = value;
            }
        }

        public DateTime MigrationEndDate
        {
            get
            {
                return _migrationEndDate;
            }
            set
            {
                _migrationEndDate = value;
            }
        }
        
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
            }
        }

        public List<IndicesResponse> Indices { get; set; }

        public List<MigrationTask> Tasks { get; set; }

        public MigrationTask CurrentTask
        {
            get
            {
                if (this.Tasks != null)
                {
                    // Returns the first unfinished task in list order. It returns null when every
                    // task is finished or the list is empty.
                    return this.Tasks.FirstOrDefault(x => x.Finished == false);
                }
                else
                {
                    return null;
                }
            }
        }

        public int IndexCount
        {
            get
            {
                if (this.Indices != null)
                {
                    return this.Indices.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        public int MigratedIndexCount
        {
            get
            {
                if (this.Tasks != null)
                {
                    // Counts finished tasks, not indices, so it matches IndexCount only when there
                    // is exactly one task per index.
                    return this.Tasks.Count(x => x.Finished);
                }
                else
                {
                    return 0;
                }
            }
        }


        public long? DocumentsCount
        {
            get
            {
                if (this.Indices != null)
                {
                    return this.Indices.Sum(x => x.DocCount);
                }
                else
                {
                    return 0;
                }
            }
        }

        public long? MigratedDocumentsCount
        {
            get
            {
                if (this.Tasks != null)
                {
                    // Finished tasks add their index's full DocCount; unfinished ones add their
                    // live RunningTaskDocumentCount. Finished tasks of 100 and 50 documents plus
                    // one running at 30 give 180. A finished task with no Indice throws here.
                    var count = this.Tasks.Where(x => x.Finished).Sum(x => x.Indice.DocCount) + this.Tasks.Where(x => x.Finished == false).Sum(x => x.RunningTaskDocumentCount);
                    return count;
                }
                else
                {
                    return 0;
                }
            }
        }

        public long DocumentsSize
        {
            get
            {
                if (this.Indices != null)
                {
                    return this.Indices.Sum(x => x.Size);
                }
                else
                {
                    return 0;
                }
            }
        }

        public long? MigratedDocumentsSize
        {
            get
            {
                // Unlike MigratedDocumentsCount, only finished tasks count here, so size progress
                // moves one whole index at a time. Finished indices of size 2000 and 500, plus one
                // half done, give 2500.
                return this.Tasks == null ? 0 : this.Tasks.Where(x => x.Finished).Sum(x => x.Indice.Size);
            }
        }
    }
}
