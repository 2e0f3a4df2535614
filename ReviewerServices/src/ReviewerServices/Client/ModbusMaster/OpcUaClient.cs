/*
 * Wraps one lazily created OPC UA session. The constructor stores the endpoint and credentials,
 * Connect opens the session, and the query methods then read from it. Each query first checks that
 * the session reports Connected and returns an empty or null result otherwise, so Connect must
 * come first. IsReviewerOpcUaServer uses GetReviewerNameSpace to find the namespace index before
 * it browses for a version node. Connect reports errors as text instead of throwing them.
 */
using Newtonsoft.Json;
using ReviewerServices.ClientApi;
using System;
using System.Linq;
using NormeTra.UaBase;
using NormeTra.UaClient;

namespace ReviewerServices.Client.ModbusMaster
{
    public class OpcUaClient
    {

        /// <summary>
        /// Starts as Disconnected, the enum default, and only a successful Connect changes it;
        /// nothing here sets it back.
        /// </summary>
        private ClientState _state;
        private Session m_session;
        /// <summary>
        /// Static, so all instances share it; each Browse overwrites it with the server's
        /// continuation point.
        /// </summary>
        private static byte[] m_continuationPoint;

        public OpcUaClient(string url, SecuritySelection securitySelection, string userName = "", string password = "")
        {
            Connection = new ConnectionData
            {
                DiscoveryUrl = url,
                UserName = userName,
                Password = password,
                SecuritySelection = securitySelection
            };
        }

        public enum ClientState
        {
            Disconnected,
            StartDiscovery,
            GetEndpointsDone,
            FindServersDone,
            StartReverseDiscovery,
            ReverseFindServersDone,
            ReverseGetEndpointsDone,
            Connected,
            BrowseDone,
            HistoryReadDone,
            HistoryReadEventsDone,
            AcknowledgeAlarms,
            Shutdown
        }

        public ClientState State => _state;

        public NamespaceTable ConfiguredNamespaces { get; set; }

        public ConnectionData Connection { get; set; }

        public ClientSettings ClientSettings { get; set; }

        /// <summary>
        /// Created on first access and kept for this object's lifetime; every member goes through
        /// this getter, so none of them sees a null session.
        /// </summary>
        public Session Session
        {
            get
            {
                if (m_session == null)
                    m_session = new Session(ReviewerOPCUAApplication.OpcUaApplication());
                return m_session;
            }
        }

        public string Connect()
        {
            // Dropping any existing connection first lets Connect be called again to reconnect
            // with changed ConnectionData.
            if (Session.ConnectionStatus != ServerConnectionStatus.Disconnected)
                Session.Disconnect();

            try
            {
                if (Session.UserIdentity == null)
                    Session.UserIdentity = new UserIdentity();
                // A null or empty user name selects anonymous login; otherwise the stored user
                // name and password are sent.
                if (string.IsNullOrEmpty(Connection.UserName))
                {
                    Session.UserIdentity.IdentityType = UserIdentityType.Anonymous;
                }
                else
                {
                    Session.UserIdentity.IdentityType = UserIdentityType.UserName;
                    Session.UserIdentity.UserName = Connection.UserName;
                    Session.UserIdentity.Password = Connection.Password;
                }

                Session.Connect(Connection.DiscoveryUrl, Connection.SecuritySelection);
                _state = ClientState.Connected;
                return "Connected";
            }
            catch (Exception ex)
            {
                // A failure comes back as the exception text and leaves State unchanged, so
                // callers tell success apart by State or by the exact string "Connected".
                return ex.Message;
            }

        }

        /// <summary>
        /// Determines if the specified server seems to be a reviewer server
        /// </summary>
        public string IsReviewerOpcUaServer()
        {
            // Returns the server's version text, or an empty string when there is no connection,
            // the namespace is absent or no version node is found.
            if (Session.ConnectionStatus != ServerConnectionStatus.Connected)
                return string.Empty;

            var nameSpaceIndex = GetReviewerNameSpace();
            if (!nameSpaceIndex.HasValue)
                return string.Empty;

            // Follows references in both directions, including subtypes and any node class, and
            // returns at most 100 of them with their browse names.
            var browseContext = new BrowseContext
            {
                BrowseDirection = BrowseDirection.Both,
                ReferenceTypeId = ReferenceTypeIds.References,
                IncludeSubtypes = true,
                NodeClassMask = (uint)NodeClass.Unspecified,
                ResultMask = (uint)BrowseResultMask.BrowseName,
                MaxReferencesToReturn = 100,
            };

            var reviewer = Session.Browse(new NodeId("Status", nameSpaceIndex.Value), browseContext, out m_continuationPoint);
            if (reviewer == null || !reviewer.Any())
                return string.Empty;

            var ver = reviewer.FirstOrDefault(x => x.BrowseName == "Reviewer Version");
            if (ver == null)
                return string.Empty;

            var readValueIdCollection = new ReadValueIdCollection();
            // The browse result holds an expanded node id, so it is resolved against the session's
            // namespace table before its Value attribute is read.
            readValueIdCollection.Add(new ReadValueId
            {
                NodeId = ver.NodeId.ToNodeId(Session.NamespaceUris),
                AttributeId = Attributes.Value,
            });

            var results = Session.Read(readValueIdCollection);
            // Only the first result's value is turned into text.
            if (results != null && results.Any())
                return results.First().Value.ToString();

            return string.Empty;
        }

        /// <summary>
        /// Gets the index of the reviewer namespace
        /// </summary>
        public ushort? GetReviewerNameSpace()
        {
            if (Session.ConnectionStatus != ServerConnectionStatus.Connected)
                return null;

            // Linear scan of the namespace table in which the position of the first exact match
            // becomes the index; for example, a match at position 3 returns 3.
            for (int i = 0; i < Session.NamespaceUris.Count; i++)
            {
                string nameSpace = Session.NamespaceUris[i];
                if (nameSpace == "http://evritor.com/reviewer/")
                    return Convert.ToUInt16(i);
            }
            return null;
        }

        public string GetNameSpaces()
        {
            // Unlike the other queries, this one returns null, not an empty string, when there is
            // no connection.
            if (Session.ConnectionStatus != ServerConnectionStatus.Connected)
                return null;

            var namespaceList = Session.NamespaceUris.ToList();
            return JsonConvert.SerializeObject(namespaceList);
        }
    }
}
