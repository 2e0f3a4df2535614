/*
 * Holds the settings for exporting a group's channel list. The two read-only properties turn the
 * chosen PaperSize into fixed content dimensions, and any other size falls back to the A4 values.
 */
using Evritor.Reviewer.Domain.Enumerations;
using Evritor.Reviewer.Domain.GroupSamples;

namespace Evritor.Reviewer.Domain.Exports
{
    public class ChannelListExportDefinition
    {
        public string GroupId { get; set; }
        public Group Group { get; set; }
        public bool UsePointProperties { get; set; }
        public string HeaderImage { get; set; }
        public PaperSize PaperSize { get; set; }
        public string PrintAuthorisingUser { get; set; }
        public string Language { get; set; }

        /// <summary>
        /// The value follows PaperSize; for example, A3 gives 385 and Tabloid gives the same 277 as
        /// A4.
        /// </summary>
        public int ContentHeight
        {
            get
            {
                return this.PaperSize switch
                {
                    PaperSize.A4 => 277,
                    PaperSize.A3 => 385,
                    PaperSize.Letter => 270,
                    PaperSize.Tabloid => 277,
                    PaperSize.Ledger => 397,
                    _ => 277,
                };
            }
        }
        /// <summary>
        /// The value follows PaperSize; for example, Ledger gives 221 and any unlisted size gives
        /// 175.
        /// </summary>
        public int ContentWidth
        {
            get
            {
                return this.PaperSize switch
                {
                    PaperSize.A4 => 175,
                    PaperSize.A3 => 239,
                    PaperSize.Letter => 195,
                    PaperSize.Tabloid => 175,
                    PaperSize.Ledger => 221,
                    _ => 175,
                };
            }
        }
    }
}
