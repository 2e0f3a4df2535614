/*
 * Holds an exported file's name, content type and raw bytes.
 */
namespace Evritor.Reviewer.Domain.GroupSamples
{
    public class GroupSampleExport
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public byte[] Content { get; set; }
    }
}
