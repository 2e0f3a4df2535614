using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region TrustListValidationOptions Enumeration
	/// <summary>
	/// The TrustListValidationOptions enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	[Flags]
	public enum TrustListValidationOptions : uint
	{
		/// <summary>
		/// The None value.
		/// </summary>
		[EnumMember(Value = "None_0")]
		None = 0,

		/// <summary>
		/// The SuppressCertificateExpired value.
		/// </summary>
		[EnumMember(Value = "SuppressCertificateExpired_1")]
		SuppressCertificateExpired = 1,

		/// <summary>
		/// The SuppressHostNameInvalid value.
		/// </summary>
		[EnumMember(Value = "SuppressHostNameInvalid_2")]
		SuppressHostNameInvalid = 2,

		/// <summary>
		/// The SuppressRevocationStatusUnknown value.
		/// </summary>
		[EnumMember(Value = "SuppressRevocationStatusUnknown_4")]
		SuppressRevocationStatusUnknown = 4,

		/// <summary>
		/// The SuppressIssuerCertificateExpired value.
		/// </summary>
		[EnumMember(Value = "SuppressIssuerCertificateExpired_8")]
		SuppressIssuerCertificateExpired = 8,

		/// <summary>
		/// The SuppressIssuerRevocationStatusUnknown value.
		/// </summary>
		[EnumMember(Value = "SuppressIssuerRevocationStatusUnknown_16")]
		SuppressIssuerRevocationStatusUnknown = 16,

		/// <summary>
		/// The CheckRevocationStatusOnline value.
		/// </summary>
		[EnumMember(Value = "CheckRevocationStatusOnline_32")]
		CheckRevocationStatusOnline = 32,

		/// <summary>
		/// The CheckRevocationStatusOffline value.
		/// </summary>
		[EnumMember(Value = "CheckRevocationStatusOffline_64")]
		CheckRevocationStatusOffline = 64
	}
	#endregion
}
