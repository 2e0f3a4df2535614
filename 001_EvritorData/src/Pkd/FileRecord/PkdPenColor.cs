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
		BrightBlue = 16,
		BrightGreen = 17,
		BrightRed = 18,
		BrightTurquoise = 19,
		BrightYellow = 20,
		Fuchsia = 21,
		Grey = 22,
		Invalid = 23,
		LightGrey = 24,
		LightTurquoise = 25,
		MagentaPurple = 26,
		Maroon = 27,
		NavyBlue = 28,
		Olive = 29,
		ScadaBlueControlStation = 30,
		Turquoise = 31,
		White = 32,
		Yellow = 33 
	};

}
