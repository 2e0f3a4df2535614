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
		Area = 4,
		Dot = 5,
		Line = 6,
		NoPoint = 7 
	}
}
