/*
 * Holds UHH file version constants and a language enum.
 */
namespace Evritor.Data.Uhh
{
	public static class Uhh
	{
// const values copied from uhh_history.h
// ===================
// Preamble to the file
// ===================
		/* Versions */
		public const uint Version1p5 = 34;
		/// <summary>
		/// Values rise in declaration order, 34 to 37 and then 48 and 64, so later names compare
		/// greater.
		/// </summary>
		public const uint Version1p6 = 35;
		public const uint Version1p7 = 36;
		public const uint Version1p8 = 37;
		public const uint Version2p0 = 48;
		public const uint Version2p1 = 64;
	}

	/// <summary>
	/// Language codes 0 to 9, with None at 0.
	/// </summary>
	public enum UhhLanguage
	{
		None = 0,
		English = 1,
		French = 2,
		Italian = 3,
		German = 4,
		Spanish = 5,
		Dutch = 6,
		Portuguese = 7,
		Russian = 8,
		Chinese = 9,
	}
}
