namespace NormeTra.UaClient
{
	/// <summary>
	/// Constants for certificate request polling intervals
	/// </summary>
	public static class CertificateRequestPollingIntervals
	{
		/// <summary>
		/// Disables polling for a certificate update request.
		/// </summary>
		public const int NoPolling = -1;
		
		/// <summary>
		/// Default polling interval is used.
		/// </summary>
		public const int Default = 0;
	}
}
