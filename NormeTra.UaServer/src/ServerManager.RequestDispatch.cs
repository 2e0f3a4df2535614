/*
 * Routes incoming service requests to where they are processed, and builds the discovery answers
 * and monitored-item checks a server needs. DispatchRequest is the entry point. FindServers and
 * GetEndpoints requests go onto a pre-authentication queue whose callback,
 * OnDispatchPreAuthenticatedRequest, runs them. Session services get a RequestContext and run on
 * the thread pool through OnDispatchRequest, and any other type is processed synchronously by the
 * request itself. Failures found while dispatching become a ServiceFault and are counted in the
 * shared m_diagnostics summary under its lock. ValidateDataMonitoringRequest checks and revises a
 * monitored item's parameters, and the properties expose managers and settings held in fields of
 * this partial class.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using NormeTra.UaBase;
using NormeTra.UaServer.Model;
using BrowseNames = NormeTra.UaBase.BrowseNames;
using DataTypeIds = NormeTra.UaBase.DataTypeIds;
using DataTypes = NormeTra.UaBase.DataTypes;

namespace NormeTra.UaServer
{
    public partial class ServerManager : SessionServerBase, IServerMethods, IServerConfigurationMethods, ITraceObjectMethods
    {   
        #region Request Dispatching
        /// <summary>
        /// Chooses where each request is processed and returns without waiting for the result. The
        /// one exception is a type id not listed in the switch: that request is run on the calling
        /// thread at the very end.
        /// </summary>
        protected override void DispatchRequest(IEndpointIncomingRequest request)
        {
            // Only the default case sets this flag, so synchronous processing starts after the
            // try/catch. An exception thrown by that processing therefore reaches the caller
            // instead of being turned into a fault here.
            bool doSynchronousProcessing = false;

            // A request that already carries a response needs no processing, so it is completed
            // with Good at once and the switch is skipped.
            if (request.Response != null)
            {
                request.OperationCompleted(request.Response, StatusCodes.Good);
            }
            else
            {
                try
                {
                    // The type id is unboxed to uint and matched against the DataTypes constants.
                    // An identifier that is not a boxed uint makes the cast throw, and the catch
                    // below reports that as a fault.
                    switch ((uint)request.Request.TypeId.Identifier)
                    {
                        // The two discovery requests are handled apart from the session services.
                        // They go through their own queue instead of getting a RequestContext and
                        // running on the thread pool.
                        case DataTypes.FindServersRequest:
                        case DataTypes.GetEndpointsRequest:
                        {
                            // The header is checked before enqueueing. An invalid header throws
                            // into the catch below, so the request is never queued.
                            ValidateRequest(request.Request.RequestHeader);

                            // TryEnqueue reports refusal as a status instead of throwing. The
                            // callback OnDispatchPreAuthenticatedRequest runs later with this same
                            // request object.
                            StatusCode queryError = m_preAuthenticatedRequestsQueue.TryEnqueue(request, OnDispatchPreAuthenticatedRequest);

                            // When the queue refuses the request, the request is completed at once
                            // with the queue's error status and a warning is traced if warnings
                            // are enabled.
                            if (queryError.IsBad())
                            {
                                request.OperationCompleted(request.Response, queryError);

                                if (TraceBase<TraceServerModuleInfo>.IncludeWarning) TraceBase<TraceServerModuleInfo>.Warning("ServerManager.OnDispatchPreAuthenticatedRequest ({0}) aborted: {1}", ToServiceType(request.Request.TypeId), queryError);
                            }

                            break;
                        }

                        // service calls processed in the thread pool
                        case DataTypes.ActivateSessionRequest:
                        case DataTypes.AddNodesRequest:
                        case DataTypes.AddReferencesRequest:
                        case DataTypes.DeleteNodesRequest:
                        case DataTypes.DeleteReferencesRequest:
                        case DataTypes.BrowseRequest:
                        case DataTypes.BrowseNextRequest:
                        case DataTypes.TranslateBrowsePathsToNodeIdsRequest:
                        case DataTypes.RegisterNodesRequest:
                        case DataTypes.UnregisterNodesRequest:
                        case DataTypes.QueryFirstRequest:
                        case DataTypes.QueryNextRequest:
                        case DataTypes.ReadRequest:
                        case DataTypes.HistoryReadRequest:
                        case DataTypes.WriteRequest:
                        case DataTypes.HistoryUpdateRequest:
                        case DataTypes.CallRequest:
                        case DataTypes.CreateMonitoredItemsRequest:
                        case DataTypes.ModifyMonitoredItemsRequest:
                        case DataTypes.SetMonitoringModeRequest:
                        case DataTypes.SetTriggeringRequest:
                        case DataTypes.DeleteMonitoredItemsRequest:
                        case DataTypes.CreateSubscriptionRequest:
                        case DataTypes.ModifySubscriptionRequest:
                        case DataTypes.SetPublishingModeRequest:
                        case DataTypes.PublishRequest:
                        case DataTypes.RepublishRequest:
                        case DataTypes.TransferSubscriptionsRequest:
                        case DataTypes.DeleteSubscriptionsRequest:
                        {
                            // The wire type id is mapped to the ServiceType value that
                            // OnDispatchRequest later switches on to pick a handler.
                            ServiceType requestType = ToServiceType(request.Request.TypeId);

                            ValidateRequest(request.Request.RequestHeader);

                            // The context bundles the header, the incoming request, the request
                            // type and the secure channel. It is the only object passed to the
                            // thread-pool callback, which reads the session, deadline and request
                            // type from it.
                            RequestContext context = CreateRequestContext(request.Request.RequestHeader, request, requestType, request.SecureChannelContext);
                            // Queues OnDispatchRequest and returns at once. No response is
                            // produced on this thread for these service types.
                            RunInThreadPool(OnDispatchRequest, context);
                            break;
                        }

                        // Any type id not named above ends the try without error and is processed
                        // synchronously after it.
                        default:
                        {
                            doSynchronousProcessing = true;
                            break;
                        }
                    }
                }
                catch (Exception e)
                {   
                    // m_diagnostics is also updated by OnDispatchPreAuthenticatedRequest, so the
                    // counters are changed under its lock to keep the increments from
                    // interleaving.
                    lock (m_diagnostics)
                    {
                        // True only for ActivateSession requests. These are counted a second time
                        // as rejected sessions, on top of the general count of rejected requests.
                        bool isCreateSession = (uint)request.Request.TypeId.Identifier == DataTypes.ActivateSessionRequest;

                        m_diagnostics.ServerDiagnosticsSummary.RejectedRequestsCount++;

                        if (isCreateSession)
                        {
                            m_diagnostics.ServerDiagnosticsSummary.RejectedSessionCount++;
                        }

                        // A security failure is counted in both the total and the
                        // security-specific counters. One rejected ActivateSession can therefore
                        // raise all four counters by one.
                        if (IsSecurityError(e))
                        {
                            m_diagnostics.ServerDiagnosticsSummary.SecurityRejectedRequestsCount++;

                            if (isCreateSession)
                            {
                                m_diagnostics.ServerDiagnosticsSummary.SecurityRejectedSessionCount++;
                            }
                        }
                    }
                    
                    // Turns the exception into a status code. The diagnostics mask the client
                    // asked for in its header decides how much detail is collected.
                    StatusCode statusCode = TranslateException((DiagnosticsMasks)request.Request.RequestHeader.ReturnDiagnostics, new NormeTra.UaBase.StringCollection(), e);

                    NormeTra.UaBase.RequestHeader header = request.Request.RequestHeader;
                    // The fault header echoes the client's RequestHandle so the client can match
                    // the fault to its request. It is stamped with the current UTC time.
                    NormeTra.UaBase.ResponseHeader fault = new NormeTra.UaBase.ResponseHeader();
                    StringTable stringTable = new StringTable();
                    fault.Timestamp = DateTime.UtcNow;
                    fault.RequestHandle = header.RequestHandle;
                    fault.ServiceResult = statusCode;
                    // The diagnostics and the StringCollection placed in the header are both built
                    // from the same stringTable. Indexes inside the diagnostics refer to the
                    // strings sent alongside them.
                    fault.ServiceDiagnostics = new DiagnosticInfo(statusCode, (DiagnosticsMasks)header.ReturnDiagnostics, true, stringTable);
                    fault.StringTable = new StringCollection(stringTable);

                    // A ServiceFault carries only a response header. This is how a failure of the
                    // whole service is reported instead of the service's typed response.
                    ServiceFault busy = new ServiceFault();
                    busy.ResponseHeader = fault;

                    // Completing with the fault ends the request here, so no service handler ever
                    // runs for it.
                    request.OperationCompleted(busy, statusCode);
                }
            }

            if (doSynchronousProcessing)
            {
                // The request processes itself on the current thread. This runs only for the
                // default case, after the try/catch.
                request.CallSynchronously();
            }
        }
        
        /// <summary>
        /// Callback of the pre-authentication queue. It runs FindServers or GetEndpoints and turns
        /// any exception they let escape into a ServiceFault, so their own finally blocks only
        /// trace the exit.
        /// </summary>
        private void OnDispatchPreAuthenticatedRequest(IEndpointIncomingRequest request)
        {
            // A response may already be attached by the time the queued item runs. In that case it
            // is sent with Good and neither discovery handler runs.
            if (request.Response != null)
            {
                request.OperationCompleted(request.Response, NormeTra.UaBase.StatusCodes.Good);
                return;
            }

            try
            {
                // Only the two discovery type ids have a case here. Any other id matches nothing
                // and no handler is called.
                switch ((uint)request.Request.TypeId.Identifier)
                {
                    case DataTypes.FindServersRequest:
                    {
                        FindServers(request);
                        break;
                    }

                    case DataTypes.GetEndpointsRequest:
                    {
                        GetEndpoints(request);
                        break;
                    }
                }
            }
            catch (Exception e)
            {   
                // Same accounting as in DispatchRequest's catch, minus the session counters,
                // because neither discovery request is an ActivateSession.
                lock (m_diagnostics)
                {
                    m_diagnostics.ServerDiagnosticsSummary.RejectedRequestsCount++;

                    if (IsSecurityError(e))
                    {
                        m_diagnostics.ServerDiagnosticsSummary.SecurityRejectedRequestsCount++;
                    }
                }
                
                // The fault is built as in DispatchRequest: translated status, the echoed
                // RequestHandle, a UTC timestamp, and diagnostics filtered by the client's mask.
                StatusCode statusCode = TranslateException((DiagnosticsMasks)request.Request.RequestHeader.ReturnDiagnostics, new NormeTra.UaBase.StringCollection(), e);

                NormeTra.UaBase.RequestHeader header = request.Request.RequestHeader;
                NormeTra.UaBase.ResponseHeader fault = new NormeTra.UaBase.ResponseHeader();
                StringTable stringTable = new StringTable();
                fault.Timestamp = DateTime.UtcNow;
                fault.RequestHandle = header.RequestHandle;
                fault.ServiceResult = statusCode;
                fault.ServiceDiagnostics = new DiagnosticInfo(statusCode, (DiagnosticsMasks)header.ReturnDiagnostics, true, stringTable);
                fault.StringTable = new StringCollection(stringTable);

                ServiceFault busy = new ServiceFault();
                busy.ResponseHeader = fault;

                request.OperationCompleted(busy, statusCode);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread with the RequestContext created in DispatchRequest. It
        /// performs a few common checks and then starts exactly one service handler chosen by
        /// RequestType.
        /// </summary>
        protected void OnDispatchRequest(object data, StatusCode statusCode)
        {
            RequestContext context = (RequestContext)data;
            IEndpointIncomingRequest incoming = context.Incoming;
            // If the client cancelled the request while it waited in the pool, the method returns
            // quietly. No response is sent and no handler runs.
            if (context.OperationStatus == StatusCodes.BadRequestCancelledByClient)
            {
                return;
            }
            try
            {
                // The session checks the context before any service work. A failure throws and is
                // reported through OnAsyncRequestError, the same path as any other error.
                context.Session.ValidateRequestContext(context);

                // A request that waited past its deadline fails instead of running. For example, a
                // deadline of 5000 ticks with a current tick count of 5200 throws BadTimeout,
                // which the catch reports.
                if (context.OperationDeadline < Utils.GetTickCount())
                {
                    throw new StatusException(StatusCodes.BadTimeout);
                }

                // The switch only starts the chosen handler. On success this method sends nothing
                // itself, and a request type without a case here gets no handler call.
                switch (context.RequestType)
                {
                    case ServiceType.ActivateSession:
                    {
                        BeginActivateSession(context);
                        break;
                    }
                    
                    case ServiceType.Browse:
                    {
                        BeginBrowse(context);
                        break;
                    }
                    
                    case ServiceType.BrowseNext:
                    {
                        BeginBrowseNext(context);
                        break;
                    }
                    
                    case ServiceType.TranslateBrowsePathsToNodeIds:
                    {
                        BeginTranslate(context);
                        break;
                    }
                    
                    case ServiceType.Read:
                    {
                        BeginRead(context);
                        break;
                    }
                    
                    case ServiceType.Write:
                    {
                        BeginWrite(context);
                        break;
                    }

                    case ServiceType.Call:
                    {
                        BeginCall(context);
                        break;
                    }
                    
                    case ServiceType.HistoryRead:
                    {
                        BeginHistoryRead(context);
                        break;
                    }
                    
                    case ServiceType.HistoryUpdate:
                    {
                        BeginHistoryUpdate(context);
                        break;
                    }
                    
                    case ServiceType.Publish:
                    {
                        BeginPublish(context);
                        break;
                    }
                    
                    case ServiceType.CreateSubscription:
                    {
                        CreateSubscription(context);
                        break;
                    }
                    
                    case ServiceType.ModifySubscription:
                    {
                        ModifySubscription(context);
                        break;
                    }
                    
                    case ServiceType.DeleteSubscriptions:
                    {
                        DeleteSubscription(context);
                        break;
                    }
                    
                    case ServiceType.TransferSubscriptions:
                    {
                        TransferSubscriptions(context);
                        break;
                    }
                    
                    case ServiceType.Republish:
                    {
                        Republish(context);
                        break;
                    }
                    
                    case ServiceType.SetTriggering:
                    {
                        SetTriggering(context);
                        break;
                    }
                    
                    case ServiceType.CreateMonitoredItems:
                    {
                        BeginCreateMonitoredItems(context);
                        break;
                    }
                    
                    case ServiceType.ModifyMonitoredItems:
                    {
                        BeginModifyMonitoredItems(context);
                        break;
                    }
                    
                    case ServiceType.DeleteMonitoredItems:
                    {
                        BeginDeleteMonitoredItems(context);
                        break;
                    }
                    
                    case ServiceType.SetMonitoringMode:
                    {
                        BeginSetMonitoringMode(context);
                        break;
                    }
                    
                    case ServiceType.SetPublishingMode:
                    {
                        SetPublishingMode(context);
                        break;
                    }
                    
                    case ServiceType.RegisterNodes:
                    {
                        RegisterNodes(context);
                        break;
                    }
                    
                    case ServiceType.UnregisterNodes:
                    {
                        UnregisterNodes(context);
                        break;
                    }
                    
                    case ServiceType.QueryFirst:
                    {
                        // The two query handlers are the only ones given the incoming request as
                        // an extra argument besides the context.
                        BeginQueryFirst(context, incoming);
                        break;
                    }
                    
                    case ServiceType.QueryNext:
                    {
                        BeginQueryNext(context, incoming);
                        break;
                    }
                    
                    case ServiceType.AddNodes:
                    {
                        AddNodes(context);
                        break;
                    }
                    
                    case ServiceType.DeleteNodes:
                    {
                        DeleteNodes(context);
                        break;
                    }
                    
                    case ServiceType.AddReferences:
                    {
                        AddReferences(context);
                        break;
                    }
                    
                    case ServiceType.DeleteReferences:
                    {
                        DeleteReferences(context);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from validation, the deadline check or the synchronous part of a
                // handler ends up here with both the context and the incoming request.
                OnAsyncRequestError(context, incoming, false, e);
            }
        }

        #endregion
        #region Public Properties
        /// <summary>
        /// Gets the translation manager.
        /// </summary>
        public ITranslationManager TranslationManager
        {
            get { return m_translationManager; }
        }

        public SessionManager SessionManager
        {
            get { return m_sessionManager; }
        }

        /// <summary>
        /// Gets the resource manager.
        /// </summary>
        public ResourceManager ResourceManager
        {
            // Because of the as cast, this yields null whenever the translation manager is not a
            // ResourceManager.
            get { return m_translationManager as ResourceManager; }
        }

        public RootNodeManager RootNodeManager
        {
            get  { return m_rootNodeManager; }
        }
        
        public BaseNodeManager CoreNodeManager
        {
            // Read through the root node manager on every access rather than kept in a field of
            // its own.
            get  { return m_rootNodeManager.CoreNodeManager; }
        }

        /// <summary>
        /// Overrides the behaviour used by the AddressSpace manager to write information about Historical Events.
        /// </summary>
        /// <param name="handler">A user implemented method conforming with the GetHistoryEventHandleEventHandler delegate.</param>
        public void SetGetHistoryEventHandleOverride(GetHistoryEventHandleEventHandler handler)
        {
            ((CoreNodeManager)m_rootNodeManager.CoreNodeManager).SetGetHistoryEventHandleOverride(handler);
        }
 
        /// <summary>
        /// Gets the next unique id.
        /// </summary>
        public uint NextUniqueId
        {
            // Each read passes m_nextId by reference to Utils.IncrementIdentifier, so every access
            // can change the counter. Read it once per id needed and keep the value.
            get { return Utils.IncrementIdentifier(ref m_nextId); }
        }


        /// <summary>
        /// Expression-bodied accessor for the settings field. Callers get the same ServerSettings
        /// object the server holds.
        /// </summary>
        public ServerSettings  Settings => m_settings;
        
        public ServerInternalClient InternalClient
        {
            get => m_internalClient;
        }
        
        /// <summary>
        /// The dictionary object itself is returned. Callers share it with the server and any
        /// change they make is seen by the server.
        /// </summary>
        public Dictionary<NodeId, CertificateGroupModel> CertificateGroups 
        {
            get => m_certificateGroups;
        }

        public System.Reflection.Assembly OpcUaNodeSetAssembly { set; get; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Checks a request to monitor one node attribute and fills a DataMonitoringResult with the
        /// revised queue size, sampling interval and discard policy, plus any accepted filter and
        /// its extra data. Each rejection sets StatusCode and returns at once, so one call reports
        /// at most one error and skips every later check.
        /// </summary>
        public DataMonitoringResult ValidateDataMonitoringRequest(
            RequestContext context,
            NodeAttributeHandle nodeHandle,
            ReadValueId itemToMonitor,
            MonitoringParameters parameters,
            NodeMetadata metadata)
        {
            // ClientHandle is copied first, so even a rejected result can be matched to the
            // client's monitored item.
            var result = new DataMonitoringResult
            {
                ClientHandle = parameters.ClientHandle
            };

            // some servers have static queue size limits.

            if (Application.ApplicationSettings.SubscriptionSettings             != null &&
                Application.ApplicationSettings.SubscriptionSettings.MaxDataValueQueueSize != 0 &&
                parameters.QueueSize > Application.ApplicationSettings.SubscriptionSettings.MaxDataValueQueueSize)
            {
                // A configured maximum of zero means no limit. With a maximum of 100, a requested
                // size of 1000 is revised to 100, while a request for 50 is kept as 50.
                result.RevisedQueueSize = Application.ApplicationSettings.SubscriptionSettings.MaxDataValueQueueSize;
            }
            else
            {
                result.RevisedQueueSize = parameters.QueueSize;
            }
            
            // The discard policy and sampling interval are accepted exactly as requested. This
            // method makes no revision to either.
            result.DiscardOldest             = parameters.DiscardOldest;
            result.RevisedSamplingInterval   = parameters.SamplingInterval;

            // if the server does a better job of filtering the data it can set this to false.
            // but the SDK provided data filter is very fast.
            result.SdkMustApplyFilter = true;

            // fetch meta-data.
            if (metadata == null)
            {
                // Metadata is fetched only when the caller did not pass it, asking for the node
                // class and data type. A null answer means the node is unknown and validation
                // stops.
                metadata = InternalClient.GetNodeMetadata(DefaultRequestContext, nodeHandle, NodeMetadataMask.NodeClass | NodeMetadataMask.DataType);
                
                if (metadata == null)
                {
                    result.StatusCode = StatusCodes.BadNodeIdUnknown;
                    return result;
                }
            }

            // check attribute.
            if (itemToMonitor != null && !Attributes.IsValid(metadata.NodeClass, itemToMonitor.AttributeId))
            {
                // The requested attribute must exist for the node's class. Otherwise the item is
                // rejected before any filter is examined.
                result.StatusCode = StatusCodes.BadAttributeIdInvalid;
                return result;
            }

            // The filter is tried as a DataChangeFilter first and only then as an AggregateFilter.
            // At most one of the two is non-null, and both are null when no filter of either kind
            // was sent.
            DataChangeFilter datachange = ExtensionObject.GetObject<DataChangeFilter>(parameters.Filter);
            AggregateFilter aggregate = null;

            if (datachange == null)
            {
                aggregate = ExtensionObject.GetObject<AggregateFilter>(parameters.Filter);
            }

            // These defaults stand for no index range and no data encoding. A null itemToMonitor
            // keeps them both.
            NumericRange indexRange = NumericRange.Empty;
            QualifiedName encoding = null;

            // parse/validate the various parameters.
            if (itemToMonitor != null)
            {
                // An index range is allowed only on the Value attribute and must parse. A parse
                // exception becomes the returned status code instead of escaping to the caller.
                if (!String.IsNullOrEmpty(itemToMonitor.IndexRange))
                {
                    if (itemToMonitor.AttributeId != Attributes.Value)
                    {
                        result.StatusCode = StatusCodes.BadIndexRangeInvalid;
                        return result;
                    }

                    try
                    {
                        indexRange = NumericRange.Parse(itemToMonitor.IndexRange);
                    }
                    catch (Exception e)
                    {
                        result.StatusCode = new StatusCode(e);
                        return result;
                    }
                }

                encoding = itemToMonitor.DataEncoding;
            }
            
            if (!indexRange.IsEmpty)
            {
                // The index range must target Value or ArrayDimensions. An index range on any
                // other attribute has no data to select.
                if (itemToMonitor.AttributeId != Attributes.Value && itemToMonitor.AttributeId != Attributes.ArrayDimensions)
                {
                    result.StatusCode = StatusCodes.BadIndexRangeNoData;
                    return result;
                }

                // A scalar accepts an index range only when its type is String or ByteString,
                // whose characters or bytes can be sliced. A scalar Int32 with range "1:2", for
                // example, is rejected with BadIndexRangeNoData.
                if (metadata.ValueRank == ValueRanks.Scalar)
                {
                    switch (TypeUtils.GetBuiltInType(metadata.DataTypeId, TypeManager))
                    {
                        case BuiltInType.String:
                        case BuiltInType.ByteString:
                        {
                            break;
                        }

                        default:
                        {
                            result.StatusCode = StatusCodes.BadIndexRangeNoData;
                            return result;
                        }
                    }   
                }
            }

            // A requested data encoding needs three things: the Value attribute, a namespace index
            // inside the server's namespace table, and a structured or BaseDataType type. With
            // three namespace URIs, for example, index 3 is rejected as unsupported.
            if (!QualifiedName.IsNull(encoding))
            {
                if (itemToMonitor.AttributeId != Attributes.Value)
                {
                    result.StatusCode = StatusCodes.BadDataEncodingInvalid;
                    return result;
                }

                if (encoding.NamespaceIndex >= NamespaceUris.Count)
                {
                    result.StatusCode = StatusCodes.BadDataEncodingUnsupported;
                    return result;
                }
                
                if (!TypeManager.IsTypeOf(metadata.DataTypeId, DataTypeIds.Structure) && metadata.DataTypeId != DataTypeIds.BaseDataType)
                {
                    result.StatusCode = StatusCodes.BadDataEncodingInvalid;
                    return result;
                }
            }
            // Stays null unless a percent deadband is requested. In that case it holds the node's
            // engineering-unit range.
            NormeTra.UaBase.Range euRange = null;

            // check the filter.
            if (datachange != null)
            {
                // Data change filters are checked against the handle's attribute, not the
                // request's, and only Value may carry one.
                if (nodeHandle.AttributeId != Attributes.Value)
                {
                    result.StatusCode = StatusCodes.BadFilterNotAllowed;
                    return result;
                }

                // Deadband types outside None..Percent are rejected. With the standard numbering
                // None=0, Absolute=1, Percent=2, a value of 3 fails here.
                if (datachange.DeadbandType < (uint)DeadbandType.None || datachange.DeadbandType > (uint)DeadbandType.Percent)
                {
                    result.StatusCode = StatusCodes.BadMonitoredItemFilterUnsupported;
                    return result;
                }

                // Absolute and percent deadbands need a numeric data type. A filter with deadband
                // None is accepted for any type.
                if (datachange.DeadbandType != (uint)DeadbandType.None && !TypeUtils.IsNumericType(TypeUtils.GetBuiltInType(metadata.DataTypeId, TypeManager)))
                {
                    result.StatusCode = StatusCodes.BadFilterNotAllowed;
                    return result;
                }

                if (datachange.DeadbandType == (uint)DeadbandType.Percent)
                {
                    // The percent value must lie in 0..100 inclusive. So 100 passes, while 100.5
                    // or -1 fails with BadDeadbandFilterInvalid.
                    if (datachange.DeadbandValue < 0 || datachange.DeadbandValue > 100)
                    {
                        result.StatusCode = StatusCodes.BadDeadbandFilterInvalid;
                        return result;
                    }

                    // check if eu range available.
                    euRange = InternalClient.ReadValue<NormeTra.UaBase.Range>(context, nodeHandle.NodeId, (QualifiedName)BrowseNames.EURange, null);
                    
                    if (euRange == null)
                    {
                        result.StatusCode = StatusCodes.BadMonitoredItemFilterUnsupported;
                        return result;
                    }
                    
                    // The range is returned as FilterData alongside the accepted filter.
                    result.FilterData = euRange;
                }

                result.Filter = datachange;
            }

            // check the aggregate
            if (aggregate != null)
            {
                // Aggregate filters follow the same Value-only rule. They also need a numeric data
                // type and an aggregate type that AggregateManager supports.
                if (nodeHandle.AttributeId != Attributes.Value)
                {
                    result.StatusCode = StatusCodes.BadFilterNotAllowed;
                    return result;
                }

                if (!TypeUtils.IsNumericType(TypeUtils.GetBuiltInType(metadata.DataTypeId, TypeManager)))
                {
                    result.StatusCode = StatusCodes.BadMonitoredItemFilterInvalid;
                    return result;
                }

                if (!AggregateManager.IsSupported(aggregate.AggregateType))
                {
                    result.StatusCode = StatusCodes.BadAggregateNotSupported;
                    return result;
                }

                // Reads the Stepped value reached from the node through HAConfiguration and then
                // Stepped, with false as the default argument. The flag is stored as the
                // aggregate's FilterData.
                result.FilterData = InternalClient.ReadValue<bool>(
                    context, 
                    nodeHandle.NodeId, 
                    new QualifiedName[] { (QualifiedName)BrowseNames.HAConfiguration, (QualifiedName)BrowseNames.Stepped },
                    false);

                result.Filter = aggregate;
            }
            
            // Reaching this point means every check passed. No error status is set on this path.
            return result;
        }
        #endregion
        #region ServerMethods Members

        /// <summary>
        /// Answers a discovery request with one ApplicationDescription per distinct application URI
        /// among the server's endpoints, optionally limited to the URIs the client listed.
        /// Exceptions are not caught here: the finally traces the exit and
        /// OnDispatchPreAuthenticatedRequest turns the exception into a fault.
        /// </summary>
        private void FindServers(IEndpointIncomingRequest incoming)
        {
            FindServersRequest request = (FindServersRequest)incoming.Request;

            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.FindServers");
                TraceBase<TraceServerModuleInfo>.InterfaceCall("EndpointUrl={0}", request.EndpointUrl);
                TraceBase<TraceServerModuleInfo>.InterfaceCall("LocaleIds={0}", new Variant(request.LocaleIds));
                TraceBase<TraceServerModuleInfo>.InterfaceCall("ServerUris={0}", new Variant(request.ServerUris));
            }
            
            try
            {
                ApplicationDescriptionCollection descriptions = new ApplicationDescriptionCollection();

                // validate request header.
                ValidateRequest(request.RequestHeader);
                
                // validate parameters.
                Uri parsedEndpointUrl = null;

                // A malformed or relative EndpointUrl leaves parsedEndpointUrl null instead of
                // throwing. GetApplicationDescription then receives null.
                if (Uri.IsWellFormedUriString(request.EndpointUrl, UriKind.Absolute))
                {
                    parsedEndpointUrl = new Uri(request.EndpointUrl);
                }

                // used to prevent duplicates. can have multiple endpoints with 
                // the same application URI if they have different security settings.

                Dictionary<string, ApplicationDescription> uniqueServers = new Dictionary<string,ApplicationDescription>();

                // Endpoints of one application can differ only in security settings. The
                // dictionary keeps the first description found for each application URI.
                foreach (EndpointDescription endpoint in Application.Endpoints)
                {
                    // don't bother duplicate application URIs.
                    if (uniqueServers.ContainsKey(endpoint.Server.ApplicationUri))
                    {
                        continue;
                    }

                    // apply filter.
                    bool filtered = request.ServerUris == null || request.ServerUris.Count == 0;
                    
                    if (!filtered)
                    {
                        for (int ii = 0; ii < request.ServerUris.Count; ii++)
                        {
                            if (request.ServerUris[ii] == endpoint.Server.ApplicationUri)
                            {
                                filtered = true;
                                break;
                            }
                        }
                    }

                    if (!filtered)
                    {
                        continue;
                    }

                    // translate localizable text.
                    ApplicationDescription translatedDescription = GetApplicationDescription(parsedEndpointUrl, endpoint.Server, TranslationManager.Translate(request.LocaleIds, endpoint.Server.ApplicationName));
                    uniqueServers.Add(translatedDescription.ApplicationUri, translatedDescription);
                }

                // The servers are copied from the dictionary's Values. Dictionary enumeration
                // order is not guaranteed, so clients should not rely on the order of this list.
                descriptions.AddRange(uniqueServers.Values);

                ResponseHeader header = CreateResponse(request.RequestHeader, StatusCodes.Good);

                FindServersResponse response = new FindServersResponse();

                response.Servers = descriptions;
                response.ResponseHeader = header;

                // The response is stored on the incoming request before OnAsyncRequestComplete is
                // called for it.
                incoming.Response = response;

                OnAsyncRequestComplete(incoming, false);
            }
            finally
            {
                // The exit trace sits in finally, so it is written even when header validation or
                // translation throws.
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.FindServers");
                }
            }
        }
        
        /// <summary>
        /// Returns the server's endpoints, limited to the transport profiles the client listed. An
        /// absent or empty list returns them all, and exceptions escape to
        /// OnDispatchPreAuthenticatedRequest after the exit trace.
        /// </summary>
        private void GetEndpoints(IEndpointIncomingRequest incoming)
        {
            GetEndpointsRequest request = (GetEndpointsRequest)incoming.Request;

            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.GetEndpoints");
                TraceBase<TraceServerModuleInfo>.InterfaceCall("EndpointUrl={0}", request.EndpointUrl);
                TraceBase<TraceServerModuleInfo>.InterfaceCall("LocaleIds={0}", new Variant(request.LocaleIds));
                TraceBase<TraceServerModuleInfo>.InterfaceCall("ProfileUris={0}", new Variant(request.ProfileUris));
            }
            
            try
            {
                EndpointDescriptionCollection endpoints = new EndpointDescriptionCollection();

                // validate request header.
                ValidateRequest(request.RequestHeader);
                
                // validate parameters.
                Uri parsedEndpointUrl = null;

                // As in FindServers, an unusable EndpointUrl leaves the parsed value null instead
                // of failing the request.
                if (Uri.IsWellFormedUriString(request.EndpointUrl, UriKind.Absolute))
                {
                    parsedEndpointUrl = new Uri(request.EndpointUrl);
                }

                // load server application description if requested.
                ApplicationDescription applicationDescription = null;
                
                // filter out any endpoints the client should not know about.
                foreach (EndpointDescription endpoint in Application.Endpoints)
                {
                    // Matching is by exact, case-sensitive equality with the endpoint's
                    // TransportProfileUri. For example, a list holding only the binary TCP profile
                    // drops every HTTPS endpoint.
                    bool filtered = request.ProfileUris == null || request.ProfileUris.Count == 0;

                    if (!filtered)
                    { 
                        for (int ii = 0; ii < request.ProfileUris.Count; ii++)
                        {
                            if (request.ProfileUris[ii] == endpoint.TransportProfileUri)
                            {
                                filtered = true;
                                break;
                            }

                            // One extra match: a client asking for the XML SOAP transport profile
                            // also accepts an endpoint whose profile is the SOAP variant that
                            // offers both XML and binary encodings.
                            if (request.ProfileUris[ii] == "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml" && endpoint.TransportProfileUri == "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml-uabinary")
                            {
                                filtered = true;
                            }
                            
                            if (filtered)
                            {
                                break;
                            }
                        }
                    }

                    if (!filtered)
                    {
                        continue;
                    }
                    
                    // translate localizable text for server.
                    if (applicationDescription == null)
                    {
                        applicationDescription = GetApplicationDescription(parsedEndpointUrl, endpoint.Server, TranslationManager.Translate(request.LocaleIds, endpoint.Server.ApplicationName));
                    }

                    // Matching endpoints are added in the order of Application.Endpoints, one
                    // entry per endpoint, so several can share an application.
                    endpoints.Add(endpoint);
                }

                ResponseHeader header = CreateResponse(request.RequestHeader, StatusCodes.Good);

                GetEndpointsResponse response = new GetEndpointsResponse();

                response.Endpoints = endpoints;
                response.ResponseHeader = header;

                incoming.Response = response;
                
                // The filled response is attached to the request first and then handed to
                // OnAsyncRequestComplete, the same completion path FindServers uses.
                OnAsyncRequestComplete(incoming, false);
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    // Traced in finally, so every entry trace has a matching exit trace even when
                    // the method throws.
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.GetEndpoints");
                }
            }
        }
        #endregion
    }
}
