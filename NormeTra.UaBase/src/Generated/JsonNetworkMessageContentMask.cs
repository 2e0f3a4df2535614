using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region JsonNetworkMessageContentMask Enumeration
	/// <summary>
	/// The JsonNetworkMessageContentMask enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	[Flags]
	public enum JsonNetworkMessageContentMask : uint
	{
		/// <summary>
		/// The None value.
		/// </summary>
		[EnumMember(Value = "None_0")]
		None = 0,

		/// <summary>
		/// The NetworkMessageHeader value.
		/// </summary>
		[EnumMember(Value = "NetworkMessageHeader_1")]
		NetworkMessageHeader = 1,

		/// <summary>
		/// The DataSetMessageHeader value.
		/// </summary>
		[EnumMember(Value = "DataSetMessageHeader_2")]
		DataSetMessageHeader = 2,

		/// <summary>
		/// The SingleDataSetMessage value.
		/// </summary>
		[EnumMember(Value = "SingleDataSetMessage_4")]
		SingleDataSetMessage = 4,

		/// <summary>
		/// The PublisherId value.
		/// </summary>
		[EnumMember(Value = "PublisherId_8")]
		PublisherId = 8,

		/// <summary>
		/// The DataSetClassId value.
		/// </summary>
		[EnumMember(Value = "DataSetClassId_16")]
		DataSetClassId = 16,

		/// <summary>
		/// The ReplyTo value.
		/// </summary>
		[EnumMember(Value = "ReplyTo_32")]
		ReplyTo = 32,

		/// <summary>
		/// The WriterGroupName value.
		/// </summary>
		[EnumMember(Value = "WriterGroupName_64")]
		WriterGroupName = 64
	}
	#endregion
}
