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
		/// A linear scale, and the PKD scale choices: scale A, scale B, both (Ab), or none.
		/// </summary>
		Linear = 256, A, B, Ab, NotUsed
	}
}
