// Stand-in for the CoreFtp package (not served here): the enums the project names.
namespace CoreFtp.Enum
{
	public enum FtpTransferMode
	{
		Binary,
		Ascii,
	}

	public enum FtpNodeType
	{
		File,
		Directory,
		SymbolicLink,
	}

	/// <summary>FTP reply codes (RFC 959) the project names.</summary>
	public enum FtpStatusCode
	{
		ActionNotTakenFileUnavailable = 550,
	}
}
