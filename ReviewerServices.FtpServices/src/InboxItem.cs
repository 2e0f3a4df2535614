/*
 * Mutable data holder for one inbox file's path, extension, size, UTC creation time and attempts.
 */
using System;

namespace ReviewerServices.FtpServices
{
    public class InboxItem
    {
        public string FilePath { get; set; }
        public string FileExtension { get; set; }
        public int FileSize { get; set; }
        public DateTime CreationTimeUtc { get; set; }
        public int NumberOfAttempts  { get; set; }
    }
}
