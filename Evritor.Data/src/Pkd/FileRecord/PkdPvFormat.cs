namespace Evritor.Data.Pkd.FileRecord
{
	/// <summary>
	/// Values are positional and must stay in this order; for example, Format80 is 5, not 80.
	/// </summary>
	public enum PkdPvFormat
	{
		/* Types for PkdRealChannel.PvFormat and PkdTotaliser.PvFormat. These match the Val_FORMAT values in val_data.h */
		Format50,
		Format51,
		Format52,
		Format53,
		Format54,
		Format80,
		Format71,
		Format72,
		Format73,
		Format74,
		Format75,
		Format76,
		FormatSci,
		FormatTime,
		FormatDate,
		FormatElap,
		FormatStr,
		Format90,
		Format81,
		Format82,
		Format83,
		Format84,
		Format85,
		Format86,
		Format87,
		/// <summary>
		/// Marks an unknown or invalid format.
		/// </summary>
		FormatUnknown//unknown/invalid
	}

}
