/*
 * Accepts a stream as PKD when the file name's extension matches and the first byte peeks as zero.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace Evritor.Data.Pkd;
public static class ValidateFile
{
	#region Public Methods
	public static bool IsPkd(BinaryReader dataStream, string fileName)
	{
		var fileExtension = Path.GetExtension(fileName);
		// PeekChar does not advance the reader. At end of stream it returns -1, which casts to
		// 255, so an empty stream fails.
		return dataStream != null && fileExtension != null && IsValidPkdFileExtension(fileExtension) && (byte)dataStream.PeekChar() == 0;
	}

	#endregion

	#region Helper Methods

	private static bool IsValidPkdFileExtension(string fileExtension)
	{
		// Matches extensions such as ".pkd", ".PKD", ".pk3" or ".p12".
		var validPkdFileExtensionRegex = new Regex(@"^.[Pp](([Kk][Dd])|([Kk0-9][0-9]))$");
		return validPkdFileExtensionRegex.IsMatch(fileExtension);
	}

	#endregion
}
