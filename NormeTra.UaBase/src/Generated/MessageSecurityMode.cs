using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region MessageSecurityMode Enumeration
	/// <summary>
	/// The MessageSecurityMode enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum MessageSecurityMode
	{
		/// <summary>
		/// The Invalid value.
		/// </summary>
		[EnumMember(Value = "Invalid_0")]
		Invalid = 0,

		/// <summary>
		/// The None value.
		/// </summary>
		[EnumMember(Value = "None_1")]
		None = 1,

		/// <summary>
		/// The Sign value.
		/// </summary>
		[EnumMember(Value = "Sign_2")]
		Sign = 2,

		/// <summary>
		/// The SignAndEncrypt value.
		/// </summary>
		[EnumMember(Value = "SignAndEncrypt_3")]
		SignAndEncrypt = 3
	}
	#endregion
}
