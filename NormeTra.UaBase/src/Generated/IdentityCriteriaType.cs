using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region IdentityCriteriaType Enumeration
	/// <summary>
	/// The IdentityCriteriaType enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum IdentityCriteriaType
	{
		/// <summary>
		/// The UserName value.
		/// </summary>
		[EnumMember(Value = "UserName_1")]
		UserName = 1,

		/// <summary>
		/// The Thumbprint value.
		/// </summary>
		[EnumMember(Value = "Thumbprint_2")]
		Thumbprint = 2,

		/// <summary>
		/// The Role value.
		/// </summary>
		[EnumMember(Value = "Role_3")]
		Role = 3,

		/// <summary>
		/// The GroupId value.
		/// </summary>
		[EnumMember(Value = "GroupId_4")]
		GroupId = 4,

		/// <summary>
		/// The Anonymous value.
		/// </summary>
		[EnumMember(Value = "Anonymous_5")]
		Anonymous = 5,

		/// <summary>
		/// The AuthenticatedUser value.
		/// </summary>
		[EnumMember(Value = "AuthenticatedUser_6")]
		AuthenticatedUser = 6,

		/// <summary>
		/// The Application value.
		/// </summary>
		[EnumMember(Value = "Application_7")]
		Application = 7,

		/// <summary>
		/// The X509Subject value.
		/// </summary>
		[EnumMember(Value = "X509Subject_8")]
		X509Subject = 8,

		/// <summary>
		/// The TrustedApplication value.
		/// </summary>
		[EnumMember(Value = "TrustedApplication_9")]
		TrustedApplication = 9
	}
	#endregion
}
