/*
 * UHH alarm kinds numbered 0 to 7. The names after Unknown are aliases that share existing values.
 */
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
		DeviationLow,
		DeviationHigh,
		Unknown = int.MaxValue,

		/// <summary>
		/// Names the Reviewer data layer uses.
		/// </summary>
		HighDeviation = DeviationHigh,
		InsideDeviation = DeviationIn,
		LowDeviation = DeviationLow,
		OutsideDeviation = DeviationOut,
		/// <summary>
		/// Shares int.MaxValue with Unknown, so ToString of that value may give either name.
		/// </summary>
		Undefined = Unknown
	}
}
