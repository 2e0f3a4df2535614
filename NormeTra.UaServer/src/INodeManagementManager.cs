/*
 * Declares how the address space is changed at run time: adding and deleting nodes and references.
 * Each call reports its outcome as a StatusCode.
 */
#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
	public interface INodeManagementManager
    {
        /// <summary>
        /// The id the node actually received comes back through assignedNodeId. C# requires it to
        /// be assigned on every normal return.
        /// </summary>
        StatusCode AddNode(RequestContext context, AddNodeSettings settings, out NodeId assignedNodeId);

        StatusCode DeleteNode(RequestContext context, NodeId nodeId, bool deleteTargetReferences);
       
        /// <summary>
        /// DeleteReference takes the same parameters, with deleteBiDirectional in place of
        /// addBiDirectional.
        /// </summary>
        StatusCode AddReference(RequestContext context,
                                 NodeId sourceNodeId,
                                 NodeId referenceTypeId,
                                 bool isInverse,
                                 ExpandedNodeId targetNodeId,
                                 bool addBiDirectional);

        StatusCode DeleteReference(RequestContext context,
                                    NodeId sourceNodeId,
                                    NodeId referenceTypeId,
                                    bool isInverse,
                                    ExpandedNodeId targetNodeId,
                                    bool deleteBiDirectional);
    }
}
