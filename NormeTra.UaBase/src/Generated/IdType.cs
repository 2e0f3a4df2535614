using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region IdType Enumeration
	/// <summary>
	/// The IdType enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum IdType
	{
		/// <summary>
		/// The Numeric value.
		/// </summary>
		[EnumMember(Value = "Numeric_0")]
		Numeric = 0,

		/// <summary>
		/// The String value.
		/// </summary>
		[EnumMember(Value = "String_1")]
		String = 1,

		/// <summary>
		/// The Guid value.
		/// </summary>
		[EnumMember(Value = "Guid_2")]
		Guid = 2,

		/// <summary>
		/// The Opaque value.
		/// </summary>
		[EnumMember(Value = "Opaque_3")]
		Opaque = 3
	}
	#endregion
}
