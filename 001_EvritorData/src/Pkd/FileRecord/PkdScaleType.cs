namespace Evritor.Data.Pkd.FileRecord
{
	public enum PkdScaleType
	{ 
		/// <summary>
		/// Unknown is placed far from the valid values.
		/// </summary>
		ScaleOff, ScaleAuto, ScaleCustom, Unknown=int.MaxValue,

		/// <summary>
		/// Names the Reviewer data layer uses.
		/// </summary>
		A = 256,
		Ab = 257,
		B = 258,
		NotUsed = 259 
	}
}
