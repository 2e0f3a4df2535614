/*
 * Builds OPC UA address-space content and keeps shared lists of registered nodes and events.
 * Protected helpers create folders and typed property variables through the static node manager,
 * while public methods add, remove and read back nodes and events. The node manager must be
 * assigned before any Create helper runs, and an instance must be constructed before AddNode,
 * RemoveNode or CreateEvent, because the lists are null until then. Node-list access goes through
 * one lock, and GetNodes hands out a snapshot copy.
 */
using Evritor.Reviewer.OpcUa.Models;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace Evritor.Reviewer.OpcUa.Interfaces
{
    /// <summary>
    /// Node and event lists, node manager and server manager are static, so all instances share one
    /// set.
    /// </summary>
    public class OpcUaServerConfigBase
    {
        /// <summary>
        /// A single static lock object guarding _opcUaNodes, so it serializes node-list changes
        /// across all instances, not just within one.
        /// </summary>
        private static readonly object locker = new object();
        /// <summary>
        /// Every Create helper calls through this field and its Server; if it is still null, those
        /// calls throw NullReferenceException.
        /// </summary>
        protected static NormeTra.UaServer.BaseNodeManager _nodeManager;
        protected static IOpcUaServerManager _serverManager;
        /// <summary>
        /// Null until the first constructor runs; in that state GetNodes returns null while AddNode
        /// and RemoveNode throw.
        /// </summary>
        private static List<IOpcUaNode> _opcUaNodes;
        private static List<OpcUaEvent> _opcUaEvents;
        /// <summary>
        /// Combined with string ids to form requested node ids and folder browse names; it stays 0
        /// until set, which places them in namespace 0.
        /// </summary>
        public ushort InstanceNamespaceIndex { get; set; }
        public ushort TypeNamespaceIndex { get; set; }


        /// <summary>
        /// Every new instance replaces the shared node and event lists, which drops anything
        /// registered through an earlier instance.
        /// </summary>
        public OpcUaServerConfigBase()
        {
            _opcUaNodes = new List<IOpcUaNode>();
            _opcUaEvents = new List<OpcUaEvent>();
        }

        public static List<OpcUaEvent> GetEventList()
        {
            // Returns the live shared list, not a copy, so callers see later additions and any
            // change they make affects every instance; null before any instance exists.
            return _opcUaEvents;
        }
        /// <summary>
        /// Creates a readable and writable property whose value starts empty; nodeId is placed in
        /// InstanceNamespaceIndex.
        /// </summary>
        protected void CreateModbusProperty(string nodeId, NodeId parentNodeId, string name, NodeId type)
        {
            // ParentAsOwner together with the HasProperty reference attaches the property beneath
            // parentNodeId and ties it to that parent.
            var modbusNodeSettings = new NormeTra.UaServer.CreateVariableSettings()
            {
                AccessLevel = AccessLevels.CurrentReadOrWrite,
                AccessLevelEx = 771u,
                RequestedNodeId = new NodeId(nodeId, InstanceNamespaceIndex),
                BrowseName = new QualifiedName(name),
                DataType = type,
                DisplayName = new LocalizedText(name),
                ParentAsOwner = true,
                ParentNodeId = parentNodeId,
                ReferenceTypeId = ReferenceTypeIds.HasProperty,
                TypeDefinitionId = VariableTypeIds.PropertyType,
                Value =  new Variant()
            };

            // The variable is created under the server's default request context rather than a
            // client session's context.
            _nodeManager.CreateVariable(_nodeManager.Server.DefaultRequestContext, modbusNodeSettings);
        }

        /// <summary>
        /// Creates a read-only string property; no RequestedNodeId is set, so the node manager
        /// picks the node id.
        /// </summary>
        protected void CreateStringProperty(NodeId nodeId, string name, string value)
        {
            // The browse name carries no namespace index, unlike folder browse names, which use
            // InstanceNamespaceIndex.
            var versionNodeSettings = new NormeTra.UaServer.CreateVariableSettings()
            {
                AccessLevel = AccessLevels.CurrentRead,
                BrowseName = new QualifiedName(name),
                DataType = DataTypeIds.String,
                DisplayName = new LocalizedText(name),
                ParentAsOwner = true,
                ParentNodeId = nodeId,
                ReferenceTypeId = ReferenceTypeIds.HasProperty,
                TypeDefinitionId = VariableTypeIds.PropertyType,
                Value = new Variant(value),
            };

            _nodeManager.CreateVariable(_nodeManager.Server.DefaultRequestContext, versionNodeSettings);
        }

        /// <summary>
        /// Same read-only property settings as the string helper, with the Float data type and the
        /// float wrapped in the Variant.
        /// </summary>
        protected void CreateFloatProperty(NodeId nodeId, string name, float value)
        {
            var floatNodeSettings = new NormeTra.UaServer.CreateVariableSettings()
            {
                AccessLevel = AccessLevels.CurrentRead,
                BrowseName = new QualifiedName(name),
                DataType = DataTypeIds.Float,
                DisplayName = new LocalizedText(name),
                ParentAsOwner = true,
                ParentNodeId = nodeId,
                ReferenceTypeId = ReferenceTypeIds.HasProperty,
                TypeDefinitionId = VariableTypeIds.PropertyType,
                Value = new Variant(value),
            };

            _nodeManager.CreateVariable(_nodeManager.Server.DefaultRequestContext, floatNodeSettings);
        }


        /// <summary>
        /// Same read-only property settings, typed as DateTime; the value is stored exactly as
        /// passed in.
        /// </summary>
        protected void CreateDateTimeProperty(NodeId nodeId, string name, System.DateTime value)
        {
            var datetimeNodeSettings = new NormeTra.UaServer.CreateVariableSettings
            {
                AccessLevel = AccessLevels.CurrentRead,
                BrowseName = new QualifiedName(name),
                DataType = DataTypeIds.DateTime,
                DisplayName = new LocalizedText(name),
                ParentAsOwner = true,
                ParentNodeId = nodeId,
                ReferenceTypeId = ReferenceTypeIds.HasProperty,
                TypeDefinitionId = VariableTypeIds.PropertyType,
                Value = new Variant(value),
            };

            _nodeManager.CreateVariable(_nodeManager.Server.DefaultRequestContext, datetimeNodeSettings);
        }

        /// <summary>
        /// Same read-only property settings, typed as Int32.
        /// </summary>
        protected void CreateIntProperty(NodeId nodeId, string name, int value)
        {
            var intNodeSettings = new NormeTra.UaServer.CreateVariableSettings()
            {
                AccessLevel = AccessLevels.CurrentRead,
                BrowseName = new QualifiedName(name),
                DataType = DataTypeIds.Int32,
                DisplayName = new LocalizedText(name),
                ParentAsOwner = true,
                ParentNodeId = nodeId,
                ReferenceTypeId = ReferenceTypeIds.HasProperty,
                TypeDefinitionId = VariableTypeIds.PropertyType,
                Value = new Variant(value),
            };

            _nodeManager.CreateVariable(_nodeManager.Server.DefaultRequestContext, intNodeSettings);
        }

        /// <summary>
        /// Folders organize under parentId and report events to the Server object as notifier
        /// parent.
        /// </summary>
        protected ObjectNode CreateFolder(string folderName, string nodeId, NodeId parentId)
        {
            // The nodeId string is paired with InstanceNamespaceIndex, so the same string under
            // another index gives a different node.
            var folderNodeSettings = new NormeTra.UaServer.CreateObjectSettings()
            {
                ParentNodeId = parentId,
                ReferenceTypeId = ReferenceTypeIds.Organizes,
                RequestedNodeId = new NodeId(nodeId, InstanceNamespaceIndex),
                BrowseName = new QualifiedName(folderName, InstanceNamespaceIndex),
                TypeDefinitionId = ObjectTypeIds.FolderType,
                NotifierParent = ObjectIds.Server,
                ParentAsOwner = true,
            };
            // The returned ObjectNode can serve as the parent for further folders or properties,
            // or as the source passed to CreateEvent.
            return _nodeManager.CreateObject(_nodeManager.Server.DefaultRequestContext, folderNodeSettings);
        }

        /// <summary>
        /// The folder name also becomes the node id, so two folders with the same name in this
        /// namespace would ask for the same id.
        /// </summary>
        protected ObjectNode CreateFolder(string folderName, NodeId parentId)
        {
            var folderNodeSettings = new NormeTra.UaServer.CreateObjectSettings()
            {
                ParentNodeId = parentId,
                ReferenceTypeId = ReferenceTypeIds.Organizes,
                RequestedNodeId = new NodeId(folderName, InstanceNamespaceIndex),
                BrowseName = new QualifiedName(folderName, InstanceNamespaceIndex),
                TypeDefinitionId = ObjectTypeIds.FolderType,
                NotifierParent = ObjectIds.Server,
                ParentAsOwner = true,
            };
            return _nodeManager.CreateObject(_nodeManager.Server.DefaultRequestContext, folderNodeSettings);
        }

        /// <summary>
        /// Events are added without taking the lock that guards the node list.
        /// </summary>
        public OpcUaEvent CreateEvent(IOpcUaNode node, string eventName, ObjectNode source, uint eventType, ushort typeNamespaceIndex, string eventDataName)
        {
            // The namespace index comes from the argument, not from the TypeNamespaceIndex
            // property.
            var opcEvent = new OpcUaEvent(node, eventName, source, eventType, typeNamespaceIndex, eventDataName);
            // Throws NullReferenceException if no instance has been constructed yet, because the
            // event list is still null.
            _opcUaEvents.Add(opcEvent);
            return opcEvent;
        }

        public void AddNode(IOpcUaNode node)
        {
            lock (locker)
            {
                // No duplicate check is made, so adding the same node twice makes it appear twice
                // in GetNodes.
                _opcUaNodes.Add(node);
            }
        }

        /// <summary>
        /// Removes every registered node of type T.
        /// </summary>
        public void RemoveNode<T>() where T : IOpcUaNode
        {
            lock (locker)
            {
                // The is T test also matches subclasses and implementers; RemoveNode of a base
                // type therefore removes nodes of every derived type too.
                _opcUaNodes.RemoveAll(x => x is T);
            }
        }

        public void RemoveNode<T>(string uId) where T : IOpcUaNode
        {
            lock (locker)
            {
                // Every match is removed: two nodes of type T that both have UId "a" are both
                // dropped by RemoveNode<T>("a").
                _opcUaNodes.RemoveAll(x => (x is T) && x.UId == uId);
            }
        }

        /// <summary>
        /// uIds must not be null; each node costs a linear search of the list.
        /// </summary>
        public void RemoveNode<T>(List<string> uIds) where T : IOpcUaNode
        {
            lock (locker)
            {
                // Contains compares strings by value; with uIds ["a", "b"] and T nodes a, b and c,
                // nodes a and b are removed and c stays.
                _opcUaNodes.RemoveAll(x => (x is T) && uIds.Contains(x.UId));
            }
        }

        /// <summary>
        /// Returns all nodes for the opc tree
        /// </summary>
        public static List<IOpcUaNode> GetNodes()
        {
            lock (locker)
            {
                // The copy is taken under the lock, so callers can iterate it while others add or
                // remove nodes; the node objects themselves are still shared references.
                return _opcUaNodes == null ? null : new List<IOpcUaNode>(_opcUaNodes);
            }
        }
    }
}
