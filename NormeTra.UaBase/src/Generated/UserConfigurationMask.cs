using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region UserConfigurationMask Enumeration
	/// <summary>
	/// The UserConfigurationMask enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	[Flags]
	public enum UserConfigurationMask : uint
	{
		/// <summary>
		/// The None value.
		/// </summary>
		[EnumMember(Value = "None_0")]
		None = 0,

		/// <summary>
		/// The NoDelete value.
		/// </summary>
		[EnumMember(Value = "NoDelete_1")]
		NoDelete = 1,

		/// <summary>
		/// The Disabled value.
		/// </summary>
		[EnumMember(Value = "Disabled_2")]
		Disabled = 2,

		/// <summary>
		/// The NoChangeByUser value.
		/// </summary>
		[EnumMember(Value = "NoChangeByUser_4")]
		NoChangeByUser = 4,

		/// <summary>
		/// The MustChangePassword value.
		/// </summary>
		[EnumMember(Value = "MustChangePassword_8")]
		MustChangePassword = 8
	}
	#endregion
}
