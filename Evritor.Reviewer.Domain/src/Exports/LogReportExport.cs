/*
 * Holds a finished file: its name, content type and raw bytes.
 */
namespace Evritor.Reviewer.Domain.Exports
{
    public class LogReportExport
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public byte[] Content { get; set; }
    }
}
