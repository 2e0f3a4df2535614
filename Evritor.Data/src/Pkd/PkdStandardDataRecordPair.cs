/*
 * Current goes to the consumer, and Previous is a separate copy kept for decoding the next record.
 */
using Evritor.Data.Pkd.FileRecord;

namespace Evritor.Data.Pkd;
public class PkdStandardDataRecordPair
{
	public PkdStandardDataRecord Previous { get; set; }
	public PkdStandardDataRecord Current { get; set; }
}
