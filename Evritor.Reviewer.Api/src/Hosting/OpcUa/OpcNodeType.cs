namespace Evritor.Reviewer.Api.Hosting.OpcUa
{
    /// <summary>
    /// The trees of the OPC UA address space that UpdateOpcTree rebuilds, named as its callers
    /// pass them ("DataAccess" after a change of groups, users or sites).
    /// </summary>
    public enum OpcNodeType
    {
        DataAccess,
        LiveView
    }
}
