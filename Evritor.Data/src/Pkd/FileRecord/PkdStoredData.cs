/*
 * Holds a byte count and a boolean value for stored data.
 */
namespace Evritor.Data.Pkd.FileRecord
{
	public class PkdStoredData
	{
		public byte NumberOfBytes { get; set; }
		public bool BooleanData { get; set; }
	}
}
