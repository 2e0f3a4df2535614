using Newtonsoft.Json;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// Stats used on the Elastic Stat page
    /// </summary>
    public class ElasticStats
    {
        
        /// <summary>
        /// Total disk drive size
        /// </summary>
        public double TotalDiskSize { get; set; }

        /// <summary>
        /// Free disk drive size
        /// </summary>
        public double FreeDiskSize { get; set; }

        /// <summary>
        /// ElasticSearch size on disk
        /// </summary>
        public double ElasticsearchSize { get; set; }

        /// <summary>
        /// ElasticSearch max disk size
        /// </summary>
        public double ElasticsearchMaxSize { get; set; }

        /// <summary>
        /// Is Elastic Search Indexing enabled
        /// </summary>
        public bool IndexingEnable { get; set; }
        
        /// <summary>
        /// Disk Status
        /// </summary>
        public ElasticStatStatusEnum DiskStatus { get; set; }

        /// <summary>
        /// Elastic Search Status
        /// </summary>
        public ElasticStatStatusEnum ElasticStatus { get; set; }

        /// <summary>
        /// Total Memory
        /// </summary>
        public double TotalMemory { get; set; }

        /// <summary>
        /// Free Memory
        /// </summary>
        public double FreeMemory { get; set; }

        /// <summary>
        /// Free memory in percent
        /// </summary>
        public int FreeMemoryInPercent { get; set; }

        /// <summary>
        /// CPU Usage in percent
        /// </summary>
        public float CpuPercent { get; set; }
        
        /// <summary>
        /// Minimum Disk Space remaining on the disk for elasticsearch
        /// </summary>
        public int Settings_MinFreeDiskSpace { get; set; }
        
        /// <summary>
        /// Minimum percentage of Disk Space remaining on the disk to issue a warning
        /// </summary>
        public int Setting_MinFreeDiskSpaceWarning { get; set; }

        /// <summary>
        /// Minimum Disk Space remaining on the disk for elasticsearch to issue a warning
        /// </summary>
        public int Setting_MinFreeElasticSpaceWarning { get; set; }

        /// <summary>
        /// Mode of the Product Licence. Evaluation? Active?
        /// </summary>
        public string LicenseMode { get; set; }

        /// <summary>
        /// Trial Days left until the End of the Evaluation
        /// </summary>
        public int TrialDaysLeft { get; set; }
    }
}
