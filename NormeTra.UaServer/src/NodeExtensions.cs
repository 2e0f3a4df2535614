/*
 * Copy creates a new node of the same kind as the source. It switches on the NodeClass attribute,
 * casts the source to the matching node type and copies that kind's own attributes into a fresh
 * instance. After the switch it sets the attributes every node shares, then access restrictions
 * and role permissions where the source has them set. For Variable nodes, copyValue chooses
 * between cloning the Value through TypeUtils.Clone and assigning it directly. VariableType values
 * are cloned in every case.
 */
using System;

using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    //============================================================================
    /// <summary>
    /// Extensions methods for nodes.
    /// </summary>
    internal static class NodeExtensions
    {
        /// <summary>
        /// Copies the node.
        /// </summary>
        internal static Node Copy(this Node source, bool copyValue = true)
        {
            // Every branch of the switch, the default included, assigns a new node, so target is
            // never null when the common attributes are set after the switch.
            Node target = null;

            // The switch goes by the NodeClass attribute, not the runtime type, so the two must
            // agree. For example, NodeClass.Method on an object that is not a MethodNode makes the
            // cast throw InvalidCastException. A null source throws NullReferenceException here.
            switch (source.NodeClass)
            {
                case NodeClass.Object:
                {
                    var nsource = (ObjectNode)source;

                    target = new ObjectNode()
                    {
                        EventNotifier    = nsource.EventNotifier,
                        TypeDefinitionId = nsource.TypeDefinitionId,
                        ModellingRuleId  = nsource.ModellingRuleId
                    };

                    break;
                }
                case NodeClass.Variable:
                {
                    var nsource = (VariableNode)source;
                    // The Value is assigned in the branch below according to copyValue. Every
                    // Variable attribute after it is copied the same way whatever copyValue is.
                    var ntarget = new VariableNode();

                    // With copyValue false the copy shares the source's Value, so changes to a
                    // reference-typed value inside it show in both nodes.
                    if (copyValue)
                    {
                        // Only the value is cloned; ArrayDimensions and the other reference-typed
                        // members below stay shared with the source.
                        ntarget.Value = (Variant)TypeUtils.Clone(nsource.Value);
                    }
                    else
                    {
                        ntarget.Value = nsource.Value;
                    }

                    // DataType, ValueRank and ArrayDimensions are copied together, so the copy
                    // keeps the same data type, value rank and array dimensions as the source.
                    ntarget.DataType                = nsource.DataType;
                    ntarget.ValueRank               = nsource.ValueRank;
                    ntarget.ArrayDimensions         = nsource.ArrayDimensions;
                    ntarget.AccessLevel             = nsource.AccessLevel;
                    ntarget.UserAccessLevel         = nsource.UserAccessLevel;
                    ntarget.MinimumSamplingInterval = nsource.MinimumSamplingInterval;
                    ntarget.Historizing             = nsource.Historizing;
                    ntarget.TypeDefinitionId        = nsource.TypeDefinitionId;
                    ntarget.ModellingRuleId         = nsource.ModellingRuleId;
                    target = ntarget;
                    break;
                }
                case NodeClass.Method:
                {
                    var nsource = (MethodNode)source;

                    target = new MethodNode()
                    {
                        Executable = nsource.Executable,
                        UserExecutable = nsource.UserExecutable,
                        TypeDefinitionId = nsource.TypeDefinitionId,
                        ModellingRuleId = nsource.ModellingRuleId,
                    };

                    break;
                }
                case NodeClass.View:
                {
                    var viewNode = (ViewNode)source;

                    target = new ViewNode()
                    {
                        EventNotifier   = viewNode.EventNotifier,
                        ContainsNoLoops = viewNode.ContainsNoLoops,
                        ModellingRuleId = viewNode.ModellingRuleId,
                    };

                    break;
                }
                case NodeClass.ObjectType:
                {
                    var nsource = (ObjectTypeNode)source;

                    // For ObjectType and DataType nodes only IsAbstract and SuperTypeId are
                    // carried over beyond the common attributes.
                    var ntarget = new ObjectTypeNode()
                    {
                        IsAbstract = nsource.IsAbstract
                    };

                    ntarget.SuperTypeId = nsource.SuperTypeId;
                    target = ntarget;
                    break;
                }
                case NodeClass.VariableType:
                {
                    var nsource = (VariableTypeNode)source;

                    // Unlike the Variable case, the Value here goes through TypeUtils.Clone
                    // whatever copyValue is, so copyValue changes the result only for Variable
                    // nodes.
                    var ntarget = new VariableTypeNode()
                    {
                        Value           = (Variant)TypeUtils.Clone(nsource.Value),
                        DataType        = nsource.DataType,
                        ValueRank       = nsource.ValueRank,
                        ArrayDimensions = nsource.ArrayDimensions,
                        IsAbstract      = nsource.IsAbstract
                    };

                    ntarget.SuperTypeId = nsource.SuperTypeId;
                    target = ntarget;
                    break;
                }
                case NodeClass.DataType:
                {
                    var nsource = (DataTypeNode)source;

                    var ntarget = new DataTypeNode()
                    {
                        IsAbstract = nsource.IsAbstract
                    };

                    ntarget.SuperTypeId = nsource.SuperTypeId;
                    target = ntarget;
                    break;
                }
                case NodeClass.ReferenceType:
                {
                    var nsource = (ReferenceTypeNode)source;

                    // Reference types add Symmetric and InverseName to the IsAbstract and
                    // SuperTypeId that the other type classes copy.
                    var ntarget = new ReferenceTypeNode()
                    {
                        IsAbstract  = nsource.IsAbstract,
                        Symmetric   = nsource.Symmetric,
                        InverseName = nsource.InverseName
                    };

                    ntarget.SuperTypeId = nsource.SuperTypeId;
                    target = ntarget;
                    break;
                }
                // Unlisted node classes become a plain Node carrying only the common attributes
                // set below.
                default:
                {
                    target = new Node();
                    break;
                }
            }

            // Common attributes are set after the switch so every branch, including the default,
            // gets the same ones, and NodeClass is copied even where the concrete type already
            // implies it.
            target.NodeId        = source.NodeId;
            target.NodeClass     = source.NodeClass;
            target.BrowseName    = source.BrowseName;
            target.DisplayName   = source.DisplayName;
            target.Description   = source.Description;
            target.WriteMask     = source.WriteMask;
            target.UserWriteMask = source.UserWriteMask;

            // Access restrictions and role permissions are copied only when set on the source, so
            // an unset source leaves the copy unset rather than holding an explicit default.
            if (source.IsAccessRestrictionsSet)
            {
                target.AccessRestrictions = source.AccessRestrictions;
            }

            // This check is independent of the access-restrictions check above, so a copy can
            // carry one, both or neither.
            if (source.IsRolePermissionsSet)
            {
                target.RolePermissions = source.RolePermissions;
            }

            // The result is always a new instance. For a class not listed in the switch it is a
            // base Node, so a caller should only cast the copy to a derived node type for the
            // listed classes.
            return target;
        }
    }
}
