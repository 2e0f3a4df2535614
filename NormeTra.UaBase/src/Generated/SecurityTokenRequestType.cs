using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SecurityTokenRequestType Enumeration
	/// <summary>
	/// The SecurityTokenRequestType enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum SecurityTokenRequestType
	{
		/// <summary>
		/// The Issue value.
		/// </summary>
		[EnumMember(Value = "Issue_0")]
		Issue = 0,

		/// <summary>
		/// The Renew value.
		/// </summary>
		[EnumMember(Value = "Renew_1")]
		Renew = 1
	}
	#endregion
}
