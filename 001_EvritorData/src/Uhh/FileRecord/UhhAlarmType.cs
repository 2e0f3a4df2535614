namespace Evritor.Data.Uhh.FileRecord
{
	public enum UhhAlarmType
	{
		AbsoluteLow,
		AbsoluteHigh,
		DeviationIn,
		DeviationOut,
		RateOfChangeRise,
		RateOfChangeFall,
		/// <summary>
		/// Differs from PkdAlarmType: it has the deviation low and high kinds and no digital kind.
		/// </summary>
		DeviationLow,
		DeviationHigh,
		Unknown = int.MaxValue
	}
}
