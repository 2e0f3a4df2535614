using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region NodeIdType Enumeration
	/// <summary>
	/// The possible encodings for a NodeId value.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum NodeIdType
	{
		/// <summary>
		/// The TwoByte value.
		/// </summary>
		[EnumMember(Value = "TwoByte_0")]
		TwoByte = 0,

		/// <summary>
		/// The FourByte value.
		/// </summary>
		[EnumMember(Value = "FourByte_1")]
		FourByte = 1,

		/// <summary>
		/// The Numeric value.
		/// </summary>
		[EnumMember(Value = "Numeric_2")]
		Numeric = 2,

		/// <summary>
		/// The String value.
		/// </summary>
		[EnumMember(Value = "String_3")]
		String = 3,

		/// <summary>
		/// The Guid value.
		/// </summary>
		[EnumMember(Value = "Guid_4")]
		Guid = 4,

		/// <summary>
		/// The ByteString value.
		/// </summary>
		[EnumMember(Value = "ByteString_5")]
		ByteString = 5
	}
	#endregion
}
