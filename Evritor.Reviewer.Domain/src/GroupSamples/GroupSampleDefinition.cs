/*
 * Describes a named sample of a group between SampleStart and SampleEnd and holds data only.
 */
using System;

namespace Evritor.Reviewer.Domain.GroupSamples
{
    public class GroupSampleDefinition
    {
        public GroupDescription Group { get; set; }
        public string SampleName { get; set; }
        public DateTime SampleStart { get; set; }
        public DateTime SampleEnd { get; set; }
    }
}
