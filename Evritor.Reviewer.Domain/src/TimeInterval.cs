/*
 * A start and end time pair; no check keeps start before end.
 */
using System;

namespace Evritor.Reviewer.Domain
{
    public class TimeInterval
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
}
