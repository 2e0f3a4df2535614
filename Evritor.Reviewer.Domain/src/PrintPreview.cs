/*
 * Wraps the content string of one print preview.
 */
namespace Evritor.Reviewer.Domain
{
    public class PrintPreview
    {
        public string Content { get; set; } = null!;
    }
}
