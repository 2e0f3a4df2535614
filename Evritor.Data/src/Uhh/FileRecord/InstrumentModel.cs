/*
 * Instrument models with explicit codes: 0, 1 and 2, then 32 to 40, 48 to 53 and 60 to 62. Unknown
 * is int.MaxValue, and PKD and SoftwarePacket take 256 and 257, outside those ranges.
 */
namespace Evritor.Data.Uhh.FileRecord
{
	public enum InstrumentModel
	{
		Unset = 0,
		AuditLogUhh = 1,
		/* Series 5000*/
		Evritor5100V = 32,
		Evritor5180V = 33,
		Evritor6100A = 34,
		Evritor6180A = 35,
		Evritor5100E = 36,
		Evritor5000B = 37,
		Evritor6180XIO = 38,
		Evritor6100XIO = 39,
		Evritor6100E = 40,

		/*7000*/
		T800QVga = 48,
		T800 = 49,
		Eycon10 = 50,
		Eycon20 = 51,
		T2550 = 52,
		T2750 = 53,
		Nanodac = 60,
		EPLC = 61,
		Versadac = 62,
		//4000
		Series4000 = 2,
		Unknown = int.MaxValue,

		/// <summary>
		/// Names the Reviewer data layer uses.
		/// </summary>
		PKD = 256,
		SoftwarePacket = 257
	}

}
