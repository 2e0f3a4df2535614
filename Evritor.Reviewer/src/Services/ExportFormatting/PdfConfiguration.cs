using Evritor.Reviewer.Domain.Exports;

namespace Evritor.Reviewer.Services.ExportFormatting
{
    /// <summary>
    /// Small configuration class to setup an A4 landscape page layout
    /// </summary>
    public class PdfConfiguration
    {
        //PAGE
        public int PaperWidth { get; set; } = 210;//  210mm // a4 size
        /// <summary>
        /// The defaults are A4 portrait sizes in millimetres. The page properties below swap them
        /// to give a landscape layout.
        /// </summary>
        public int PaperHeight { get; set; } = 297;          //  297mm

        /// <summary>
        /// This is the useable area to render the canvas the rest 
        /// is the margin
        /// </summary>
        public float PageWidth
        {
            get
            {
                // The landscape width is taken from PaperHeight, for example 297 − 5 − 5 = 287 mm.
                return PaperHeight - LeftMargin - RightMargin;
            }
        }

        public float PageHeight
        {
            get
            {
                // The landscape height is taken from PaperWidth, for example 210 − 5 − 5 = 200 mm.
                return PaperWidth - TopMargin - BottomMargin;
            }
        }

        public int LeftMargin { get; set; } = 5;          // left-margin
        public int RightMargin { get; set; } = 5;         // right-margin
        public int TopMargin { get; set; } = 5;         // top-margin
        public int BottomMargin { get; set; } = 5;          // bottom-margin
        public int FontHeight { get; set; } = 4;            // default font-height
        public int LogoHeight { get; set; } = 15;           // logo height
        public int PaddingBelowHeader { get; set; } = 2;                // padding below the header

        /// <summary>
        /// Height of the header, equal to the logo height
        /// </summary>
        public int HeaderHeight
        {
            get
            {
                return LogoHeight;
            }
        }

        /// <summary>
        /// Area for chart rendering minus footer and header
        /// </summary>
        public float ChartHeight
        {
            get
            {
                // With the defaults this is 200 − 15 − 6 = 179 mm. It becomes negative if the
                // header and footer are taller than the page.
                return this.PageHeight - this.HeaderHeight - FooterHeight;
            }
        }
        public int FooterHeight { get; set; } = 6;
        public int TitleLeftMargin { get; set; } = 10;
        public int MessageIndicatorHeight { get; set; } = 4;
        public int MessageIndicatorSpacing { get; set; } = 10;
        public int MessageIndicatorWidth { get; set; } = 8;
        /// <summary>
        /// The font size for the footer texts
        /// </summary>
        public int FooterFontSize { get; set; } = 11;
        ChartExportDefinition _exportDefinition;
        public PdfConfiguration(ChartExportDefinition exportDefinition)
        {
            _exportDefinition = exportDefinition;
        }

    }
}
