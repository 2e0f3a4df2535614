using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region AttributeWriteMask Enumeration
#if (!OPCUA_EXCLUDE_AttributeWriteMask)
    /// <summary>
    /// Flags used to indicate which attributes are writeable.
    /// </summary>
    [DataContract(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    [Flags]
    public enum AttributeWriteMask : uint
    {
        /// <summary>
        /// No access.
        /// </summary>
        [EnumMember(Value="None_0")]
        None = 0,
        
        /// <summary>
        /// Indicates if the AccessLevel attribute is writable.
        /// </summary>
        [EnumMember(Value="AccessLevel_1")]
        AccessLevel = 1,
        
        /// <summary>
        /// Indicates if the ArrayDimensions attribute is writable.
        /// </summary>
        [EnumMember(Value="ArrayDimensions_2")]
        ArrayDimensions = 2,
        
        /// <summary>
        /// Indicates if the BrowseName attribute is writable.
        /// </summary>
        [EnumMember(Value="BrowseName_4")]
        BrowseName = 4,
        
        /// <summary>
        /// Indicates if the ContainsNoLoops attribute is writable.
        /// </summary>
        [EnumMember(Value="ContainsNoLoops_8")]
        ContainsNoLoops = 8,
        
        /// <summary>
        /// Indicates if the DataType attribute is writable.
        /// </summary>
        [EnumMember(Value="DataType_16")]
        DataType = 16,
        
        /// <summary>
        /// Indicates if the Description attribute is writable.
        /// </summary>
        [EnumMember(Value="Description_32")]
        Description = 32,
        
        /// <summary>
        /// Indicates if the DisplayName attribute is writable.
        /// </summary>
        [EnumMember(Value="DisplayName_64")]
        DisplayName = 64,
        
        /// <summary>
        /// Indicates if the EventNotifier attribute is writable.
        /// </summary>
        [EnumMember(Value="EventNotifier_128")]
        EventNotifier = 128,
        
        /// <summary>
        /// Indicates if the Executable attribute is writable.
        /// </summary>
        [EnumMember(Value="Executable_256")]
        Executable = 256,
        
        /// <summary>
        /// Indicates if the Historizing attribute is writable.
        /// </summary>
        [EnumMember(Value="Historizing_512")]
        Historizing = 512,
        
        /// <summary>
        /// Indicates if the InverseName attribute is writable.
        /// </summary>
        [EnumMember(Value="InverseName_1024")]
        InverseName = 1024,
        
        /// <summary>
        /// Indicates if the IsAbstract attribute is writable.
        /// </summary>
        [EnumMember(Value="IsAbstract_2048")]
        IsAbstract = 2048,
        
        /// <summary>
        /// Indicates if the MinimumSamplingInterval attribute is writable.
        /// </summary>
        [EnumMember(Value="MinimumSamplingInterval_4096")]
        MinimumSamplingInterval = 4096,
        
        /// <summary>
        /// Indicates if the NodeClass attribute is writable.
        /// </summary>
        [EnumMember(Value="NodeClass_8192")]
        NodeClass = 8192,
        
        /// <summary>
        /// Indicates if the NodeId attribute is writable.
        /// </summary>
        [EnumMember(Value="NodeId_16384")]
        NodeId = 16384,
        
        /// <summary>
        /// Indicates if the Symmetric attribute is writable.
        /// </summary>
        [EnumMember(Value="Symmetric_32768")]
        Symmetric = 32768,
        
        /// <summary>
        /// Indicates if the UserAccessLevel attribute is writable.
        /// </summary>
        [EnumMember(Value="UserAccessLevel_65536")]
        UserAccessLevel = 65536,
        
        /// <summary>
        /// Indicates if the UserExecutable attribute is writable.
        /// </summary>
        [EnumMember(Value="UserExecutable_131072")]
        UserExecutable = 131072,
        
        /// <summary>
        /// Indicates if the UserWriteMask attribute is writable.
        /// </summary>
        [EnumMember(Value="UserWriteMask_262144")]
        UserWriteMask = 262144,
        
        /// <summary>
        /// Indicates if the ValueRank attribute is writable.
        /// </summary>
        [EnumMember(Value="ValueRank_524288")]
        ValueRank = 524288,
        
        /// <summary>
        /// Indicates if the WriteMask attribute is writable.
        /// </summary>
        [EnumMember(Value="WriteMask_1048576")]
        WriteMask = 1048576,
        
        /// <summary>
        /// Indicates if the Value attribute is writable for a VariableType.
        /// </summary>
        [EnumMember(Value="ValueForVariableType_2097152")]
        ValueForVariableType = 2097152,
        
        /// <summary>
        /// Indicates if the DataTypeDefinition attribute is writable.
        /// </summary>
        [EnumMember(Value="DataTypeDefinition_4194304")]
        DataTypeDefinition = 4194304,

        /// <summary>
        /// Indicates if the RolePermissions attribute is writable.
        /// </summary>
        [EnumMember(Value="RolePermissions_8388608")]
        RolePermissions = 8388608,

        /// <summary>
        /// Indicates if the AccessRestrictions attribute is writable.
        /// </summary>
        [EnumMember(Value="AccessRestrictions_16777216")]
        AccessRestrictions = 16777216,

        /// <summary>
        /// Indicates if the AccessLevelEx attribute is writable.
        /// </summary>
        [EnumMember(Value="AccessLevelEx_33554432")]
        AccessLevelEx = 33554432
    }
#endif
    #endregion
}
