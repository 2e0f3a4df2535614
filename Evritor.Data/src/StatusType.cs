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
		Normal = GoodPv,

		/// <summary>
		/// Statuses the Reviewer's chart exports and OPC UA channel nodes name; each is a status of its own.
		/// With more than 32 names in all, ToString of 0 would stop giving GoodPv (the status text the
		/// exports test), so keep to 32.
		/// </summary>
		LowAlarm = 11,
		LowFail = 12,
		Signed = 13,
		HighAlarm = 14,
		HighFail = 15,
		NotANumber = 16,
		ABOVE_VALUES_RANGE = 17,
		PositivePast9s = 18,
		PositiveInfinity = 19,
		NegInfinity = 20,
		NegativeBeyond9s = 21,
		BELOW_SENSOR_RANGE = 22,
		PowerFail = 23,
		NotFreshSample = 24,
		OutOfRange = 25,
		OverspanWarning = 26,
		Repaired = 27,
		OutOfRangeRed = 28
	}

}
