/*
 * Plain data carriers for scheduling. One tells whether a task may start and gives its description
 * and fire time. The other holds a group's scheduled report items, its id and name, and the
 * channels of its parent group.
 */
using System;
using System.Collections.Generic;
using Evritor.Reviewer.Domain.Channels;

namespace Evritor.Reviewer.Services
{
    public class TaskCanStartResponse
    {
        public bool CanStart { get; set; }
        public string JobDescription { get; set; }
        public DateTimeOffset CurrentFire { get; set; }
    }
    public class ScheduledReportsResponse
    {
        public string GroupId { get; set; }
        public string GroupName { get; set; }
        public List<ChannelDescription> ParentGroupChannels { get; set; }
        
        public List<Scheduler.Data.ScheduledReportItem> Reports { get; set; }
    }
}
