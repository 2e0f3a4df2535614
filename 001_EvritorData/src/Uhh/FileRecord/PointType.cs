namespace Evritor.Data.Uhh.FileRecord
{
	public enum PointType
	{ 
		/// <summary>
		/// Values follow declaration order from 0.
		/// </summary>
		RealChannel, Derived, Totaliser, Counter,

		/// <summary>
		/// Names the Reviewer data layer uses.
		/// </summary>
		Area = 4,
		Dot = 5,
		Line = 6,
		NoPoint = 7
	}
}
