/*
 * A file ready to send: name, content type and raw bytes.
 */
namespace Evritor.Reviewer.Domain
{
    public class SampleFileExport
    {
        public string FileName { get; set; } = null!;
        public string ContentType { get; set; } = null!;
        public byte[] Content { get; set; } = null!;
    }
}
