using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region NegotiationStatus Enumeration
	/// <summary>
	/// The NegotiationStatus enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum NegotiationStatus
	{
		/// <summary>
		/// The InProgress value.
		/// </summary>
		[EnumMember(Value = "InProgress_0")]
		InProgress = 0,

		/// <summary>
		/// The Complete value.
		/// </summary>
		[EnumMember(Value = "Complete_1")]
		Complete = 1,

		/// <summary>
		/// The Failed value.
		/// </summary>
		[EnumMember(Value = "Failed_2")]
		Failed = 2,

		/// <summary>
		/// The Unknown value.
		/// </summary>
		[EnumMember(Value = "Unknown_3")]
		Unknown = 3,

		/// <summary>
		/// The NoNegotiation value.
		/// </summary>
		[EnumMember(Value = "NoNegotiation_4")]
		NoNegotiation = 4
	}
	#endregion
}
