using System;

namespace ReviewerServices.Data.Models
{
    /// <summary>
    /// Holds disk, memory and CPU figures together with license details; it has no entity mapping
    /// in the context.
    /// </summary>
    public class ElasticStats
    {
        public double TotalDiskSize { get; set; }
        public double FreeDiskSize { get; set; }
        public double ElasticsearchSize { get; set; }
        public bool IndexingEnable { get; set; }
        public ElasticStatStatusEnum DiskStatus { get; set; }
        public ElasticStatStatusEnum ElasticStatus { get; set; }
        public double TotalMemory { get; set; }
        public double FreeMemory { get; set; }
        public int FreeMemoryInPercent { get; set; }
        public float CpuPercent { get; set; }
        public string DatabaseMountName { get; set; }
        public string DatabasePath { get; set; }
        public Int32 Settings_MinFreeDiskSpace { get; set; }
        public Int32 Setting_MinFreeDiskSpaceWarning { get; set; }
        public Int32 Setting_MinFreeElasticSpaceWarning { get; set; }
        public string LicenseMode { get; set; }
        public int TrialDaysLeft { get; set; }
    }

    /// <summary>
    /// Disk and Elasticsearch states as the web service reports them in ElasticStats; it sends
    /// them by name, so the names are those of the web service's enum.
    /// </summary>
    public enum ElasticStatStatusEnum
    {
        Ok = 0,
        Warning = 1,
        Unknown = 2,
        ErrorDiskFull = 3
    }
}
