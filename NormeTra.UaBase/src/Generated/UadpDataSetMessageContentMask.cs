using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region UadpDataSetMessageContentMask Enumeration
	/// <summary>
	/// The UadpDataSetMessageContentMask enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	[Flags]
	public enum UadpDataSetMessageContentMask : uint
	{
		/// <summary>
		/// The None value.
		/// </summary>
		[EnumMember(Value = "None_0")]
		None = 0,

		/// <summary>
		/// The Timestamp value.
		/// </summary>
		[EnumMember(Value = "Timestamp_1")]
		Timestamp = 1,

		/// <summary>
		/// The PicoSeconds value.
		/// </summary>
		[EnumMember(Value = "PicoSeconds_2")]
		PicoSeconds = 2,

		/// <summary>
		/// The Status value.
		/// </summary>
		[EnumMember(Value = "Status_4")]
		Status = 4,

		/// <summary>
		/// The MajorVersion value.
		/// </summary>
		[EnumMember(Value = "MajorVersion_8")]
		MajorVersion = 8,

		/// <summary>
		/// The MinorVersion value.
		/// </summary>
		[EnumMember(Value = "MinorVersion_16")]
		MinorVersion = 16,

		/// <summary>
		/// The SequenceNumber value.
		/// </summary>
		[EnumMember(Value = "SequenceNumber_32")]
		SequenceNumber = 32
	}
	#endregion
}
