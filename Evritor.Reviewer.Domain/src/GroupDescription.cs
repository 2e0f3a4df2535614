/*
 * Describes one group: id, name and number, the span of its data, daylight saving rules, a
 * timezone offset and the instrument it belongs to.
 */
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using System;

namespace Evritor.Reviewer.Domain
{
    public class GroupDescription
    {
        public string GroupId { get; set; } = null!;
        public string GroupName { get; set; } = null!;
        public int GroupNo { get; set; }
        public DateTime DataStart { get; set; }
        public DateTime DataEnd { get; set; }
        public DaylightSavings DaylightSavings { get; set; } = null!;
        public int TimezoneOffset { get; set; }
        public Instrument Instrument { get; set; } = null!;
    }
}
