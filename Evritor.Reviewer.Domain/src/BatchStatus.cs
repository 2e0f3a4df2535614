/*
 * Plain record of one batch status change: when it happened, its BatchStatusType, the acting user,
 * signing and authorizing users and a detail text.
 */
using Evritor.Reviewer.Domain.Enumerations;
using System;

namespace Evritor.Reviewer.Domain
{
    public class BatchStatus
    {
        public DateTime Date { get; set; }
        public BatchStatusType BatchStatusType { get; set; }
        public string User { get; set; } = null!;
        public string SignedBy { get; set; } = null!;
        public string AuthorizedBy { get; set; } = null!;
        public string StatusDetailText { get; set; } = null!;
    }
}
