/*
 * Kinds of process value held in PkdFileHeader.PvTypes, numbered 0 to 3.
 */
namespace Evritor.Data.Pkd.FileRecord
{
	public enum PkdPvType
	{
		RealChannel,
		MathChannel,
		TotaliserChannel,
		CounterChannel 
	}
}
