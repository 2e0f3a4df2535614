using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region UadpNetworkMessageContentMask Enumeration
	/// <summary>
	/// The UadpNetworkMessageContentMask enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	[Flags]
	public enum UadpNetworkMessageContentMask : uint
	{
		/// <summary>
		/// The None value.
		/// </summary>
		[EnumMember(Value = "None_0")]
		None = 0,

		/// <summary>
		/// The PublisherId value.
		/// </summary>
		[EnumMember(Value = "PublisherId_1")]
		PublisherId = 1,

		/// <summary>
		/// The GroupHeader value.
		/// </summary>
		[EnumMember(Value = "GroupHeader_2")]
		GroupHeader = 2,

		/// <summary>
		/// The WriterGroupId value.
		/// </summary>
		[EnumMember(Value = "WriterGroupId_4")]
		WriterGroupId = 4,

		/// <summary>
		/// The GroupVersion value.
		/// </summary>
		[EnumMember(Value = "GroupVersion_8")]
		GroupVersion = 8,

		/// <summary>
		/// The NetworkMessageNumber value.
		/// </summary>
		[EnumMember(Value = "NetworkMessageNumber_16")]
		NetworkMessageNumber = 16,

		/// <summary>
		/// The SequenceNumber value.
		/// </summary>
		[EnumMember(Value = "SequenceNumber_32")]
		SequenceNumber = 32,

		/// <summary>
		/// The PayloadHeader value.
		/// </summary>
		[EnumMember(Value = "PayloadHeader_64")]
		PayloadHeader = 64,

		/// <summary>
		/// The Timestamp value.
		/// </summary>
		[EnumMember(Value = "Timestamp_128")]
		Timestamp = 128,

		/// <summary>
		/// The PicoSeconds value.
		/// </summary>
		[EnumMember(Value = "PicoSeconds_256")]
		PicoSeconds = 256,

		/// <summary>
		/// The DataSetClassId value.
		/// </summary>
		[EnumMember(Value = "DataSetClassId_512")]
		DataSetClassId = 512,

		/// <summary>
		/// The PromotedFields value.
		/// </summary>
		[EnumMember(Value = "PromotedFields_1024")]
		PromotedFields = 1024
	}
	#endregion
}
