/*
 * Plain property bag with no behaviour, pairing an FtpServer and a directory with one entry's
 * name, size, modification time and InstId.
 */
namespace ReviewerServices.FtpServices
{
    using System;

    using ReviewerServices.Data.Models;

    public class FtpDirectoryListing
    {
        public FtpServer FtpServer { get; set; }
        public string DirectoryName { get; set; }

        public string Name { get; set; }

        public long Size { get; set; }

        public DateTime DateModified { get; set; }

        public long InstId { get; set; }
    }
}
