/*
 * Reads and writes attribute values for nodes held in memory, mapped through a mapper, or pushed
 * through a model write interceptor, and starts data monitoring on them. A single-value write
 * enters through Write, which checks that the attribute suits the node class and applies access
 * checks. It then dispatches on the handle type to WriteInMemoryNode or WriteMappedNode. On
 * success each of these calls ReportDataChanges, which reads the value back and hands it to every
 * enabled monitored item on that node and attribute. m_lock serialises in-memory node writes and
 * the monitored item lookup, while each MappedNode's own Lock serialises access to its mapping.
 * WriteInternalPushNode defers the write to the interceptor's synchronization context and reports
 * the outcome through the transaction callback instead of a return value.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
#region BaseNodeManager

	public partial class BaseNodeManager : IDisposable,
		// defines methods required for the OPC UA object mapping feature.
		IObjectMappingManager,
		// defines methods required for the OPC UA user access feature.
		IUserAccessManager,
		// defines methods required to manage the in-memory nodes of an OPC UA server.
		IAdvancedNodeManager,
		// defines methods required to manage the events of an OPC UA server.
		IEventManagerEx,
		IEventManager,
		INotifierManagerCallback,
		IConditionMethods,
		IAlarmConditionMethods,
		IAcknowledgeableConditionMethods,
		IShelvedStateMachineMethods,
		// defines methods required to manage the historical access for data of an OPC UA server.
		IHistoryReadDataManager,
		IHistoryUpdateDataManager,
		// defines methods required to manage the historical access for events of an OPC UA server.
		IHistoryReadEventManager,
		IHistoryUpdateEventManager,
		// defines methods required to manage the data of an OPC UA server.
		IIOManager,
		// defines methods required to manage the methods of an OPC UA server.
		IMethodManager,
		// defines methods required to manage the node model of an OPC UA server.
		IModelManager,
		INodeAccessInfoFactory,
		// defines methods required to manage the node management of an OPC UA server.
		INodeManagementManager,
		IDefinitionHelper,
		INodeManagerEx,
		INodeManager
	{
	    	/// <summary>
	    	/// Builds an AccessLevels bit set from the user access managers of the node's Value
	    	/// handle and history data handle, so the bits reflect the caller's rights rather than
	    	/// the node's static AccessLevel. When a handle lookup fails or has no user access
	    	/// manager, that group of bits stays clear, and with neither it returns 0. Example: a
	    	/// user allowed Read and InsertDataHistory but not Write gets CurrentRead, HistoryRead
	    	/// and HistoryWrite.
	    	/// </summary>
	    	protected byte GetUserAccessLevel(RequestContext context, NodeId nodeId)
		{
		    byte userAccessLevel = 0;
		    NodeAttributeHandle attributeHandle = null;
		    StatusCode result = GetNodeHandle(context, nodeId, Attributes.Value, out attributeHandle);

		    if (StatusCode.IsGood(result) && (attributeHandle.UserAccessManager != null)) {
		        if (attributeHandle.UserAccessManager.HasAccess(context, attributeHandle, UserAccessMask.Read)) {
		            userAccessLevel |= AccessLevels.CurrentRead;
		        }
		        
		        // A single Write right grants current, timestamp and status writes together.
		        if (attributeHandle.UserAccessManager.HasAccess(context, attributeHandle, UserAccessMask.Write)) {
		            userAccessLevel |= AccessLevels.CurrentWrite;
		            userAccessLevel |= AccessLevels.TimestampWrite;
		            userAccessLevel |= AccessLevels.StatusWrite;
		        }
		    }

		    HistoryDataHandle historyDataHandle = null;

		    result = GetHistoryDataHandle(context, nodeId, out historyDataHandle);

		    if (StatusCode.IsGood(result) && (historyDataHandle.UserAccessManager != null)) {
		        if (historyDataHandle.UserAccessManager.HasAccess(context, historyDataHandle, UserAccessMask.ReadDataHistory)) {
		            userAccessLevel |= AccessLevels.HistoryRead;
		        }
		        
		        // HistoryWrite is set when any one of update, delete or insert history rights is
		        // granted.
		        if (
		            historyDataHandle.UserAccessManager.HasAccess(context, historyDataHandle, UserAccessMask.UpdateDataHistory) || 
		            historyDataHandle.UserAccessManager.HasAccess(context, historyDataHandle, UserAccessMask.DeleteDataHistory) ||
		            historyDataHandle.UserAccessManager.HasAccess(context, historyDataHandle, UserAccessMask.InsertDataHistory)) { 
	                userAccessLevel |= AccessLevels.HistoryWrite;
		        }
		    }

		    return userAccessLevel;
		}
	    	/// <summary>
	    	/// Returns the value of a node backed by a MappedNode through its mapper, after the
	    	/// read access check, then applies any index range or encoding.
	    	/// </summary>
	    	private DataValue ReadMappedNode(
		    RequestContext      context,
		    NodeAttributeHandle nodeHandle,
		    String              indexRange, 
		    QualifiedName       dataEncoding)
		{
		    if (TraceBase<TraceServerModuleInfo>.IncludeData)
		    {
		        TraceBase<TraceServerModuleInfo>.Data("=> BaseNodeManager.ReadInMemoryNode({0}", nodeHandle);
		    }

		    try
		    {
		        MappedNode mappedNode = nodeHandle.UserData as MappedNode;

		        if (mappedNode == null)
		        {
		            return new DataValue(StatusCodes.BadNodeIdUnknown);
		        }

		        StatusCode result;

		        // The access check runs before the mapped node lock is taken, so a denied read
		        // never touches the mapping.
		        if (CannotPassNodeAccessChecks(context, nodeHandle, UserAccessMask.Read, out result))
		        {
		            return new DataValue(result);
		        }

		        DataValue value = null;

		        // WriteMappedNode takes the same lock, so the mapping status and the mapper value
		        // are read as one consistent pair.
		        lock (mappedNode.Lock)
		        {
		            // A bad status stored on the mapping, for example one set by an earlier write
		            // of a bad-status value, is returned as the read result without calling the
		            // mapper.
		            if (StatusCode.IsBad(mappedNode.Mapping.StatusCode))
		            {
		                return new DataValue(mappedNode.Mapping.StatusCode);
		            }

		            value = mappedNode.Mapper.GetValue(context, mappedNode.Mapping);
		        }

		        // need to apply index range and encoding.
		        if (!String.IsNullOrEmpty(indexRange) || !QualifiedName.IsNull(dataEncoding))
		        {
		            value = ApplyIndexRangeAndEncoding(nodeHandle, value, indexRange, dataEncoding);
		        }

		        value = Translate(context, value);

				return value;
			}
		    catch (Exception e)
		    {
		    	// Only an exception whose InnerException is a StatusException becomes a status
		    	// result. Any other exception, including a StatusException thrown directly, is
		    	// rethrown.
		    	StatusException se = e.InnerException as StatusException;

				if (se != null)
				{
					return new DataValue(se.StatusCode);
				}

			    throw;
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
	    	/// Rejects index ranges and encodings on any attribute but Value before delegating to
	    	/// the overload that applies them. When both are given for a non-Value attribute,
	    	/// BadIndexRangeInvalid is returned rather than BadDataEncodingInvalid.
	    	/// </summary>
	    	protected DataValue ApplyIndexRangeAndEncoding(
		    NodeAttributeHandle handle,
		    DataValue           input, 
		    String              indexRange, 
		    QualifiedName       dataEncoding)
		{
		    if (String.IsNullOrEmpty(indexRange) && QualifiedName.IsNull(dataEncoding))
		    {
		        return input;
		    }

		    // index ranges cannot be applied for other attributes.
		    if (handle.AttributeId != Attributes.Value)
		    {
		        if (!String.IsNullOrEmpty(indexRange))
		        {
		            return new DataValue(StatusCodes.BadIndexRangeInvalid);
		        }

		        return new DataValue(StatusCodes.BadDataEncodingInvalid);
		    }

		    return ApplyIndexRangeAndEncoding(input, indexRange, dataEncoding);
		}
	    	/// <summary>
	    	/// Applies the index range first and then the encoding. Both steps replace
	    	/// input.WrappedValue, so the caller's DataValue object is modified and returned rather
	    	/// than copied.
	    	/// </summary>
	    	protected DataValue ApplyIndexRangeAndEncoding(
		    DataValue           input, 
		    String              indexRange, 
		    QualifiedName       dataEncoding)
		{
		    if (String.IsNullOrEmpty(indexRange) && QualifiedName.IsNull(dataEncoding))
		    {
		        return input;
		    }

			// apply the index range.
		    if (!String.IsNullOrEmpty(indexRange))
		    {
		        try
		        {
			        // A malformed range string throws from Parse and is turned into a status
			        // result by the catch below, not propagated.
			        NumericRange range = NumericRange.Parse(indexRange);

		            object value = input.Value;

		            StatusCode result = range.ApplyRange(ref value);

		            if (StatusCode.IsBad(result))
		            {
		                return new DataValue(result);
		            }

				    // The sliced value keeps the TypeInfo of the full value.
				    input.WrappedValue = new Variant(value, input.WrappedValue.TypeInfo);
		        }
		        catch (Exception e)
		        {
		            return new DataValue(new StatusCode(e));
		        }
	        }
			
			// apply the data encoding.
		    if (!QualifiedName.IsNull(dataEncoding))
		    {
		        return ApplyDataEncoding(input, dataEncoding);
		    }

            return input;
		}
	    	/// <summary>
	    	/// Encodes the value with the server's message context, which requires m_server to be a
	    	/// ServerBase. A bad result replaces the whole DataValue with that status.
	    	/// </summary>
	    	protected virtual DataValue ApplyDataEncoding(DataValue input, QualifiedName dataEncoding)
		{
		    object value = input.Value;

		    StatusCode result = EncodeableObject.ApplyDataEncoding(((ServerBase)m_server).MessageContext, dataEncoding, ref value);

		    if (StatusCode.IsBad(result))
		    {
		        return new DataValue(result);
		    }

		    input.WrappedValue = new Variant(value, input.WrappedValue.TypeInfo);

		    return input;
		}
	    	/// <summary>
	    	/// Completes a queued write transaction by passing its node handles and WriteValue list
	    	/// to the transaction overload of Write. The transaction must be a
	    	/// DataTransactionHandle.
	    	/// </summary>
	    	protected virtual void FinishWriteTransaction(TransactionHandle transaction)
		{
			DataTransactionHandle dtx = transaction as DataTransactionHandle;
			Write(transaction.Context, transaction, dtx.NodeHandles, dtx.GetList<WriteValue>());
		}
	    	/// <summary>
	    	/// Checks a single attribute write and dispatches it by handle type. A null return
	    	/// means this handle type is not handled here, which is distinct from any status.
	    	/// </summary>
	    	protected virtual StatusCode? Write(
		    RequestContext      context,
		    NodeAttributeHandle nodeHandle, 
		    String              indexRange, 
		    DataValue           value)
		{
		    // check that the attribute is valid for the node class.
			NodeClass nodeClass;

			Node node = nodeHandle.UserData as Node;

		    if (node != null)
		    {
		        nodeClass = node.NodeClass;
		    }
            else
		    {
		        // Without an in-memory Node, the node class is read through the internal client
		        // under the default request context. If it cannot be read, the fallback is
		        // Unspecified.
		        nodeClass = Server.InternalClient.ReadAttribute<NodeClass>(Server.DefaultRequestContext, nodeHandle.NodeId, Attributes.NodeClass, NodeClass.Unspecified);
            }
            
		    if (!Attributes.IsValid(nodeClass, nodeHandle.AttributeId))
		    {
		        return StatusCodes.BadAttributeIdInvalid;
            }
			
		    // do node access control checks.
		    if (!context.IsDefaultServerContext)
		    {
		        // A VariableType has no AccessLevel: its Value is governed by the WriteMask bit
		        // ValueForVariableType, so it takes the WriteMask path below.
		        if (nodeHandle.AttributeId == Attributes.Value && nodeClass != NodeClass.VariableType)
		        {
		            // The static AccessLevel is checked first, then the user's rights.
		            byte userAccessLevel = (node != null) ? ((VariableNode)node).AccessLevel : Server.InternalClient.ReadAttribute<byte>(Server.DefaultRequestContext, nodeHandle.NodeId, Attributes.AccessLevel, 0);

		            // current write
		            if ((userAccessLevel & AccessLevels.CurrentWrite) == 0)
		            {
		                // The static AccessLevel is tested before the user's rights, so a node
		                // without CurrentWrite rejects even a fully privileged user.
		                return StatusCodes.BadNotWritable;
		            }

        		    // A partial array write is refused with BadWriteNotSupported when
        		    // AccessLevelEx has WriteFullArrayOnly set. Writes without an index range are
        		    // unaffected.
        		    if (!String.IsNullOrEmpty(indexRange))
		            {
		                uint accessLevelEx = (node != null) ? ((VariableNode)node).AccessLevelEx : Server.InternalClient.ReadAttribute<UInt32>(Server.DefaultRequestContext, nodeHandle.NodeId, Attributes.AccessLevelEx, 0u);

		                // write full array only
		                if ((accessLevelEx & (uint)AccessLevelExType.WriteFullArrayOnly) != 0)
		                {
		                    return StatusCodes.BadWriteNotSupported;
		                }
		            }

		            StatusCode result;

		            if (CannotPassNodeAccessChecks(context, nodeHandle, UserAccessMask.Write, out result))
		            {
		                return result;
		            }

                    // Supplying either timestamp counts as a timestamp write. Only a value with
                    // both timestamps left at DateTime.MinValue avoids the TimestampWrite
                    // requirement.
                    if (value.SourceTimestamp != DateTime.MinValue || value.ServerTimestamp != DateTime.MinValue)
                    {
                        // timestamp write
                        if ((userAccessLevel & AccessLevels.TimestampWrite) == 0)
                        {
                            return StatusCodes.BadWriteNotSupported;
                        }
                    }

                    // status write
                    if (value.StatusCode != StatusCodes.Good && (userAccessLevel & AccessLevels.StatusWrite) == 0)
                    {
                        return StatusCodes.BadWriteNotSupported;
                    }
		        }
		        else
		        {
                    StatusCode result;

		            // Non-Value attributes, and the Value of a VariableType, are governed by the
		            // WriteMask bit that corresponds to the attribute.
		            UInt32 writeMask = (node != null) ? node.WriteMask : Server.InternalClient.ReadAttribute<UInt32>(Server.DefaultRequestContext, nodeHandle.NodeId, Attributes.WriteMask, 0u);

                    if ((writeMask & ((uint)Attributes.GetMask(nodeHandle.AttributeId))) == 0)
	                {
		                return StatusCodes.BadNotWritable;
		            }

		            // Writing Historizing requires its own user right, while every other attribute
		            // write requires WriteAttribute.
		            UserAccessMask accessMask = (nodeHandle.AttributeId == Attributes.Historizing) ? UserAccessMask.WriteHistorizing : UserAccessMask.WriteAttribute;
		            
                    if (CannotPassNodeAccessChecks(context, nodeHandle, accessMask, out result))
		            {
		                return result;
		            }
		        }
		    }

		    // write in memory node.
			if (nodeHandle.Type == NodeHandle.HandleType.InMemoryNode)
			{
				return WriteInMemoryNode(context, nodeHandle, indexRange, value);
			}
			
		    if (nodeHandle.Type == NodeHandle.HandleType.ExternalIOManager)
			{
				return WriteMappedNode(context, nodeHandle, indexRange, value);
			}
						
			// unhandled case.
			return null;
	    }
	    	/// <summary>
	    	/// The base transaction write reports BadNodeIdUnknown for every operation through the
	    	/// transaction's WriteCompleteEventHandler, taking each handle from dtx.NodeHandles by
	    	/// position.
	    	/// </summary>
	    	protected virtual void Write(
		    RequestContext context,
		    TransactionHandle transaction,
		    IList<NodeAttributeOperationHandle> operationHandles, 
		    IList<WriteValue> settings)
		{
			DataTransactionHandle dtx = (DataTransactionHandle)transaction;

			for (int ii = 0; ii < operationHandles.Count; ii++)
			{
				((WriteCompleteEventHandler)transaction.Callback)(
				    dtx.NodeHandles[ii],
				    dtx.CallbackData,
				    StatusCodes.BadNodeIdUnknown,
				    false);
			}
		}
	    	/// <summary>
	    	/// Checks that the value to write matches the target's type. For Value, the variable's
	    	/// DataType and ValueRank come from node metadata, using the existing browse handle or
	    	/// fetching one when it is missing. For other attributes, the attribute's fixed data
	    	/// type and value rank are used.
	    	/// </summary>
	    	protected StatusCode CanWriteDataType(
		    RequestContext context,
		    NodeAttributeHandle nodeHandle,
		    DataValue value)
		{
			if (nodeHandle.AttributeId == Attributes.Value)
			{
				BrowseHandle browseHandle = nodeHandle.BrowseHandle;

				if (browseHandle == null)
				{
					StatusCode result = GetBrowseHandle(Server.DefaultRequestContext, null, nodeHandle.NodeId, out browseHandle);

					if (StatusCode.IsBad(result))
					{
						return StatusCodes.BadNodeIdUnknown;
					}
				}

				NodeMetadata metadata = GetNodeMetadata(
					Server.DefaultRequestContext,
					browseHandle,
					NodeMetadataMask.DataType,
					NodeClass.Variable);

				if (metadata == null)
				{
					return StatusCodes.BadNodeIdUnknown;
				}

			    // The Value check tests the raw value.Value, while the non-Value branch tests the
			    // wrapped Variant.
			    if (TypeUtils.IsInstanceOfDataType(value.Value, metadata.DataTypeId, metadata.ValueRank, m_server.NamespaceUris, m_server.TypeManager) == null)
				{
					return StatusCodes.BadTypeMismatch;
				}
			}
			else
			{
				if (TypeUtils.IsInstanceOfDataType(
				    value.WrappedValue,
					Attributes.GetDataType(nodeHandle.AttributeId),
					Attributes.GetValueRank(nodeHandle.AttributeId), 
					m_server.NamespaceUris, 
					m_server.TypeManager) == null)
				{
					return StatusCodes.BadTypeMismatch;
				}
			}

			return StatusCodes.Good;
		}
	    	/// <summary>
	    	/// Pushes the node's current value to the monitored items registered for this node and
	    	/// attribute. Only the dictionary lookup is done under m_lock, and the callbacks run
	    	/// outside it.
	    	/// </summary>
	    	protected void ReportDataChanges(RequestContext context, NodeAttributeHandle nodeHandle)
		{
			List<DataMonitoredItem> items = null;

			lock(m_lock)
			{
				NodeAttributeId key = new NodeAttributeId(nodeHandle.NodeId, nodeHandle.AttributeId);

				if (!m_dataMonitoredItems.TryGetValue(key, out items))
				{
					items = null;
				}
			}

			if (items != null)
			{
				bool reportValues = false;

				// determine if value should be reported.
				for (int ii = 0; ii < items.Count; ii++)
				{
					// only report if enabled.
					if (items[ii].MonitoringMode != MonitoringMode.Disabled)
					{
						reportValues = true;
						break;
					}
				}

				if (reportValues)
				{
					// One full read is shared by all plain items. Example: three items, one
					// disabled, one plain, and one with range "2:4", cause this read plus one
					// extra read for the ranged item.
					DataValue value = Read(context, nodeHandle, (string)null, (QualifiedName)null);

					for (int ii = 0; ii < items.Count; ii++)
					{
						// only report if enabled.
						if (items[ii].MonitoringMode != MonitoringMode.Disabled)
						{
							// optimization for common case.
							if (String.IsNullOrEmpty(items[ii].IndexRange) && QualifiedName.IsNull(items[ii].DataEncoding))
							{
								items[ii].Callback(context, items[ii].ItemHandle, value, true);
							}
							else
							{
								DataValue newValue = Read(context, nodeHandle, items[ii].IndexRange, items[ii].DataEncoding);
								items[ii].Callback(context, items[ii].ItemHandle, newValue, true);
							}
						}
					}
				}
			}
		}
	    	/// <summary>
	    	/// Writes an attribute of an in-memory Node under m_lock, routing Value to WriteValue
	    	/// and every other attribute to WriteNonValue.
	    	/// </summary>
	    	private StatusCode WriteInMemoryNode(
		    RequestContext      context,
		    NodeAttributeHandle nodeHandle, 
		    String              indexRange, 
		    DataValue           value)
		{
		    Node node = nodeHandle.UserData as Node;

		    if (node == null)
		    {
		        return StatusCodes.BadNodeIdUnknown;
		    }

			StatusCode result;

			lock (m_lock)
			{
				if (nodeHandle.AttributeId == Attributes.Value)
				{
					result = WriteValue(context, nodeHandle, value, indexRange);
				}
				else
				{
					result = WriteNonValue(context, nodeHandle, nodeHandle.AttributeId, value, indexRange);
				}
			}

			// Notifications and the completion hook run only after a good result and after m_lock
			// is released.
			if (StatusCode.IsGood(result))
			{
				ReportDataChanges(context, nodeHandle);
				InMemoryNodeWriteCompleted(context, nodeHandle, node);
			}

			return result;
		}
	    	/// <summary>
	    	/// Writes a non-Value attribute of an in-memory node. Index ranges, a non-Good status
	    	/// and any timestamp are all refused, so only the bare value reaches node.Write.
	    	/// </summary>
	    	private StatusCode WriteNonValue(
            RequestContext      context,
		    NodeAttributeHandle nodeHandle, 
			uint                attributeId,
		    DataValue           value, 
		    String              indexRange)
		{
		    Node node = nodeHandle.UserData as Node;

			if (!String.IsNullOrEmpty(indexRange))
			{
				return StatusCodes.BadIndexRangeInvalid;
			}
			
			// The WriteMask test is skipped for the default server context, which lets
			// server-internal writes change attributes that clients cannot.
			if (!Attributes.IsWriteable(attributeId, node.WriteMask) && !context.IsDefaultServerContext)
			{
				return StatusCodes.BadNotWritable;
			}

			if (value.StatusCode != StatusCodes.Good)
			{
				return StatusCodes.BadWriteNotSupported;
			}

			if (value.ServerTimestamp != DateTime.MinValue || value.SourceTimestamp != DateTime.MinValue)
			{
				return StatusCodes.BadWriteNotSupported;
			}

		    return node.Write(attributeId, value.Value);
		}
	    	/// <summary>
	    	/// Writes the Value of a VariableNode or VariableTypeNode after a type check, merging
	    	/// an index range into the stored value when one is given. A variable also records the
	    	/// written status and a timestamp, while a variable type stores only the value.
	    	/// </summary>
	    	private StatusCode WriteValue(
		    RequestContext context,
		    NodeAttributeHandle nodeHandle, 
		    DataValue value, 
		    String indexRange)
		{
		    Node node = nodeHandle.UserData as Node;

		    VariableNode variable = node as VariableNode;
		    VariableTypeNode variableType = null;

		    if (variable == null)
		    {
		        variableType = node as VariableTypeNode;

		        if (variableType == null)
		        {
		            return StatusCodes.BadAttributeIdInvalid;
		        }
		    }

		    NodeId dataType = (variable != null)?variable.DataType:variableType.DataType;
		    int valueRank = (variable != null)?variable.ValueRank:variableType.ValueRank;
			
			// A variable type carries no status or timestamps, so a value supplying either is
			// refused.
			if (variableType != null)
			{
    			if (value.StatusCode != StatusCodes.Good)
	    		{
		    		return StatusCodes.BadWriteNotSupported;
    			}

	    		if (value.ServerTimestamp != DateTime.MinValue || value.SourceTimestamp != DateTime.MinValue)
		    	{
			    	return StatusCodes.BadWriteNotSupported;
    			}
	    	}

			// Variables accept a source timestamp but never a server timestamp.
			if (variable != null && (value.ServerTimestamp) != DateTime.MinValue)
			{
				return StatusCodes.BadWriteNotSupported;
			}
			
			StatusCode status = value.StatusCode;

			// a bad status without a value needs no type check.
			if (!status.IsBad() || !value.WrappedValue.IsNull)
			{
				// check that the data type is correct for the value.
				if (TypeUtils.IsInstanceOfDataType(
				    value.WrappedValue,
				    dataType,
				    valueRank, 
				    m_server.NamespaceUris, 
				    m_server.TypeManager) == null)
				{
					return StatusCodes.BadTypeMismatch;
				}
			}

			Variant variant = value.WrappedValue;

			// write value.
			if (!String.IsNullOrEmpty(indexRange))
			{
				if (variable != null)
				{
					variant = variable.Value;
				}
				else if (variableType != null)
				{
					variant = variableType.Value;
				}
				
				object dst = variant.Value;
				TypeInfo typeInfo = variant.TypeInfo;

    		    try
		        {
				    NumericRange range = NumericRange.Parse(indexRange);

					// Updating a clone means the stored value changes only through the assignment
					// below, even if UpdateRange fails.
					dst = TypeUtils.Clone(dst);

					StatusCode result = range.UpdateRange(ref dst, value.Value);

					if (StatusCode.IsBad(result))
					{
						return result;
					}
					
					variant = new Variant(dst, typeInfo);
				}
		        catch (Exception e)
		        {
			        return new StatusCode(e);
		        }
			}

			if (variable != null)
			{
				variable.Value = variant;
				variable.StatusCode = value.StatusCode;
            
                // A missing source timestamp is replaced by the current UTC time, so every
                // variable write refreshes Timestamp.
                if (value.SourceTimestamp != DateTime.MinValue)
                {
    				variable.Timestamp = value.SourceTimestamp;
                }
                else
                {
                	variable.Timestamp = DateTime.UtcNow;
                }
			}
			else if (variableType != null)
			{
				variableType.Value = variant;
			}

			return StatusCodes.Good;
		}
	    	/// <summary>
	    	/// Writes through a MappedNode's mapper after the data type check, which runs before
	    	/// the lock. A partial write reads the current mapped value, merges the range into a
	    	/// clone, and writes the merged whole.
	    	/// </summary>
	    	private StatusCode WriteMappedNode(
            RequestContext context,
		    NodeAttributeHandle nodeHandle, 
		    String indexRange, 
		    DataValue value)
		{
		    MappedNode mappedNode = nodeHandle.UserData as MappedNode;

		    if (mappedNode == null)
		    {
		        return StatusCodes.BadNodeIdUnknown;
		    }

			StatusCode result = CanWriteDataType(context, nodeHandle, value);

			if (StatusCode.IsBad(result))
			{
				return result;
			}
	
			lock (mappedNode.Lock)
			{
				if (!String.IsNullOrEmpty(indexRange))
				{
					// A partial write needs a current value to merge into, so a mapping whose
					// stored status is bad refuses it with BadIndexRangeInvalid.
					if (StatusCode.IsBad(mappedNode.Mapping.StatusCode))
					{
						return StatusCodes.BadIndexRangeInvalid;
					}

					DataValue sourceValue = mappedNode.Mapper.GetValue(context, mappedNode.Mapping);

					object dst = sourceValue.WrappedValue.Value;
					TypeInfo typeInfo = sourceValue.WrappedValue.TypeInfo;
				
					try
					{
						NumericRange range = NumericRange.Parse(indexRange);

						dst = TypeUtils.Clone(dst);
				
						result = range.UpdateRange(ref dst, value.Value);

						if (StatusCode.IsBad(result))
						{
							return result;
						}
					}
					catch (Exception e)
					{
						return new StatusCode(e);
					}
				
					// The merged array replaces the caller's WrappedValue, so the DataValue passed
					// in is changed.
					value.WrappedValue = new Variant(dst, typeInfo);
				}
			
				try
				{
					mappedNode.Mapper.SetValue(context, mappedNode.Mapping, value);
					// The written status is kept on the mapping. A Bad status makes later
					// ReadMappedNode calls return that status without reading the mapper.
					mappedNode.Mapping.StatusCode = value.StatusCode;
					result = StatusCodes.Good;
				}
				catch (Exception e)
				{
					// Exceptions from the mapper become the result status instead of propagating,
					// and they suppress the data change report.
					result = new StatusCode(e);
				}
			}
			
			if (StatusCode.IsGood(result))
			{
			    ReportDataChanges(context, nodeHandle);
			}

			return result;
		}
	    	/// <summary>
	    	/// Writes a node whose value is owned by a ModelWriteInterceptor registered for this
	    	/// node and attribute. Access, type and range parsing are checked synchronously, and
	    	/// errors are returned at once. The write itself is posted to the interceptor's
	    	/// SynchronizationContext, and null is returned to signal that the result arrives later
	    	/// through the transaction callback.
	    	/// </summary>
	    	private StatusCode? WriteInternalPushNode(
		    TransactionHandle                   transaction,
		    RequestContext                      context,
		    NodeAttributeOperationHandle        handle,
		    String                              indexRange,
		    DataValue                           value)
		{
			NodeAttributeHandle originalHandle = handle.NodeHandle;

		    NodeAttributeId id = new NodeAttributeId(originalHandle.NodeId, originalHandle.AttributeId);

			ModelWriteInterceptor interceptor = null;

		    if (!m_modelWriteInterceptor.TryGetValue(id, out interceptor) || interceptor == null)
		    {
		        return StatusCodes.BadNodeIdUnknown;
		    }

            StatusCode result;

		    if (CannotPassNodeAccessChecks(context, originalHandle, UserAccessMask.Write, out result))
		    {
		        return result;
		    }

            result = CanWriteDataType(context, originalHandle, value);

		    if (StatusCode.IsBad(result))
			{
			    return result;
			}

			NumericRange? range = null;

			if (!String.IsNullOrEmpty(indexRange))
			{
				try
				{
					// Parsing here, before posting, means a malformed range is reported
					// synchronously and never reaches the posted delegate.
					range = NumericRange.Parse(indexRange);
				}
                catch (Exception e)
                {
					return new StatusCode(e);
				}
            }

            interceptor.SynchronizationContext.Post(delegate(object state)
            {
                StatusCode statusCode = StatusCodes.Good;

                try
                {
					if (range != null)
					{
						// Inside the posted delegate, a partial write merges into a clone of the
						// descriptor's current value, keeps its TypeInfo, and stores the merged
						// DataValue only if UpdateRange did not fail.
						DataValue currentValue = interceptor.Descriptor.Value;

						object dst = currentValue.WrappedValue.Value;
						TypeInfo typeInfo = currentValue.WrappedValue.TypeInfo;

						dst = TypeUtils.Clone(dst);
									
						statusCode = range.Value.UpdateRange(ref dst, value.Value);

						if (!StatusCode.IsBad(statusCode))
						{
							value.WrappedValue = new Variant(dst, typeInfo);
							interceptor.Descriptor.Value = value;
						}
					}
					else
					{
						interceptor.Descriptor.Value = value;
					}
                }
                catch (Exception e)
                {
                    // The inner exception is preferred when present, so the reported status
                    // reflects the underlying error rather than a wrapper.
                    statusCode = new StatusCode(e.InnerException ?? e);
                }

                ((WriteCompleteEventHandler)transaction.Callback)(handle, transaction.CallbackData, statusCode, true);
            }, null);

            return null;
		}
	    	/// <summary>
	    	/// Completes a queued monitoring transaction by handing its node handles, monitored
	    	/// item ids, create requests and callbacks to the transaction overload of
	    	/// StartDataMonitoring.
	    	/// </summary>
	    	protected virtual void FinishStartDataMonitoringTransaction(TransactionHandle transaction)
		{
			DataTransactionHandle dtx = transaction as DataTransactionHandle;

			StartDataMonitoring(
				transaction.Context, 
				transaction, 
				dtx.NodeHandles, 
				dtx.GetList<UInt32>(),
				dtx.GetList<MonitoredItemCreateRequest>(),
				dtx.GetList<DataChangeEventHandler>());
		}
	    	/// <summary>
	    	/// Validates the monitoring request through the server and then dispatches by handle
	    	/// type. In-memory and internal push nodes are monitored by notification, and external
	    	/// IO manager and internal poll nodes by sampling. Other handle types return null.
	    	/// </summary>
	    	protected virtual DataMonitoringResult StartDataMonitoring(
		    RequestContext context,
		    MonitoredItemHandle itemHandle,
		    MonitoredItemCreateRequest settings, 
		    DataChangeEventHandler callback)
		{
			NodeAttributeHandle handle = itemHandle.NodeHandle;
			
			DataMonitoringResult result = Server.ValidateDataMonitoringRequest(
				context, 
				handle, 
				settings.ItemToMonitor, 
				settings.RequestedParameters,
				null);

		    if (result.StatusCode.IsBad())
		    {
		        return result;
		    }

			if (handle.Type == NodeHandle.HandleType.InMemoryNode || handle.Type == NodeHandle.HandleType.InternalPushNode)
			{
				return StartDataMonitoringInMemoryNode(context, itemHandle, settings, callback, result);
			}
			
			if (handle.Type == NodeHandle.HandleType.ExternalIOManager || handle.Type == NodeHandle.HandleType.InternalPollNode)
			{
				return StartDataMonitoringSampledNode(context, itemHandle, settings, callback, result);
			}
			
		    return null;
		}
	    	/// <summary>
	    	/// The base transaction version reports BadNodeIdUnknown for each handle. Each failure
	    	/// carries a new MonitoredItemHandle built from the monitored item id at the same
	    	/// index.
	    	/// </summary>
	    	protected virtual void StartDataMonitoring(
		    RequestContext                  context,
		    TransactionHandle               transaction,
		    IList<NodeAttributeOperationHandle>  operationHandles, 
		    IList<UInt32>                   monitoredItemIds,
		    IList<MonitoredItemCreateRequest>    settings, 
		    IList<DataChangeEventHandler>        callback)
		{
			DataTransactionHandle dtx = (DataTransactionHandle)transaction;

			for (int ii = 0; ii < dtx.NodeHandles.Count; ii++)
			{
				((StartDataMonitoringCompleteEventHandler)transaction.Callback)(
					dtx.NodeHandles[ii],
					dtx.CallbackData,
					new MonitoredItemHandle(dtx.NodeHandles[ii].NodeHandle, monitoredItemIds[ii]),
					new DataMonitoringResult() { StatusCode = StatusCodes.BadNodeIdUnknown },
					false);
			}
		}
	    	/// <summary>
	    	/// Creates a notification-driven monitored item and sends it the current value once.
	    	/// For a Value attribute with a positive MinimumSamplingInterval, the requested
	    	/// interval is raised to at least that minimum, and both the request and the result are
	    	/// revised. Example: requested 100 with minimum 500 gives 500, while requested 1000
	    	/// stays 1000.
	    	/// </summary>
	    	protected DataMonitoringResult StartDataMonitoringInMemoryNode(
		    RequestContext context,
		    MonitoredItemHandle itemHandle,
		    MonitoredItemCreateRequest request, 
		    DataChangeEventHandler callback,
		    DataMonitoringResult result)
		{		    
			NodeAttributeHandle handle = itemHandle.NodeHandle;

			if (handle.AttributeId == Attributes.Value)
			{
                VariableNode node = handle.UserData as VariableNode;

                if (node != null)
                {
			        double minimumSamplingInterval = node.MinimumSamplingInterval;

                    if (minimumSamplingInterval > 0)
                    {
            			double revisedSamplingInterval = Math.Max(request.RequestedParameters.SamplingInterval, minimumSamplingInterval);
						request.RequestedParameters.SamplingInterval = revisedSamplingInterval;
						result.RevisedSamplingInterval = revisedSamplingInterval;
                    }
                }
			}

		    DataMonitoredItem item = CreateDataMonitoredItem(context, itemHandle, request, callback);

            // report current value.
		    DataValue value = Read(context, itemHandle.NodeHandle, request.ItemToMonitor.IndexRange, request.ItemToMonitor.DataEncoding);

            if (value != null)
            {
                // A failing callback is logged and swallowed, so the item is still created and the
                // result returned.
                try
                {                      
                    callback(context, item.ItemHandle, value, false);
                }
                catch (Exception e)
                {
                    TraceBase<TraceServerInternalModuleInfo>.Error(e, "Unexpected error reporting initial value.");
                }
            }
			
			return result;
		}
	}
#endregion
}
