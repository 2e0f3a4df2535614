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
		OK = GoodPv,
		Okay = GoodPv,

		/// <summary>
		/// Statuses the Reviewer's chart exports and OPC UA channel nodes name; each is a status of its own.
		/// </summary>
		LowAlarm = 11,
		LowFail = 12,
		Signed = 13,
		HighAlarm = 14,
		HighFail = 15,
		Missing = 16,
		NotANumber = 17,
		ABOVE_VALUES_RANGE = 18,
		PositivePast9s = 19,
		PositiveInfinity = 20,
		NegInfinity = 21,
		NegativeBeyond9s = 22,
		BELOW_SENSOR_RANGE = 23,
		PowerFail = 24,
		NotFreshSample = 25,
		OutOfRange = 26,
		OverspanWarning = 27,
		Repaired = 28,
		OutOfRangeRed = 29,
		InvalidData = 30,
		ADCError = 31,
		NotAvailable = 32
	}

}
