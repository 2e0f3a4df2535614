namespace Evritor.Data.Uhh.FileRecord
{
	/// <summary>
	/// The lower four bits disable kinds of recording, and the upper four bits carry position
	/// flags.
	/// </summary>
	[System.Flags]
	public enum RecordingStatus
	{
		None = 0,
		RecordingOfSamplesDisabled = 1,
		RecordingOfAlarmsDisabled = 2,
		RecordingOfMessagesDisabled = 4,
		RecordingOfBatchInformationDisabled = 8,
		Left = 0x10,
		Right = 0x20,
		Primary = 0x40,
		Secondary = 0x80,

		/// <summary>
		/// The standby recorder of a cluster is its secondary.
		/// </summary>
		Standby = Secondary
	}
}
