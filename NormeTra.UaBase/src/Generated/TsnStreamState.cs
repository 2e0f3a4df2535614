using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region TsnStreamState Enumeration
	/// <summary>
	/// The TsnStreamState enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum TsnStreamState
	{
		/// <summary>
		/// The Disabled value.
		/// </summary>
		[EnumMember(Value = "Disabled_0")]
		Disabled = 0,

		/// <summary>
		/// The Configuring value.
		/// </summary>
		[EnumMember(Value = "Configuring_1")]
		Configuring = 1,

		/// <summary>
		/// The Ready value.
		/// </summary>
		[EnumMember(Value = "Ready_2")]
		Ready = 2,

		/// <summary>
		/// The Operational value.
		/// </summary>
		[EnumMember(Value = "Operational_3")]
		Operational = 3,

		/// <summary>
		/// The Error value.
		/// </summary>
		[EnumMember(Value = "Error_4")]
		Error = 4
	}
	#endregion
}
