/*
 * UHH pen colours numbered in declaration order, from Red at 0 to White at 55. Unknown is at
 * int.MaxValue and AlarmBlink at 256, outside the palette.
 */
namespace Evritor.Data.Uhh.FileRecord
{
	public enum UhhPenColor
	{
		/// <summary>
		/// Values come from position alone, so inserting a name here shifts every later colour.
		/// </summary>
		Red,
		Blue,
		Green,
		Honey,
		Violet,
		Russet,
		DarkBlue,
		Jade,
		Magenta,
		DuskyRose,
		Yellow,
		PowderBlue,
		DarkRed,
		Avocado,
		Indigo,
		DarkBrown,
		Aegean,
		Cyan,
		Aubergine,
		DarkOrange,
		PaleYellow,
		Hyacinth,
		DarkGreen,
		SugarPink,
		Bluebell,
		Orange,
		Pink,
		Buttersilk,
		Terracotta,
		BlueBabe,
		Lime,
		BlueJive,
		Cucumber,
		EuroGreen,
		Wheatgerm,
		SeaBlue,
		Ginger,
		AquaPool,
		PaleRed,
		PaleBlue,
		Lilac,
		SkyBlue,
		WildMoss,
		Turquoise,
		PaleGreen,
		Coffee,
		Wicker,
		/// <summary>
		/// Black at 47 begins the grey shades that end with White at 55.
		/// </summary>
		Black,
		DkDkGray,
		DarkGray,
		Gray,
		LtLtDkGray,
		LtDkGray,
		LightGray,
		LtLtGray,
		White,
		Unknown = int.MaxValue,

		/// <summary>
		/// The colour the Reviewer data layer gives an invalid PKD pen colour.
		/// </summary>
		AlarmBlink = 256
	}
}
