namespace Evritor.Data.Uhh.FileRecord
{
	public enum AbScaleType
	{
		Off,
		Auto,
		/// <summary>
		/// Reserved holds position 2 so that AbLog stays at 3.
		/// </summary>
		Reserved,
		AbLog,
		AbLogLinear, /* Non-standard extension in uhHistory V2 files */
		Unknown = int.MaxValue,

		/// <summary>
		/// A linear scale (the Reviewer data layer's default, and a PKD channel's custom scale).
		/// </summary>
		Linear = 256
	}
}
