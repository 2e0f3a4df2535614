/*
 * PKD pen colours numbered from 0, with Unknown at int.MaxValue.
 */
namespace Evritor.Data.Pkd.FileRecord
{
	public enum PkdPenColor
	{ 
		Violet, Blue, Green, Orange, Red, Black, LightViolet, LightBlue, LightGreen, LightOrange, LightRed, DarkViolet, DarkBlue, DarkGreen, DarkOrange, DarkRed, Unknown=int.MaxValue 
	};

}
