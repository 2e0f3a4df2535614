/*
 * Builds SVG markup that draws a label along an elliptical arc. It writes an invisible path
 * holding the arc geometry, then a text element whose textPath points back at that path through
 * PathId. The Text instance supplies the label content and styling.
 */
using System;

namespace Evritor.Reviewer.Services.ExportFormatting.Html.Models
{
    public class ArcText
    {
        public string PathId { get; set; } = null!;

        public float XStart { get; set; }
        public float YStart { get; set; }

        public float RadiusX { get; set; }
        public float RadiusY { get; set; }

        public int LargeArcFlag { get; set; }
        public int SweepFlag { get; set; }

        public float XAxisRotation { get; set; }

        public float XEnd { get; set; }
        public float YEnd { get; set; }

        public Text Text { get; set; } = null!;

        /// <summary>
        /// Every number is formatted with the invariant culture, so decimals always use a dot, as
        /// SVG path data expects. The font-family attribute is left out when FontFamily is an empty
        /// string, and bold is added only when IsBold is set.
        /// </summary>
        public string SvgTag()
        {
            //path needs tp exist before text referencies it
            string arcText = FormattableString.Invariant($"<path id=\"{PathId}\" fill=\"none\" d=\"M{XStart},{YStart} A{RadiusX},{RadiusY} {XAxisRotation} {LargeArcFlag},{SweepFlag} {XEnd},{YEnd}\" />");
            arcText += FormattableString.Invariant($"<text fill=\"{Text.Colour}\" font-size=\"{Text.FontSize}\"");

            if (Text.FontFamily != string.Empty)
            {
                arcText += FormattableString.Invariant($" font-family=\"{Text.FontFamily}\"");
            }

            if(Text.IsBold)
            {
                arcText += FormattableString.Invariant($" font-weight=\"bold\"");
            }

            arcText += FormattableString.Invariant($"> <textPath xlink:href=\"#{PathId}\">{Text.Value}</textPath></text>");
            return arcText;
        }
    }
}
