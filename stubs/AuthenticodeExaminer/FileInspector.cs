// Stand-in for the AuthenticodeExaminer package (not served here): plain stand-in; no Authenticode verification here, so every file reads as unsigned.
using System;
using System.Collections.Generic;
using System.IO;

namespace AuthenticodeExaminer
{
	public enum SignatureCheckResult
	{
		Valid,
		NoSignature
	}

	public enum RevocationChecking
	{
		None
	}

	public class TimestampSignature
	{
		public DateTimeOffset? TimestampDateTime { get; set; }
	}

	public class AuthenticodeSignature
	{
		public IReadOnlyList<TimestampSignature> TimestampSignatures { get; set; } = Array.Empty<TimestampSignature>();
	}

	public class FileInspector
	{
		private readonly string m_filePath;

		public FileInspector(string filePath)
		{
			m_filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
		}

		/// <summary>
		/// The file's verified signatures: none, because no Authenticode verification stands
		/// behind this stand-in; a missing file throws <see cref="FileNotFoundException"/>.
		/// </summary>
		public IEnumerable<AuthenticodeSignature> GetSignatures()
		{
			if (!File.Exists(m_filePath))
			{
				throw new FileNotFoundException("File not found", m_filePath);
			}
			return Array.Empty<AuthenticodeSignature>();
		}

		/// <summary>
		/// Whether the file's signature verifies: never, for the same reason as
		/// <see cref="GetSignatures"/>; a missing file throws <see cref="FileNotFoundException"/>.
		/// </summary>
		public SignatureCheckResult Validate(RevocationChecking revocationChecking)
		{
			if (!File.Exists(m_filePath))
			{
				throw new FileNotFoundException("File not found", m_filePath);
			}
			return SignatureCheckResult.NoSignature;
		}
	}
}
