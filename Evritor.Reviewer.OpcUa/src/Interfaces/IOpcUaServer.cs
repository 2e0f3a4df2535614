/*
 * Declares the contracts that connect the configuration service, the server manager and the hosted
 * service. BuildOpcTree receives an IOpcUaServerManager, so the config service can call back into
 * the server while it fills the node manager. IOpcUaService extends IHostedService, so it is
 * started and stopped as a host service, and it exposes node values, events, certificates and
 * sessions.
 */
using Evritor.Reviewer.OpcUa.Models;
using System.Threading.Tasks;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace Evritor.Reviewer.OpcUa.Interfaces
{
    /// <summary>
    /// Supplies the server configuration, builds and updates the address space, and answers login
    /// and scope questions for sessions.
    /// </summary>
    public interface IOpcUaServerConfigService 
    {
        OpcUaConfig GetConfig();
        /// <summary>
        /// The node manager and the server manager are passed together, so the tree build can use
        /// the callbacks below.
        /// </summary>
        void BuildOpcTree(NormeTra.UaServer.BaseNodeManager nodeManager, IOpcUaServerManager serverManager, bool buildCttTree);
        /// <summary>
        /// Reports success as a bool and returns the resolved user through the out parameter; x509
        /// defaults to false unless the caller passes true.
        /// </summary>
        bool Login(string userName, string password, string sessionId, out string user, bool x509 = false);
        bool UserExists(string userName);
        /// <summary>
        /// Scopes are asked for per user and per session, while GetAllScopes takes no arguments.
        /// </summary>
        System.Collections.Generic.List<string> GetUserScopes(string userName, string sessionId);
        System.Collections.Generic.List<string> GetAllScopes();
        void SessionClose(string userName);
        void UpdateOpcTree(string type);
        void UpdateLiveTree(string tree);
        bool ServerCanStart();
        void OnRootNodeManagerStarted();
    }
    

    /// <summary>
    /// Server operations the configuration service can call back into while it builds or changes
    /// the tree.
    /// </summary>
    public interface IOpcUaServerManager : ISessionServer, IServerBase
    {
        void UpdateScopes();
        void UpdateUsersScopes();
        void DeleteObjectNode(NodeId nodeId, NodeId parentId);
        /// <summary>
        /// withEvent defaults to true here, but IOpcUaService.UpdateNodeTree has no default, so its
        /// callers must pass it.
        /// </summary>
        void UpdateNodeTree(NodeId nodeId, ModelChangeStructureVerbMask verb, bool withEvent = true);
        MessageContext MessageContext { get; }
        /// <summary>
        /// Maps a scope name to a numeric id.
        /// </summary>
        uint GetScopeId(string scopeName);
        System.Collections.Generic.List<Session> GetSessions();
        void CloseSession(NodeId sessionId);
        void RaiseSystemEvent(NodeId sourceId, NodeId notifierId, string message = null);
    }


    /// <summary>
    /// Hosted service facade; generic T methods pick nodes by type as well as by Uid.
    /// </summary>
    public interface IOpcUaService : Microsoft.Extensions.Hosting.IHostedService
    {
        void Start();
        ApplicationInstanceBase GetApplicationInstanceBase();
        /// <summary>
        /// Nodes are picked by type T and Uid; offset names the item within that node.
        /// </summary>
        void RaiseEvent<T>(string Uid, string offset, string description, object data, EventSeverity severity);
        void SetRealtimeValue<T>(string Uid, string offset, Variant value) where T : IOpcUaNode;
        DataValue GetRealtimeValue<T>(string Uid, string offset) where T : IOpcUaNode;
        ObjectNode GetObjectNode<T>(string Uid) where T : IOpcUaNode;
        void DeleteObjectNode<T>(string Uid) where T : IOpcUaNode;
        void UpdateNodeTree(NodeId nodeId, ModelChangeStructureVerbMask verb, bool withEvent);
        void UpdateNodeBrowserName(NodeId nodeId, string name);
        void UpdateOpcTree(string type);
        void UpdateLiveTree(string tree);
        void UpdateUsersScopes();
        OpcUaCertificate GetApplicationCertificate();
        /// <summary>
        /// Asynchronous, and reports its result as a bool.
        /// </summary>
        Task<bool> NewApplicationCertificate();
        System.Collections.Generic.List<OpcUaCertificate> GetRejectedCertificates();
        System.Collections.Generic.List<OpcUaCertificate> GetTrustedCertificates();
        /// <summary>
        /// Certificate operations take the thumbprint that identifies the certificate.
        /// </summary>
        bool DeleteCertificate(string thumbPrint);
        bool TrustCertificate(string thumbPrint);
        bool RejectCertificate(string thumbPrint);
        /// <summary>
        /// User certificates are kept in lists apart from the application certificates above, and
        /// have their own trust, reject and delete calls.
        /// </summary>
        System.Collections.Generic.List<OpcUaCertificate> GetRejectedUserCertificates();
        System.Collections.Generic.List<OpcUaCertificate> GetTrustedUserCertificates();
        bool TrustUserCertificate(string thumbprint);
        bool RejectUserCertificate(string thumbprint);
        bool DeleteUserCertificate(string thumbprint);
        System.Collections.Generic.List<Session> GetSessions();
        void CloseSession(NodeId sessionId);
    }
}
