using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region RedundancySupport Enumeration
	/// <summary>
	/// The RedundancySupport enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum RedundancySupport
	{
		/// <summary>
		/// The None value.
		/// </summary>
		[EnumMember(Value = "None_0")]
		None = 0,

		/// <summary>
		/// The Cold value.
		/// </summary>
		[EnumMember(Value = "Cold_1")]
		Cold = 1,

		/// <summary>
		/// The Warm value.
		/// </summary>
		[EnumMember(Value = "Warm_2")]
		Warm = 2,

		/// <summary>
		/// The Hot value.
		/// </summary>
		[EnumMember(Value = "Hot_3")]
		Hot = 3,

		/// <summary>
		/// The Transparent value.
		/// </summary>
		[EnumMember(Value = "Transparent_4")]
		Transparent = 4,

		/// <summary>
		/// The HotAndMirrored value.
		/// </summary>
		[EnumMember(Value = "HotAndMirrored_5")]
		HotAndMirrored = 5
	}
	#endregion
}
