using System;

namespace NormeTra.UaBase
{
	/// <summary>
	/// The identifiers of the node attributes that the OPC UA specification defines, and what each attribute holds.
	/// </summary>
	public static class Attributes
	{
		#region Attribute Ids
		/// <summary>The canonical identifier for the node.</summary>
		public const uint NodeId = 1;
		/// <summary>The class of the node.</summary>
		public const uint NodeClass = 2;
		/// <summary>A non-localized, human readable name for the node.</summary>
		public const uint BrowseName = 3;
		/// <summary>A localized, human readable name for the node.</summary>
		public const uint DisplayName = 4;
		/// <summary>A localized description for the node.</summary>
		public const uint Description = 5;
		/// <summary>Indicates which attributes are writeable.</summary>
		public const uint WriteMask = 6;
		/// <summary>Indicates which attributes are writeable by the current user.</summary>
		public const uint UserWriteMask = 7;
		/// <summary>Indicates that a type node may not be instantiated.</summary>
		public const uint IsAbstract = 8;
		/// <summary>Indicates that forward and inverse references have the same meaning.</summary>
		public const uint Symmetric = 9;
		/// <summary>The browse name for an inverse reference.</summary>
		public const uint InverseName = 10;
		/// <summary>Indicates that following forward references within a view will not cause a loop.</summary>
		public const uint ContainsNoLoops = 11;
		/// <summary>Indicates that the node can be used to subscribe to events.</summary>
		public const uint EventNotifier = 12;
		/// <summary>The value of a variable.</summary>
		public const uint Value = 13;
		/// <summary>The node id of the data type for the variable value.</summary>
		public const uint DataType = 14;
		/// <summary>The number of dimensions in the value.</summary>
		public const uint ValueRank = 15;
		/// <summary>The length for each dimension of an array value.</summary>
		public const uint ArrayDimensions = 16;
		/// <summary>How a variable may be accessed.</summary>
		public const uint AccessLevel = 17;
		/// <summary>How a variable may be accessed after taking the user's access rights into account.</summary>
		public const uint UserAccessLevel = 18;
		/// <summary>Specifies (in milliseconds) how fast the server can reasonably sample the value for changes.</summary>
		public const uint MinimumSamplingInterval = 19;
		/// <summary>Specifies whether the server is actively collecting historical data for the variable.</summary>
		public const uint Historizing = 20;
		/// <summary>Whether the method can be called.</summary>
		public const uint Executable = 21;
		/// <summary>Whether the method can be called by the current user.</summary>
		public const uint UserExecutable = 22;
		/// <summary>Provides the metadata and encoding information for custom data types.</summary>
		public const uint DataTypeDefinition = 23;
		/// <summary>The permissions for the node granted to roles.</summary>
		public const uint RolePermissions = 24;
		/// <summary>The subset of permissions available for the roles available to the current session.</summary>
		public const uint UserRolePermissions = 25;
		/// <summary>Specifies access restrictions that apply to the node.</summary>
		public const uint AccessRestrictions = 26;
		/// <summary>How a variable may be accessed (the extended access level).</summary>
		public const uint AccessLevelEx = 27;
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns true if the attribute id is one that the specification defines.
		/// </summary>
		public static bool IsValid(uint attributeId)
		{
			return attributeId >= NodeId && attributeId <= AccessLevelEx;
		}

