/*
 * Drains queued publish responses on a thread-pool worker and pushes monitored-item create, modify
 * and delete requests to the server through Begin/End pairs. The publish path shares
 * m_publishQueue, m_publishThreadActive and m_publishRequests with the rest of the session, and
 * reads or writes them only under m_lock. Create and modify build one server request per
 * MonitoredItem in input order, keep it in an async-result object, and send the list in batches
 * capped by RequestSettings.MaxOperationsPerRequest. Each batch's completion callback appends
 * results in order and either starts the next batch or completes the operation. The End methods
 * then copy the collected results back onto the MonitoredItem objects by index.
 */
using NormeTra;
using NormeTra.UaBase;
using NormeTra.UaClient;

namespace NormeTra.UaClient
{
public partial class Session : System.IDisposable, NormeTra.UaBase.IMapperContext
{
	/// <summary>
	/// Thread-pool handler that delivers queued publish responses to their subscriptions one at a
	/// time until the queue is empty. m_publishThreadActive marks whether a worker is draining the
	/// queue; each exit path from this handler either clears it or requeues the handler.
	/// </summary>
	private void OnProcessPublishQueue(object data, StatusCode error)
	{
		try
		{
			// A bad status from the thread pool means the work item should not run, so only the
			// active flag is cleared; anything left in the queue stays there.
			if (error.IsBad())
			{
				lock (m_lock)
				{
					m_publishThreadActive = false;
				}
				return;
			}
			while (true)
			{
				// A fresh local on each pass, so the outer catch and the finally below never act
				// on a response from an earlier pass.
				Session.QueuePublishReponse queuePublishReponse = null;
				// The empty check and the clearing of the active flag happen under the same lock
				// that guards the queue. A response enqueued while the lock is held is therefore
				// either dequeued here or finds the flag already false.
				lock (m_lock)
				{
					if (m_publishQueue.Count == 0)
					{
						m_publishThreadActive = false;
						break;
					}
					queuePublishReponse = m_publishQueue.Dequeue();
				}
				// PublishReceived runs outside the lock so a slow subscription handler does not
				// block other threads that need m_lock.
				try
				{
					queuePublishReponse.Subscription.PublishReceived(queuePublishReponse.AvailableSequenceNumbers, queuePublishReponse.MoreNotifications, queuePublishReponse.NotificationMessage);
				}
				catch (System.Exception e)
				{
					// A failing subscription is logged and skipped; the loop goes on with the next
					// queued response instead of dropping the rest.
					TraceBase<TraceClientModuleInfo>.Warning(e, "Unexpected error calling PublishReceived on Subscription {0}.", new object[1] { queuePublishReponse.Subscription.SubscriptionId });
				}
				finally
				{
					// Runs even when PublishReceived threw, so a response flagged SendPublish
					// still tries to send a replacement publish request. A new one is sent only
					// while the outstanding count is below the limit.
					if (queuePublishReponse.SendPublish && SendPublishRequestRequired())
					{
						BeginPublish();
					}
				}
			}
		}
		catch (System.Exception ex)
		{
			// Reached when something outside the inner try/catch throws, for example BeginPublish
			// inside the finally. The flag stays set and the handler is requeued only if work
			// remains and the session is neither Closed nor Disposed. Otherwise the flag is
			// cleared so a later enqueue can start a new worker.
			lock (m_lock)
			{
				m_publishThreadActive = m_publishQueue.Count > 0 && m_state != Session.State.Closed && m_state != Session.State.Disposed;
				if (m_publishThreadActive)
				{
					m_threadPool.Queue(this, new ThreadPoolEventHandler(OnProcessPublishQueue));
				}
			}
			TraceBase<TraceClientModuleInfo>.Error(ex, "Unexpected error sending ProcessPublishQueue.");
		}
	}
	
	/// <summary>
	/// Decides whether another publish request may be sent, by comparing the requests still
	/// outstanding with DefaultPublishCount().
	/// </summary>
	private bool SendPublishRequestRequired()
	{
		lock (m_lock)
		{
			int maxPublishCount = DefaultPublishCount();
			// With a limit of 3 and 3 requests outstanding, this returns false and lowers
			// m_setPointPublishCount by one, so the target count drops each time the limit is hit.
			if (m_publishRequests.Count >= maxPublishCount)
			{
				m_setPointPublishCount--;
				TraceBase<TraceClientModuleInfo>.Info("SendPublish=False because there are too many requests outstanding. MaxPublishCount={0}, RequestCount={1}", new object[2] { maxPublishCount, m_publishRequests.Count });
				return false;
			}
		}
		// Returned after the lock is released; the count can change before the caller acts on the
		// answer.
		return true;
	}
	
