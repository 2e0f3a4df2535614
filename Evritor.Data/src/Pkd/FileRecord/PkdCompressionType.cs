namespace Evritor.Data.Pkd.FileRecord
{
	public enum PkdCompressionType
	{ 
		/// <summary>
		/// Lossless is 0 and Lossy is 1, matching the header comment.
		/// </summary>
		Lossless, Lossy,

		/// <summary>
		/// Lossy files keep values as floating point with a per-format offset.
		/// </summary>
		FloatingPoint = Lossy
	}
}
