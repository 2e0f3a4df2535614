/*
 * Holds a printer's name and whether it is selected, keyed by Id.
 */
namespace ReviewerServices.Data.Models
{
    public class Printer
    {
        public int Id { get; set; }
        public string PrinterName { get; set; }
        public bool Selected { get; set; }
    }
}
