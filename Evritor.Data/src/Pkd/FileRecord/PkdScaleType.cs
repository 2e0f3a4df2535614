/*
 * Scale modes numbered 0 to 2, with Unknown at int.MaxValue.
 */
namespace Evritor.Data.Pkd.FileRecord
{
	public enum PkdScaleType
	{ 
		ScaleOff, ScaleAuto, ScaleCustom, Unknown=int.MaxValue 
	}
}
