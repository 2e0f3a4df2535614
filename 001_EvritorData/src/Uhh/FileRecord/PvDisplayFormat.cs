namespace Evritor.Data.Uhh.FileRecord
{
	public enum PvDisplayFormat
	{
		/// <summary>
		/// Unknown is int.MaxValue.
		/// </summary>
		Numeric, Digital, ElapsedTime, Scientific, Time, Date, Unknown = int.MaxValue
	}
}
