using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PubSubState Enumeration
	/// <summary>
	/// The PubSubState enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum PubSubState
	{
		/// <summary>
		/// The Disabled value.
		/// </summary>
		[EnumMember(Value = "Disabled_0")]
		Disabled = 0,

		/// <summary>
		/// The Paused value.
		/// </summary>
		[EnumMember(Value = "Paused_1")]
		Paused = 1,

		/// <summary>
		/// The Operational value.
		/// </summary>
		[EnumMember(Value = "Operational_2")]
		Operational = 2,

		/// <summary>
		/// The Error value.
		/// </summary>
		[EnumMember(Value = "Error_3")]
		Error = 3,

		/// <summary>
		/// The PreOperational value.
		/// </summary>
		[EnumMember(Value = "PreOperational_4")]
		PreOperational = 4
	}
	#endregion
}
