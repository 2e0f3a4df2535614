/*
 * Two float kinds numbered 0 and 1, with Unknown at int.MaxValue.
 */
namespace Evritor.Data.Uhh.FileRecord
{
	public enum FloatType
	{
		ChanFloat32, ChanFloat64, Unknown = int.MaxValue
	}
}
