/*
 * Content and style holder for one SVG text label, which ArcText reads when writing its text
 * attributes.
 */
namespace Evritor.Reviewer.Services.ExportFormatting.Html.Models
{
    public class Text
    {
        public string Value { get; set; } = null!;
        public string Colour { get; set; } = null!;
        public float FontSize { get; set; }
        public string FontFamily { get; set; } = null!;
        public bool IsBold { get; set; }
    }
}
