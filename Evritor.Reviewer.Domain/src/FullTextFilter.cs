/*
 * Two flags choosing whether full-text filtering covers batch fields and batch values.
 */
namespace Evritor.Reviewer.Domain
{
    public class FullTextFilter
    {
        public bool BatchField { get; set; }
        public bool BatchValue { get; set; }
    }
}
