/*
 * Record of one printed file: when it was created, its path and name, and the group, batch id,
 * batch name and batch end it came from.
 */
using System;

namespace Evritor.Reviewer.Domain
{
    public class PrintEntry
    {
        public DateTime Created { get; set; }
        public string FilePath { get; set; } = null!;
        public string GroupId { get; set; } = null!;
        public string BatchId { get; set; } = null!;
        public string BatchName { get; set; } = null!;
        public DateTime BatchEnd { get; set; }
        public string FileName { get; set; } = null!;
    }
}
