namespace Evritor.Data.Pkd.FileRecord
{
	public enum PkdAlarmType
	{
		AbsoluteLow,
		AbsoluteHigh,
		DeviationIn,
		DeviationOut,
		RateOfChangeRise,
		RateOfChangeFall,
		Digital,
		/// <summary>
		/// The explicit int.MaxValue keeps Unknown apart from every value that is numbered in
		/// order.
		/// </summary>
		Unknown = int.MaxValue,

		/// <summary>
		/// Names the Reviewer data layer uses.
		/// </summary>
		Disable = 256,
		InsideDeviation = DeviationIn,
		OutsideDeviation = DeviationOut
	}

}