		/// <summary>
		/// Returns true if a node of the class has the attribute.
		/// </summary>
		public static bool IsValid(NodeClass nodeClass, uint attributeId)
		{
			switch (attributeId)
			{
				case NodeId:
				case NodeClass:
				case BrowseName:
				case DisplayName:
				case Description:
				case WriteMask:
				case UserWriteMask:
				case RolePermissions:
				case UserRolePermissions:
				case AccessRestrictions:
				{
					return true;
				}

				case IsAbstract:
				{
					return nodeClass == UaBase.NodeClass.ObjectType || nodeClass == UaBase.NodeClass.VariableType || nodeClass == UaBase.NodeClass.ReferenceType || nodeClass == UaBase.NodeClass.DataType;
				}

				case Symmetric:
				case InverseName:
				{
					return nodeClass == UaBase.NodeClass.ReferenceType;
				}

				case ContainsNoLoops:
				{
					return nodeClass == UaBase.NodeClass.View;
				}

				case EventNotifier:
				{
					return nodeClass == UaBase.NodeClass.Object || nodeClass == UaBase.NodeClass.View;
				}

				case Value:
				case DataType:
				case ValueRank:
				case ArrayDimensions:
				{
					return nodeClass == UaBase.NodeClass.Variable || nodeClass == UaBase.NodeClass.VariableType;
				}

				case AccessLevel:
				case UserAccessLevel:
				case MinimumSamplingInterval:
				case Historizing:
				case AccessLevelEx:
				{
					return nodeClass == UaBase.NodeClass.Variable;
				}

				case Executable:
				case UserExecutable:
				{
					return nodeClass == UaBase.NodeClass.Method;
				}

				case DataTypeDefinition:
				{
					return nodeClass == UaBase.NodeClass.DataType;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the bit of the WriteMask that controls writing the attribute.
		/// </summary>
		public static AttributeWriteMask GetMask(uint attributeId)
		{
			switch (attributeId)
			{
				case NodeId: return AttributeWriteMask.NodeId;
				case NodeClass: return AttributeWriteMask.NodeClass;
				case BrowseName: return AttributeWriteMask.BrowseName;
				case DisplayName: return AttributeWriteMask.DisplayName;
				case Description: return AttributeWriteMask.Description;
				case WriteMask: return AttributeWriteMask.WriteMask;
				case UserWriteMask: return AttributeWriteMask.UserWriteMask;
				case IsAbstract: return AttributeWriteMask.IsAbstract;
				case Symmetric: return AttributeWriteMask.Symmetric;
				case InverseName: return AttributeWriteMask.InverseName;
				case ContainsNoLoops: return AttributeWriteMask.ContainsNoLoops;
				case EventNotifier: return AttributeWriteMask.EventNotifier;
				case Value: return AttributeWriteMask.ValueForVariableType;
				case DataType: return AttributeWriteMask.DataType;
				case ValueRank: return AttributeWriteMask.ValueRank;
				case ArrayDimensions: return AttributeWriteMask.ArrayDimensions;
				case AccessLevel: return AttributeWriteMask.AccessLevel;
				case UserAccessLevel: return AttributeWriteMask.UserAccessLevel;
				case MinimumSamplingInterval: return AttributeWriteMask.MinimumSamplingInterval;
				case Historizing: return AttributeWriteMask.Historizing;
				case Executable: return AttributeWriteMask.Executable;
				case UserExecutable: return AttributeWriteMask.UserExecutable;
				case DataTypeDefinition: return AttributeWriteMask.DataTypeDefinition;
				case RolePermissions: return AttributeWriteMask.RolePermissions;
				case AccessRestrictions: return AttributeWriteMask.AccessRestrictions;
				case AccessLevelEx: return AttributeWriteMask.AccessLevelEx;
			}

			return AttributeWriteMask.None;
		}

		/// <summary>
		/// Returns true if the WriteMask allows writing the attribute.
		/// </summary>
		public static bool IsWriteable(uint attributeId, uint writeMask)
		{
			return (writeMask & (uint)GetMask(attributeId)) != 0;
		}

		/// <summary>
		/// Returns the data type of the attribute's value.
		/// </summary>
		public static NodeId GetDataType(uint attributeId)
		{
			switch (attributeId)
			{
				case NodeId: return DataTypeIds.NodeId;
				case NodeClass: return DataTypeIds.NodeClass;
				case BrowseName: return DataTypeIds.QualifiedName;
				case DisplayName: return DataTypeIds.LocalizedText;
				case Description: return DataTypeIds.LocalizedText;
				case WriteMask: return DataTypeIds.UInt32;
				case UserWriteMask: return DataTypeIds.UInt32;
				case IsAbstract: return DataTypeIds.Boolean;
				case Symmetric: return DataTypeIds.Boolean;
				case InverseName: return DataTypeIds.LocalizedText;
				case ContainsNoLoops: return DataTypeIds.Boolean;
				case EventNotifier: return DataTypeIds.Byte;
				case Value: return DataTypeIds.BaseDataType;
				case DataType: return DataTypeIds.NodeId;
				case ValueRank: return DataTypeIds.Int32;
				case ArrayDimensions: return DataTypeIds.UInt32;
				case AccessLevel: return DataTypeIds.Byte;
				case UserAccessLevel: return DataTypeIds.Byte;
				case MinimumSamplingInterval: return DataTypeIds.Duration;
				case Historizing: return DataTypeIds.Boolean;
				case Executable: return DataTypeIds.Boolean;
				case UserExecutable: return DataTypeIds.Boolean;
				case DataTypeDefinition: return DataTypeIds.Structure;
				case RolePermissions: return DataTypeIds.RolePermissionType;
				case UserRolePermissions: return DataTypeIds.RolePermissionType;
				case AccessRestrictions: return DataTypeIds.UInt16;
				case AccessLevelEx: return DataTypeIds.UInt32;
			}

			return null;
		}

		/// <summary>
		/// Returns the value rank of the attribute's value.
		/// </summary>
		public static int GetValueRank(uint attributeId)
		{
			switch (attributeId)
			{
				case Value: return ValueRanks.Any;
				case ArrayDimensions:
				case RolePermissions:
				case UserRolePermissions: return ValueRanks.OneDimension;
			}

			return ValueRanks.Scalar;
		}

		/// <summary>
		/// Returns the built-in type and value rank of the attribute's value.
		/// </summary>
		public static TypeInfo GetTypeInfo(uint attributeId)
		{
			switch (attributeId)
			{
				case NodeId: return new TypeInfo(BuiltInType.NodeId, ValueRanks.Scalar);
				case NodeClass: return new TypeInfo(BuiltInType.Int32, ValueRanks.Scalar);
				case BrowseName: return new TypeInfo(BuiltInType.QualifiedName, ValueRanks.Scalar);
				case DisplayName: return new TypeInfo(BuiltInType.LocalizedText, ValueRanks.Scalar);
				case Description: return new TypeInfo(BuiltInType.LocalizedText, ValueRanks.Scalar);
				case WriteMask: return new TypeInfo(BuiltInType.UInt32, ValueRanks.Scalar);
				case UserWriteMask: return new TypeInfo(BuiltInType.UInt32, ValueRanks.Scalar);
				case IsAbstract: return new TypeInfo(BuiltInType.Boolean, ValueRanks.Scalar);
				case Symmetric: return new TypeInfo(BuiltInType.Boolean, ValueRanks.Scalar);
				case InverseName: return new TypeInfo(BuiltInType.LocalizedText, ValueRanks.Scalar);
				case ContainsNoLoops: return new TypeInfo(BuiltInType.Boolean, ValueRanks.Scalar);
				case EventNotifier: return new TypeInfo(BuiltInType.Byte, ValueRanks.Scalar);
				case Value: return new TypeInfo(BuiltInType.Variant, ValueRanks.Any);
				case DataType: return new TypeInfo(BuiltInType.NodeId, ValueRanks.Scalar);
				case ValueRank: return new TypeInfo(BuiltInType.Int32, ValueRanks.Scalar);
				case ArrayDimensions: return new TypeInfo(BuiltInType.UInt32, ValueRanks.OneDimension);
				case AccessLevel: return new TypeInfo(BuiltInType.Byte, ValueRanks.Scalar);
				case UserAccessLevel: return new TypeInfo(BuiltInType.Byte, ValueRanks.Scalar);
				case MinimumSamplingInterval: return new TypeInfo(BuiltInType.Double, ValueRanks.Scalar);
				case Historizing: return new TypeInfo(BuiltInType.Boolean, ValueRanks.Scalar);
				case Executable: return new TypeInfo(BuiltInType.Boolean, ValueRanks.Scalar);
				case UserExecutable: return new TypeInfo(BuiltInType.Boolean, ValueRanks.Scalar);
				case DataTypeDefinition: return new TypeInfo(BuiltInType.ExtensionObject, ValueRanks.Scalar);
				case RolePermissions: return new TypeInfo(BuiltInType.ExtensionObject, ValueRanks.OneDimension);
				case UserRolePermissions: return new TypeInfo(BuiltInType.ExtensionObject, ValueRanks.OneDimension);
				case AccessRestrictions: return new TypeInfo(BuiltInType.UInt16, ValueRanks.Scalar);
				case AccessLevelEx: return new TypeInfo(BuiltInType.UInt32, ValueRanks.Scalar);
			}

			return new TypeInfo(BuiltInType.Null, ValueRanks.Scalar);
		}

		/// <summary>
		/// Returns the name of the attribute, for display.
		/// </summary>
		public static string GetDisplayText(uint attributeId)
		{
			switch (attributeId)
			{
				case NodeId: return "NodeId";
				case NodeClass: return "NodeClass";
				case BrowseName: return "BrowseName";
				case DisplayName: return "DisplayName";
				case Description: return "Description";
				case WriteMask: return "WriteMask";
				case UserWriteMask: return "UserWriteMask";
				case IsAbstract: return "IsAbstract";
				case Symmetric: return "Symmetric";
				case InverseName: return "InverseName";
				case ContainsNoLoops: return "ContainsNoLoops";
				case EventNotifier: return "EventNotifier";
				case Value: return "Value";
				case DataType: return "DataType";
				case ValueRank: return "ValueRank";
				case ArrayDimensions: return "ArrayDimensions";
				case AccessLevel: return "AccessLevel";
				case UserAccessLevel: return "UserAccessLevel";
				case MinimumSamplingInterval: return "MinimumSamplingInterval";
				case Historizing: return "Historizing";
				case Executable: return "Executable";
				case UserExecutable: return "UserExecutable";
				case DataTypeDefinition: return "DataTypeDefinition";
				case RolePermissions: return "RolePermissions";
				case UserRolePermissions: return "UserRolePermissions";
				case AccessRestrictions: return "AccessRestrictions";
				case AccessLevelEx: return "AccessLevelEx";
			}

			return String.Format("Unknown ({0})", attributeId);
		}
		#endregion
	}
}
