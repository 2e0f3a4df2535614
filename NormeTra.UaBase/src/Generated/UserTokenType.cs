using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region UserTokenType Enumeration
	/// <summary>
	/// The UserTokenType enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum UserTokenType
	{
		/// <summary>
		/// The Anonymous value.
		/// </summary>
		[EnumMember(Value = "Anonymous_0")]
		Anonymous = 0,

		/// <summary>
		/// The UserName value.
		/// </summary>
		[EnumMember(Value = "UserName_1")]
		UserName = 1,

		/// <summary>
		/// The Certificate value.
		/// </summary>
		[EnumMember(Value = "Certificate_2")]
		Certificate = 2,

		/// <summary>
		/// The IssuedToken value.
		/// </summary>
		[EnumMember(Value = "IssuedToken_3")]
		IssuedToken = 3
	}
	#endregion
}
