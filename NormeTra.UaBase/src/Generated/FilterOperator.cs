using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region FilterOperator Enumeration
	/// <summary>
	/// The FilterOperator enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum FilterOperator
	{
		/// <summary>
		/// The Equals value.
		/// </summary>
		[EnumMember(Value = "Equals_0")]
		Equals = 0,

		/// <summary>
		/// The IsNull value.
		/// </summary>
		[EnumMember(Value = "IsNull_1")]
		IsNull = 1,

		/// <summary>
		/// The GreaterThan value.
		/// </summary>
		[EnumMember(Value = "GreaterThan_2")]
		GreaterThan = 2,

		/// <summary>
		/// The LessThan value.
		/// </summary>
		[EnumMember(Value = "LessThan_3")]
		LessThan = 3,

		/// <summary>
		/// The GreaterThanOrEqual value.
		/// </summary>
		[EnumMember(Value = "GreaterThanOrEqual_4")]
		GreaterThanOrEqual = 4,

		/// <summary>
		/// The LessThanOrEqual value.
		/// </summary>
		[EnumMember(Value = "LessThanOrEqual_5")]
		LessThanOrEqual = 5,

		/// <summary>
		/// The Like value.
		/// </summary>
		[EnumMember(Value = "Like_6")]
		Like = 6,

		/// <summary>
		/// The Not value.
		/// </summary>
		[EnumMember(Value = "Not_7")]
		Not = 7,

		/// <summary>
		/// The Between value.
		/// </summary>
		[EnumMember(Value = "Between_8")]
		Between = 8,

		/// <summary>
		/// The InList value.
		/// </summary>
		[EnumMember(Value = "InList_9")]
		InList = 9,

		/// <summary>
		/// The And value.
		/// </summary>
		[EnumMember(Value = "And_10")]
		And = 10,

		/// <summary>
		/// The Or value.
		/// </summary>
		[EnumMember(Value = "Or_11")]
		Or = 11,

		/// <summary>
		/// The Cast value.
		/// </summary>
		[EnumMember(Value = "Cast_12")]
		Cast = 12,

		/// <summary>
		/// The InView value.
		/// </summary>
		[EnumMember(Value = "InView_13")]
		InView = 13,

		/// <summary>
		/// The OfType value.
		/// </summary>
		[EnumMember(Value = "OfType_14")]
		OfType = 14,

		/// <summary>
		/// The RelatedTo value.
		/// </summary>
		[EnumMember(Value = "RelatedTo_15")]
		RelatedTo = 15,

		/// <summary>
		/// The BitwiseAnd value.
		/// </summary>
		[EnumMember(Value = "BitwiseAnd_16")]
		BitwiseAnd = 16,

		/// <summary>
		/// The BitwiseOr value.
		/// </summary>
		[EnumMember(Value = "BitwiseOr_17")]
		BitwiseOr = 17
	}
	#endregion
}
