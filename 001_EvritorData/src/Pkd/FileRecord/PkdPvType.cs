namespace Evritor.Data.Pkd.FileRecord
{
	/// <summary>
	/// Channel kinds listed in a file header's PvTypes.
	/// </summary>
	public enum PkdPvType
	{
		RealChannel,
		MathChannel,
		TotaliserChannel,
		CounterChannel,

		/// <summary>
		/// Names the Reviewer data layer uses.
		/// </summary>
		Area = 256,
		Dot = 257,
		Line = 258,
		NoPoint = 259 
	}
}
