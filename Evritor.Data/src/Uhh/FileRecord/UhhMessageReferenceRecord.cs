/*
 * Record id 285 for message reference records, held as a constant.
 */
namespace Evritor.Data.Uhh.FileRecord
{
	public static class UhhMessageReferenceRecord
	{
		public const uint Id = 285;
	}
}
