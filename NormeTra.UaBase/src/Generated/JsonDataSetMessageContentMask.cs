using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region JsonDataSetMessageContentMask Enumeration
	/// <summary>
	/// The JsonDataSetMessageContentMask enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	[Flags]
	public enum JsonDataSetMessageContentMask : uint
	{
		/// <summary>
		/// The None value.
		/// </summary>
		[EnumMember(Value = "None_0")]
		None = 0,

		/// <summary>
		/// The DataSetWriterId value.
		/// </summary>
		[EnumMember(Value = "DataSetWriterId_1")]
		DataSetWriterId = 1,

		/// <summary>
		/// The MetaDataVersion value.
		/// </summary>
		[EnumMember(Value = "MetaDataVersion_2")]
		MetaDataVersion = 2,

		/// <summary>
		/// The SequenceNumber value.
		/// </summary>
		[EnumMember(Value = "SequenceNumber_4")]
		SequenceNumber = 4,

		/// <summary>
		/// The Timestamp value.
		/// </summary>
		[EnumMember(Value = "Timestamp_8")]
		Timestamp = 8,

		/// <summary>
		/// The Status value.
		/// </summary>
		[EnumMember(Value = "Status_16")]
		Status = 16,

		/// <summary>
		/// The MessageType value.
		/// </summary>
		[EnumMember(Value = "MessageType_32")]
		MessageType = 32,

		/// <summary>
		/// The DataSetWriterName value.
		/// </summary>
		[EnumMember(Value = "DataSetWriterName_64")]
		DataSetWriterName = 64,

		/// <summary>
		/// The FieldEncoding1 value.
		/// </summary>
		[EnumMember(Value = "FieldEncoding1_128")]
		FieldEncoding1 = 128,

		/// <summary>
		/// The PublisherId value.
		/// </summary>
		[EnumMember(Value = "PublisherId_256")]
		PublisherId = 256,

		/// <summary>
		/// The WriterGroupName value.
		/// </summary>
		[EnumMember(Value = "WriterGroupName_512")]
		WriterGroupName = 512,

		/// <summary>
		/// The MinorVersion value.
		/// </summary>
		[EnumMember(Value = "MinorVersion_1024")]
		MinorVersion = 1024,

		/// <summary>
		/// The FieldEncoding2 value.
		/// </summary>
		[EnumMember(Value = "FieldEncoding2_2048")]
		FieldEncoding2 = 2048
	}
	#endregion
}
