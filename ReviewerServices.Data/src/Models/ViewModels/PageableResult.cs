/*
 * Wraps a sequence of class-typed items in Data with a Total count, plus the same Acknowleged and
 * NotAcknowleged counts as NotificationCountResponse.
 */
using System.Collections.Generic;

namespace ReviewerServices.Data.Models.ViewModels
{
    public class PageableResult<T>
        where T : class
    {
        public int Total { get; set; }
        public IEnumerable<T> Data { get; set; }
        public int Acknowleged { get; set; }
        public int NotAcknowleged { get; set; }
    }
}
