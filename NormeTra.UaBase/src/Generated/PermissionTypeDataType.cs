using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PermissionTypeDataType Enumeration
	/// <summary>
	/// The PermissionTypeDataType enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	[Flags]
	public enum PermissionTypeDataType : uint
	{
		/// <summary>
		/// The None value.
		/// </summary>
		[EnumMember(Value = "None_0")]
		None = 0,

		/// <summary>
		/// The Browse value.
		/// </summary>
		[EnumMember(Value = "Browse_1")]
		Browse = 1,

		/// <summary>
		/// The ReadRolePermissions value.
		/// </summary>
		[EnumMember(Value = "ReadRolePermissions_2")]
		ReadRolePermissions = 2,

		/// <summary>
		/// The WriteAttribute value.
		/// </summary>
		[EnumMember(Value = "WriteAttribute_4")]
		WriteAttribute = 4,

		/// <summary>
		/// The WriteRolePermissions value.
		/// </summary>
		[EnumMember(Value = "WriteRolePermissions_8")]
		WriteRolePermissions = 8,

		/// <summary>
		/// The WriteHistorizing value.
		/// </summary>
		[EnumMember(Value = "WriteHistorizing_16")]
		WriteHistorizing = 16,

		/// <summary>
		/// The Read value.
		/// </summary>
		[EnumMember(Value = "Read_32")]
		Read = 32,

		/// <summary>
		/// The Write value.
		/// </summary>
		[EnumMember(Value = "Write_64")]
		Write = 64,

		/// <summary>
		/// The ReadHistory value.
		/// </summary>
		[EnumMember(Value = "ReadHistory_128")]
		ReadHistory = 128,

		/// <summary>
		/// The InsertHistory value.
		/// </summary>
		[EnumMember(Value = "InsertHistory_256")]
		InsertHistory = 256,

		/// <summary>
		/// The ModifyHistory value.
		/// </summary>
		[EnumMember(Value = "ModifyHistory_512")]
		ModifyHistory = 512,

		/// <summary>
		/// The DeleteHistory value.
		/// </summary>
		[EnumMember(Value = "DeleteHistory_1024")]
		DeleteHistory = 1024,

		/// <summary>
		/// The ReceiveEvents value.
		/// </summary>
		[EnumMember(Value = "ReceiveEvents_2048")]
		ReceiveEvents = 2048,

		/// <summary>
		/// The Call value.
		/// </summary>
		[EnumMember(Value = "Call_4096")]
		Call = 4096,

		/// <summary>
		/// The AddReference value.
		/// </summary>
		[EnumMember(Value = "AddReference_8192")]
		AddReference = 8192,

		/// <summary>
		/// The RemoveReference value.
		/// </summary>
		[EnumMember(Value = "RemoveReference_16384")]
		RemoveReference = 16384,

		/// <summary>
		/// The DeleteNode value.
		/// </summary>
		[EnumMember(Value = "DeleteNode_32768")]
		DeleteNode = 32768,

		/// <summary>
		/// The AddNode value.
		/// </summary>
		[EnumMember(Value = "AddNode_65536")]
		AddNode = 65536
	}
	#endregion
}
