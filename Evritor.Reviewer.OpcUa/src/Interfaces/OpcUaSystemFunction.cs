/*
 * Pairs an IOpcUaNode with a method name; the constructor only stores both values.
 */
using NormeTra.UaBase;

namespace Evritor.Reviewer.OpcUa.Interfaces
{
    public class OpcUaSystemFunction
    {
        public IOpcUaNode Node;
        public string Method;

        public OpcUaSystemFunction(IOpcUaNode node, string method)
        {
            Node = node;
            Method = method;
        }
    }
}
