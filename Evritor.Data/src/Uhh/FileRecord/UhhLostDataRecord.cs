/*
 * Lost-data record marker carrying only its record id, 281.
 */
namespace Evritor.Data.Uhh.FileRecord
{
	public struct UhhLostDataRecord
	{
		public const uint Id = 281;
	}
}
