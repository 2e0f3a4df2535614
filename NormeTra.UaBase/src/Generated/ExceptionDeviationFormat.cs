using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ExceptionDeviationFormat Enumeration
	/// <summary>
	/// The ExceptionDeviationFormat enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum ExceptionDeviationFormat
	{
		/// <summary>
		/// The AbsoluteValue value.
		/// </summary>
		[EnumMember(Value = "AbsoluteValue_0")]
		AbsoluteValue = 0,

		/// <summary>
		/// The PercentOfValue value.
		/// </summary>
		[EnumMember(Value = "PercentOfValue_1")]
		PercentOfValue = 1,

		/// <summary>
		/// The PercentOfRange value.
		/// </summary>
		[EnumMember(Value = "PercentOfRange_2")]
		PercentOfRange = 2,

		/// <summary>
		/// The PercentOfEURange value.
		/// </summary>
		[EnumMember(Value = "PercentOfEURange_3")]
		PercentOfEURange = 3,

		/// <summary>
		/// The Unknown value.
		/// </summary>
		[EnumMember(Value = "Unknown_4")]
		Unknown = 4
	}
	#endregion
}
