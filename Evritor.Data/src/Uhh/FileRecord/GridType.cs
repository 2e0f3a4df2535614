namespace Evritor.Data.Uhh.FileRecord
{
	public enum GridType
	{
		None,
		Linear,
		Log,
		/// <summary>
		/// Adds FormPoint to the grid scale kinds.
		/// </summary>
		FormPoint,
		Unknown = int.MaxValue,

		/// <summary>
		/// No chart grid, and the 24-hour grid drawn without a frame.
		/// </summary>
		Off = 256, Over24HoursNoFrame
	}
}
