using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region OverrideValueHandling Enumeration
	/// <summary>
	/// The OverrideValueHandling enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum OverrideValueHandling
	{
		/// <summary>
		/// The Disabled value.
		/// </summary>
		[EnumMember(Value = "Disabled_0")]
		Disabled = 0,

		/// <summary>
		/// The LastUsableValue value.
		/// </summary>
		[EnumMember(Value = "LastUsableValue_1")]
		LastUsableValue = 1,

		/// <summary>
		/// The OverrideValue value.
		/// </summary>
		[EnumMember(Value = "OverrideValue_2")]
		OverrideValue = 2
	}
	#endregion
}
