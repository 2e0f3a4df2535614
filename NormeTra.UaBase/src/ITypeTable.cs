using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The type hierarchy of an address space: which types are known, their supertypes and the
    /// names of the reference types.
    /// </summary>
    public interface ITypeTable
    {
        /// <summary>
        /// Returns true if the type is known.
        /// </summary>
        bool IsKnown(ExpandedNodeId typeId);

        /// <summary>
        /// Returns true if the type is known.
        /// </summary>
        bool IsKnown(NodeId typeId);

        /// <summary>
        /// Returns the supertype of the type (null if it has none or is unknown).
        /// </summary>
        NodeId FindSuperType(ExpandedNodeId typeId);

        /// <summary>
        /// Returns the supertype of the type (null if it has none or is unknown).
        /// </summary>
        NodeId FindSuperType(NodeId typeId);

        /// <summary>
        /// Returns true if the first type is the second type or one of its subtypes.
        /// </summary>
        bool IsTypeOf(ExpandedNodeId subTypeId, ExpandedNodeId superTypeId);

        /// <summary>
        /// Returns true if the first type is the second type or one of its subtypes.
        /// </summary>
        bool IsTypeOf(NodeId subTypeId, NodeId superTypeId);

        /// <summary>
        /// Returns the browse name of a reference type.
        /// </summary>
        QualifiedName FindReferenceTypeName(NodeId referenceTypeId);

        /// <summary>
        /// Returns the id of the reference type with the browse name.
        /// </summary>
        NodeId FindReferenceType(QualifiedName browseName);
    }
}
