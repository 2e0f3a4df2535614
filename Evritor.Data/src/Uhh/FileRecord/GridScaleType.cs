/*
 * Grid scales numbered 0 to 2, with Unknown at int.MaxValue.
 */
namespace Evritor.Data.Uhh.FileRecord
{
	public enum GridScaleType
	{
		None,
		Linear,
		Log,
		Unknown = int.MaxValue
	}
}
