using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The client proxy of the discovery services (FindServers, FindServersOnNetwork, GetEndpoints),
    /// on a channel without security.
    /// </summary>
    public partial class DiscoveryClient : ClientBase
    {
        #region Constructors
        /// <summary>
        /// Creates a client on an open channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        public DiscoveryClient(ITransportChannel channel) : base(channel)
        {
        }

        /// <summary>
        /// Connects to a discovery URL without security and creates the client.
        /// </summary>
        /// <param name="application">The application; its factories and encodeable types are used.</param>
        /// <param name="configuration">The limits and timeouts; null takes the application's defaults.</param>
        /// <param name="discoveryUrl">The discovery URL of the server.</param>
        /// <param name="transportProfileUri">The transport profile; null takes UA TCP.</param>
        /// <param name="threadPool">The pool that runs the callbacks of the Begin methods.</param>
        /// <param name="connectionGroup">The reverse connections of the server, or null to connect to the URL.</param>
        /// <param name="timeout">The timeout of the connect in milliseconds; zero or less takes the operation timeout.</param>
        public static DiscoveryClient Create(
            ApplicationInstanceBase application,
            EndpointConfiguration configuration,
            Uri discoveryUrl,
            string transportProfileUri,
            ApplicationThreadPool threadPool,
            IncomingReverseConnectionGroup connectionGroup = null,
            int timeout = -1)
        {
            if (discoveryUrl == null) throw new ArgumentNullException(nameof(discoveryUrl));

            EndpointDescription endpoint = new EndpointDescription
            {
                EndpointUrl = discoveryUrl.ToString(),
                SecurityMode = MessageSecurityMode.None,
                SecurityPolicyUri = SecurityPolicies.None,
                TransportProfileUri = transportProfileUri ?? Profiles.UaTcpTransport
            };

            UaTcpTransportChannel channel = UaTcpTransportChannel.Create(application, endpoint, configuration, threadPool, connectionGroup, timeout);

            try
            {
                return new DiscoveryClient(channel);
            }
            catch
            {
                channel.Close();
                throw;
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// The opc.tcp channel that carries the requests.
        /// </summary>
        private UaTcpTransportChannel Channel
        {
            get
            {
                // The TransportChannel getter throws after Dispose and gives null after Close.
                UaTcpTransportChannel channel = TransportChannel as UaTcpTransportChannel;

                if (channel == null)
                {
                    throw new StatusException(StatusCodes.BadSecureChannelClosed, "The discovery client has no open channel.");
                }

                return channel;
            }
        }
        #endregion

        #region FindServers Methods
        /// <summary>
        /// Begins an asynchronous invocation of the FindServers service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="endpointUrl">The EndpointUrl of the request.</param>
        /// <param name="localeIds">The LocaleIds of the request.</param>
        /// <param name="serverUris">The ServerUris of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndFindServers.</returns>
        public virtual IAsyncResult BeginFindServers(
            RequestHeader requestHeader,
            string endpointUrl,
            StringCollection localeIds,
            StringCollection serverUris,
            AsyncCallback callback,
            object asyncState)
        {
            FindServersRequest request = new FindServersRequest();

            request.RequestHeader = requestHeader;
            request.EndpointUrl = endpointUrl;
            request.LocaleIds = localeIds;
            request.ServerUris = serverUris;

            UpdateRequestHeader(request, requestHeader == null, "FindServers");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the FindServers service.
        /// </summary>
        /// <param name="result">The result that BeginFindServers returned.</param>
        /// <param name="servers">The Servers of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndFindServers(
            IAsyncResult result,
            out ApplicationDescriptionCollection servers)
        {
            FindServersResponse response = null;

            try
            {
                response = (FindServersResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            servers = response.Servers;
            }
            finally
            {
                RequestCompleted(null, response, "FindServers");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region FindServersOnNetwork Methods
        /// <summary>
        /// Begins an asynchronous invocation of the FindServersOnNetwork service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="startingRecordId">The StartingRecordId of the request.</param>
        /// <param name="maxRecordsToReturn">The MaxRecordsToReturn of the request.</param>
        /// <param name="serverCapabilityFilter">The ServerCapabilityFilter of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndFindServersOnNetwork.</returns>
        public virtual IAsyncResult BeginFindServersOnNetwork(
            RequestHeader requestHeader,
            uint startingRecordId,
            uint maxRecordsToReturn,
            StringCollection serverCapabilityFilter,
            AsyncCallback callback,
            object asyncState)
        {
            FindServersOnNetworkRequest request = new FindServersOnNetworkRequest();

            request.RequestHeader = requestHeader;
            request.StartingRecordId = startingRecordId;
            request.MaxRecordsToReturn = maxRecordsToReturn;
            request.ServerCapabilityFilter = serverCapabilityFilter;

            UpdateRequestHeader(request, requestHeader == null, "FindServersOnNetwork");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the FindServersOnNetwork service.
        /// </summary>
        /// <param name="result">The result that BeginFindServersOnNetwork returned.</param>
        /// <param name="lastCounterResetTime">The LastCounterResetTime of the response.</param>
        /// <param name="servers">The Servers of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndFindServersOnNetwork(
            IAsyncResult result,
            out DateTime lastCounterResetTime,
            out ServerOnNetworkCollection servers)
        {
            FindServersOnNetworkResponse response = null;

            try
            {
                response = (FindServersOnNetworkResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            lastCounterResetTime = response.LastCounterResetTime;
            servers = response.Servers;
            }
            finally
            {
                RequestCompleted(null, response, "FindServersOnNetwork");
            }

            return response.ResponseHeader;
        }
        #endregion

        #region GetEndpoints Methods
        /// <summary>
        /// Invokes the GetEndpoints service and waits for the response.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="endpointUrl">The EndpointUrl of the request.</param>
        /// <param name="localeIds">The LocaleIds of the request.</param>
        /// <param name="profileUris">The ProfileUris of the request.</param>
        /// <param name="endpoints">The Endpoints of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader GetEndpoints(
            RequestHeader requestHeader,
            string endpointUrl,
            StringCollection localeIds,
            StringCollection profileUris,
            out EndpointDescriptionCollection endpoints)
        {
            GetEndpointsRequest request = new GetEndpointsRequest();
            GetEndpointsResponse response = null;

            request.RequestHeader = requestHeader;
            request.EndpointUrl = endpointUrl;
            request.LocaleIds = localeIds;
            request.ProfileUris = profileUris;

            UpdateRequestHeader(request, requestHeader == null, "GetEndpoints");

            try
            {
                response = (GetEndpointsResponse)Channel.SendRequest(request);
                ValidateResponse(response.ResponseHeader);
            endpoints = response.Endpoints;
            }
            finally
            {
                RequestCompleted(request, response, "GetEndpoints");
            }

            return response.ResponseHeader;
        }

        /// <summary>
        /// Begins an asynchronous invocation of the GetEndpoints service.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="endpointUrl">The EndpointUrl of the request.</param>
        /// <param name="localeIds">The LocaleIds of the request.</param>
        /// <param name="profileUris">The ProfileUris of the request.</param>
        /// <param name="callback">Called when the response arrives or the request fails.</param>
        /// <param name="asyncState">The state handed to the callback.</param>
        /// <returns>The result to pass to EndGetEndpoints.</returns>
        public virtual IAsyncResult BeginGetEndpoints(
            RequestHeader requestHeader,
            string endpointUrl,
            StringCollection localeIds,
            StringCollection profileUris,
            AsyncCallback callback,
            object asyncState)
        {
            GetEndpointsRequest request = new GetEndpointsRequest();

            request.RequestHeader = requestHeader;
            request.EndpointUrl = endpointUrl;
            request.LocaleIds = localeIds;
            request.ProfileUris = profileUris;

            UpdateRequestHeader(request, requestHeader == null, "GetEndpoints");

            return Channel.BeginSendRequest(request, callback, asyncState);
        }

        /// <summary>
        /// Finishes an asynchronous invocation of the GetEndpoints service.
        /// </summary>
        /// <param name="result">The result that BeginGetEndpoints returned.</param>
        /// <param name="endpoints">The Endpoints of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader EndGetEndpoints(
            IAsyncResult result,
            out EndpointDescriptionCollection endpoints)
        {
            GetEndpointsResponse response = null;

            try
            {
                response = (GetEndpointsResponse)Channel.EndSendRequest(result);
                ValidateResponse(response.ResponseHeader);
            endpoints = response.Endpoints;
            }
            finally
            {
                RequestCompleted(null, response, "GetEndpoints");
            }

            return response.ResponseHeader;
        }
        #endregion
    }

    /// <summary>
    /// The client proxy of the registration services (RegisterServer, RegisterServer2) that a
    /// server calls on a discovery server.
    /// </summary>
    public partial class RegistrationClient : ClientBase
    {
        #region Constructors
        /// <summary>
        /// Creates a client on an open channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        public RegistrationClient(ITransportChannel channel) : base(channel)
        {
        }

        /// <summary>
        /// Connects to an endpoint of a discovery server and creates the client.
        /// </summary>
        /// <param name="application">The application; its certificate, factories and encodeable types are used.</param>
        /// <param name="endpoint">The endpoint of the discovery server.</param>
        /// <param name="configuration">The limits and timeouts; null takes the application's defaults.</param>
        /// <param name="threadPool">The pool of the application.</param>
        public static RegistrationClient Create(
            ApplicationInstanceBase application,
            EndpointDescription endpoint,
            EndpointConfiguration configuration,
            ApplicationThreadPool threadPool)
        {
            UaTcpTransportChannel channel = UaTcpTransportChannel.Create(application, endpoint, configuration, threadPool, null, -1);

            try
            {
                return new RegistrationClient(channel);
            }
            catch
            {
                channel.Close();
                throw;
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// The opc.tcp channel that carries the requests.
        /// </summary>
        private UaTcpTransportChannel Channel
        {
            get
            {
                // The TransportChannel getter throws after Dispose and gives null after Close.
                UaTcpTransportChannel channel = TransportChannel as UaTcpTransportChannel;

                if (channel == null)
                {
                    throw new StatusException(StatusCodes.BadSecureChannelClosed, "The registration client has no open channel.");
                }

                return channel;
            }
        }
        #endregion

        #region RegisterServer Methods
        /// <summary>
        /// Invokes the RegisterServer service and waits for the response.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="server">The Server of the request.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader RegisterServer(
            RequestHeader requestHeader,
            RegisteredServer server)
        {
            RegisterServerRequest request = new RegisterServerRequest();
            RegisterServerResponse response = null;

            request.RequestHeader = requestHeader;
            request.Server = server;

            UpdateRequestHeader(request, requestHeader == null, "RegisterServer");

            try
            {
                response = (RegisterServerResponse)Channel.SendRequest(request);
                ValidateResponse(response.ResponseHeader);
            }
            finally
            {
                RequestCompleted(request, response, "RegisterServer");
            }

            return response.ResponseHeader;
        }

        #endregion

        #region RegisterServer2 Methods
        /// <summary>
        /// Invokes the RegisterServer2 service and waits for the response.
        /// </summary>
        /// <param name="requestHeader">The request header; null creates one.</param>
        /// <param name="server">The Server of the request.</param>
        /// <param name="discoveryConfiguration">The DiscoveryConfiguration of the request.</param>
        /// <param name="configurationResults">The ConfigurationResults of the response.</param>
        /// <param name="diagnosticInfos">The DiagnosticInfos of the response.</param>
        /// <returns>The response header.</returns>
        public virtual ResponseHeader RegisterServer2(
            RequestHeader requestHeader,
            RegisteredServer server,
            ExtensionObjectCollection discoveryConfiguration,
            out StatusCodeCollection configurationResults,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            RegisterServer2Request request = new RegisterServer2Request();
            RegisterServer2Response response = null;

            request.RequestHeader = requestHeader;
            request.Server = server;
            request.DiscoveryConfiguration = discoveryConfiguration;

            UpdateRequestHeader(request, requestHeader == null, "RegisterServer2");

            try
            {
                response = (RegisterServer2Response)Channel.SendRequest(request);
                ValidateResponse(response.ResponseHeader);
            configurationResults = response.ConfigurationResults;
            diagnosticInfos = response.DiagnosticInfos;
            }
            finally
            {
                RequestCompleted(request, response, "RegisterServer2");
            }

            return response.ResponseHeader;
        }

        #endregion
    }
}
