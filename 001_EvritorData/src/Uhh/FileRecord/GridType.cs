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
		Unknown = int.MaxValue
	}
}
