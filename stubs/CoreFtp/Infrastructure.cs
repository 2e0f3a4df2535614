// Stand-in for the CoreFtp package (not served here): the listing entry and the exception the project uses, and the path helper the client uses.
using System;
using CoreFtp.Enum;

namespace CoreFtp.Infrastructure
{
	public class FtpException : Exception
	{
		public FtpException(string message) : base(message)
		{
		}

		public FtpException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	/// <summary>One entry of a directory listing.</summary>
	public class FtpNodeInformation
	{
		public FtpNodeType NodeType { get; set; }
		public string Name { get; set; }
		public long Size { get; set; }
		public DateTime DateModified { get; set; }
	}
}

namespace CoreFtp.Infrastructure.Extensions
{
	public static class FtpPathExtensions
	{
		/// <summary>Joins FTP path parts with single '/' separators: "/data/" + "in" gives "/data/in".</summary>
		public static string CombineAsUriWith(this string path, string part)
		{
			if (string.IsNullOrEmpty(part))
			{
				return path;
			}
			if (part.StartsWith("/", StringComparison.Ordinal) || string.IsNullOrEmpty(path))
			{
				return part;
			}
			return path.TrimEnd('/') + "/" + part;
		}
	}
}
