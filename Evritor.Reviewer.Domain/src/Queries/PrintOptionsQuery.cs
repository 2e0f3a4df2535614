/*
 * Identifies a group and a user for a print options lookup.
 */
namespace Evritor.Reviewer.Domain.Queries
{
    public class PrintOptionsQuery
    {
        public string GroupId { get; set; }
        public string UserName { get; set; }
    }
}
