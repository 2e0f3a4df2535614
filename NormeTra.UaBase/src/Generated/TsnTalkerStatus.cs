using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region TsnTalkerStatus Enumeration
	/// <summary>
	/// The TsnTalkerStatus enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum TsnTalkerStatus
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
		/// The Failed value.
		/// </summary>
		[EnumMember(Value = "Failed_2")]
		Failed = 2
	}
	#endregion
}
