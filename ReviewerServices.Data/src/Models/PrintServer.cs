/*
 * Holds a numeric Id alongside a string ServerId for a print server.
 */
namespace ReviewerServices.Data.Models
{
    public class PrintServer
    {
        public int Id { get; set; }
        public string ServerId { get; set; }
    }
}
