namespace Evritor.Data.Uhh.FileRecord
{
	public enum PvDisplayFormat
	{
		/// <summary>
		/// Unknown is int.MaxValue.
		/// </summary>
		Numeric, Digital, ElapsedTime, Scientific, Time, Date, Unknown = int.MaxValue,

		/// <summary>
		/// Plain numbers: Normal and Standard are other names for Numeric.
		/// </summary>
		Normal = Numeric, Standard = Numeric,

		/// <summary>
		/// The time layouts of PKD channels: days-hours-minutes, hours-minutes-seconds,
		/// minutes-seconds-tenths, and hours-minutes-seconds in units of 1 and 10.
		/// </summary>
		TimeDdHhMm = 256, TimeHhMmSs, TimeMmSsTt, TimeHhMmSs1, TimeHhMmSs10
	}
}
