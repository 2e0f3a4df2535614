/*
 * Gives the node manager its entry points for reads, writes and monitored-item operations. Each
 * Begin method checks that the operation handle belongs to this manager and that its
 * DataTransactionHandle is still open. It then calls a virtual helper that either answers at once
 * or returns null. A result goes straight to the transaction's completion callback. A null result
 * queues the handle and its settings on the transaction for batch processing, as
 * FinishReadTransaction does for reads. In-memory reads check node class, access level, access
 * restrictions and user rights before reading under m_lock, then adjust user-specific attributes,
 * fill defaults for unset scalars and localize text.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using NormeTra.UaBase;
using NormeTra.UaServer;

#endregion

namespace NormeTra.UaServer
{
	public partial class BaseNodeManager : IDisposable, IObjectMappingManager, IUserAccessManager, IAdvancedNodeManager, IEventManagerEx, IEventManager, INotifierManagerCallback, IConditionMethods, IAlarmConditionMethods, IAcknowledgeableConditionMethods, IShelvedStateMachineMethods, IHistoryReadDataManager, IHistoryUpdateDataManager, IHistoryReadEventManager, IHistoryUpdateEventManager, IIOManager, IMethodManager, IModelManager, INodeAccessInfoFactory, INodeManagementManager, IDefinitionHelper, INodeManagerEx, INodeManager
	{
        #region Public Methods
        /// <summary>
        /// Read attribute value of node.
        /// </summary>
        public StatusCode BeginRead(NodeAttributeOperationHandle operationHandle, ReadValueId settings)
        {
            // The null checks inside the trace call run before argument validation, so a null
            // handle is traced as NodeId.Null and attribute 0 rather than failing here.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginRead(NodeId={0},AttributeId={1})", operationHandle != null ? operationHandle.NodeId : NodeId.Null, operationHandle != null ? operationHandle.AttributeId : 0);
            }
            
            // The try/finally makes the exit trace run on every path, including the argument
            // exceptions thrown below.
            try
            {
                // validate arguments.
                if (operationHandle == null)
                {
                    // A missing handle or missing settings is a caller error and raises an
                    // exception, while problems with the request content are returned as status
                    // codes further down.
                    throw new ArgumentNullException("nodeHandle");
                }
                
                if (settings == null)
                {
                    throw new ArgumentNullException("settings");
                }
                
                // ReferenceEquals tests identity, so a handle routed to any other manager instance
                // is rejected, even an equal one.
                if (!ReferenceEquals(operationHandle.IOManager, this))
                {
                    throw new ArgumentException("NodeAttributeOperationHandle passed to wrong IOManager", "nodeHandle");
                }
                
                // Only a DataTransactionHandle carries the queue and callback used below; any
                // other transaction type makes the cast yield null and is rejected the same way as
                // a finished transaction.
                DataTransactionHandle handle = operationHandle.Transaction as DataTransactionHandle;
                
                // A transaction marked Done is refused, so no operation is added to it after it
                // has completed.
                if (handle == null || handle.Done == true)
                {
                    throw new ArgumentException("Transaction for NodeAttributeOperationHandle is not valid.", "nodeHandle");
                }
                
                // An unknown attribute id is a per-operation outcome, so it is returned as a
                // status instead of thrown.
                if (!Attributes.IsValid(settings.AttributeId))
                {
                    return StatusCodes.BadAttributeIdInvalid;
                }

                // An index range only makes sense for the Value attribute; for example, reading
                // DisplayName with IndexRange "0:1" returns BadIndexRangeNoData before any node is
                // touched.
                if (settings.AttributeId != Attributes.Value && !string.IsNullOrEmpty(settings.IndexRange))
                {
                    return StatusCodes.BadIndexRangeNoData;
                }

                // The encoding is checked before reading, so an unsupported encoding fails without
                // touching the node; ValidateDataEncoding tests the handle's attribute id, not
                // settings.AttributeId.
                StatusCode result = ValidateDataEncoding(operationHandle.Transaction.Context, operationHandle.NodeHandle, settings.DataEncoding);

                if (result.IsBad())
                {
                    return result;
                }
          
                // Read answers at once for in-memory, push and mapped nodes; for any other handle
                // type it returns null and the operation is deferred.
                DataValue dv = Read(handle.Context, operationHandle.NodeHandle, settings.IndexRange, settings.DataEncoding);
                
                if (dv == null)
                {                    
                    // The handle and its ReadValueId are appended in step, so entry i of
                    // NodeHandles pairs with entry i of the list that FinishReadTransaction later
                    // passes to the batch Read.
                    handle.NodeHandles.Add(operationHandle);
                    handle.Add(settings);
                    return StatusCodes.Good;
                }               
                
                ((ReadCompleteEventHandler)handle.Callback)(operationHandle, handle.CallbackData, dv, false);
                // Good only means the operation was accepted; the outcome of the read, including
                // an exception caught inside Read, travels in dv through the callback above.
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginRead()");
                }
            }
        }
        
        /// <summary>
        /// Write attribute value of node.
        /// </summary>
        public StatusCode BeginWrite(NodeAttributeOperationHandle operationHandle, WriteValue settings)
        {
            // Unlike the other Begin methods, entry and exit of a write are traced at the Data
            // level rather than the ProgramFlow level.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeData)
            {
                TraceBase<TraceServerInternalModuleInfo>.Data("=> BaseNodeManager.BeginWrite(NodeId={0},AttributeId={1})", operationHandle != null ? operationHandle.NodeId : NodeId.Null, operationHandle != null ? operationHandle.AttributeId : 0);
            }
            
            try
            {
                // validate arguments.
                if (operationHandle == null)
                {
                    throw new ArgumentNullException("nodeHandle");
                }
                
                if (settings == null)
                {
                    throw new ArgumentNullException("settings");
                }
                
                if (!ReferenceEquals(operationHandle.IOManager, this))
                {
                    throw new ArgumentException("NodeAttributeOperationHandle passed to wrong IOManager", "nodeHandle");
                }

                // check if valid attribute is given
                if(!Attributes.IsValid(settings.AttributeId))
                {
					// The attribute check comes before the transaction check here, so an invalid
					// attribute id returns BadAttributeIdInvalid even when the transaction is
					// already Done.
					return StatusCodes.BadAttributeIdInvalid;
                }

                DataTransactionHandle handle = operationHandle.Transaction as DataTransactionHandle;
                
                if (handle == null || handle.Done == true)
                {
                    throw new ArgumentException("Transaction for NodeAttributeOperationHandle is not valid.", "nodeHandle");
                }

                // Write returns a status when it finishes the write itself, or null when this
                // method must handle the node another way.
                StatusCode? result = Write(handle.Context, operationHandle.NodeHandle, settings.IndexRange, settings.Value);

	            if (result == null)
                {
                    // Nodes other than push nodes are deferred, with the operation handle and its
                    // WriteValue appended at matching positions for the batch step.
                    if (operationHandle.NodeHandle.Type != NodeHandleType.PushNode)
                    {
                        handle.NodeHandles.Add(operationHandle);
                        handle.Add(settings);
                        return StatusCodes.Good;
                    }

                    // Push nodes get a second attempt through WriteInternalPushNode; if that also
                    // returns null, this method neither queues the operation nor invokes the
                    // callback, and simply returns Good.
                    result = WriteInternalPushNode(handle, handle.Context, operationHandle, settings.IndexRange, settings.Value);

                    if (result == null)
                    {
                        return StatusCodes.Good;
                    }
                }
                
                ((WriteCompleteEventHandler)handle.Callback)(operationHandle, handle.CallbackData, result.Value, false);
                // Both null outcomes have returned by this point, so result holds a value, whether
                // it came from Write or from the push-node path.
                return StatusCodes.Good;
            }
            finally
            {                
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeData)
                {
                    TraceBase<TraceServerInternalModuleInfo>.Data("<= BaseNodeManager.BeginWrite()");
                }
            }
        }
 		
        /// <summary>
        /// Enables subscriptions for data changes.
        /// </summary>
        public StatusCode BeginStartDataMonitoring(NodeAttributeOperationHandle operationHandle, uint monitoredItemId, MonitoredItemCreateRequest settings, DataChangeEventHandler callback)
        {
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginStartMonitoring(NodeId={0})", operationHandle != null ? operationHandle.NodeId : NodeId.Null);
            }
            
            try
            {
                // validate arguments.
                if (operationHandle == null)
                {
                    throw new ArgumentNullException("nodeHandle");
                }
                
                if (settings == null)
                {
                    throw new ArgumentNullException("settings");
                }
                
                if (!ReferenceEquals(operationHandle.IOManager, this))
                {
                    throw new ArgumentException("NodeAttributeOperationHandle passed to wrong IOManager", "nodeHandle");
                }
                
                DataTransactionHandle handle = operationHandle.Transaction as DataTransactionHandle;
                
                if (handle == null || handle.Done == true)
                {
                    throw new ArgumentException("Transaction for NodeAttributeOperationHandle is not valid.", "nodeHandle");
                }
                
                // Validation mirrors BeginRead, except that the attribute id, index range and
                // encoding come from ItemToMonitor instead of a ReadValueId.
                if (!Attributes.IsValid(settings.ItemToMonitor.AttributeId))
                {
                    return StatusCodes.BadAttributeIdInvalid;
                }

                if (settings.ItemToMonitor.AttributeId != Attributes.Value && !string.IsNullOrEmpty(settings.ItemToMonitor.IndexRange))
                {
                    return StatusCodes.BadIndexRangeNoData;
                }

                StatusCode result = ValidateDataEncoding(operationHandle.Transaction.Context, operationHandle.NodeHandle, settings.ItemToMonitor.DataEncoding);

                if (result.IsBad())
                {
                    return result;
                }

                // The MonitoredItemHandle pairs the node handle with monitoredItemId; this same
                // instance goes to StartDataMonitoring and, on immediate completion, to the
                // callback.
                MonitoredItemHandle handle2 = new MonitoredItemHandle(operationHandle.NodeHandle, monitoredItemId);

                // A null result defers the start; a non-null DataMonitoringResult completes it
                // through the callback below.
                DataMonitoringResult item = StartDataMonitoring(handle.Context, handle2, settings, callback);

                if (item == null)
                {
                    // When deferred, the operation handle goes on NodeHandles and then the id,
                    // settings and callback are added to the transaction in that order; handle2 is
                    // not stored, so the deferred path works only from these values.
                    handle.NodeHandles.Add(operationHandle);

                    handle.Add(monitoredItemId);
                    handle.Add(settings);
                    handle.Add(callback);

                    return StatusCodes.Good;
                }
                
                ((StartDataMonitoringCompleteEventHandler)handle.Callback)(operationHandle, handle.CallbackData, handle2, item, false);
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginStartMonitoring()");
                }
            }
        }

        /// <summary>
        /// Validates the data encoding.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node handle.</param>
        /// <param name="dataEncoding">The data encoding.</param>
        /// <returns></returns>
        protected virtual StatusCode ValidateDataEncoding(RequestContext context, NodeAttributeHandle nodeHandle, QualifiedName dataEncoding)
        {
            // A null encoding means none was requested and is accepted for any attribute, before
            // any other check.
            if (QualifiedName.IsNull(dataEncoding))
            {
                return StatusCodes.Good;
            }

            // Any named encoding on an attribute other than Value is invalid.
            if (nodeHandle.AttributeId != Attributes.Value)
            {
                return StatusCodes.BadDataEncodingInvalid;
            }

            // When the browse handle holds a VariableNode, its DataType must derive from
            // Structure; for example, a Double variable requested with Default Binary gets
            // BadDataEncodingInvalid. Handles without such user data skip this test.
            if (nodeHandle.BrowseHandle != null && nodeHandle.BrowseHandle.UserData is VariableNode)
            {
                if (!context.Server.TypeManager.IsTypeOf((nodeHandle.BrowseHandle.UserData as VariableNode).DataType, DataTypeIds.Structure))
                {
                    return StatusCodes.BadDataEncodingInvalid;
                }
            }

            // Only encodings in namespace 0 are supported, so a name in another namespace is
            // unsupported even if it reads "Default Binary".
            if (dataEncoding.NamespaceIndex != 0)
            {
                return StatusCodes.BadDataEncodingUnsupported;
            }
            
            // The name comparison is exact and case-sensitive; only the two standard names pass.
            if (dataEncoding.Name != "Default Binary" && dataEncoding.Name != "Default XML")
            {
                return StatusCodes.BadDataEncodingUnsupported;
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Modifies a simple monitoring filter.
        /// </summary>
        public StatusCode BeginModifyDataMonitoring(MonitoredItemOperationHandle operationHandle, MonitoredItemModifyRequest settings)
        {
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginModifyDataMonitoring(NodeId={0})", operationHandle != null ? operationHandle.NodeId : NodeId.Null);
            }
            
            try
            {
                // validate arguments.
                if (operationHandle == null)
                {
                    throw new ArgumentNullException("itemHandle");
                }
                
                if (settings == null)
                {
                    throw new ArgumentNullException("settings");
                }
                
                if (!ReferenceEquals(operationHandle.IOManager, this))
                {
                    throw new ArgumentException("MonitoredItemOperationHandle passed to wrong IOManager", "itemHandle");
                }
                
                DataTransactionHandle handle = operationHandle.Transaction as DataTransactionHandle;
                
                if (handle == null || handle.Done == true)
                {
                    throw new ArgumentException("Transaction for MonitoredItemOperationHandle is not valid.", "itemHandle");
                }
                
                // Modification works on the existing item handle rather than a node handle; a null
                // result defers it.
                DataMonitoringResult item = ModifyDataMonitoring(handle.Context, operationHandle.ItemHandle, settings);

                if (item == null)
                {
                    // Deferred modifies are queued on ItemHandles, not NodeHandles, with the
                    // matching settings added in the same position.
                    handle.ItemHandles.Add(operationHandle);
                    handle.Add(settings);
                    return StatusCodes.Good;
                }
                
                ((ModifyDataMonitoringCompleteEventHandler)handle.Callback)(operationHandle, handle.CallbackData, item, false);
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginModifyDataMonitoring()");
                }
            }
        }

        /// <summary>
        /// Disables subscription for data changes.
        /// </summary>
        public StatusCode BeginStopDataMonitoring(MonitoredItemOperationHandle operationHandle)
        {
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginStartMonitoring(NodeId={0})", operationHandle != null ? operationHandle.NodeId : NodeId.Null);
            }
            
            try
            {
                // validate arguments.
                if (operationHandle == null)
                {
                    throw new ArgumentNullException("itemHandle");
                }
                
                // There are no settings here, so only the handle owner and the transaction are
                // validated.
                if (!ReferenceEquals(operationHandle.IOManager, this))
                {
                    throw new ArgumentException("NodeAttributeOperationHandle passed to wrong IOManager", "itemHandle");
                }
                
                DataTransactionHandle handle = operationHandle.Transaction as DataTransactionHandle;
                
                if (handle == null || handle.Done == true)
                {
                    throw new ArgumentException("Transaction for MonitoredItemOperationHandle is not valid.", "itemHandle");
                }
                
                 // A null status defers the stop; a value completes it through the callback.
                 StatusCode? result = StopDataMonitoring(handle.Context, operationHandle.ItemHandle);

                if (result == null)
                {
                    // Only the item handle is queued for a deferred stop; no further entries are
                    // added to the transaction.
                    handle.ItemHandles.Add(operationHandle);
                    return StatusCodes.Good;
                }
                
                ((StopMonitoringCompleteEventHandler)handle.Callback)(operationHandle, handle.CallbackData, result.Value, false);
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginStartMonitoring()");
                }
            }
        }

        /// <summary>
        /// Sets the monitoring mode of a monitored item.
        /// </summary>
        public StatusCode BeginSetDataMonitoringMode(MonitoredItemOperationHandle operationHandle, MonitoringMode monitoringMode, MonitoringParameters parameters)
        {
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginSetDataMonitoringMode(NodeId={0})", operationHandle != null ? operationHandle.NodeId : NodeId.Null);
            }
            
            try
            {
                // validate arguments.
                if (operationHandle == null)
                {
                    throw new ArgumentNullException("itemHandle");
                }
                
                // The mode must lie between Disabled and Reporting inclusive; an integer cast to
                // MonitoringMode outside that range raises an exception before any other check.
                if (monitoringMode < MonitoringMode.Disabled || monitoringMode > MonitoringMode.Reporting)
                {
                    throw new ArgumentNullException("monitoringMode");
                }
                
                if (!ReferenceEquals(operationHandle.IOManager, this))
                {
                    throw new ArgumentException("MonitoredItemOperationHandle passed to wrong IOManager", "itemHandle");
                }
                
                DataTransactionHandle handle = operationHandle.Transaction as DataTransactionHandle;
                
                if (handle == null || handle.Done == true)
                {
                    throw new ArgumentException("Transaction for MonitoredItemOperationHandle is not valid.", "itemHandle");
                }
                
                // The parameters are passed on as given and are not checked for null in this
                // method.
                StatusCode? result = SetDataMonitoringMode(handle.Context, operationHandle.ItemHandle, monitoringMode, parameters);

                if (result == null)
                {                   
                    // A deferred mode change queues the item handle, then the mode, then the
                    // parameters, in that order.
                    handle.ItemHandles.Add(operationHandle);
                    handle.Add(monitoringMode);
                    handle.Add(parameters);
                    return StatusCodes.Good;
                }
                
                ((SetMonitoringModeCompleteEventHandler)handle.Callback)(operationHandle, handle.CallbackData, result.Value, false);
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginSetDataMonitoringMode()");
                }
            }
        }
        #endregion
        
        #region Protected Methods
        /// <summary>
        /// Completes a read transaction.
        /// </summary>
        /// <param name="transaction">The transaction that must be finished.</param>
        protected virtual void FinishReadTransaction(TransactionHandle transaction)
        {
            // The direct cast throws if the transaction is not a DataTransactionHandle, unlike the
            // Begin methods, which reject such a transaction with an ArgumentException.
            DataTransactionHandle handle = (DataTransactionHandle)transaction;

            // GetList returns the ReadValueId entries queued by BeginRead, which pair by index
            // with handle.NodeHandles.
            Read(transaction.Context, transaction, handle.NodeHandles, handle.GetList<ReadValueId>());
        }
                
        /// <summary>
        /// Reads a the value of a node.
        /// </summary>       
        protected virtual DataValue Read(RequestContext context, NodeAttributeHandle nodeHandle, string indexRange, QualifiedName dataEncoding)
        {
            // Any exception raised while reading becomes a DataValue whose status is built from
            // the exception, so the caller receives a bad value instead of an exception.
            try
            {
                // handle local node.
                if (nodeHandle.Type == NodeHandleType.InMemoryNode || nodeHandle.Type == NodeHandleType.PushNode)
                {
                    // Push nodes are read the same way as in-memory nodes, from the node object
                    // held in the handle.
                    return ReadInMemoryNode(context, nodeHandle, indexRange, dataEncoding);
                }

                if (nodeHandle.Type == NodeHandleType.MappedNode)
                {
                    return ReadMappedNode(context, nodeHandle, indexRange, dataEncoding);
                }

                // Null for any other handle type tells BeginRead to queue the operation for
                // FinishReadTransaction.
                return null;
            }
            catch (Exception ex)
            {
                return new DataValue(new StatusCode(ex));
            }
        }
        
        /// <summary>
        /// Reads a list of values from the nodes.
        /// </summary> 
        protected virtual void Read(RequestContext context, TransactionHandle transaction, IList<NodeAttributeOperationHandle> operationHandles, IList<ReadValueId> settings)
        {
            // In this base implementation every queued read completes with BadNodeIdUnknown, one
            // callback per entry; the handle passed to the callback comes from
            // dataTransaction.NodeHandles, which FinishReadTransaction supplies as
            // operationHandles.
            DataTransactionHandle dataTransaction = (DataTransactionHandle)transaction;

            for (int ii = 0; ii < operationHandles.Count; ii++)
            {
                DataValue dv = new DataValue();
                dv.StatusCode = StatusCodes.BadNodeIdUnknown;
                
                ((ReadCompleteEventHandler)transaction.Callback)(dataTransaction.NodeHandles[ii], dataTransaction.CallbackData, dv, false);
            }
        }

        /// <summary>
        /// Determines whether the node cannot pass node access checks.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="node">The node.</param>
        /// <param name="browseCheck">if set to <c>true</c> [browse check].</param>
        /// <param name="statusCode">The status code.</param>
        /// <returns><c>true</c> if node is not accessible; otherwise, <c>false</c>.</returns>
        protected bool CannotPassNodeAccessChecks(RequestContext context, Node node, bool browseCheck, out StatusCode statusCode)
        {
            // statusCode starts as Good, so every path that returns false reports Good.
            statusCode = StatusCodes.Good;
            
            // The server's default request context skips restriction evaluation entirely.
            if (ReferenceEquals(context, Server.DefaultRequestContext))
            {
                return false;
            }

            // A node without an access restriction passes this check.
            if (TryGetAccessRestriction(node, out AccessRestrictionType accessRestriction))
            {
                // In a browse check, restrictions count only when the ApplyRestrictionsToBrowse
                // bit is set; without that bit, the node passes however strict the other bits are.
                if (browseCheck && (accessRestriction & AccessRestrictionType.ApplyRestrictionsToBrowse) == 0)
                {
                    // do not evaluate Read/Write-Restrictions on Browse method.
                    return false;
                }

                // Otherwise the request context decides whether it meets the restriction, and a
                // failure reports BadSecurityModeInsufficient.
                if (!context.EvaluateAccessRestriction(accessRestriction))
                {
                    statusCode = StatusCodes.BadSecurityModeInsufficient;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks whether node passes the role access checks.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="nodeHandle">The node handle.</param>
        /// <param name="accessMask">The required access rights.</param>
        /// <param name="statusCode">The status code if check fails.</param>
        /// <returns><c>true</c> if node cannot pass checks; otherwise <c>false</c>.</returns>
        public bool CannotPassNodeAccessChecks(RequestContext context, NodeAttributeHandle nodeHandle, UserAccessMask accessMask, out StatusCode statusCode)
        {
            // Restrictions are checked first, and only when the browse handle's user data is a
            // Node; a failure there returns the status set by that call.
            if (nodeHandle.BrowseHandle?.UserData is Node node && CannotPassNodeAccessChecks(context, node, false, out statusCode))
            {
                return true;
            }
            
            // check whether the current user has the required access rights.
            if (nodeHandle.UserAccessManager != null && !nodeHandle.UserAccessManager.HasAccess(context, nodeHandle, accessMask))
            {
                // A handle without a user access manager skips this rights check and passes.
                statusCode = StatusCodes.BadUserAccessDenied;
                return true;
            }
            
            statusCode = StatusCodes.Good;
            return false;
        }
        
        /// <summary>
        /// Reads the value from an in memory node.
        /// </summary>     
        private DataValue ReadInMemoryNode(RequestContext context, NodeAttributeHandle nodeHandle, string indexRange, QualifiedName dataEncoding)
        {
            // Entry and exit are traced through the public server module trace, not the internal
            // one used by the Begin methods.
            if (TraceBase<TraceServerModuleInfo>.IncludeData)
            {
                TraceBase<TraceServerModuleInfo>.Data("=> BaseNodeManager.ReadInMemoryNode({0}", nodeHandle);
            }
            
            try
            {
                // check for valid handle.
                Node node = nodeHandle.UserData as Node;
                
                // The node comes from nodeHandle.UserData, not from the browse handle, and a
                // handle without one reads as an unknown node.
                if (node == null)
                {
                    return new DataValue(StatusCodes.BadNodeIdUnknown);
                }
                
                // check if attribute is valid for this node.
                if (!Attributes.IsValid(node.NodeClass, nodeHandle.AttributeId))
                {
                    // The attribute must exist for the node's class; for example, Executable on a
                    // variable returns BadAttributeIdInvalid.
                    return new DataValue(StatusCodes.BadAttributeIdInvalid);
                }

                // the access level of the value must be checked when the value is read
                if (nodeHandle.AttributeId == Attributes.Value)
                {
                    // Only variables get the extra Value checks; reading Value on a
                    // VariableTypeNode skips them.
                    VariableNode subject = node as VariableNode;

                    if (subject != null)
                    {
                        // The variable's own AccessLevel is tested before any user rights, so a
                        // variable without the CurrentRead bit returns BadNotReadable for every
                        // user.
                        if ((subject.AccessLevel & AccessLevels.CurrentRead) == 0)
                        {
                            return new DataValue(StatusCodes.BadNotReadable);
                        }
                        
                        // A readable variable must then pass restrictions and the user's Read
                        // right.
                        if (CannotPassNodeAccessChecks(context, nodeHandle, UserAccessMask.Read, out StatusCode statusCode))
                        {
                            return new DataValue(statusCode);
                        }
                    }
                } // client is reading the role permissions.
                else if (nodeHandle.AttributeId == Attributes.RolePermissions)
                {
                    // Reading RolePermissions needs the non-browse restriction check and the
                    // ReadRolePermissions right.
                    if (CannotPassNodeAccessChecks(context, node, false, out StatusCode statusCode))
                    {
                        return new DataValue(statusCode);
                    }
                    
                    if (nodeHandle.UserAccessManager != null && !nodeHandle.UserAccessManager.HasAccess(context, nodeHandle, UserAccessMask.ReadRolePermissions))
                    {
                        return new DataValue(StatusCodes.BadUserAccessDenied);
                    }
                }
                else if (CannotPassNodeAccessChecks(context, node, true, out StatusCode statusCode2))
                {
                    // Every other attribute is treated as a browse-style read, so restrictions
                    // apply only when flagged for browse.
                    return new DataValue(statusCode2);
                }
                else if (!DisableAttributeReadAccessCheck && !ReferenceEquals(context, Server.DefaultRequestContext) && nodeHandle.UserAccessManager != null && !nodeHandle.UserAccessManager.HasAccess(context, nodeHandle, UserAccessMask.Browse))
                {
                    // The Browse right is required unless DisableAttributeReadAccessCheck is set
                    // or the default request context is used.
                    return new DataValue(StatusCodes.BadUserAccessDenied);
                }
                
                // The user's level is fetched before the lock and stays 0 unless UserAccessLevel
                // is the attribute being read.
                byte userAccessLevel = 0;
                if (nodeHandle.AttributeId == Attributes.UserAccessLevel)
                {
                    userAccessLevel = GetUserAccessLevel(context, nodeHandle.NodeId);
                }

                // InMemoryNodeReadStarted runs before m_lock is taken and before any attribute
                // value is read.
                InMemoryNodeReadStarted(context, nodeHandle, node);

                // The node read, the user-specific adjustments and Translate all run inside
                // m_lock.
                lock (m_lock)
                {
                    Variant value = default(Variant);

                    StatusCode statusCode;

                    // Without a channel context, binary encoding is assumed.
                    RequestEncoding encoding = (context.ChannelContext == null) ? RequestEncoding.Binary : context.ChannelContext.MessageEncoding;

                    switch (nodeHandle.AttributeId)
                    {
                        // The User attributes read their underlying AccessLevel or Executable
                        // value and are narrowed below; UserRolePermissions reads nothing here and
                        // builds its value from the role data.
                        case Attributes.UserAccessLevel: statusCode = node.Read(context.PreferredLocales, Attributes.AccessLevel, encoding, out value); break;
                        case Attributes.UserExecutable: statusCode = node.Read(context.PreferredLocales, Attributes.Executable, encoding, out value); break;
                        case Attributes.UserRolePermissions: statusCode = StatusCodes.Good; break;
                        default: statusCode = node.Read(context.PreferredLocales, nodeHandle.AttributeId, encoding, out value); break;
                    }

                    // A bad status from the node read ends the read with that status and no value.
                    if (StatusCode.IsBad(statusCode))
                    {
                        return new DataValue(statusCode);
                    }

                    // dv stays null unless a case below builds it, which happens for Value and for
                    // UserRolePermissions when no permissions are found.
                    DataValue dv = null;
                    
                    // compute the user specific values on the fly.
                    switch (nodeHandle.AttributeId)
                    {
                        // The user level is the bitwise AND of both levels; for example, an
                        // AccessLevel of 3 with a user level of 1 reads as 1.
                        case Attributes.UserAccessLevel: value = (Variant)(byte)(value.ToByte() & userAccessLevel); break;
                        
                        case Attributes.UserExecutable:
                        {
                            bool executable = value.ToBoolean();

                            // Executable is only ever narrowed: it stays true only if the node
                            // passes non-browse restrictions and the user holds Call permission.
                            if (executable)
                            {
                                if (CannotPassNodeAccessChecks(context, node, false, out StatusCode statusCode2) || !HasAccess(context, node, PermissionTypeDataType.Call))
                                {
                                    executable = false;
                                }
                            }
                        
                            value = (Variant)executable;
                            break;
                        }
                        
                        case Attributes.UserRolePermissions:
                        {
                            RolePermissionTypeCollection exemptions = node.RolePermissions;
                            
                            // A node with no RolePermissions of its own falls back to its
                            // namespace default; if neither exists, the attribute reads as
                            // invalid.
                            if (!node.IsRolePermissionsSet && !TryGetDefaultRolePermissionsValue(node.NodeId.NamespaceIndex, out exemptions))
                            {
                                dv = new DataValue(StatusCodes.BadAttributeIdInvalid);
                                break;
                            }
                            
                            // keep only the permissions of the roles granted to the user.
                            List<RolePermissionType> rolePermissions = new List<RolePermissionType>();
                            
                            // For each of the user's roles, the first entry whose RoleId resolves
                            // in EffectiveRoleConfigurations to a role with that Id is kept, so
                            // there is at most one entry per user role, in the order of
                            // context.RoleIds.
                            foreach (uint id in context.RoleIds)
                            {
                                foreach (RolePermissionType rolePermission in exemptions)
                                {
                                    if (m_server.EffectiveRoleConfigurations.TryGetValue(rolePermission.RoleId, out RoleModel role) && role.Id == id)
                                    {
                                        rolePermissions.Add(rolePermission);
                                        break;
                                    }
                                }
                            }
                            
                            // update value.
                            value = new Variant(rolePermissions, TypeInfo.Arrays.ExtensionObject);
                            break;
                        }
                        
                        case Attributes.Value:
                        {
                            // The source timestamp defaults to the current UTC time and is
                            // replaced by the variable's own Timestamp unless that still equals
                            // DateTime.MinValue.
                            DateTime timesampData = DateTime.UtcNow;

                            StatusCode valueStatusCode = StatusCodes.Good;

                            if (node is VariableNode variable)
                            {
                                // The value status comes from the variable, so a variable holding
                                // a bad status is returned with that status and its value.
                                valueStatusCode = variable.StatusCode;

                                if (variable.Timestamp != DateTime.MinValue)
                                {
                                    timesampData = variable.Timestamp;
                                }
                            }
                            
                            // check if value contains a default value.
                            if (value.IsNull)
                            {
                                // An unset value gets a type default only for scalar value types;
                                // for example, an unset scalar Int32 variable reads as its default
                                // value, while arrays stay null.
                                TypeInfo typeInfo = null;
                                
                                if (node is VariableNode subject)
                                {
                                    typeInfo = new TypeInfo(TypeUtils.GetBuiltInType(subject.DataType, m_server.TypeManager), subject.ValueRank);
                                }
                                else if (node is VariableTypeNode subject2)
                                {
                                    typeInfo = new TypeInfo(TypeUtils.GetBuiltInType(subject2.DataType, m_server.TypeManager), subject2.ValueRank);
                                }
                                
                                if (typeInfo != null && TypeUtils.IsValueType(typeInfo.BuiltInType) && typeInfo.ValueRank == ValueRanks.Scalar)
                                {
                                    // return the standard default value for an unset scalar value attribute.
                                    value = new Variant(TypeUtils.GetDefaultValue(typeInfo.BuiltInType), typeInfo);
                                }                               
                            }
                            
                            dv = new DataValue(value)
                            {
                                StatusCode = valueStatusCode,
                                SourceTimestamp = timesampData
                            };
                            
                            // Index range and encoding are applied only when at least one of them
                            // was requested.
                            if (!string.IsNullOrEmpty(indexRange) || !QualifiedName.IsNull(dataEncoding))
                            {
                                dv = ApplyIndexRangeAndEncoding(nodeHandle, dv, indexRange, dataEncoding);
                            }

                            break;
                        }
                    }

                    // don't create a datavalue if it has already been created.
                    if (dv == null)
                    {
                        // Attributes without special handling are wrapped with no status or
                        // timestamp set here.
                        dv = new DataValue(value);
                    }
                    
                    // perform conversion of text to locale dependent value.
                    dv = Translate(context, dv);

                    return dv;
                }
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeData)
                {
                    TraceBase<TraceServerModuleInfo>.Data("<= BaseNodeManager.ReadInMemoryNode({0}", nodeHandle);
                }
            }
        }

        /// <summary>
        /// Converts the specified value for localization.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="dv">The dv.</param>
        /// <returns></returns>
        protected virtual DataValue Translate(RequestContext context, DataValue dv)
        {
            // perform conversion of text to locale dependent value.
            if (dv.WrappedValue.DataType == BuiltInType.LocalizedText)
            {
                // A negative ValueRank is treated as a scalar, and a single non-null text is
                // replaced by its translation for the preferred locales.
                if (dv.WrappedValue.ValueRank < 0)
                {
                    LocalizedText text = (LocalizedText)dv.Value;
                    
                    if (text != null)
                    {
                        dv.WrappedValue = Server.TranslationManager.Translate(context.PreferredLocales, text);
                    }
                }
                else if (dv.WrappedValue.ValueRank == 1)
                {
                    // A one-dimensional array is translated element by element into a new array;
                    // higher ranks and other types pass through unchanged.
                    LocalizedText[] texts = (LocalizedText[])dv.Value;
                    
                    if (texts != null)
                    {
                        LocalizedText[] values = new LocalizedText[texts.Length];
                        
                        for (int ii = 0; ii < texts.Length; ii++)
                        {
                            values[ii] = Server.TranslationManager.Translate(context.PreferredLocales, texts[ii]);
                        }
                        
                        dv.WrappedValue = values;
                    }
                }
            }

            // The same DataValue instance is returned, with its WrappedValue replaced when a
            // translation took place.
            return dv;
        }            
		#endregion
    }
}
