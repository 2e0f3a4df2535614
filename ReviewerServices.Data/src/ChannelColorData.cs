using Evritor.Data.Uhh.FileRecord;

namespace Evritor.Reviewer.Data
{
    /// <summary>
    /// The recorders' channel colour numbers, in the order of UhhPenColor, as 0xRRGGBB values.
    /// </summary>
    public static class ChannelColorData
    {
        /// <summary>
        /// Keyed by the enum, so the order of the entries does not matter to lookups. A colour
        /// named twice makes the initializer throw when the class is first used, and the class then
        /// stays unusable for the rest of the process. Every value fits in 24 bits, with the top
        /// byte zero.
        /// </summary>
        private static readonly Dictionary<UhhPenColor, int> RgbColors = new Dictionary<UhhPenColor, int>
        {
            { UhhPenColor.Red, 0xFF0000 },
            { UhhPenColor.Blue, 0x0000FF },
            { UhhPenColor.Green, 0x00A000 },
            { UhhPenColor.Honey, 0xE0A030 },
            { UhhPenColor.Violet, 0x8000FF },
            { UhhPenColor.Russet, 0x80461B },
            { UhhPenColor.DarkBlue, 0x00008B },
            { UhhPenColor.Jade, 0x00A86B },
            { UhhPenColor.Magenta, 0xFF00FF },
            { UhhPenColor.DuskyRose, 0xC08081 },
            { UhhPenColor.Yellow, 0xFFFF00 },
            { UhhPenColor.PowderBlue, 0xB0E0E6 },
            { UhhPenColor.DarkRed, 0x8B0000 },
            { UhhPenColor.Avocado, 0x568203 },
            { UhhPenColor.Indigo, 0x4B0082 },
            { UhhPenColor.DarkBrown, 0x5C4033 },
            { UhhPenColor.Aegean, 0x1F456E },
            { UhhPenColor.Cyan, 0x00FFFF },
            { UhhPenColor.Aubergine, 0x3D0734 },
            { UhhPenColor.DarkOrange, 0xFF8C00 },
            { UhhPenColor.PaleYellow, 0xFFFF99 },
            { UhhPenColor.Hyacinth, 0x8E7CC3 },
            { UhhPenColor.DarkGreen, 0x006400 },
            { UhhPenColor.SugarPink, 0xF7A8B8 },
            { UhhPenColor.Bluebell, 0xA2A2D0 },
            { UhhPenColor.Orange, 0xFFA500 },
            { UhhPenColor.Pink, 0xFFC0CB },
            { UhhPenColor.Buttersilk, 0xF3E5AB },
            { UhhPenColor.Terracotta, 0xE2725B },
            { UhhPenColor.BlueBabe, 0x89CFF0 },
            { UhhPenColor.Lime, 0x00FF00 },
            { UhhPenColor.BlueJive, 0x4169E1 },
            { UhhPenColor.Cucumber, 0x77AB56 },
            { UhhPenColor.EuroGreen, 0x009B48 },
            { UhhPenColor.Wheatgerm, 0xF5DEB3 },
            { UhhPenColor.SeaBlue, 0x006994 },
            { UhhPenColor.Ginger, 0xB06500 },
            { UhhPenColor.AquaPool, 0x7FDBFF },
            { UhhPenColor.PaleRed, 0xFF7F7F },
            { UhhPenColor.PaleBlue, 0x9BC4E2 },
            { UhhPenColor.Lilac, 0xC8A2C8 },
            { UhhPenColor.SkyBlue, 0x87CEEB },
            { UhhPenColor.WildMoss, 0x8A9A5B },
            { UhhPenColor.Turquoise, 0x40E0D0 },
            { UhhPenColor.PaleGreen, 0x98FB98 },
            { UhhPenColor.Coffee, 0x6F4E37 },
            { UhhPenColor.Wicker, 0xC8A165 },
            // The greys go from black to white in even steps, in the order the names stand.
            { UhhPenColor.Black, 0x000000 },
            { UhhPenColor.DkDkGray, 0x202020 },
            { UhhPenColor.DarkGray, 0x404040 },
            { UhhPenColor.Gray, 0x606060 },
            { UhhPenColor.LtLtDkGray, 0x808080 },
            { UhhPenColor.LtDkGray, 0xA0A0A0 },
            { UhhPenColor.LightGray, 0xC0C0C0 },
            { UhhPenColor.LtLtGray, 0xE0E0E0 },
            { UhhPenColor.White, 0xFFFFFF },
        };

        /// <summary>
        /// Gives the 0xRRGGBB value of a colour number, e.g. 0 (Red) gives 0xFF0000; a number
        /// outside the table gives black.
        /// </summary>
        public static int GetRgbColor(int color)
        {
            // Any int casts to UhhPenColor without error, so a number with no entry does not
            // throw. It falls through to 0x000000, the same value Black gives, and callers cannot
            // tell the two apart from the result.
            return RgbColors.TryGetValue((UhhPenColor)color, out int rgb) ? rgb : 0x000000;
        }
    }
}
