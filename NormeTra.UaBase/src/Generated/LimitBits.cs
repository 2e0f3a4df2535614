using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region LimitBits Enumeration
	/// <summary>
	/// The limit bits of a StatusCode (bits 8 and 9), which tell whether a value is at a limit of its data source.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum LimitBits : uint
	{
		/// <summary>
		/// The value is free to change.
		/// </summary>
		[EnumMember]
		None = 0x000,

		/// <summary>
		/// The value is at the lower limit for the data source.
		/// </summary>
		[EnumMember]
		Low = 0x100,

		/// <summary>
		/// The value is at the higher limit for the data source.
		/// </summary>
		[EnumMember]
		High = 0x200,

		/// <summary>
		/// The value is constant and cannot change.
		/// </summary>
		[EnumMember]
		Constant = 0x300
	}
	#endregion
}
