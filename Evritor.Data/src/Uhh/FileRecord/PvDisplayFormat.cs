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
		Normal = Numeric, Standard = Numeric
	}
}
