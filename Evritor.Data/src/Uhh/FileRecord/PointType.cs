/*
 * Four point kinds numbered 0 to 3, with no Unknown value.
 */
namespace Evritor.Data.Uhh.FileRecord
{
	public enum PointType
	{ 
		RealChannel, Derived, Totaliser, Counter
	}
}
