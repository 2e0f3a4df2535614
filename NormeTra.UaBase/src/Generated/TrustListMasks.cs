using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region TrustListMasks Enumeration
	/// <summary>
	/// The TrustListMasks enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum TrustListMasks
	{
		/// <summary>
		/// The None value.
		/// </summary>
		[EnumMember(Value = "None_0")]
		None = 0,

		/// <summary>
		/// The TrustedCertificates value.
		/// </summary>
		[EnumMember(Value = "TrustedCertificates_1")]
		TrustedCertificates = 1,

		/// <summary>
		/// The TrustedCrls value.
		/// </summary>
		[EnumMember(Value = "TrustedCrls_2")]
		TrustedCrls = 2,

		/// <summary>
		/// The IssuerCertificates value.
		/// </summary>
		[EnumMember(Value = "IssuerCertificates_4")]
		IssuerCertificates = 4,

		/// <summary>
		/// The IssuerCrls value.
		/// </summary>
		[EnumMember(Value = "IssuerCrls_8")]
		IssuerCrls = 8,

		/// <summary>
		/// The All value.
		/// </summary>
		[EnumMember(Value = "All_15")]
		All = 15
	}
	#endregion
}
