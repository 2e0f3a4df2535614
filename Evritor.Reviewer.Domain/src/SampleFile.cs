/*
 * Locates one sample file for a group: its location, file name, and a start and end time.
 */
using System;

namespace Evritor.Reviewer.Domain
{
    public class SampleFile
    {
        public string GroupId { get; set; } = null!;
        public string FileLocation { get; set; } = null!;
        public string FileName { get; set; } = null!;
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
}
