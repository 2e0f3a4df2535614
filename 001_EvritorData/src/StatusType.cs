namespace Evritor.Data
{

	/// <summary>
	/// From Utilities.vip
	/// Status returned with new sample.
	/// SEE ALSO B_StringForStatus()
	/// </summary>
	public enum StatusType
	{
		/// <summary>
		/// Values are explicit and must stay stable.
		/// </summary>
		GoodPv = 0,
		ChannelOff = 1,
		OverRange = 2,
		UnderRange = 3,
		HwError = 4,
		Ranging = 5,
		OverflowPv = 6,
		BadPv = 7,
		HwCapsExceeded = 8,
		NoData = 9,
		TooManyLinTables = 10,
		Unknown = int.MaxValue,

		/// <summary>
		/// Other names for a good process value, as the UHH (Ok) and PKD (Normal) imports test it.
		/// </summary>
		Ok = GoodPv,
		Normal = GoodPv
	}

}
