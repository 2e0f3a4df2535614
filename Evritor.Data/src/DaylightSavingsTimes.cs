/*
 * Holds the start and end instants of one daylight saving period.
 */
using System;

namespace Evritor.Data
{
    public class DaylightSavingsTimes
    {
        public DateTimeOffset DstStart { get; set; }
        public DateTimeOffset DstEnd { get; set; }
    }
}
