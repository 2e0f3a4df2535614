using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region TsnListenerStatus Enumeration
	/// <summary>
	/// The TsnListenerStatus enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum TsnListenerStatus
	{
		/// <summary>
		/// The None value.
		/// </summary>
		[EnumMember(Value = "None_0")]
		None = 0,

		/// <summary>
		/// The Ready value.
		/// </summary>
		[EnumMember(Value = "Ready_1")]
		Ready = 1,

		/// <summary>
		/// The PartialFailed value.
		/// </summary>
		[EnumMember(Value = "PartialFailed_2")]
		PartialFailed = 2,

		/// <summary>
		/// The Failed value.
		/// </summary>
		[EnumMember(Value = "Failed_3")]
		Failed = 3
	}
	#endregion
}
