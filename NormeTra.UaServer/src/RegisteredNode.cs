/*
 * Holds a registered node id together with the actual node id and the browse, attribute, notifier
 * and history handles kept alongside it.
 */
using NormeTra.UaBase;

namespace NormeTra.UaServer;
public class RegisteredNode
{
    public NodeId RegisteredNodeId { get; set; }

    public NodeId ActualNodeId { get; set; }

    public BrowseHandle BrowseHandle { get; set; }

    public NodeAttributeHandle NodeHandle { get; set; }

    public NotifierHandle NotifierHandle { get; set; }

    public HistoryDataHandle HistoryDataHandle { get; set; }

    public HistoryEventHandle HistoryEventHandle { get; set; }
}
