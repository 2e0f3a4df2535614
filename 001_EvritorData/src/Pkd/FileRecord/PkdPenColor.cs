namespace Evritor.Data.Pkd.FileRecord
{
	public enum PkdPenColor
	{ 
		/// <summary>
		/// Order sets the numeric values, so entries must not be reordered or inserted.
		/// </summary>
		Violet, Blue, Green, Orange, Red, Black, LightViolet, LightBlue, LightGreen, LightOrange, LightRed, DarkViolet, DarkBlue, DarkGreen, DarkOrange, DarkRed, Unknown=int.MaxValue,

		/// <summary>
		/// Names the Reviewer data layer uses.
		/// </summary>
		BrightBlue = 256,
		BrightGreen = 257,
		BrightRed = 258,
		BrightTurquoise = 259,
		BrightYellow = 260,
		Fuchsia = 261,
		Grey = 262,
		Invalid = 263,
		LightGrey = 264,
		LightTurquoise = 265,
		MagentaPurple = 266,
		Maroon = 267,
		NavyBlue = 268,
		Olive = 269,
		ScadaBlueControlStation = 270,
		Turquoise = 271,
		White = 272,
		Yellow = 273 
	};

}
