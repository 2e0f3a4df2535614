/*
 * One printer entry: name, selection and removal flags, server id and a settings string.
 */
namespace Evritor.Reviewer.Domain
{
    public class Printer
    {
        public string PrinterName { get; set; } = null!;
        public bool Selected { get; set; }
        public string ServerId { get; set; } = null!;
        public bool Removed { get; set; }
        public string Settings { get; set; } = null!;
    }
}
