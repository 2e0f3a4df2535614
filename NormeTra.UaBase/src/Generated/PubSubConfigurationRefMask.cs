using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PubSubConfigurationRefMask Enumeration
	/// <summary>
	/// The PubSubConfigurationRefMask enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	[Flags]
	public enum PubSubConfigurationRefMask : uint
	{
		/// <summary>
		/// The None value.
		/// </summary>
		[EnumMember(Value = "None_0")]
		None = 0,

		/// <summary>
		/// The ElementAdd value.
		/// </summary>
		[EnumMember(Value = "ElementAdd_1")]
		ElementAdd = 1,

		/// <summary>
		/// The ElementMatch value.
		/// </summary>
		[EnumMember(Value = "ElementMatch_2")]
		ElementMatch = 2,

		/// <summary>
		/// The ElementModify value.
		/// </summary>
		[EnumMember(Value = "ElementModify_4")]
		ElementModify = 4,

		/// <summary>
		/// The ElementRemove value.
		/// </summary>
		[EnumMember(Value = "ElementRemove_8")]
		ElementRemove = 8,

		/// <summary>
		/// The ReferenceWriter value.
		/// </summary>
		[EnumMember(Value = "ReferenceWriter_16")]
		ReferenceWriter = 16,

		/// <summary>
		/// The ReferenceReader value.
		/// </summary>
		[EnumMember(Value = "ReferenceReader_32")]
		ReferenceReader = 32,

		/// <summary>
		/// The ReferenceWriterGroup value.
		/// </summary>
		[EnumMember(Value = "ReferenceWriterGroup_64")]
		ReferenceWriterGroup = 64,

		/// <summary>
		/// The ReferenceReaderGroup value.
		/// </summary>
		[EnumMember(Value = "ReferenceReaderGroup_128")]
		ReferenceReaderGroup = 128,

		/// <summary>
		/// The ReferenceConnection value.
		/// </summary>
		[EnumMember(Value = "ReferenceConnection_256")]
		ReferenceConnection = 256,

		/// <summary>
		/// The ReferencePubDataset value.
		/// </summary>
		[EnumMember(Value = "ReferencePubDataset_512")]
		ReferencePubDataset = 512,

		/// <summary>
		/// The ReferenceSubDataset value.
		/// </summary>
		[EnumMember(Value = "ReferenceSubDataset_1024")]
		ReferenceSubDataset = 1024,

		/// <summary>
		/// The ReferenceSecurityGroup value.
		/// </summary>
		[EnumMember(Value = "ReferenceSecurityGroup_2048")]
		ReferenceSecurityGroup = 2048,

		/// <summary>
		/// The ReferencePushTarget value.
		/// </summary>
		[EnumMember(Value = "ReferencePushTarget_4096")]
		ReferencePushTarget = 4096
	}
	#endregion
}
