using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// The access restriction lookups, the component value helpers of <see cref="IAdvancedNodeManager"/>
    /// and the registration helpers used when models add and remove nodes.
    /// </summary>
    public partial class BaseNodeManager
    {
        #region Access Restrictions
        /// <summary>
        /// Returns the access restrictions of a node: its own when set, otherwise the default of its namespace.
        /// </summary>
        internal bool TryGetAccessRestriction(Node node, out AccessRestrictionType accessRestriction)
        {
            if (node != null && node.IsAccessRestrictionsSet)
            {
                accessRestriction = (AccessRestrictionType)node.AccessRestrictions;
                return true;
            }

            accessRestriction = AccessRestrictionType.None;
            return node != null && TryGetDefaultAccessRestrictions(node.NodeId.NamespaceIndex, out accessRestriction);
        }

        /// <summary>
        /// Returns the default access restrictions of a namespace (from its namespace metadata).
        /// </summary>
        internal bool TryGetDefaultAccessRestrictions(ushort namespaceIndex, out AccessRestrictionType accessRestriction)
        {
            accessRestriction = AccessRestrictionType.None;

            lock (m_lock)
            {
                return m_defaultAccessRestrictions != null && m_defaultAccessRestrictions.TryGetValue(namespaceIndex, out accessRestriction);
            }
        }
        #endregion

        #region Component Values
        /// <summary>
        /// Reads the value of a component (child with the browse name) of the node; the node's own value for a null name.
        /// </summary>
        public virtual T ReadValue<T>(RequestContext context, NodeAttributeHandle nodeHandle, QualifiedName componentName, T defaultValue)
        {
            return ReadValue(context, nodeHandle, QualifiedName.IsNull(componentName) ? new QualifiedName[0] : new QualifiedName[] { componentName }, defaultValue);
        }

        /// <summary>
        /// Reads the value of the node at the end of a browse path starting at the node.
        /// </summary>
        public virtual T ReadValue<T>(RequestContext context, NodeAttributeHandle nodeHandle, QualifiedName[] browsePath, T defaultValue)
        {
            NodeAttributeHandle valueHandle = GetComponentValueHandle(context, nodeHandle, browsePath);

            if (valueHandle == null)
            {
                return defaultValue;
            }

            DataValue value = ReadAttribute(context, valueHandle);

            if (value == null || StatusCode.IsBad(value.StatusCode))
            {
                return defaultValue;
            }

            return ServerInternalClient.ConvertValue(value.Value, defaultValue);
        }

        /// <summary>
        /// Writes the value of a component (child with the browse name) of the node; the node's own value for a null name.
        /// </summary>
        public virtual StatusCode WriteValue(RequestContext context, NodeAttributeHandle nodeHandle, QualifiedName componentName, Variant valueToWrite)
        {
            return WriteValue(context, nodeHandle, QualifiedName.IsNull(componentName) ? new QualifiedName[0] : new QualifiedName[] { componentName }, valueToWrite);
        }

        /// <summary>
        /// Writes the value of the node at the end of a browse path starting at the node.
        /// </summary>
        public virtual StatusCode WriteValue(RequestContext context, NodeAttributeHandle nodeHandle, QualifiedName[] browsePath, Variant valueToWrite)
        {
            NodeAttributeHandle valueHandle = GetComponentValueHandle(context, nodeHandle, browsePath);

            if (valueHandle == null)
            {
                return StatusCodes.BadNoMatch;
            }

            StatusCode? result = WriteAttribute(context, valueHandle, valueToWrite);

            // a write the node manager completes later is accepted.
            return result ?? new StatusCode(StatusCodes.Good);
        }

        /// <summary>
        /// The Value attribute handle of the node at the end of the browse path; null if there is no such node.
        /// </summary>
        private NodeAttributeHandle GetComponentValueHandle(RequestContext context, NodeAttributeHandle nodeHandle, QualifiedName[] browsePath)
        {
            if (nodeHandle == null)
            {
                return null;
            }

            NodeId targetId = nodeHandle.NodeId;

            if (browsePath != null && browsePath.Length > 0)
            {
                Node target = FindInMemoryNode(nodeHandle.NodeId, null, false, browsePath);

                if (target == null)
                {
                    return null;
                }

                targetId = target.NodeId;
            }
            else if (nodeHandle.AttributeId == Attributes.Value)
            {
                return nodeHandle;
            }

            NodeAttributeHandle valueHandle = null;

            if (StatusCode.IsBad(GetNodeHandle(context, targetId, Attributes.Value, out valueHandle)))
            {
                return null;
            }

            return valueHandle;
        }
        #endregion

        #region Model Nodes
        /// <summary>
        /// Registers a node created for a model item in the node table (nodes made by CreateObject or
        /// CreateVariable are already there).
        /// </summary>
        protected void AddPredefinedNode(RequestContext context, Node node)
        {
            if (node == null) throw new ArgumentNullException(nameof(node));

            lock (m_lock)
            {
                if (!m_nodes.ContainsKey(node.NodeId))
                {
                    m_nodes[node.NodeId] = node;
                }
            }
        }

        /// <summary>
        /// Removes the node of a model item that has left its collection, with its children and the references to it.
        /// </summary>
        protected StatusCode RemoveNodeById(RequestContext context, NodeId nodeId)
        {
            return DeleteNode(context, nodeId, true);
        }
        #endregion
    }
}
