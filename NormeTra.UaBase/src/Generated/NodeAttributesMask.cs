using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region NodeAttributesMask Enumeration
	/// <summary>
	/// The NodeAttributesMask enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum NodeAttributesMask
	{
		/// <summary>
		/// The None value.
		/// </summary>
		[EnumMember(Value = "None_0")]
		None = 0,

		/// <summary>
		/// The AccessLevel value.
		/// </summary>
		[EnumMember(Value = "AccessLevel_1")]
		AccessLevel = 1,

		/// <summary>
		/// The ArrayDimensions value.
		/// </summary>
		[EnumMember(Value = "ArrayDimensions_2")]
		ArrayDimensions = 2,

		/// <summary>
		/// The BrowseName value.
		/// </summary>
		[EnumMember(Value = "BrowseName_4")]
		BrowseName = 4,

		/// <summary>
		/// The ContainsNoLoops value.
		/// </summary>
		[EnumMember(Value = "ContainsNoLoops_8")]
		ContainsNoLoops = 8,

		/// <summary>
		/// The DataType value.
		/// </summary>
		[EnumMember(Value = "DataType_16")]
		DataType = 16,

		/// <summary>
		/// The Description value.
		/// </summary>
		[EnumMember(Value = "Description_32")]
		Description = 32,

		/// <summary>
		/// The DisplayName value.
		/// </summary>
		[EnumMember(Value = "DisplayName_64")]
		DisplayName = 64,

		/// <summary>
		/// The EventNotifier value.
		/// </summary>
		[EnumMember(Value = "EventNotifier_128")]
		EventNotifier = 128,

		/// <summary>
		/// The Executable value.
		/// </summary>
		[EnumMember(Value = "Executable_256")]
		Executable = 256,

		/// <summary>
		/// The Historizing value.
		/// </summary>
		[EnumMember(Value = "Historizing_512")]
		Historizing = 512,

		/// <summary>
		/// The InverseName value.
		/// </summary>
		[EnumMember(Value = "InverseName_1024")]
		InverseName = 1024,

		/// <summary>
		/// The IsAbstract value.
		/// </summary>
		[EnumMember(Value = "IsAbstract_2048")]
		IsAbstract = 2048,

		/// <summary>
		/// The MinimumSamplingInterval value.
		/// </summary>
		[EnumMember(Value = "MinimumSamplingInterval_4096")]
		MinimumSamplingInterval = 4096,

		/// <summary>
		/// The NodeClass value.
		/// </summary>
		[EnumMember(Value = "NodeClass_8192")]
		NodeClass = 8192,

		/// <summary>
		/// The NodeId value.
		/// </summary>
		[EnumMember(Value = "NodeId_16384")]
		NodeId = 16384,

		/// <summary>
		/// The Symmetric value.
		/// </summary>
		[EnumMember(Value = "Symmetric_32768")]
		Symmetric = 32768,

		/// <summary>
		/// The UserAccessLevel value.
		/// </summary>
		[EnumMember(Value = "UserAccessLevel_65536")]
		UserAccessLevel = 65536,

		/// <summary>
		/// The UserExecutable value.
		/// </summary>
		[EnumMember(Value = "UserExecutable_131072")]
		UserExecutable = 131072,

		/// <summary>
		/// The UserWriteMask value.
		/// </summary>
		[EnumMember(Value = "UserWriteMask_262144")]
		UserWriteMask = 262144,

		/// <summary>
		/// The ValueRank value.
		/// </summary>
		[EnumMember(Value = "ValueRank_524288")]
		ValueRank = 524288,

		/// <summary>
		/// The WriteMask value.
		/// </summary>
		[EnumMember(Value = "WriteMask_1048576")]
		WriteMask = 1048576,

		/// <summary>
		/// The Value value.
		/// </summary>
		[EnumMember(Value = "Value_2097152")]
		Value = 2097152,

		/// <summary>
		/// The DataTypeDefinition value.
		/// </summary>
		[EnumMember(Value = "DataTypeDefinition_4194304")]
		DataTypeDefinition = 4194304,

		/// <summary>
		/// The RolePermissions value.
		/// </summary>
		[EnumMember(Value = "RolePermissions_8388608")]
		RolePermissions = 8388608,

		/// <summary>
		/// The AccessRestrictions value.
		/// </summary>
		[EnumMember(Value = "AccessRestrictions_16777216")]
		AccessRestrictions = 16777216,

		/// <summary>
		/// The All value.
		/// </summary>
		[EnumMember(Value = "All_33554431")]
		All = 33554431,

		/// <summary>
		/// The BaseNode value.
		/// </summary>
		[EnumMember(Value = "BaseNode_26501220")]
		BaseNode = 26501220,

		/// <summary>
		/// The Object value.
		/// </summary>
		[EnumMember(Value = "Object_26501348")]
		Object = 26501348,

		/// <summary>
		/// The ObjectType value.
		/// </summary>
		[EnumMember(Value = "ObjectType_26503268")]
		ObjectType = 26503268,

		/// <summary>
		/// The Variable value.
		/// </summary>
		[EnumMember(Value = "Variable_26571383")]
		Variable = 26571383,

		/// <summary>
		/// The VariableType value.
		/// </summary>
		[EnumMember(Value = "VariableType_28600438")]
		VariableType = 28600438,

		/// <summary>
		/// The Method value.
		/// </summary>
		[EnumMember(Value = "Method_26632548")]
		Method = 26632548,

		/// <summary>
		/// The ReferenceType value.
		/// </summary>
		[EnumMember(Value = "ReferenceType_26537060")]
		ReferenceType = 26537060,

		/// <summary>
		/// The View value.
		/// </summary>
		[EnumMember(Value = "View_26501356")]
		View = 26501356
	}
	#endregion
}
