using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PasswordOptionsMask Enumeration
	/// <summary>
	/// The PasswordOptionsMask enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	[Flags]
	public enum PasswordOptionsMask : uint
	{
		/// <summary>
		/// The None value.
		/// </summary>
		[EnumMember(Value = "None_0")]
		None = 0,

		/// <summary>
		/// The SupportInitialPasswordChange value.
		/// </summary>
		[EnumMember(Value = "SupportInitialPasswordChange_1")]
		SupportInitialPasswordChange = 1,

		/// <summary>
		/// The SupportDisableUser value.
		/// </summary>
		[EnumMember(Value = "SupportDisableUser_2")]
		SupportDisableUser = 2,

		/// <summary>
		/// The SupportDisableDeleteForUser value.
		/// </summary>
		[EnumMember(Value = "SupportDisableDeleteForUser_4")]
		SupportDisableDeleteForUser = 4,

		/// <summary>
		/// The SupportNoChangeForUser value.
		/// </summary>
		[EnumMember(Value = "SupportNoChangeForUser_8")]
		SupportNoChangeForUser = 8,

		/// <summary>
		/// The SupportDescriptionForUser value.
		/// </summary>
		[EnumMember(Value = "SupportDescriptionForUser_16")]
		SupportDescriptionForUser = 16,

		/// <summary>
		/// The RequiresUpperCaseCharacters value.
		/// </summary>
		[EnumMember(Value = "RequiresUpperCaseCharacters_32")]
		RequiresUpperCaseCharacters = 32,

		/// <summary>
		/// The RequiresLowerCaseCharacters value.
		/// </summary>
		[EnumMember(Value = "RequiresLowerCaseCharacters_64")]
		RequiresLowerCaseCharacters = 64,

		/// <summary>
		/// The RequiresDigitCharacters value.
		/// </summary>
		[EnumMember(Value = "RequiresDigitCharacters_128")]
		RequiresDigitCharacters = 128,

		/// <summary>
		/// The RequiresSpecialCharacters value.
		/// </summary>
		[EnumMember(Value = "RequiresSpecialCharacters_256")]
		RequiresSpecialCharacters = 256
	}
	#endregion
}
