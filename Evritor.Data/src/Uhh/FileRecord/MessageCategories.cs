namespace Evritor.Data.Uhh.FileRecord
{
	/// <summary>
	/// Flag values can be combined; Annotation is kept apart at 0x8000.
	/// </summary>
	[System.Flags]
	public enum MessageCategories
	{
		None = 0,
		System = 1 //DATA_MSG_SYSTEM	1	
		, Alarm = 2 //DATA_MSG_ALARM	2	
		, Power = 4 //DATA_MSG_POWER		4	
		, General = 8 //DATA_MSG_GENERAL		8	
		, Batch = 16 //DATA_MSG_BATCH		16	
		, Login = 32 //DATA_MSG_LOGIN		32	
		, Signing = 64 //DATA_MSG_SIGNING		64	
		, Audit = 128 //DATA_MSG_AUDIT		128	
		, Report = 256 //DATA_MSG_REPORT	256	
		, Ams2750D = 512 //DATA_MSG_AMS2750D	512	
		, Annotation = 0x8000 //DATA_MSG_ANNOTATION	0x8000	

		/// <summary>
		/// Names the Reviewer data layer uses.
		/// </summary>
		, Alarms = Alarm
	};
}
