/*
 * Plain record of one batch: its name, owning group, start and end times, and an optional print
 * time.
 */
using System;

namespace Evritor.Reviewer.Domain
{
    public class Batch
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string GroupId { get; set; } = null!;
        public string BatchName { get; set; } = null!;
        /// <summary>
        /// Null when no print time has been set.
        /// </summary>
        public DateTime? Printed { get; set; }
    }
}
