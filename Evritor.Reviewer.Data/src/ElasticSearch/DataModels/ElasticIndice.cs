using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// Elastic Search Index 
    /// Model for elasticIndice in database view 
    /// </summary>
    public class ElasticIndice
    {
        /// <summary>
        /// Both lists start empty so callers can add entries without a null check.
        /// </summary>
        public ElasticIndice()
        {
            Backups = new List<ElasticIndiceZipFile>();
            Snapshots = new List<ElasticIndiceZipFile>();
        }

        /// <summary>
        /// The Organisation ID
        /// </summary>
        public string OrganisationId { get; set; }

        /// <summary>
        /// Year this index was created
        /// </summary>
        public int Year { get; set; }

        /// <summary>
        /// Month this index was created
        /// </summary>
        public int Month { get; set; }

        /// <summary>
        /// Is Backup done
        /// </summary>
        public bool IsBackuped { get; set; }

        ///  <summary>
        ///  Size of the latest Backup zip file
        ///  Value of the first Backup or Snapshot zip file actually
        ///  </summary>
        public string BackupFileSize { get; set; }

        /// <summary>
        /// List of Backups zipped jsonlines files
        /// </summary>
        public List<ElasticIndiceZipFile> Backups { get; set; }

        /// <summary>
        /// List of Snapshots zipped jsonlines files
        /// </summary>
        public List<ElasticIndiceZipFile> Snapshots { get; set; }

        /// <summary>
        /// Name of the index
        /// </summary>
        [JsonProperty(PropertyName = "index")]
        public string Index { get; set; }

        [JsonProperty(PropertyName = "uuid")]
        public string Uuid { get; set; }

        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        /// <summary>
        /// Nullable so that a missing count in the index listing reads as null rather than zero.
        /// </summary>
        [JsonProperty(PropertyName = "docs.count")]
        public long?  DocCount { get; set; }

        /// <summary>
        /// Kept as text, as returned in the index listing, rather than parsed into a number.
        /// </summary>
        [JsonProperty(PropertyName = "store.size")]
        public string Size { get; set; }
    }
}
