/*
 * Holds a time window, authorising and requesting user names, print options, a search term and
 * selected log types, with no behaviour.
 */
using System;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain.Queries
{
    public class PageableQuery
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string PrintAuthorisingUserName { get; set; }
        public string UserName { get; set; }
        public PrintOptions Options { get; set; }
        public string SearchTerm { get; set; }
        public List<string> SelectedLogTypes { get; set; }
    }
}