	/// <summary>
	/// Completion callback for deleting a subscription. It ends the call and only logs failures,
	/// since there is no caller to report them to.
	/// </summary>
	private void OnDeleteExtraSubscription(System.IAsyncResult result)
	{
		if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
		{
			TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnDeleteExtraSubscription");
		}
		try
		{
			EndDeleteSubscription(result);
		}
		catch (System.Exception e)
		{
			TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error deleting extra subscription.");
		}
		finally
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnDeleteExtraSubscription");
			}
		}
	}
	
	/// <summary>
	/// Public entry for creating monitored items. It checks the session is Connected, turns each
	/// item into a create request in the same order as monitoredItems, and starts the first batch.
	/// The returned IAsyncResult must be passed to EndCreateMonitoredItems to copy the server's
	/// results onto the items.
	/// </summary>
	internal System.IAsyncResult BeginCreateMonitoredItems(Subscription subscription, System.Collections.Generic.IList<MonitoredItem> monitoredItems, TimestampsToReturn timestampsToReturn, RequestSettings settings, System.AsyncCallback callback, object userData)
	{
		if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
		{
			TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginCreateMonitoredItems(Count={0}, SessionId={1})", new object[2] { monitoredItems.Count, m_sessionId });
		}
		try
		{
			CheckSessionState(Session.State.Connected);
			RequestHeader requestHeader = GetRequestHeader(settings);
			// The request header's TimeoutHint becomes the async result's timeout, cast to int.
			Session.CreateMonitoredItemsAsyncResult createMonitoredItemsAsyncResult = new Session.CreateMonitoredItemsAsyncResult(callback, userData, (int)requestHeader.TimeoutHint);
			// Captures the session in use when the call starts; the completion callback compares
			// it with m_session to detect a session that was replaced while the request was in
			// flight.
			createMonitoredItemsAsyncResult.Session = m_session;
			// A null settings argument falls back to DefaultRequestSettings, so later batches
			// never read a null RequestSettings.
			createMonitoredItemsAsyncResult.RequestSettings = ((settings == null) ? DefaultRequestSettings : settings);
			createMonitoredItemsAsyncResult.Subscription = subscription;
			createMonitoredItemsAsyncResult.MonitoredItems = monitoredItems;
			createMonitoredItemsAsyncResult.TimestampsToReturn = timestampsToReturn;
			// CreateRequests holds every request; CurrentCreateRequests is refilled with each
			// batch; Results collects server answers across batches, so index i in each lines up
			// with monitoredItems[i].
			createMonitoredItemsAsyncResult.CreateRequests = new MonitoredItemCreateRequestCollection();
			createMonitoredItemsAsyncResult.CurrentCreateRequests = new MonitoredItemCreateRequestCollection();
			createMonitoredItemsAsyncResult.Results = new System.Collections.Generic.List<MonitoredItemCreateResult>();
			foreach (MonitoredItem monitoredItem in monitoredItems)
			{
				MonitoredItemCreateRequest monitoredItemCreateRequest = new MonitoredItemCreateRequest();
				monitoredItemCreateRequest.MonitoringMode = monitoredItem.MonitoringMode;
				monitoredItemCreateRequest.ItemToMonitor = new ReadValueId();
				monitoredItemCreateRequest.ItemToMonitor.NodeId = monitoredItem.NodeId;
				monitoredItemCreateRequest.ItemToMonitor.AttributeId = monitoredItem.AttributeId;
				monitoredItemCreateRequest.RequestedParameters = new MonitoringParameters();
				monitoredItemCreateRequest.RequestedParameters.ClientHandle = monitoredItem.ClientHandle;
				monitoredItemCreateRequest.RequestedParameters.DiscardOldest = monitoredItem.DiscardOldest;
				monitoredItemCreateRequest.RequestedParameters.QueueSize = monitoredItem.QueueSize;
				monitoredItemCreateRequest.RequestedParameters.SamplingInterval = monitoredItem.SamplingInterval;
				DataMonitoredItem dataMonitoredItem = monitoredItem as DataMonitoredItem;
				// Only data items carry IndexRange and DataEncoding on the ReadValueId.
				if (dataMonitoredItem != null)
				{
					monitoredItemCreateRequest.ItemToMonitor.IndexRange = dataMonitoredItem.IndexRange;
					monitoredItemCreateRequest.ItemToMonitor.DataEncoding = dataMonitoredItem.DataEncoding;
					// A DataChangeFilter is sent only when the deadband type or trigger differs
					// from None/StatusValue; with both at those values no filter is attached.
					if (dataMonitoredItem.DeadbandType != DeadbandType.None || dataMonitoredItem.DataChangeTrigger != DataChangeTrigger.StatusValue)
					{
						monitoredItemCreateRequest.RequestedParameters.Filter = new ExtensionObject(new DataChangeFilter
						{
							DeadbandType = (uint)dataMonitoredItem.DeadbandType,
							DeadbandValue = dataMonitoredItem.Deadband,
							Trigger = dataMonitoredItem.DataChangeTrigger
						});
					}
				}
				EventMonitoredItem eventMonitoredItem = monitoredItem as EventMonitoredItem;
				// Event items get a new EventFilter whose select and where clauses are copied from
				// the item's filter. The casts assume these collections are List-backed.
				if (eventMonitoredItem != null)
				{
					EventFilter eventFilter = new EventFilter();
					((System.Collections.Generic.List<SimpleAttributeOperand>)eventFilter.SelectClauses).AddRange((System.Collections.Generic.IEnumerable<SimpleAttributeOperand>)eventMonitoredItem.Filter.SelectClauses);
					((System.Collections.Generic.List<ContentFilterElement>)eventFilter.WhereClause.Elements).AddRange((System.Collections.Generic.IEnumerable<ContentFilterElement>)eventMonitoredItem.Filter.WhereClauses);
					monitoredItemCreateRequest.RequestedParameters.Filter = new ExtensionObject((IEncodeable)eventFilter);
				}
				((System.Collections.Generic.List<MonitoredItemCreateRequest>)createMonitoredItemsAsyncResult.CreateRequests).Add(monitoredItemCreateRequest);
			}
			// Starts the batching loop. An empty item list still sends one request with no
			// entries; its completion sees 0 >= 0 and completes at once.
			BeginCreateMonitoredItems(createMonitoredItemsAsyncResult);
			return createMonitoredItemsAsyncResult;
		}
		finally
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
			{
				TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginCreateMonitoredItems");
			}
		}
	}
	
	/// <summary>
	/// Waits for all batches, then walks Results by index and updates monitoredItems[i] from
	/// Results[i]. It returns one status per result in the same order.
	/// </summary>
	internal System.Collections.Generic.List<StatusCode> EndCreateMonitoredItems(System.IAsyncResult result)
	{
		if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
		{
			TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndCreateMonitoredItems(SessionId={0})", new object[1] { m_sessionId });
		}
		try
		{
			AsyncResultBase.WaitForComplete(result);
			Session.CreateMonitoredItemsAsyncResult createMonitoredItemsAsyncResult = (Session.CreateMonitoredItemsAsyncResult)result;
			System.Collections.Generic.List<StatusCode> list = new System.Collections.Generic.List<StatusCode>();
			for (int i = 0; i < createMonitoredItemsAsyncResult.Results.Count; i++)
			{
				MonitoredItem monitoredItem = createMonitoredItemsAsyncResult.MonitoredItems[i];
				// Only a good result changes the item's live state: ServerHandle, the
				// server-revised sampling interval and queue size, and the requested
				// DiscardOldest, MonitoringMode and data-change settings copied into the Current*
				// fields.
				if (StatusCode.IsGood(createMonitoredItemsAsyncResult.Results[i].StatusCode))
				{
					monitoredItem.ServerHandle = createMonitoredItemsAsyncResult.Results[i].MonitoredItemId;
					monitoredItem.CurrentSamplingInterval = createMonitoredItemsAsyncResult.Results[i].RevisedSamplingInterval;
					monitoredItem.CurrentQueueSize = createMonitoredItemsAsyncResult.Results[i].RevisedQueueSize;
					monitoredItem.CurrentDiscardOldest = monitoredItem.DiscardOldest;
					monitoredItem.CurrentMonitoringMode = monitoredItem.MonitoringMode;
					DataMonitoredItem dataMonitoredItem = monitoredItem as DataMonitoredItem;
					if (dataMonitoredItem != null)
					{
						dataMonitoredItem.CurrentDeadbandType = dataMonitoredItem.DeadbandType;
						dataMonitoredItem.CurrentDeadband = dataMonitoredItem.Deadband;
						dataMonitoredItem.CurrentDataChangeTrigger = dataMonitoredItem.DataChangeTrigger;
					}
				}
				// LastError and LastFilterError are set for every result, good or bad, so a failed
				// item still shows why it failed.
				monitoredItem.LastError = createMonitoredItemsAsyncResult.Results[i].StatusCode;
				monitoredItem.LastFilterError = ExtensionObject.GetObject<MonitoringFilterResult>(createMonitoredItemsAsyncResult.Results[i].FilterResult);
				list.Add(createMonitoredItemsAsyncResult.Results[i].StatusCode);
			}
			return list;
		}
		finally
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
			{
				TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndCreateMonitoredItems");
			}
		}
	}
	
	/// <summary>
	/// Sends the next batch: CurrentCreateRequests is cleared and refilled from CurrentIndex until
	/// MaxOperationsPerRequest entries are taken. A limit of 0 means no limit.
	/// </summary>
	private void BeginCreateMonitoredItems(Session.CreateMonitoredItemsAsyncResult ar)
	{
		if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
		{
			TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginCreateMonitoredItems(SessionId={0})", new object[1] { m_sessionId });
		}
		try
		{
			((System.Collections.Generic.List<MonitoredItemCreateRequest>)ar.CurrentCreateRequests).Clear();
			for (int i = ar.CurrentIndex; i < ((System.Collections.Generic.List<MonitoredItemCreateRequest>)ar.CreateRequests).Count; i++)
			{
				// Example with 25 requests and a limit of 10: successive calls send indexes 0–9,
				// 10–19 and 20–24, with CurrentIndex ending at 10, 20 and 25.
				if (ar.RequestSettings.MaxOperationsPerRequest != 0L && ar.RequestSettings.MaxOperationsPerRequest <= (uint)((System.Collections.Generic.List<MonitoredItemCreateRequest>)ar.CurrentCreateRequests).Count)
				{
					break;
				}
				((System.Collections.Generic.List<MonitoredItemCreateRequest>)ar.CurrentCreateRequests).Add(((System.Collections.Generic.List<MonitoredItemCreateRequest>)ar.CreateRequests)[i]);
				// CurrentIndex advances once per request added, so it always points at the first
				// request not yet sent.
				ar.CurrentIndex++;
			}
			// A new request header is built for every batch instead of reusing the one from the
			// public Begin method.
			RequestHeader requestHeader = GetRequestHeader(ar.RequestSettings);
			if (TraceBase<TraceClientModuleInfo>.IncludeData)
			{
				TraceBase<TraceClientModuleInfo>.Data("-- Create {0} monitored items [{1} - {2}]", new object[3]
				{
					((System.Collections.Generic.List<MonitoredItemCreateRequest>)ar.CurrentCreateRequests).Count,
					ar.CurrentIndex - ((System.Collections.Generic.List<MonitoredItemCreateRequest>)ar.CurrentCreateRequests).Count,
					ar.CurrentIndex - 1
				});
			}
			// Sent on the session captured at start, with ar as the callback state so
			// OnCreateMonitoredItemsComplete can resume the same operation.
			ar.Session.BeginCreateMonitoredItems(requestHeader, ar.Subscription.SubscriptionId, ar.TimestampsToReturn, ar.CurrentCreateRequests, OnCreateMonitoredItemsComplete, ar);
		}
		finally
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginCreateMonitoredItems");
			}
		}
	}
	
	/// <summary>
	/// Completion callback for one create batch. It ends the service call, stores the batch's
	/// results and either sends the next batch or completes the operation; any exception faults the
	/// async result.
	/// </summary>
	private void OnCreateMonitoredItemsComplete(System.IAsyncResult result)
	{
		if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
		{
			TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnCreateMonitoredItemsComplete(SessionId={0})", new object[1] { m_sessionId });
		}
		Session.CreateMonitoredItemsAsyncResult createMonitoredItemsAsyncResult = (Session.CreateMonitoredItemsAsyncResult)result.AsyncState;
		try
		{
			MonitoredItemCreateResultCollection results;
			DiagnosticInfoCollection diagnosticInfoCollection;
			ResponseHeader responseHeader = createMonitoredItemsAsyncResult.Session.EndCreateMonitoredItems(result, out results, out diagnosticInfoCollection);
			// If the session was replaced while the batch was in flight, the operation faults with
			// a fixed status code instead of storing results against the new session.
			if (createMonitoredItemsAsyncResult.Session != m_session)
			{
				createMonitoredItemsAsyncResult.Fault(2159214592u);
				return;
			}
			for (int i = 0; i < ((System.Collections.Generic.List<MonitoredItemCreateResult>)results).Count; i++)
			{
				// Nonzero status codes are rebuilt with the diagnostic info at position i and the
				// response string table. i indexes within this batch's response, not across the
				// whole operation.
				if (((System.Collections.Generic.List<MonitoredItemCreateResult>)results)[i].StatusCode != 0)
				{
					((System.Collections.Generic.List<MonitoredItemCreateResult>)results)[i].StatusCode = new StatusCode(((System.Collections.Generic.List<MonitoredItemCreateResult>)results)[i].StatusCode, i, (System.Collections.Generic.IList<DiagnosticInfo>)diagnosticInfoCollection, (System.Collections.Generic.IList<string>)responseHeader.StringTable);
				}
				// Results.Count before the Add is this result's overall position. In the second
				// batch of 10, i = 0 maps to item 10. The filter result is applied for every
				// result here.
				UpdateFilterResult(createMonitoredItemsAsyncResult.MonitoredItems[createMonitoredItemsAsyncResult.Results.Count], ((System.Collections.Generic.List<MonitoredItemCreateResult>)results)[i].FilterResult, diagnosticInfoCollection, responseHeader.StringTable);
				createMonitoredItemsAsyncResult.Results.Add(((System.Collections.Generic.List<MonitoredItemCreateResult>)results)[i]);
			}
			// Completion is judged by results received, not by CurrentIndex; while fewer results
			// than requests have arrived, another batch is sent.
			if (createMonitoredItemsAsyncResult.Results.Count >= ((System.Collections.Generic.List<MonitoredItemCreateRequest>)createMonitoredItemsAsyncResult.CreateRequests).Count)
			{
				createMonitoredItemsAsyncResult.OperationCompleted();
			}
			else
			{
				BeginCreateMonitoredItems(createMonitoredItemsAsyncResult);
			}
		}
		catch (System.Exception ex)
		{
			createMonitoredItemsAsyncResult.Fault(ex);
		}
		finally
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnCreateMonitoredItemsComplete");
			}
		}
	}
	
	/// <summary>
	/// Public entry for modifying monitored items that already exist on the server. It follows the
	/// same batching as create and addresses each item by its ServerHandle.
	/// </summary>
	internal System.IAsyncResult BeginModifyMonitoredItems(Subscription subscription, System.Collections.Generic.IList<MonitoredItem> monitoredItems, TimestampsToReturn timestampsToReturn, RequestSettings settings, System.AsyncCallback callback, object userData)
	{
		if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
		{
			TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginModifyMonitoredItems(Count={0}, SessionId={1})", new object[2] { monitoredItems.Count, m_sessionId });
		}
		try
		{
			CheckSessionState(Session.State.Connected);
			RequestHeader requestHeader = GetRequestHeader(settings);
			Session.ModifyMonitoredItemsAsyncResult modifyMonitoredItemsAsyncResult = new Session.ModifyMonitoredItemsAsyncResult(callback, userData, (int)requestHeader.TimeoutHint);
			modifyMonitoredItemsAsyncResult.Session = m_session;
			modifyMonitoredItemsAsyncResult.RequestSettings = ((settings == null) ? DefaultRequestSettings : settings);
			modifyMonitoredItemsAsyncResult.Subscription = subscription;
			modifyMonitoredItemsAsyncResult.MonitoredItems = monitoredItems;
			modifyMonitoredItemsAsyncResult.TimestampsToReturn = timestampsToReturn;
			modifyMonitoredItemsAsyncResult.ModifyRequests = new System.Collections.Generic.List<MonitoredItemModifyRequest>();
			modifyMonitoredItemsAsyncResult.CurrentModifyRequests = new MonitoredItemModifyRequestCollection();
			modifyMonitoredItemsAsyncResult.Results = new System.Collections.Generic.List<MonitoredItemModifyResult>();
			foreach (MonitoredItem monitoredItem in monitoredItems)
			{
				MonitoredItemModifyRequest monitoredItemModifyRequest = new MonitoredItemModifyRequest();
				// The server identifies the item only by ServerHandle, so items must have been
				// created successfully first.
				monitoredItemModifyRequest.MonitoredItemId = monitoredItem.ServerHandle;
				monitoredItemModifyRequest.RequestedParameters = new MonitoringParameters();
				monitoredItemModifyRequest.RequestedParameters.ClientHandle = monitoredItem.ClientHandle;
				monitoredItemModifyRequest.RequestedParameters.DiscardOldest = monitoredItem.DiscardOldest;
				monitoredItemModifyRequest.RequestedParameters.QueueSize = monitoredItem.QueueSize;
				monitoredItemModifyRequest.RequestedParameters.SamplingInterval = monitoredItem.SamplingInterval;
				// TimestampsToReturn is written onto the item here, while the request is being
				// built and before the server replies, unlike the other settings, which are copied
				// in EndModifyMonitoredItems.
				monitoredItem.TimestampsToReturn = timestampsToReturn;
				DataMonitoredItem dataMonitoredItem = monitoredItem as DataMonitoredItem;
				// Same filter rule as create: a data item with deadband None and trigger
				// StatusValue sends no filter.
				if (dataMonitoredItem != null && (dataMonitoredItem.DeadbandType != DeadbandType.None || dataMonitoredItem.DataChangeTrigger != DataChangeTrigger.StatusValue))
				{
					DataChangeFilter dataChangeFilter = new DataChangeFilter();
					dataChangeFilter.DeadbandType = (uint)dataMonitoredItem.DeadbandType;
					dataChangeFilter.DeadbandValue = dataMonitoredItem.Deadband;
					dataChangeFilter.Trigger = dataMonitoredItem.DataChangeTrigger;
					monitoredItemModifyRequest.RequestedParameters.Filter = new ExtensionObject(dataChangeFilter);
				}
				EventMonitoredItem eventMonitoredItem = monitoredItem as EventMonitoredItem;
				if (eventMonitoredItem != null)
				{
					EventFilter eventFilter = new EventFilter();
					((System.Collections.Generic.List<SimpleAttributeOperand>)eventFilter.SelectClauses).AddRange((System.Collections.Generic.IEnumerable<SimpleAttributeOperand>)eventMonitoredItem.Filter.SelectClauses);
					((System.Collections.Generic.List<ContentFilterElement>)eventFilter.WhereClause.Elements).AddRange((System.Collections.Generic.IEnumerable<ContentFilterElement>)eventMonitoredItem.Filter.WhereClauses);
					monitoredItemModifyRequest.RequestedParameters.Filter = new ExtensionObject((IEncodeable)eventFilter);
				}
				modifyMonitoredItemsAsyncResult.ModifyRequests.Add(monitoredItemModifyRequest);
			}
			// Sends the first batch; later batches are sent from OnModifyMonitoredItemsComplete.
			BeginModifyMonitoredItems(modifyMonitoredItemsAsyncResult);
			return modifyMonitoredItemsAsyncResult;
		}
		finally
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
			{
				TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginModifyMonitoredItems");
			}
		}
	}
	
	/// <summary>
	/// Waits for all batches and copies good results onto monitoredItems[i] by index. Unlike
	/// create, it leaves ServerHandle and CurrentMonitoringMode unchanged.
	/// </summary>
	internal System.Collections.Generic.List<StatusCode> EndModifyMonitoredItems(System.IAsyncResult result)
	{
		if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
		{
			TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndModifyMonitoredItems(SessionId={0})", new object[1] { m_sessionId });
		}
		try
		{
			AsyncResultBase.WaitForComplete(result);
			Session.ModifyMonitoredItemsAsyncResult modifyMonitoredItemsAsyncResult = (Session.ModifyMonitoredItemsAsyncResult)result;
			System.Collections.Generic.List<StatusCode> list = new System.Collections.Generic.List<StatusCode>();
			for (int i = 0; i < modifyMonitoredItemsAsyncResult.Results.Count; i++)
			{
				MonitoredItem monitoredItem = modifyMonitoredItemsAsyncResult.MonitoredItems[i];
				// On a good status, the revised sampling interval and queue size come from the
				// server, and DiscardOldest and the deadband and trigger settings become current.
				if (StatusCode.IsGood(modifyMonitoredItemsAsyncResult.Results[i].StatusCode))
				{
					monitoredItem.CurrentSamplingInterval = modifyMonitoredItemsAsyncResult.Results[i].RevisedSamplingInterval;
					monitoredItem.CurrentQueueSize = modifyMonitoredItemsAsyncResult.Results[i].RevisedQueueSize;
					monitoredItem.CurrentDiscardOldest = monitoredItem.DiscardOldest;
					DataMonitoredItem dataMonitoredItem = monitoredItem as DataMonitoredItem;
					if (dataMonitoredItem != null)
					{
						dataMonitoredItem.CurrentDeadbandType = dataMonitoredItem.DeadbandType;
						dataMonitoredItem.CurrentDeadband = dataMonitoredItem.Deadband;
						dataMonitoredItem.CurrentDataChangeTrigger = dataMonitoredItem.DataChangeTrigger;
					}
				}
				// Set for every result, so a rejected modify still records its status and filter
				// result.
				monitoredItem.LastError = modifyMonitoredItemsAsyncResult.Results[i].StatusCode;
				monitoredItem.LastFilterError = ExtensionObject.GetObject<MonitoringFilterResult>(modifyMonitoredItemsAsyncResult.Results[i].FilterResult);
				list.Add(modifyMonitoredItemsAsyncResult.Results[i].StatusCode);
			}
			return list;
		}
		finally
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
			{
				TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndModifyMonitoredItems");
			}
		}
	}
	
	/// <summary>
	/// Fills CurrentModifyRequests from CurrentIndex up to MaxOperationsPerRequest entries, where 0
	/// means no limit, and sends it. This is the same batching as create.
	/// </summary>
	private void BeginModifyMonitoredItems(Session.ModifyMonitoredItemsAsyncResult ar)
	{
		if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
		{
			TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginModifyMonitoredItems(SessionId={0})", new object[1] { m_sessionId });
		}
		try
		{
			((System.Collections.Generic.List<MonitoredItemModifyRequest>)ar.CurrentModifyRequests).Clear();
			for (int i = ar.CurrentIndex; i < ar.ModifyRequests.Count; i++)
			{
				// The check runs before each add, so a batch never holds more than the limit.
				if (ar.RequestSettings.MaxOperationsPerRequest != 0L && ar.RequestSettings.MaxOperationsPerRequest <= (uint)((System.Collections.Generic.List<MonitoredItemModifyRequest>)ar.CurrentModifyRequests).Count)
				{
					break;
				}
				((System.Collections.Generic.List<MonitoredItemModifyRequest>)ar.CurrentModifyRequests).Add(ar.ModifyRequests[i]);
				ar.CurrentIndex++;
			}
			RequestHeader requestHeader = GetRequestHeader(ar.RequestSettings);
			if (TraceBase<TraceClientModuleInfo>.IncludeData)
			{
				TraceBase<TraceClientModuleInfo>.Data("-- Modify {0} monitored items [{1} - {2}]", new object[3]
				{
					((System.Collections.Generic.List<MonitoredItemModifyRequest>)ar.CurrentModifyRequests).Count,
					ar.CurrentIndex - ((System.Collections.Generic.List<MonitoredItemModifyRequest>)ar.CurrentModifyRequests).Count,
					ar.CurrentIndex - 1
				});
			}
			// ar is the callback state, so OnModifyMonitoredItemsComplete continues this same
			// operation.
			ar.Session.BeginModifyMonitoredItems(requestHeader, ar.Subscription.SubscriptionId, ar.TimestampsToReturn, ar.CurrentModifyRequests, OnModifyMonitoredItemsComplete, ar);
		}
		finally
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginModifyMonitoredItems");
			}
		}
	}
	
	/// <summary>
	/// Completion callback for one modify batch. It mirrors the create callback: it faults on a
	/// replaced session, stores results, then sends the next batch or completes.
	/// </summary>
	private void OnModifyMonitoredItemsComplete(System.IAsyncResult result)
	{
		if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
		{
			TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnModifyMonitoredItemsComplete(SessionId={0})", new object[1] { m_sessionId });
		}
		Session.ModifyMonitoredItemsAsyncResult modifyMonitoredItemsAsyncResult = (Session.ModifyMonitoredItemsAsyncResult)result.AsyncState;
		try
		{
			MonitoredItemModifyResultCollection results;
			DiagnosticInfoCollection diagnosticInfoCollection;
			ResponseHeader responseHeader = modifyMonitoredItemsAsyncResult.Session.EndModifyMonitoredItems(result, out results, out diagnosticInfoCollection);
			// A session swap during the call faults the operation with the same fixed status code
			// used for create.
			if (modifyMonitoredItemsAsyncResult.Session != m_session)
			{
				modifyMonitoredItemsAsyncResult.Fault(2159214592u);
				return;
			}
			for (int i = 0; i < ((System.Collections.Generic.List<MonitoredItemModifyResult>)results).Count; i++)
			{
				// Here the result is added before its status is rebuilt, so Results.Count - 1
				// below is this result's overall position.
				modifyMonitoredItemsAsyncResult.Results.Add(((System.Collections.Generic.List<MonitoredItemModifyResult>)results)[i]);
				// Unlike create, UpdateFilterResult is called only when the status is nonzero; a
				// good modify does not pass its filter result to UpdateFilterResult.
				if (((System.Collections.Generic.List<MonitoredItemModifyResult>)results)[i].StatusCode != 0)
				{
					((System.Collections.Generic.List<MonitoredItemModifyResult>)results)[i].StatusCode = new StatusCode(((System.Collections.Generic.List<MonitoredItemModifyResult>)results)[i].StatusCode, i, (System.Collections.Generic.IList<DiagnosticInfo>)diagnosticInfoCollection, (System.Collections.Generic.IList<string>)responseHeader.StringTable);
					UpdateFilterResult(modifyMonitoredItemsAsyncResult.MonitoredItems[modifyMonitoredItemsAsyncResult.Results.Count - 1], ((System.Collections.Generic.List<MonitoredItemModifyResult>)results)[i].FilterResult, diagnosticInfoCollection, responseHeader.StringTable);
				}
			}
			// When every requested item has a result the operation completes; otherwise the next
			// batch starts from CurrentIndex.
			if (modifyMonitoredItemsAsyncResult.Results.Count >= modifyMonitoredItemsAsyncResult.ModifyRequests.Count)
			{
				modifyMonitoredItemsAsyncResult.OperationCompleted();
			}
			else
			{
				BeginModifyMonitoredItems(modifyMonitoredItemsAsyncResult);
			}
		}
		catch (System.Exception ex)
		{
			modifyMonitoredItemsAsyncResult.Fault(ex);
		}
		finally
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnModifyMonitoredItemsComplete");
			}
		}
	}
	
	/// <summary>
	/// Public entry for deleting monitored items. It checks the session is Connected and collects
	/// each item's ServerHandle in input order.
	/// </summary>
	internal System.IAsyncResult BeginDeleteMonitoredItems(Subscription subscription, System.Collections.Generic.IList<MonitoredItem> monitoredItems, RequestSettings settings, System.AsyncCallback callback, object userData)
	{
		if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
		{
			TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginDeleteMonitoredItems(Count={0}, SessionId={1})", new object[2] { monitoredItems.Count, m_sessionId });
		}
		try
		{
			CheckSessionState(Session.State.Connected);
			RequestHeader requestHeader = GetRequestHeader(settings);
			Session.DeleteMonitoredItemsAsyncResult deleteMonitoredItemsAsyncResult = new Session.DeleteMonitoredItemsAsyncResult(callback, userData, (int)requestHeader.TimeoutHint);
			deleteMonitoredItemsAsyncResult.Session = m_session;
			deleteMonitoredItemsAsyncResult.RequestSettings = ((settings == null) ? DefaultRequestSettings : settings);
			deleteMonitoredItemsAsyncResult.Subscription = subscription;
			deleteMonitoredItemsAsyncResult.MonitoredItems = monitoredItems;
			// DeleteRequests holds every server handle, CurrentDeleteRequests a per-request
			// subset, and Results the status codes collected for the operation.
			deleteMonitoredItemsAsyncResult.DeleteRequests = new System.Collections.Generic.List<uint>();
			deleteMonitoredItemsAsyncResult.CurrentDeleteRequests = new UInt32Collection();
			deleteMonitoredItemsAsyncResult.Results = new System.Collections.Generic.List<StatusCode>();
			foreach (MonitoredItem monitoredItem in monitoredItems)
			{
				deleteMonitoredItemsAsyncResult.DeleteRequests.Add(monitoredItem.ServerHandle);
			}
			// Passes the prepared state to the private overload to start the deletion.
			BeginDeleteMonitoredItems(deleteMonitoredItemsAsyncResult);
			return deleteMonitoredItemsAsyncResult;
		}
		finally
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
			{
				TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginDeleteMonitoredItems");
			}
		}
	}
	
	/// <summary>
	/// Waits for completion and returns the collected status list directly. Unlike create and
	/// modify, no MonitoredItem fields are updated here.
	/// </summary>
	internal System.Collections.Generic.List<StatusCode> EndDeleteMonitoredItems(System.IAsyncResult result)
	{
		if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
		{
			TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndDeleteMonitoredItems(SessionId={0})", new object[1] { m_sessionId });
		}
		try
		{
			AsyncResultBase.WaitForComplete(result);
			return ((Session.DeleteMonitoredItemsAsyncResult)result).Results;
		}
		finally
		{
			if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
			{
				TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndDeleteMonitoredItems");
			}
		}
	}
}
}
