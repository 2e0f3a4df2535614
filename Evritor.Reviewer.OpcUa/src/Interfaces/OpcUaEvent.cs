/*
 * Bundles the details of an event tied to a node: the owning IOpcUaNode, the event name, the
 * source ObjectNode, the numeric event type with its namespace index, and an event data name.
 */
using NormeTra.UaBase;

namespace Evritor.Reviewer.OpcUa.Interfaces
{
    public class OpcUaEvent 
    {
        public IOpcUaNode Node;
        public string EventName;
        public uint EventType;
        public ObjectNode Source;
        public ushort TypeNamespaceIndex;
        public string EventDataName;

        public OpcUaEvent(IOpcUaNode node, string eventName, ObjectNode source, uint eventType, ushort typeNamespaceIndex, string eventDataName)
        {
            Node = node;
            EventName = eventName;
            Source = source;
            this.EventType = eventType;
            TypeNamespaceIndex = typeNamespaceIndex;
            EventDataName = eventDataName;
        }
    }
}
