using System;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Provides methods to manipulate the address space of a UA server.
    /// </summary>
    /// <remarks>
    /// This object requires a connected session.
    /// </remarks>
    public class ModelManager : SessionMethodHelper
    {
        /// <summary>
        /// The subscription used for subscribe and unsubscribe. It is either given to the
        /// constructor or created by the first subscribe.
        /// </summary>
        private Subscription m_subscription;

        /// <summary>
        /// Initializes the object with a ApplicationInstance.
        /// </summary>    
        public ModelManager(ApplicationInstanceBase application)
            : base(application)
        {
        }

        /// <summary>
        /// Initializes the object with a active session.
        /// </summary>    
        public ModelManager(Session session)
            : base(session)
        {
        }

        /// <summary>
        /// Initializes the object with a active subscription.
        /// </summary>    
        public ModelManager(Subscription subscription)
            : base(subscription != null ? subscription.Session : (Session)null)
        {
            // The manager takes its session from the subscription. A null subscription leaves both
            // unset, and a subscription is created on the first subscribe.
            this.m_subscription = subscription;
        }

        /// <summary>
        /// Updates the LastResults property the handle to the values for the instance.
        /// </summary>
        /// <param name="rootId">The root of the mapping.</param>
        /// <param name="instanceOrHandle">The instance or a handle to a model instance for the instance.</param>
        /// <returns>The model handle.</returns>
        /// <exception cref="System.ArgumentNullException">result</exception>
        public ModelHandle Read(NodeId rootId, object instanceOrHandle)
        {
            // This blocks the caller until the read completes, and it throws any error the
            // operation recorded.
            IAsyncResult result = this.BeginRead(rootId, instanceOrHandle, null, null);
            return this.EndRead(result);
        }

        /// <summary>
        /// Reads a model instance from the server asynchronously.
        /// </summary>
        /// <param name="rootId">The node id of the root node.</param>
        /// <param name="instanceOrHandle">Information about the instance being written.</param>
        /// <param name="callback">Called when the operation completes.</param>
        /// <param name="callbackData">The user supplied data attached to the operation.</param>
        /// <returns>The request handle.</returns>
        public IAsyncResult BeginRead(NodeId rootId, object instanceOrHandle, AsyncCallback callback, object callbackData)
        {
            if (NodeId.IsNull(rootId))
            {
                throw new ArgumentNullException("rootId");
            }

            if (instanceOrHandle == null)
            {
                throw new ArgumentNullException("instanceOrHandle");
            }

            ReadAsyncState request = new ReadAsyncState(callback, callbackData, this.DefaultTimeout);
            request.Session = this.Session;
            request.RootId = rootId;
            request.InstanceOrHandle = instanceOrHandle;

            // When the manager is not connected, it connects first, and the caller gets the
            // pending request at once.
            if (!this.IsConnected)
            {
                // The operation goes on from the connect callback. The session is captured again
                // after BeginConnect, so that the cancel check compares it with the session in use
                // after connecting.
                this.BeginConnect(OnReadConnectComplete, request);
                request.Session = this.Session;
                return request;
            }

            try
            {
                this.BeginRead(request);
            }
            catch (Exception e)
            {
                // Errors raised while starting are put on the request so that they come out of
                // EndRead and are not thrown from BeginRead.
                request.Fault(e);
            }

            return request;
        }

        /// <summary>
        /// Finishes a read operation.
        /// </summary>
        /// <param name="result">The result.</param>        
        /// <returns>The mappings with the values returned by the server.</returns>
        public ModelHandle EndRead(IAsyncResult result)
        {
            // Any other IAsyncResult type is rejected as if it were null.
            ReadAsyncState request = result as ReadAsyncState;

            if (request == null)
            {
                throw new ArgumentNullException("result");
            }

            // This blocks until the request completes or faults. The sync Read wrapper depends on
            // this.
            AsyncResultBase.WaitForComplete(request);
            return request.Handle;
        }

        /// <summary>
        /// Called when the connect operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        private void OnReadConnectComplete(IAsyncResult result)
        {
            // Read, write and subscribe states share this callback's base type. The concrete type
            // decides whether to continue with a write or a read.
            ModelManagerAsyncResult request = (ModelManagerAsyncResult)result.AsyncState;

            try
            {
                // EndConnect is called on the session captured when the request began, which may
                // no longer be the manager's current one.
                request.Session.EndConnect(result);

                // check if cancelled while connecting.
                if (request.Session != this.Session)
                {
                    request.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Write requests also connect through this callback, so the type check sends them
                // to the write path.
                WriteAsyncState writeRequest = request as WriteAsyncState;

                if (writeRequest != null)
                {
                    this.BeginWrite(writeRequest);
                    return;
                }

                this.BeginRead((ReadAsyncState)request);
            }
            catch (Exception e)
            {
                request.Fault(e);
            }
        }

        /// <summary>
        /// Reads a model instance from the server asynchronously.
        /// </summary>
        /// <param name="request">The request.</param>
        private void BeginRead(ReadAsyncState request)
        {
            // A handle is set up only on the first pass. When this method is entered again after a
            // translate or connect, the resolved mappings are reused and setup is not repeated.
            if (request.Handle == null)
            {
                request.Handle = this.GetModelHandle(request.Session, request.InstanceOrHandle);
                bool translateRequired = false;

                // LastResults is cleared and refilled with Good so that it holds one slot per
                // mapping, and later steps write to it by mapping index.
                request.Handle.LastResults.Clear();

                for (int ii = 0; ii < request.Handle.Mappings.Count; ii++)
                {
                    ModelMapping mapping = request.Handle.Mappings[ii];
                    request.Handle.LastResults.Add(StatusCodes.Good);

                    // Mappings with an access level of 0 do not count toward needing translation.
                    if (mapping.AccessLevel == 0)
                    {
                        continue;
                    }

                    // A single mapping without a node id is enough to send the whole set through
                    // browse path translation.
                    if (NodeId.IsNull(mapping.NodeId))
                    {
                        translateRequired = true;
                    }
                }

                if (translateRequired)
                {
                    request.PathsToTranslate = this.GetBrowsePaths(request.RootId, request.Handle.Mappings, request.Handle.LastResults);

                    // When nothing can be translated the operation ends with the results it has,
                    // and no request is sent.
                    if (request.PathsToTranslate.Count == 0)
                    {
                        request.OperationCompleted();
                        return;
                    }

                    this.Session.BeginTranslateBrowsePath(
                        request.PathsToTranslate,
                        this.DefaultRequestSettings,
                        OnReadTranslateComplete,
                        request);

                    return;
                }
            }

            // This is reached when every accessible mapping already had a node id, so no
            // translation was needed.
            request.ValuesToRead = this.GetReadValueIds(request.RootId, request.Handle.Mappings, request.Handle.LastResults);

            // An empty read list ends the operation without a server call, and every result stays
            // Good.
            if (request.ValuesToRead.Count == 0)
            {
                request.OperationCompleted();
                return;
            }

            this.Session.BeginRead(
                request.ValuesToRead,
                0,
                TimestampsToReturn.Neither,
                this.DefaultRequestSettings,
                OnReadReadComplete,
                request);
        }

        /// <summary>
        /// Called when the translate operation completes.
        /// </summary>
        /// <param name="result">The result.</param>        
        private void OnReadTranslateComplete(IAsyncResult result)
        {
            ReadAsyncState request = (ReadAsyncState)result.AsyncState;

            try
            {
                List<BrowsePathResult> results = request.Session.EndTranslateBrowsePath(result);

                // check if cancelled while connecting.
                if (request.Session != this.Session)
                {
                    request.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for errors.
                if (results == null || results.Count < request.PathsToTranslate.Count)
                {
                    request.Fault(StatusCodes.BadUnexpectedError);
                    return;
                }

                ReadValueIdCollection valuesToRead = new ReadValueIdCollection();

                for (int ii = 0; ii < results.Count; ii++)
                {
                    // UserData carries the mapping index that was set when the paths were built,
                    // so results map back even when some mappings were skipped.
                    int index = (int)request.PathsToTranslate[ii].UserData;
                    ModelMapping mapping = request.Handle.Mappings[index];

                    // update the node id.
                    if (!this.SetNodeId(index, mapping, results[ii], request))
                    {
                        continue;
                    }

                    // check the access level.
                    if (((int)mapping.AccessLevel & 2) == 0)
                    {
                        request.Handle.LastResults[index] = StatusCodes.BadNotWritable;
                        continue;
                    }

                    ReadValueId valueToRead = new ReadValueId();

                    valueToRead.NodeId = mapping.NodeId;
                    // An attribute id of 0 means the mapping did not name one, and the Value
                    // attribute is read.
                    valueToRead.AttributeId = (mapping.AttributeId == 0) ? Attributes.Value : mapping.AttributeId;
                    valueToRead.UserData = index;

                    valuesToRead.Add(valueToRead);
                }

                request.ValuesToRead = valuesToRead;

                // check if nothing to do.
                if (request.ValuesToRead.Count == 0)
                {
                    request.OperationCompleted();
                    return;
                }

                this.Session.BeginRead(
                    request.ValuesToRead,
                    0,
                    TimestampsToReturn.Neither,
                    this.DefaultRequestSettings,
                    OnReadReadComplete,
                    request);
            }
            catch (Exception e)
            {
                request.Fault(e);
            }
        }

        /// <summary>
        /// Called when the read operation completes.
        /// </summary>
        /// <param name="result">The result.</param>        
        private void OnReadReadComplete(IAsyncResult result)
        {
            ReadAsyncState request = (ReadAsyncState)result.AsyncState;

            try
            {
                List<DataValue> values = request.Session.EndRead(result);

                // check if cancelled while connecting.
                if (request.Session != this.Session)
                {
                    request.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for errors.
                if (values == null || values.Count < request.ValuesToRead.Count)
                {
                    request.Fault(StatusCodes.BadUnexpectedError);
                    return;
                }

                for (int ii = 0; ii < values.Count; ii++)
                {
                    // Read results are matched by position with ValuesToRead, and UserData gives
                    // the mapping each value belongs to.
                    int index = (int)request.ValuesToRead[ii].UserData;
                    ModelMapping mapping = request.Handle.Mappings[index];

                    // update value.
                    ModelMapper.SetValue(this.Session, mapping, values[ii]);

                    request.Handle.LastResults[index] = mapping.StatusCode;
                }

                request.OperationCompleted();
            }
            catch (Exception e)
            {
                request.Fault(e);
            }
        }

        /// <summary>
        /// Writes a model instance to the server.
        /// </summary>
        /// <param name="rootId">The node id of the root node.</param>
        /// <param name="instanceOrHandle">Information about the instance being written.</param>
        /// <returns>The operation.</returns>
        /// <exception cref="System.ArgumentNullException">result</exception>
        public ModelHandle Write(NodeId rootId, object instanceOrHandle)
        {
            IAsyncResult result = this.BeginWrite(rootId, instanceOrHandle, null, null);
            return this.EndWrite(result);
        }

        /// <summary>
        /// Writes a model instance to the server asynchronously.
        /// </summary>
        /// <param name="rootId">The node id of the root node.</param>
        /// <param name="instanceOrHandle">Information about the instance being written.</param>
        /// <param name="callback">Called when the operation completes.</param>
        /// <param name="callbackData">The user supplied data attached to the operation.</param>
        /// <returns>The request handle.</returns>
        public IAsyncResult BeginWrite(NodeId rootId, object instanceOrHandle, AsyncCallback callback, object callbackData)
        {
            if (NodeId.IsNull(rootId))
            {
                throw new ArgumentNullException("rootId");
            }

            if (instanceOrHandle == null)
            {
                throw new ArgumentNullException("instanceOrHandle");
            }

            WriteAsyncState request = new WriteAsyncState(callback, callbackData, this.DefaultTimeout);
            request.Session = this.Session;
            request.RootId = rootId;
            request.InstanceOrHandle = instanceOrHandle;

            if (!this.IsConnected)
            {
                // The shared connect callback tells writes from reads by the request type.
                this.BeginConnect(OnReadConnectComplete, request);
                request.Session = this.Session;
                return request;
            }

            try
            {
                this.BeginWrite(request);
            }
            catch (Exception e)
            {
                request.Fault(e);
            }

            return request;
        }

        /// <summary>
        /// Finishes a write operation.
        /// </summary>
        /// <param name="result">The result.</param>        
        /// <returns>The stub mappings that indicate writing errors for each mapping.</returns>
        public ModelHandle EndWrite(IAsyncResult result)
        {
            WriteAsyncState request = result as WriteAsyncState;

            if (request == null)
            {
                throw new ArgumentNullException("result");
            }

            AsyncResultBase.WaitForComplete(request);
            return request.Handle;
        }

        /// <summary>
        /// Writes a model instance to the server asynchronously.
        /// </summary>
        /// <param name="request">The request.</param>
        private void BeginWrite(WriteAsyncState request)
        {
            if (request.Handle == null)
            {
                // A handle is set up only on the first pass. When this method is entered again
                // after translation, the node ids resolved there are kept.
                request.Handle = this.GetModelHandle(request.Session, request.InstanceOrHandle);
                request.Handle.LastResults.Clear();
                bool translateRequired = false;

                for (int ii = 0; ii < request.Handle.Mappings.Count; ii++)
                {
                    ModelMapping mapping = request.Handle.Mappings[ii];
                    request.Handle.LastResults.Add(StatusCodes.Good);

                    if (mapping.AccessLevel == 0)
                    {
                        continue;
                    }

                    if (NodeId.IsNull(mapping.NodeId))
                    {
                        translateRequired = true;
                    }
                }

                if (translateRequired)
                {
                    request.PathsToTranslate = this.GetBrowsePaths(request.RootId, request.Handle.Mappings, request.Handle.LastResults);

                    if (request.PathsToTranslate.Count == 0)
                    {
                        request.OperationCompleted();
                        return;
                    }

                    this.Session.BeginTranslateBrowsePath(
                        request.PathsToTranslate,
                        this.DefaultRequestSettings,
                        OnWriteTranslateComplete,
                        request);

                    return;
                }
            }

            // This is reached only when no translation was needed, and it builds writes from the
            // current object values.
            request.ValuesToWrite = this.GetWriteValues(request.RootId, request.Handle.Mappings, request.Handle.LastResults);

            if (request.ValuesToWrite.Count == 0)
            {
                request.OperationCompleted();
                return;
            }

            this.Session.BeginWrite(
                request.ValuesToWrite,
                this.DefaultRequestSettings,
                OnWriteWriteComplete,
                request);
        }

        /// <summary>
        /// Called when the translate operation completes.
        /// </summary>
        /// <param name="result">The result.</param>        
        private void OnWriteTranslateComplete(IAsyncResult result)
        {
            WriteAsyncState request = (WriteAsyncState)result.AsyncState;

            try
            {
                List<BrowsePathResult> results = request.Session.EndTranslateBrowsePath(result);

                // check if cancelled while connecting.
                if (request.Session != this.Session)
                {
                    request.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for errors.
                if (results == null || results.Count < request.PathsToTranslate.Count)
                {
                    request.Fault(StatusCodes.BadUnexpectedError);
                    return;
                }

                WriteValueCollection valuesToWrite = new WriteValueCollection();

                for (int ii = 0; ii < results.Count; ii++)
                {
                    int index = (int)request.PathsToTranslate[ii].UserData;
                    ModelMapping mapping = request.Handle.Mappings[index];

                    // update the node id.
                    if (!this.SetNodeId(index, mapping, results[ii], request))
                    {
                        continue;
                    }

                    // check the access level.
                    if (((int)mapping.AccessLevel & 1) == 0)
                    {
                        request.Handle.LastResults[index] = StatusCodes.BadNotReadable;
                        continue;
                    }

                    // get the value from the mapping.
                    DataValue value = ModelMapper.GetValue(this.Session, mapping);

                    // A mapping whose local value cannot be got records that status, and nothing
                    // is sent for it.
                    if (StatusCode.IsBad(value.StatusCode))
                    {
                        request.Handle.LastResults[index] = value.StatusCode;
                        continue;
                    }

                    WriteValue valueToWrite = new WriteValue();

                    valueToWrite.NodeId = mapping.NodeId;
                    valueToWrite.AttributeId = (mapping.AttributeId == 0) ? Attributes.Value : mapping.AttributeId;
                    valueToWrite.Value = new DataValue();
                    valueToWrite.Value.WrappedValue = value.WrappedValue;
                    valueToWrite.UserData = index;

                    valuesToWrite.Add(valueToWrite);
                }

                request.ValuesToWrite = valuesToWrite;

                // check if nothing to do.
                if (request.ValuesToWrite.Count == 0)
                {
                    request.OperationCompleted();
                    return;
                }

                this.Session.BeginWrite(
                    request.ValuesToWrite,
                    this.DefaultRequestSettings,
                    OnWriteWriteComplete,
                    request);
            }
            catch (Exception e)
            {
                request.Fault(e);
            }
        }

        /// <summary>
        /// Called when the write operation completes.
        /// </summary>
        /// <param name="result">The result.</param>        
        private void OnWriteWriteComplete(IAsyncResult result)
        {
            WriteAsyncState request = (WriteAsyncState)result.AsyncState;

            try
            {
                // Write results are matched by position with ValuesToWrite, and UserData gives the
                // index of each mapping.
                List<StatusCode> values = request.Session.EndWrite(result);

                // check if cancelled while connecting.
                if (request.Session != this.Session)
                {
                    request.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for errors.
                if (values == null || values.Count < request.ValuesToWrite.Count)
                {
                    request.Fault(StatusCodes.BadUnexpectedError);
                    return;
                }

                for (int ii = 0; ii < values.Count; ii++)
                {
                    int index = (int)request.ValuesToWrite[ii].UserData;
                    request.Handle.LastResults[index] = values[ii];
                }

                request.OperationCompleted();
            }
            catch (Exception e)
            {
                request.Fault(e);
            }
        }

        /// <summary>
        /// Creates monitored items for the mappings of an instance.
        /// </summary>
        /// <param name="rootId">The root of the mapping.</param>
        /// <param name="instanceOrHandle">The instance or a handle to a model instance for the instance.</param>
        /// <param name="samplingInterval">The sampling interval used for each monitored item.</param>
        /// <returns>The model subscription.</returns>
        /// <exception cref="System.ArgumentNullException">result</exception>
        public ModelSubscription Subscribe(NodeId rootId, object instanceOrHandle, double samplingInterval)
        {
            IAsyncResult result = this.BeginSubscribe(rootId, instanceOrHandle, samplingInterval, null, null);
            return this.EndSubscribe(result);
        }

        /// <summary>
        /// Creates monitored items for the mappings of an instance asynchronously.
        /// </summary>
        /// <param name="rootId">The node id of the root node.</param>
        /// <param name="instanceOrHandle">Information about the instance being monitored.</param>
        /// <param name="samplingInterval">The sampling interval.</param>
        /// <param name="callback">Called when the operation completes.</param>
        /// <param name="callbackData">The user supplied data attached to the operation.</param>
        /// <returns>The request handle.</returns>
        public IAsyncResult BeginSubscribe(NodeId rootId, object instanceOrHandle, double samplingInterval, AsyncCallback callback, object callbackData)
        {
            if (NodeId.IsNull(rootId))
            {
                throw new ArgumentNullException("rootId");
            }

            if (instanceOrHandle == null)
            {
                throw new ArgumentNullException("instanceOrHandle");
            }

            SubscribeAsyncState request = new SubscribeAsyncState(callback, callbackData, this.DefaultTimeout);
            request.Session = this.Session;
            request.RootId = rootId;
            request.InstanceOrHandle = instanceOrHandle;
            request.SamplingInterval = samplingInterval;
            // A subscription given to the constructor, or one created by an earlier call, is
            // reused. A new one is created only when none exists.
            request.Subscription = m_subscription;
            // The result object is created at once, so that EndSubscribe can return it even when
            // the operation ends early.
            request.Result = new ModelSubscription();

            if (!this.IsConnected)
            {
                this.BeginConnect(OnSubscribeConnectComplete, request);
                request.Session = this.Session;
                return request;
            }

            try
            {
                this.BeginSubscribe(request);
            }
            catch (Exception e)
            {
                request.Fault(e);
            }

            return request;
        }

        /// <summary>
        /// Finishes a subscribe operation.
        /// </summary>
        /// <param name="result">The result.</param>        
        /// <returns>The model subscription.</returns>
        public ModelSubscription EndSubscribe(IAsyncResult result)
        {
            SubscribeAsyncState request = result as SubscribeAsyncState;

            if (request == null)
            {
                throw new ArgumentNullException("result");
            }

            AsyncResultBase.WaitForComplete(request);
            return request.Result;
        }

        /// <summary>
        /// Raised when an object instance has been changed.
        /// </summary>
        public event EventHandler<ModelObjectChangedEventArgs> ObjectChanged;

        /// <summary>
        /// Called when the connect operation completes.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        private void OnSubscribeConnectComplete(IAsyncResult result)
        {
            SubscribeAsyncState request = (SubscribeAsyncState)result.AsyncState;

            try
            {
                request.Session.EndConnect(result);

                // check if cancelled while connecting.
                if (request.Session != this.Session)
                {
                    request.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                this.BeginSubscribe(request);
            }
            catch (Exception e)
            {
                request.Fault(e);
            }
        }

        /// <summary>
        /// Creates monitored items for an instance asynchronously.
        /// </summary>
        /// <param name="request">The request.</param>
        private void BeginSubscribe(SubscribeAsyncState request)
        {
            if (request.Handle == null)
            {
                request.Handle = this.GetModelHandle(request.Session, request.InstanceOrHandle);
                // The handle is shared with the returned subscription, so data changes update the
                // same mappings that the caller holds.
                request.Result.ModelHandle = request.Handle;
                request.Result.MonitoredItems = new List<MonitoredItem>();

                bool translateRequired = false;

                request.Handle.LastResults.Clear();

                for (int ii = 0; ii < request.Handle.Mappings.Count; ii++)
                {
                    ModelMapping mapping = request.Handle.Mappings[ii];
                    request.Handle.LastResults.Add(StatusCodes.Good);

                    if (mapping.AccessLevel == 0)
                    {
                        continue;
                    }

                    if (NodeId.IsNull(mapping.NodeId))
                    {
                        translateRequired = true;
                    }
                }

                if (translateRequired)
                {
                    request.PathsToTranslate = this.GetBrowsePaths(request.RootId, request.Handle.Mappings, request.Handle.LastResults);

                    if (request.PathsToTranslate.Count == 0)
                    {
                        request.OperationCompleted();
                        return;
                    }

                    this.Session.BeginTranslateBrowsePath(
                        request.PathsToTranslate,
                        this.DefaultRequestSettings,
                        OnSubscribeTranslateComplete,
                        request);

                    return;
                }
            }

            // create subscription.
            if (request.Subscription == null)
            {
                request.Subscription = new Subscription(this.Session);
                // A new subscription gets fixed settings: a 500 ms publishing interval, a 10000 ms
                // keep-alive, a 60000 ms lifetime and at most 10000 notifications per publish.
                request.Subscription.PublishingInterval = 500;
                request.Subscription.MaxKeepAliveTime = 10000;
                request.Subscription.Lifetime = 60000;
                request.Subscription.MaxNotificationsPerPublish = 10000;
                request.Subscription.DataChanged += this.Subscription_DataChanged;

                request.Subscription.BeginCreate(
                    this.DefaultRequestSettings,
                    OnCreateSubscriptionComplete,
                    request);

                return;
            }

            request.MonitoredItems = this.GetMonitoredItems(request.RootId, request.Handle, request.SamplingInterval, request.Handle.LastResults);

            // With no items to monitor the operation ends, and the result holds an empty item
            // list.
            if (request.MonitoredItems.Count == 0)
            {
                request.OperationCompleted();
                return;
            }

            // The handler is removed first so that a new or reused subscription has it only once.
            request.Subscription.DataChanged -= this.Subscription_DataChanged;
            request.Subscription.DataChanged += this.Subscription_DataChanged;

            request.Subscription.BeginCreateMonitoredItems(
                request.MonitoredItems,
                this.DefaultRequestSettings,
                OnCreateMonitoredItemsComplete,
                request);
        }

        /// <summary>
        /// Called when the create subscription operation completes.
        /// </summary>
        /// <param name="result">The result.</param>        
        private void OnCreateSubscriptionComplete(IAsyncResult result)
        {
            SubscribeAsyncState request = (SubscribeAsyncState)result.AsyncState;

            try
            {
                request.Subscription.EndCreate(result);

                // check if cancelled while connecting.
                if (request.Session != this.Session)
                {
                    request.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // The new subscription is kept on the manager, so later subscribe and unsubscribe
                // calls use it.
                this.m_subscription = request.Subscription;
                this.BeginSubscribe(request);
            }
            catch (Exception e)
            {
                request.Fault(e);
            }
        }

        /// <summary>
        /// Called when the monitored item create operation completes.
        /// </summary>
        /// <param name="result">The result.</param>        
        private void OnCreateMonitoredItemsComplete(IAsyncResult result)
        {
            SubscribeAsyncState request = (SubscribeAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> values = request.Subscription.EndCreateMonitoredItems(result);

                // check if cancelled while connecting.
                if (request.Session != this.Session)
                {
                    request.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for errors.
                if (values == null || values.Count < request.MonitoredItems.Count)
                {
                    request.Fault(StatusCodes.BadUnexpectedError);
                    return;
                }

                // Items that failed keep their error in LastResults at the mapping's index and are
                // left out of the result. Only items the server accepted can be unsubscribed
                // later.
                for (int ii = 0; ii < values.Count; ii++)
                {
                    // Create results are matched by position with the items that were sent, and
                    // UserData gives the mapping index.
                    MonitoredModelMapping mapping = (MonitoredModelMapping)request.MonitoredItems[ii].UserData;

                    if (values[ii].IsBad())
                    {
                        request.Handle.LastResults[mapping.Index] = values[ii];
                        continue;
                    }

                    request.Result.MonitoredItems.Add(request.MonitoredItems[ii]);
                }

                request.OperationCompleted();
            }
            catch (Exception e)
            {
                request.Fault(e);
            }
        }

        /// <summary>
        /// Called when the translate operation completes.
        /// </summary>
        /// <param name="result">The result.</param>        
        private void OnSubscribeTranslateComplete(IAsyncResult result)
        {
            SubscribeAsyncState request = (SubscribeAsyncState)result.AsyncState;

            try
            {
                List<BrowsePathResult> results = request.Session.EndTranslateBrowsePath(result);

                // check if cancelled while connecting.
                if (request.Session != this.Session)
                {
                    request.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for errors.
                if (results == null || results.Count < request.PathsToTranslate.Count)
                {
                    request.Fault(StatusCodes.BadUnexpectedError);
                    return;
                }

                // Subscribing does not check access bits here. Every mapping that resolved gets
                // monitored, and failures are recorded by SetNodeId.
                for (int ii = 0; ii < results.Count; ii++)
                {
                    int index = (int)request.PathsToTranslate[ii].UserData;
                    ModelMapping mapping = request.Handle.Mappings[index];

                    // update the node id.
                    this.SetNodeId(index, mapping, results[ii], request);
                }

                // Entering BeginSubscribe again with the handle set goes straight to creating the
                // subscription or the items.
                this.BeginSubscribe(request);
            }
            catch (Exception e)
            {
                request.Fault(e);
            }
        }

        /// <summary>
        /// Called when the subscription sends a notification of changed values.
        /// </summary>
        /// <param name="subscription">The subscription.</param>
        /// <param name="e">The <see cref="DataChangedEventArgs"/> instance containing the event data.</param>
        private void Subscription_DataChanged(Subscription subscription, DataChangedEventArgs e)
        {
            // Changes are grouped by handle, so each model instance raises ObjectChanged once per
            // notification even when several of its values changed.
            Dictionary<ModelHandle, List<MonitoredItem>> monitoredItems = new Dictionary<ModelHandle, List<MonitoredItem>>();

            for (int ii = 0; ii < e.DataChanges.Count; ii++)
            {
                // UserData was set to a MonitoredModelMapping when the item was built. Items added
                // to the subscription in other ways have none and are passed over.
                MonitoredModelMapping monitoredMapping = e.DataChanges[ii].MonitoredItem.UserData as MonitoredModelMapping;

                if (monitoredMapping == null)
                {
                    continue;
                }

                ModelMapping mapping = monitoredMapping.Handle.Mappings[monitoredMapping.Index];

                // The application object is updated before any handler runs, so handlers see the
                // new values.
                ModelMapper.SetValue(this.Session, mapping, e.DataChanges[ii].Value);

                List<MonitoredItem> monitoredItemsForHandle = null;

                if (!monitoredItems.TryGetValue(monitoredMapping.Handle, out monitoredItemsForHandle))
                {
                    monitoredItems[monitoredMapping.Handle] = monitoredItemsForHandle = new List<MonitoredItem>();
                }

                monitoredItemsForHandle.Add((MonitoredItem)e.DataChanges[ii].MonitoredItem);
            }

            // The delegate is copied once, so handlers added or removed during dispatch do not
            // change this round.
            EventHandler<ModelObjectChangedEventArgs> callback = this.ObjectChanged;

            if (callback != null)
            {
                foreach (KeyValuePair<ModelHandle, List<MonitoredItem>> monitoredItemsForHandle in monitoredItems)
                {
                    // One failing handler is logged, and the remaining instances are still
                    // notified.
                    try
                    {
                        callback(this, new ModelObjectChangedEventArgs(monitoredItemsForHandle.Key, monitoredItemsForHandle.Value));
                    }
                    catch (Exception exception)
                    {
                        TraceBase<TraceClientModuleInfo>.Warning(exception, "Unexpected error raising ObjectChanged event.");
                    }
                }
            }
        }

        /// <summary>
        /// Deletes monitored items for an object instance.
        /// </summary>
        /// <param name="subscriptionHandle">The subscription handle.</param>
        public List<StatusCode> Unsubscribe(ModelSubscription subscriptionHandle)
        {
            IAsyncResult result = this.BeginUnsubscribe(subscriptionHandle, null, null);
            return this.EndUnsubscribe(result);
        }

        /// <summary>
        /// Deletes monitored items for an object instance.
        /// </summary>
        /// <param name="subscriptionHandle">The subscription handle.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <returns></returns>
        public IAsyncResult BeginUnsubscribe(ModelSubscription subscriptionHandle, AsyncCallback callback, object callbackData)
        {
            if (subscriptionHandle == null)
            {
                throw new ArgumentNullException("subscriptionHandle");
            }

            // Unsubscribe works only on the subscription this manager holds, and it fails when
            // none was ever set or created.
            if (this.m_subscription == null)
            {
                throw new StatusException(StatusCodes.BadInvalidState, "No subscription is active.");
            }

            UnsubscribeAsyncState request = new UnsubscribeAsyncState(callback, callbackData, DefaultTimeout);
            request.Session = this.Session;
            request.Subscription = this.m_subscription;
            request.SubscriptionHandle = subscriptionHandle;

            // Errors raised while starting the delete are put on the request, so they come out of
            // EndUnsubscribe and are not thrown here.
            try
            {
                // Only the items listed in the handle are deleted. The subscription itself stays
                // for other instances.
                this.m_subscription.BeginDeleteMonitoredItems(subscriptionHandle.MonitoredItems, this.DefaultRequestSettings, OnDeleteMonitoredItemsComplete, request);
            }
            catch (Exception e)
            {
                request.Fault(e);
            }

            return request;
        }

        /// <summary>
        /// Finishes a delete monitored items operation.
        /// </summary>
        /// <param name="result">The result.</param>        
        /// <returns>The results returned by the server.</returns>
        public List<StatusCode> EndUnsubscribe(IAsyncResult result)
        {
            UnsubscribeAsyncState request = result as UnsubscribeAsyncState;

            if (request == null)
            {
                throw new ArgumentNullException("result");
            }

            AsyncResultBase.WaitForComplete(request);
            return request.Results;
        }

        /// <summary>
        /// Called when the async operation completes.
        /// </summary>
        /// <param name="result">The result.</param>        
        private void OnDeleteMonitoredItemsComplete(IAsyncResult result)
        {
            UnsubscribeAsyncState request = (UnsubscribeAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> values = request.Subscription.EndDeleteMonitoredItems(result);

                // check if cancelled while connecting.
                if (request.Session != this.Session)
                {
                    request.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Results are passed through as the server returned them, one per monitored item.
                request.Results = values;
                request.OperationCompleted();
            }
            catch (Exception e)
            {
                request.Fault(e);
            }
        }

        /// <summary>
        /// Gets the fields for the specified type.
        /// </summary>
        /// <param name="typeId">The type node id.</param>
        /// <param name="selection">The selection.</param>
        /// <param name="settings">The settings used for the operation.</param>
        /// <returns>The type description.</returns>
        public TypeDescription GetTypeDescription(NodeId typeId, TypeDescriptionSelection selection, RequestSettings settings)
        {
            IAsyncResult result = this.BeginGetTypeDescription(typeId, selection, settings, null, null);
            return this.EndGetTypeDescription(result);
        }

        #region BeginGetTypeDescription, EndGetTypeDescription, GetTypeDescriptionAsyncResult Class
        /// <summary>
        /// Begins the get type description.
        /// </summary>
        /// <param name="typeId">The type node id.</param>
        /// <param name="selection">The selection.</param>
        /// <param name="settings">The settings used for the operation.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        public IAsyncResult BeginGetTypeDescription(NodeId typeId, TypeDescriptionSelection selection, RequestSettings settings, AsyncCallback callback, object userData)
        {
            // The trace lines wrap the whole method, so an entry and exit are logged even when an
            // argument check throws.
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginGetTypeDescription()");
            }

            try
            {
                if (NodeId.IsNull(typeId))
                {
                    throw new ArgumentNullException("typeId");
                }

                // Without settings, the session's default request settings and their timeout are
                // used.
                settings = (settings != null) ? settings : this.Session.DefaultRequestSettings;

                GetTypeDescriptionAsyncResult request = new GetTypeDescriptionAsyncResult(callback, userData, settings.OperationTimeout);
                request.RequestSettings = settings;
                request.FullyInherited = selection == TypeDescriptionSelection.FullyInherited;
                request.SuperTypes = new Stack<ReferenceDescription>();
                request.NodesToBrowse = new BrowseDescriptionCollection();
                request.CurrentReferences = new List<ReferenceDescription>();
                request.CurrentIndexes = new List<int>();
                request.Instances = new List<ReferenceDescription>();
                request.InstanceParentIndexes = new List<int>();
                request.Types = new List<TypeDescription>();

                // Only the fully inherited mode walks up the supertypes. Otherwise the stack stays
                // empty and the requested type alone is described.
                if (selection == TypeDescriptionSelection.FullyInherited)
                {
                    request.CurrentType = new ReferenceDescription();
                    request.CurrentType.NodeId = typeId;
                    this.BeginBrowseSuperTypes(request);
                }
                else
                {
                    request.CurrentType = new ReferenceDescription();
                    request.CurrentType.NodeId = typeId;
                    this.BeginBrowseInstanceDeclarationsForType(request);
                }

                return request;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginGetTypeDescription");
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous browse operation.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        public TypeDescription EndGetTypeDescription(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndGetTypeDescription()");
            }

            try
            {
                AsyncResultBase.WaitForComplete(result);
                GetTypeDescriptionAsyncResult request = (GetTypeDescriptionAsyncResult)result;

                // No type is built when the operation completed without constructing one, for
                // example when the type id could not be browsed.
                if (request.Types.Count == 0)
                {
                    return null;
                }

                for (int ii = 0; ii < request.Types.Count; ii++)
                {
                    for (int jj = 0; jj < request.Types[ii].Fields.Count; jj++)
                    {
                        // Paths must be up to date before fields are matched and sorted by
                        // BrowsePath below.
                        request.Types[ii].Fields[jj].UpdatePaths();
                    }
                }

                // The last type added is the one that was requested, because types are built from
                // the base type down to the derived type.
                TypeDescription type = request.Types[request.Types.Count - 1];

                // process inheritance hierarchy.
                if (request.FullyInherited)
                {
                    // Types are walked from the base type to the derived type, so a field that has
                    // the same browse path in a subtype replaces the inherited one and points at
                    // it through OverriddenField.
                    Dictionary<string, TypeFieldDescription> fieldsByPath = new Dictionary<string, TypeFieldDescription>();

                    for (int ii = 0; ii < request.Types.Count; ii++)
                    {
                        for (int jj = 0; jj < request.Types[ii].Fields.Count; jj++)
                        {
                            TypeFieldDescription currentField;

                            if (fieldsByPath.TryGetValue(request.Types[ii].Fields[jj].BrowsePath, out currentField))
                            {
                                request.Types[ii].Fields[jj].OverriddenField = currentField;
                            }

                            fieldsByPath[request.Types[ii].Fields[jj].BrowsePath] = request.Types[ii].Fields[jj];
                        }
                    }

                    // Only the most derived field for each browse path is kept, sorted by path so
                    // the order does not depend on the server's browse order.
                    type.Fields = new List<TypeFieldDescription>(from field in fieldsByPath.Values orderby field.BrowsePath select field);
                }
                else
                {
                    type.Fields = new List<TypeFieldDescription>(from field in type.Fields orderby field.BrowsePath select field);
                }

                return type;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndGetTypeDescription");
                }
            }
        }

        /// <summary>
        /// Browses the super types.
        /// </summary>
        /// <param name="ar">The async result.</param>
        private void BeginBrowseSuperTypes(GetTypeDescriptionAsyncResult ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginBrowseSuperTypes()");
            }

            try
            {
                // Each type visited is pushed before its supertype is browsed. Popping later
                // yields the most basic type first, so Types ends up ordered from the base type to
                // the requested type.
                ar.SuperTypes.Push(ar.CurrentType);

                ar.NodesToBrowse.Clear();

                ar.NodesToBrowse.Add(
                    new BrowseDescription()
                    {
                        NodeId = (NodeId)ar.CurrentType.NodeId,
                        ReferenceTypeId = ReferenceTypeIds.HasSubtype,
                        IncludeSubtypes = true,
                        BrowseDirection = BrowseDirection.Inverse,
                        NodeClassMask = 0,
                        ResultMask = (uint)BrowseResultMask.All
                    });

                this.Session.BeginBrowseList(
                    null,
                    ar.NodesToBrowse,
                    0,
                    ar.RequestSettings,
                    OnBrowseSuperTypesComplete,
                    ar);
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginBrowseSuperTypes");
                }
            }
        }

        /// <summary>
        /// Called when the browse operation completes.
        /// </summary>
        private void OnBrowseSuperTypesComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnBrowseSuperTypesComplete()");
            }

            GetTypeDescriptionAsyncResult ar = (GetTypeDescriptionAsyncResult)result.AsyncState;

            try
            {
                List<List<ReferenceDescription>> referencesList = this.Session.EndBrowseList(result);
                ReferenceDescription supertype = null;

                if (referencesList[0] != null)
                {
                    foreach (ReferenceDescription target in referencesList[0])
                    {
                        // Only the first local HasSubtype target is taken as the supertype.
                        // Targets on other servers are skipped because they cannot be browsed
                        // through this session.
                        if (target.NodeId != null && !target.NodeId.IsAbsolute)
                        {
                            supertype = target;
                            break;
                        }
                    }
                }

                // When no supertype is found, the root of the hierarchy has been reached and
                // construction starts with the last type pushed. With an empty stack there is
                // nothing to describe.
                if (supertype == null)
                {
                    if (ar.SuperTypes.Count == 0)
                    {
                        ar.OperationCompleted();
                        return;
                    }

                    // Popping here gives the top-most type, so fields are collected from the base
                    // type down.
                    ar.CurrentType = ar.SuperTypes.Pop();

                    this.BeginBrowseInstanceDeclarationsForType(ar);
                }
                else
                {
                    ar.CurrentType = supertype;
                    this.BeginBrowseSuperTypes(ar);
                }
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnBrowseSuperTypesComplete");
                }
            }
        }

        /// <summary>
        /// Converts the browse results for a type to a type description.
        /// </summary>
        /// <param name="ar">The async result.</param>
        private void ConstructType(GetTypeDescriptionAsyncResult ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.ConstructType()");
            }

            try
            {
                TypeDescription type = new TypeDescription();
                type.TypeId = (NodeId)ar.CurrentType.NodeId;
                type.BrowseName = ar.CurrentType.BrowseName;
                type.DisplayName = ar.CurrentType.DisplayName;
                type.NodeClass = ar.CurrentType.NodeClass;
                ReadValueIdCollection valuesToRead = new ReadValueIdCollection();
                // The type's own attributes are read again from the server, because the browse
                // results for the type only filled the fields the browse mask asked for.
                valuesToRead.Add(new ReadValueId() { NodeId = type.TypeId, AttributeId = Attributes.BrowseName, UserData = type });
                valuesToRead.Add(new ReadValueId() { NodeId = type.TypeId, AttributeId = Attributes.DisplayName, UserData = type });
                valuesToRead.Add(new ReadValueId() { NodeId = type.TypeId, AttributeId = Attributes.Description, UserData = type });
                valuesToRead.Add(new ReadValueId() { NodeId = type.TypeId, AttributeId = Attributes.NodeClass, UserData = type });

                // Fields are added in the order the instances were found, which keeps each parent
                // index valid for the fields after it.
                type.Fields = new List<TypeFieldDescription>();

                for (int ii = 0; ii < ar.Instances.Count; ii++)
                {
                    TypeFieldDescription field = new TypeFieldDescription();
                    field.FieldId = (NodeId)ar.Instances[ii].NodeId;
                    field.BrowseName = ar.Instances[ii].BrowseName;
                    field.DisplayName = ar.Instances[ii].DisplayName;
                    field.NodeClass = ar.Instances[ii].NodeClass;
                    field.TypeDefinitionId = ar.Instances[ii].TypeDefinition;
                    field.DeclaringType = type;

                    // Parents always come before their children in Instances, so the parent field
                    // already exists in type.Fields when this runs.
                    if (ar.InstanceParentIndexes[ii] != -1)
                    {
                        field.ParentField = type.Fields[ar.InstanceParentIndexes[ii]];
                    }

                    type.Fields.Add(field);

                    valuesToRead.Add(new ReadValueId() { NodeId = field.FieldId, AttributeId = Attributes.BrowseName, UserData = field });
                    valuesToRead.Add(new ReadValueId() { NodeId = field.FieldId, AttributeId = Attributes.DisplayName, UserData = field });
                    valuesToRead.Add(new ReadValueId() { NodeId = field.FieldId, AttributeId = Attributes.Description, UserData = field });
                    valuesToRead.Add(new ReadValueId() { NodeId = field.FieldId, AttributeId = Attributes.DataType, UserData = field });
                    valuesToRead.Add(new ReadValueId() { NodeId = field.FieldId, AttributeId = Attributes.ValueRank, UserData = field });
                }

                // The type built before this one is its direct base type, because types are built
                // from the base down.
                if (ar.Types.Count > 0)
                {
                    type.BaseType = ar.Types[ar.Types.Count - 1];
                    type.BaseTypeId = type.BaseType.TypeId;
                }

                ar.Types.Add(type);

                ar.ValuesToRead = valuesToRead;

                this.Session.BeginRead(
                    valuesToRead,
                    0,
                    OnBrowseReadTypeAttributesComplete,
                    ar);
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.ConstructType");
                }
            }
        }

        /// <summary>
        /// Called when the read operation completes.
        /// </summary>
        private void OnBrowseReadTypeAttributesComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnBrowseReadTypeAttributesComplete()");
            }

            GetTypeDescriptionAsyncResult ar = (GetTypeDescriptionAsyncResult)result.AsyncState;

            try
            {
                List<DataValue> values = this.Session.EndRead(result);

                for (int ii = 0; ii < ar.ValuesToRead.Count; ii++)
                {
                    // The user data on each read tells whether the value belongs to the type or to
                    // a field. Values are matched by position, so ValuesToRead must be the list
                    // that was sent.
                    TypeDescription type = ar.ValuesToRead[ii].UserData as TypeDescription;

                    if (type != null)
                    {
                        switch (ar.ValuesToRead[ii].AttributeId)
                        {
                            case Attributes.BrowseName:
                            {
                                type.BrowseName = values[ii].GetValue<QualifiedName>(null);
                                break;
                            }

                            case Attributes.DisplayName:
                            {
                                type.DisplayName = values[ii].GetValue<LocalizedText>(null);
                                break;
                            }

                            case Attributes.Description:
                            {
                                type.Description = values[ii].GetValue<LocalizedText>(null);
                                break;
                            }

                            case Attributes.NodeClass:
                            {
                                // When NodeClass is missing the value falls back to 0 and not to
                                // the class returned by the browse.
                                type.NodeClass = (NodeClass)values[ii].GetValue<int>(0);
                                break;
                            }
                        }

                        continue;
                    }

                    TypeFieldDescription field = ar.ValuesToRead[ii].UserData as TypeFieldDescription;

                    if (field != null)
                    {
                        switch (ar.ValuesToRead[ii].AttributeId)
                        {
                            case Attributes.BrowseName:
                            {
                                field.BrowseName = values[ii].GetValue<QualifiedName>(null);
                                break;
                            }

                            case Attributes.DisplayName:
                            {
                                field.DisplayName = values[ii].GetValue<LocalizedText>(null);
                                break;
                            }

                            case Attributes.Description:
                            {
                                field.Description = values[ii].GetValue<LocalizedText>(null);
                                break;
                            }

                            case Attributes.DataType:
                            {
                                field.DataTypeId = values[ii].GetValue<NodeId>(null);
                                break;
                            }

                            case Attributes.ValueRank:
                            {
                                // A missing ValueRank is taken as scalar.
                                field.ValueRank = values[ii].GetValue<int>(ValueRanks.Scalar);
                                break;
                            }
                        }

                        continue;
                    }
                }

                if (ar.SuperTypes.Count == 0)
                {
                    ar.OperationCompleted();
                    return;
                }

                // Each constructed type is followed by the next more derived type on the stack.
                // When the stack is empty, the requested type has been built last.
                ar.CurrentType = ar.SuperTypes.Pop();

                this.BeginBrowseInstanceDeclarationsForType(ar);
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnBrowseReadTypeAttributesComplete");
                }
            }
        }

        /// <summary>
        /// Browses the instance declarations for the type.
        /// </summary>
        /// <param name="ar">The async result.</param>
        private void BeginBrowseInstanceDeclarationsForType(GetTypeDescriptionAsyncResult ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginBrowseInstanceDeclarations()");
            }

            try
            {
                // The working lists are reset for each type, so references from the type built
                // before do not carry over.
                ar.NodesToBrowse.Clear();
                ar.CurrentReferences.Clear();
                ar.CurrentIndexes.Clear();

                // The type node is the first reference to browse, and its parent index is -1,
                // which marks children declared directly on the type.
                ar.CurrentReferences.Add(ar.CurrentType);
                ar.CurrentIndexes.Add(-1);

                ar.NodesToBrowse.Add(
                    new BrowseDescription()
                    {
                        NodeId = (NodeId)ar.CurrentType.NodeId,
                        ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                        IncludeSubtypes = true,
                        BrowseDirection = BrowseDirection.Forward,
                        NodeClassMask = (uint)NodeClass.Object | (uint)NodeClass.Variable,
                        ResultMask = (uint)BrowseResultMask.TypeDefinition | (uint)BrowseResultMask.NodeClass | (uint)BrowseResultMask.BrowseName
                    });

                this.Session.BeginBrowseList(
                    null,
                    ar.NodesToBrowse,
                    0,
                    ar.RequestSettings,
                    OnBrowseInstanceDeclarationsComplete,
                    ar);
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginBrowseInstanceDeclarations");
                }
            }
        }

        /// <summary>
        /// Browses the instance declarations for the instance.
        /// </summary>
        /// <param name="ar">The async result.</param>
        private void BeginBrowseInstanceDeclarations(GetTypeDescriptionAsyncResult ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginBrowseInstanceDeclarations()");
            }

            try
            {
                ar.NodesToBrowse.Clear();

                for (int ii = 0; ii < ar.CurrentReferences.Count; ii++)
                {
                    ar.NodesToBrowse.Add(
                        new BrowseDescription()
                        {
                            NodeId = (NodeId)ar.CurrentReferences[ii].NodeId,
                            ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                            IncludeSubtypes = true,
                            BrowseDirection = BrowseDirection.Forward,
                            NodeClassMask = (uint)NodeClass.Object | (uint)NodeClass.Variable,
                            ResultMask = (uint)BrowseResultMask.TypeDefinition | (uint)BrowseResultMask.NodeClass | (uint)BrowseResultMask.BrowseName
                        });
                }

                // construct type if nothing to browse.
                if (ar.NodesToBrowse.Count == 0)
                {
                    // Reached when the previous pass left no references, so the type is built
                    // without another browse.
                    this.ConstructType(ar);
                    return;
                }

                this.Session.BeginBrowseList(
                    null,
                    ar.NodesToBrowse,
                    0,
                    ar.RequestSettings,
                    OnBrowseInstanceDeclarationsComplete,
                    ar);
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginBrowseInstanceDeclarations");
                }
            }
        }

        /// <summary>
        /// Called when the browse operation completes.
        /// </summary>
        private void OnBrowseInstanceDeclarationsComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnBrowseInstanceDeclarationsComplete()");
            }

            GetTypeDescriptionAsyncResult ar = (GetTypeDescriptionAsyncResult)result.AsyncState;

            try
            {
                List<List<ReferenceDescription>> referencesList = this.Session.EndBrowseList(result);

                ar.NodesToBrowse.Clear();
                // The new lists replace the current level, so each pass only browses one level
                // deeper than the last.
                List<ReferenceDescription> references = new List<ReferenceDescription>();
                List<int> typeIndexes = new List<int>();

                for (int ii = 0; ii < referencesList.Count; ii++)
                {
                    List<ReferenceDescription> targets = referencesList[ii];

                    if (targets != null)
                    {
                        foreach (ReferenceDescription target in targets)
                        {
                            // Nodes on other servers and targets without an id are dropped, since
                            // they cannot be browsed further or read through this session.
                            if (target.NodeId == null || target.NodeId.IsAbsolute)
                            {
                                continue;
                            }

                            references.Add(target);
                            // Each child keeps the index of the field it belongs under. The index
                            // is carried from the node it was browsed from, so the field tree can
                            // be rebuilt later.
                            typeIndexes.Add(ar.CurrentIndexes[ii]);
                        }
                    }
                }

                ar.CurrentReferences = references;
                ar.CurrentIndexes = typeIndexes;

                // With no children left to look at, the type is finished and built from the
                // instances collected so far.
                if (ar.CurrentReferences.Count == 0)
                {
                    this.ConstructType(ar);
                    return;
                }

                this.BeginBrowseModellingRules(ar);
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnBrowseInstanceDeclarationsComplete");
                }
            }
        }

        /// <summary>
        /// Browses the modelling rule references.
        /// </summary>
        /// <param name="ar">The async result.</param>
        private void BeginBrowseModellingRules(GetTypeDescriptionAsyncResult ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginBrowseModellingRules()");
            }

            try
            {
                ar.NodesToBrowse.Clear();

                for (int ii = 0; ii < ar.CurrentReferences.Count; ii++)
                {
                    ar.NodesToBrowse.Add(
                        new BrowseDescription()
                        {
                            NodeId = (NodeId)ar.CurrentReferences[ii].NodeId,
                            ReferenceTypeId = ReferenceTypeIds.HasModellingRule,
                            IncludeSubtypes = true,
                            BrowseDirection = BrowseDirection.Forward,
                            NodeClassMask = 0,
                            ResultMask = 0
                        });
                }

                this.Session.BeginBrowseList(
                    null,
                    ar.NodesToBrowse,
                    0,
                    ar.RequestSettings,
                    OnBrowseModellingRulesComplete,
                    ar);
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginBrowseModellingRules");
                }
            }
        }

        /// <summary>
        /// Called when the browse operation completes.
        /// </summary>
        private void OnBrowseModellingRulesComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnBrowseModellingRulesComplete()");
            }

            GetTypeDescriptionAsyncResult ar = (GetTypeDescriptionAsyncResult)result.AsyncState;

            try
            {
                List<List<ReferenceDescription>> referencesList = this.Session.EndBrowseList(result);

                List<ReferenceDescription> references = new List<ReferenceDescription>();
                List<int> typeIndexes = new List<int>();

                for (int ii = 0; ii < referencesList.Count; ii++)
                {
                    if (referencesList[ii] == null)
                    {
                        continue;
                    }

                    bool add = false;

                    // A child with a Mandatory or Optional modelling rule counts as an instance
                    // declaration. Other rules, such as placeholders, are left out.
                    if (referencesList[ii] != null && referencesList[ii].Count > 0)
                    {
                        foreach (ReferenceDescription target in referencesList[ii])
                        {
                            if (target.NodeId == null || target.NodeId.IsAbsolute)
                            {
                                continue;
                            }

                            NodeId modelRule = (NodeId)target.NodeId;

                            if (modelRule == ObjectIds.ModellingRule_Mandatory ||
                                modelRule == ObjectIds.ModellingRule_Optional)
                            {
                                add = true;
                                break;
                            }
                        }
                    }
                    else if (ar.CurrentIndexes[ii] >= 0)
                    {
                        add = true;
                    }

                    if (!add)
                    {
                        continue;
                    }

                    ar.Instances.Add(ar.CurrentReferences[ii]);
                    ar.InstanceParentIndexes.Add(ar.CurrentIndexes[ii]);

                    // Properties are recorded as fields but not browsed further. Other objects and
                    // variables are browsed for their own children on the next pass.
                    if (ar.CurrentReferences[ii].TypeDefinition != VariableTypeIds.PropertyType)
                    {
                        references.Add(ar.CurrentReferences[ii]);
                        // The new parent index points at the instance just added, so its children
                        // link to that field.
                        typeIndexes.Add(ar.InstanceParentIndexes.Count - 1);
                    }
                }

                ar.CurrentReferences = references;
                ar.CurrentIndexes = typeIndexes;

                // This repeats until a pass finds no more children. The browse method then builds
                // the type at once when there is nothing to browse.
                this.BeginBrowseInstanceDeclarations(ar);
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnBrowseModellingRulesComplete");
                }
            }
        }

        /// <summary>
        /// Async result object for the GetTypeDescription operation.
        /// </summary>
        private class GetTypeDescriptionAsyncResult : AsyncResultBase
        {
            /// <summary>
            /// This holds the state of one type description walk, from the supertype chain through
            /// the nested instance declarations.
            /// </summary>
            public GetTypeDescriptionAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            /// <summary>
            /// Gets or sets the session.
            /// </summary>
            /// <value>The session.</value>
            public SessionClient Session { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether [fully inherited].
            /// </summary>
            /// <value>True if the inheritance hierarchy should be processed.</value>
            public bool FullyInherited { get; set; }

            /// <summary>
            /// Gets or sets the request settings.
            /// </summary>
            /// <value>The request settings.</value>
            public RequestSettings RequestSettings { get; set; }

            /// <summary>
            /// Gets or sets the nodes to browse.
            /// </summary>
            public BrowseDescriptionCollection NodesToBrowse { get; set; }

            /// <summary>
            /// Gets or sets the super types.
            /// </summary>
            public Stack<ReferenceDescription> SuperTypes { get; set; }

            /// <summary>
            /// Gets or sets the type.
            /// </summary>
            public ReferenceDescription CurrentType { get; set; }

            /// <summary>
            /// Gets or sets the current references.
            /// </summary>
            /// <value>The current references.</value>
            public List<ReferenceDescription> CurrentReferences { get; set; }

            /// <summary>
            /// Gets or sets the current indexes.
            /// </summary>
            /// <value>The current indexes.</value>
            public List<int> CurrentIndexes { get; set; }

            /// <summary>
            /// Gets or sets the instances.
            /// </summary>
            /// <value>The instances.</value>
            public List<ReferenceDescription> Instances { get; set; }

            /// <summary>
            /// Gets or sets the instance parent indexes.
            /// </summary>
            /// <value>The instance parent indexes.</value>
            public List<int> InstanceParentIndexes { get; set; }

            /// <summary>
            /// Gets or sets the values to read.
            /// </summary>
            /// <value>The values to read.</value>
            public ReadValueIdCollection ValuesToRead { get; set; }

            /// <summary>
            /// Gets or sets the types.
            /// </summary>
            public List<TypeDescription> Types { get; set; }
        }
        #endregion


        #region BeginGetMethodDescription, EndGetMethodDescription, GetMethodDescriptionAsyncResult Class
        /// <summary>
        /// Gets the method description for the specified method.
        /// </summary>
        /// <param name="methodId">The method node id.</param>
        /// <returns>The description for the method.</returns>
        public MethodDescription GetMethodDescription(NodeId methodId)
        {
            IAsyncResult result = this.BeginGetMethodDescription(methodId, null, null, null, null);
            return this.EndGetMethodDescription(result);
        }

        /// <summary>
        /// Gets the method description for the specified method.
        /// </summary>
        /// <param name="methodId">The method node id.</param>
        /// <param name="settings">The settings used for the operation.</param>
        /// <returns>The description for the method.</returns>
        public MethodDescription GetMethodDescription(NodeId methodId, RequestSettings settings)
        {
            IAsyncResult result = this.BeginGetMethodDescription(methodId, null, settings, null, null);
            return this.EndGetMethodDescription(result);
        }

        /// <summary>
        /// Gets the method description for the specified child method.
        /// </summary>
        /// <param name="objectId">The parent object node id.</param>
        /// <param name="browsePath">The browse path to the method.</param>
        /// <param name="settings">The settings used for the operation.</param>
        /// <returns>The description for the method.</returns>
        public MethodDescription GetMethodDescription(NodeId objectId, IList<QualifiedName> browsePath, RequestSettings settings)
        {
            IAsyncResult result = this.BeginGetMethodDescription(objectId, browsePath, settings, null, null);
            return this.EndGetMethodDescription(result);
        }

        /// <summary>
        /// Begins the get method description.
        /// </summary>
        /// <param name="methodId">The method id.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        public IAsyncResult BeginGetMethodDescription(NodeId methodId, AsyncCallback callback, object userData)
        {
            return this.BeginGetMethodDescription(methodId, null, null, callback, userData);
        }

        /// <summary>
        /// Begins the get method description.
        /// </summary>
        /// <param name="methodId">The method id.</param>
        /// <param name="settings">The settings used for the operation.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        public IAsyncResult BeginGetMethodDescription(NodeId methodId, RequestSettings settings, AsyncCallback callback, object userData)
        {
            return this.BeginGetMethodDescription(methodId, null, settings, callback, userData);
        }

        /// <summary>
        /// Begins the get method description.
        /// </summary>
        /// <param name="startingNodeId">The method id.</param>
        /// <param name="browsePath">The browse path to the method.</param>
        /// <param name="settings">The settings used for the operation.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns></returns>
        public IAsyncResult BeginGetMethodDescription(NodeId startingNodeId, IList<QualifiedName> browsePath, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginGetMethodDescription()");
            }

            try
            {
                // A starting node is required even when a browse path is given, because every path
                // starts from it.
                if (NodeId.IsNull(startingNodeId))
                {
                    throw new ArgumentNullException("startingNodeId");
                }
                BrowsePathCollection paths = new BrowsePathCollection();

                if (browsePath != null)
                {
                    BrowsePath path = new BrowsePath();
                    path.StartingNode = startingNodeId;

                    foreach (QualifiedName element in browsePath)
                    {
                        path.RelativePath.Elements.Add(
                            new RelativePathElement()
                            {
                                ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                                IsInverse = false,
                                IncludeSubtypes = true,
                                TargetName = element
                            });
                    }

                    paths.Add(path);
                }

                BrowsePath inputArguments = new BrowsePath();
                inputArguments.StartingNode = startingNodeId;

                // Without a browse path the starting node is taken to be the method itself, and
                // the property is looked up right under it.
                if (paths.Count > 0)
                {
                    // Both the method path and the argument property path start from the same
                    // node, so the method's relative path is copied in front of the HasProperty
                    // step.
                    inputArguments.RelativePath.Elements.AddRange(paths[0].RelativePath.Elements);
                }

                inputArguments.RelativePath.Elements.Add(
                    new RelativePathElement()
                    {
                        ReferenceTypeId = ReferenceTypeIds.HasProperty,
                        IsInverse = false,
                        IncludeSubtypes = true,
                        TargetName = (QualifiedName)BrowseNames.InputArguments
                    });

                paths.Add(inputArguments);

                BrowsePath outputArguments = new BrowsePath();
                outputArguments.StartingNode = startingNodeId;

                // By now paths holds the method path (when one was given) plus the input arguments
                // path. A count above one therefore means a browse path exists at index 0 and must
                // be put in front. Example: without a browse path the count is 1 and the output
                // path starts at the method node.
                if (paths.Count > 1)
                {
                    outputArguments.RelativePath.Elements.AddRange(paths[0].RelativePath.Elements);
                }

                outputArguments.RelativePath.Elements.Add(
                    new RelativePathElement()
                    {
                        ReferenceTypeId = ReferenceTypeIds.HasProperty,
                        IsInverse = false,
                        IncludeSubtypes = true,
                        TargetName = (QualifiedName)BrowseNames.OutputArguments
                    });

                paths.Add(outputArguments);

                settings = (settings != null) ? settings : this.Session.DefaultRequestSettings;

                GetMethodDescriptionAsyncResult request = new GetMethodDescriptionAsyncResult(callback, userData, settings.OperationTimeout);
                request.RequestSettings = settings;
                request.PathsToTranslate = paths;
                request.MethodNodeId = startingNodeId;

                // All paths go in one translate request, and their order decides how the results
                // are read.
                this.Session.BeginTranslateBrowsePath(request.PathsToTranslate, OnGetMethodDescriptionsTranslateComplete, request);

                return request;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginGetMethodDescription");
                }
            }
        }

        /// <summary>
        /// Finish the get method description.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>The description for the method.</returns>
        public MethodDescription EndGetMethodDescription(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndGetMethodDescription()");
            }

            try
            {
                AsyncResultBase.WaitForComplete(result);

                // The cast expects the result from BeginGetMethodDescription. Any other type
                // throws.
                GetMethodDescriptionAsyncResult asyncResult = (GetMethodDescriptionAsyncResult)result;

                MethodDescription description = new MethodDescription();
                description.MethodId = asyncResult.MethodNodeId;
                description.BrowseName = asyncResult.BrowseName;
                description.DisplayName = asyncResult.DisplayName;
                description.Description = asyncResult.Description;
                // Argument arrays stay null when the method has no such property or it could not
                // be resolved.
                description.InputArguments = asyncResult.InputArguments;
                description.OutputArguments = asyncResult.OutputArguments;

                return description;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndGetMethodDescription");
                }
            }
        }

        /// <summary>
        /// Called when the translates the browse paths to method attributes.
        /// </summary>
        private void OnGetMethodDescriptionsTranslateComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnGetMethodDescriptionsTranslateComplete()");
            }

            GetMethodDescriptionAsyncResult asyncResult = (GetMethodDescriptionAsyncResult)result.AsyncState;

            try
            {
                List<BrowsePathResult> results = this.Session.EndTranslateBrowsePath(result);
                int index = 0;

                // There are three paths only when a browse path to the method was given. Result 0
                // then resolves the method node itself, and the input and output argument results
                // move up by one. Example: with a browse path the indexes are method 0, input 1
                // and output 2; without one they are input 0 and output 1.
                if (asyncResult.PathsToTranslate.Count == 3)
                {
                    // The method node is required, so a failed or partial resolution faults the
                    // whole request. A missing argument property only leaves its node id null.
                    if (results[0].StatusCode != StatusCodes.Good)
                    {
                        asyncResult.Fault(results[0].StatusCode);
                        return;
                    }

                    if (results[0].Targets.Count == 0 ||
                        results[0].Targets[0].RemainingPathIndex != uint.MaxValue ||
                        results[0].Targets[0].TargetId.IsAbsolute)
                    {
                        asyncResult.Fault(StatusCodes.BadNodeIdUnknown);
                        return;
                    }

                    // From here on the method id is the translated node, not the starting node
                    // that was passed in.
                    asyncResult.MethodNodeId = (NodeId)results[index].Targets[0].TargetId;
                    index++;
                }

                if (results[index].StatusCode == StatusCodes.Good &&
                    results[index].Targets.Count > 0 &&
                    results[index].Targets[0].RemainingPathIndex == uint.MaxValue &&
                    !results[index].Targets[0].TargetId.IsAbsolute)
                {
                    asyncResult.InputArgumentsNodeId = (NodeId)results[index].Targets[0].TargetId;
                }

                // The index moves forward even when the input arguments did not resolve, so the
                // output arguments result is always read from the next slot.
                index++;

                if (results[index].StatusCode == StatusCodes.Good &&
                    results[index].Targets.Count > 0 &&
                    results[index].Targets[0].RemainingPathIndex == uint.MaxValue &&
                    !results[index].Targets[0].TargetId.IsAbsolute)
                {
                    asyncResult.OutputArgumentsNodeId = (NodeId)results[index].Targets[0].TargetId;
                }

                // The order of this list is what the read completion depends on, because it reads
                // the results by position.
                ReadValueIdCollection attributesToRead = new ReadValueIdCollection();
                attributesToRead.Add(new ReadValueId() { NodeId = asyncResult.MethodNodeId, AttributeId = Attributes.BrowseName });
                attributesToRead.Add(new ReadValueId() { NodeId = asyncResult.MethodNodeId, AttributeId = Attributes.DisplayName });
                attributesToRead.Add(new ReadValueId() { NodeId = asyncResult.MethodNodeId, AttributeId = Attributes.Description });

                // A property that was not found is not read, so the result positions shift for the
                // values that follow.
                if (!NodeId.IsNull(asyncResult.InputArgumentsNodeId))
                {
                    attributesToRead.Add(new ReadValueId() { NodeId = asyncResult.InputArgumentsNodeId, AttributeId = Attributes.Value });
                }

                if (!NodeId.IsNull(asyncResult.OutputArgumentsNodeId))
                {
                    attributesToRead.Add(new ReadValueId() { NodeId = asyncResult.OutputArgumentsNodeId, AttributeId = Attributes.Value });
                }

                asyncResult.AttributesToRead = attributesToRead;

                this.Session.BeginRead(
                    attributesToRead,
                    0,
                    TimestampsToReturn.Neither,
                    asyncResult.RequestSettings,
                    OnGetMethodDescriptionsReadComplete,
                    asyncResult);
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnGetMethodDescriptionsTranslateComplete");
                }
            }
        }

        /// <summary>
        /// Called when the read method attributes completes.
        /// </summary>
        private void OnGetMethodDescriptionsReadComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                // The placeholder in this trace text is never filled in.
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnGetMethodDescriptionsReadComplete(SessionId={0})");
            }

            GetMethodDescriptionAsyncResult asyncResult = (GetMethodDescriptionAsyncResult)result.AsyncState;

            try
            {
                List<DataValue> results = this.Session.EndRead(result);

                // Results come back in the order they were queued: three method attributes first,
                // then the input and output values only if their node ids were found. The same
                // null checks decide the order here, so both places must stay in step.
                int index = 0;
                asyncResult.BrowseName = results[index++].GetValue<QualifiedName>(default(QualifiedName));
                asyncResult.DisplayName = results[index++].GetValue<LocalizedText>(default(LocalizedText));
                asyncResult.Description = results[index++].GetValue<LocalizedText>(default(LocalizedText));

                if (!NodeId.IsNull(asyncResult.InputArgumentsNodeId))
                {
                    asyncResult.InputArguments = results[index++].GetValue<Argument[]>(null);
                }

                if (!NodeId.IsNull(asyncResult.OutputArgumentsNodeId))
                {
                    asyncResult.OutputArguments = results[index++].GetValue<Argument[]>(null);
                }

                asyncResult.OperationCompleted();
            }
            catch (Exception e)
            {
                asyncResult.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnGetMethodDescriptionsReadComplete");
                }
            }
        }

        /// <summary>
        /// Async result object for the GetMethodDescription operation.
        /// </summary>
        private class GetMethodDescriptionAsyncResult : AsyncResultBase
        {
            /// <summary>
            /// This holds the state of one method description request across the translate and read
            /// steps.
            /// </summary>
            public GetMethodDescriptionAsyncResult(AsyncCallback callback, object userData, int timeout)
                : base(callback, userData, timeout)
            {
            }

            /// <summary>
            /// Gets or sets the request settings.
            /// </summary>
            /// <value>The request settings.</value>
            public RequestSettings RequestSettings { get; set; }

            /// <summary>
            /// Gets or sets the method node id.
            /// </summary>
            public NodeId MethodNodeId { get; set; }

            /// <summary>
            /// Gets or sets the input arguments node id.
            /// </summary>
            public NodeId InputArgumentsNodeId { get; set; }

            /// <summary>
            /// Gets or sets the output arguments node id.
            /// </summary>
            public NodeId OutputArgumentsNodeId { get; set; }

            /// <summary>
            /// Gets or sets the browse paths.
            /// </summary>
            public BrowsePathCollection PathsToTranslate { get; set; }

            /// <summary>
            /// Gets or sets the attributes to read.
            /// </summary>
            public ReadValueIdCollection AttributesToRead { get; set; }

            /// <summary>
            /// Gets or sets the name of the method.
            /// </summary>
            public QualifiedName BrowseName { get; set; }

            /// <summary>
            /// Gets or sets the display name of the method.
            /// </summary>
            public LocalizedText DisplayName { get; set; }

            /// <summary>
            /// Gets or sets the description of the method.
            /// </summary>
            public LocalizedText Description { get; set; }

            /// <summary>
            /// Gets or sets the input arguments.
            /// </summary>
            public Argument[] InputArguments { get; set; }

            /// <summary>
            /// Gets or sets the output arguments.
            /// </summary>
            public Argument[] OutputArguments { get; set; }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns the model handle for an instance or a handle.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="instanceOrHandle">The instance or a handle to a model instance.</param>
        /// <returns>The model handle with its mappings.</returns>
        private ModelHandle GetModelHandle(Session session, object instanceOrHandle)
        {
            // An existing handle is reused so that node ids resolved earlier and earlier results
            // stay attached to it.
            ModelHandle handle = instanceOrHandle as ModelHandle;

            if (handle == null)
            {
                handle = ModelMapper.GetModelHandle(session.NamespaceUris, instanceOrHandle);
            }

            // A handle that has no mappings is filled in from its instance, using its own mapper
            // when it has one and the default mapper when not.
            if (handle.Mappings == null || handle.Mappings.Count == 0)
            {
                ModelHandle mappedHandle = null;

                if (handle.Mapper != null)
                {
                    // Namespace URIs come from the session, so namespace indexes in the mappings
                    // match this server's table.
                    mappedHandle = handle.Mapper.GetModelHandle(session.NamespaceUris, handle.Instance);
                }
                else
                {
                    mappedHandle = ModelMapper.GetModelHandle(session.NamespaceUris, handle.Instance);
                }

                handle.Mappings.AddRange(mappedHandle.Mappings);
            }

            return handle;
        }

        /// <summary>
        /// Builds the browse paths for the accessible mappings.
        /// </summary>
        /// <param name="rootId">The node from which the paths start.</param>
        /// <param name="mappings">The mappings.</param>
        /// <param name="results">The results for each mapping.</param>
        /// <returns>The browse paths; the user data holds the mapping index.</returns>
        private List<BrowsePath> GetBrowsePaths(NodeId rootId, IList<ModelMapping> mappings, IList<StatusCode> results)
        {
            List<BrowsePath> paths = new List<BrowsePath>();

            for (int ii = 0; ii < mappings.Count; ii++)
            {
                ModelMapping mapping = mappings[ii];
                results.Add(StatusCodes.Good);

                // Mappings with an access level of 0 are never translated, read, written or
                // monitored.
                if (mapping.AccessLevel == 0)
                {
                    continue;
                }

                BrowsePath path = new BrowsePath();
                path.StartingNode = rootId;
                // The mapping index travels in UserData because paths are built only for
                // accessible mappings, so a path's position does not match the mapping's position.
                path.UserData = ii;

                if (mapping.BrowsePath != null)
                {
                    foreach (QualifiedName browseName in mapping.BrowsePath)
                    {
                        path.RelativePath.Elements.Add(
                            new RelativePathElement()
                            {
                                ReferenceTypeId = ReferenceTypeIds.HierarchicalReferences,
                                IncludeSubtypes = true,
                                IsInverse = false,
                                TargetName = browseName
                            });
                    }
                }

                paths.Add(path);
            }

            return paths;
        }

        /// <summary>
        /// Builds the values to read for the mappings with a known node id.
        /// </summary>
        /// <param name="rootId">The root of the mapping.</param>
        /// <param name="mappings">The mappings.</param>
        /// <param name="results">The results for each mapping.</param>
        /// <returns>The values to read; the user data holds the mapping index.</returns>
        private List<ReadValueId> GetReadValueIds(NodeId rootId, IList<ModelMapping> mappings, IList<StatusCode> results)
        {
            List<ReadValueId> valuesToRead = new List<ReadValueId>();

            for (int ii = 0; ii < mappings.Count; ii++)
            {
                ModelMapping mapping = mappings[ii];
                results.Add(StatusCodes.Good);

                // Only mappings that already have a node id are read here. The others are handled
                // after translation.
                if (mapping.AccessLevel == 0 || NodeId.IsNull(mapping.NodeId))
                {
                    continue;
                }

                ReadValueId valueToRead = new ReadValueId();

                valueToRead.NodeId = mapping.NodeId;
                valueToRead.AttributeId = (mapping.AttributeId == 0) ? Attributes.Value : mapping.AttributeId;
                valueToRead.UserData = ii;

                valuesToRead.Add(valueToRead);
            }

            return valuesToRead;
        }

        /// <summary>
        /// Builds the values to write for the mappings with a known node id.
        /// </summary>
        /// <param name="rootId">The root of the mapping.</param>
        /// <param name="mappings">The mappings.</param>
        /// <param name="results">The results for each mapping.</param>
        /// <returns>The values to write; the user data holds the mapping index.</returns>
        private List<WriteValue> GetWriteValues(NodeId rootId, IList<ModelMapping> mappings, IList<StatusCode> results)
        {
            List<WriteValue> valuesToWrite = new List<WriteValue>();

            for (int ii = 0; ii < mappings.Count; ii++)
            {
                ModelMapping mapping = mappings[ii];
                results.Add(StatusCodes.Good);

                if (mapping.AccessLevel == 0 || NodeId.IsNull(mapping.NodeId))
                {
                    continue;
                }

                // The value to write is taken from the application object through the mapper. A
                // bad status from the mapper, such as BadNotReadable for a mapping without the
                // read bit, is recorded for the mapping, and nothing is sent for it.
                DataValue value = ModelMapper.GetValue(this.Session, mapping);

                if (StatusCode.IsBad(value.StatusCode))
                {
                    results[ii] = value.StatusCode;
                    continue;
                }

                WriteValue valueToWrite = new WriteValue();

                valueToWrite.NodeId = mapping.NodeId;
                valueToWrite.AttributeId = (mapping.AttributeId == 0) ? Attributes.Value : mapping.AttributeId;
                // Only the wrapped value is copied into a new DataValue, so the status and
                // timestamps from the local value are not sent to the server.
                valueToWrite.Value = new DataValue();
                valueToWrite.Value.WrappedValue = value.WrappedValue;
                valueToWrite.UserData = ii;

                valuesToWrite.Add(valueToWrite);
            }

            return valuesToWrite;
        }

        /// <summary>
        /// Builds the monitored items for the mappings with a known node id.
        /// </summary>
        /// <param name="rootId">The root of the mapping.</param>
        /// <param name="handle">The model handle.</param>
        /// <param name="samplingInterval">The sampling interval for each monitored item.</param>
        /// <param name="results">The results for each mapping.</param>
        /// <returns>The monitored items.</returns>
        private List<MonitoredItem> GetMonitoredItems(NodeId rootId, ModelHandle handle, double samplingInterval, IList<StatusCode> results)
        {
            List<MonitoredItem> monitoredItems = new List<MonitoredItem>();

            for (int ii = 0; ii < handle.Mappings.Count; ii++)
            {
                ModelMapping mapping = handle.Mappings[ii];
                results.Add(StatusCodes.Good);

                if (mapping.AccessLevel == 0 || NodeId.IsNull(mapping.NodeId))
                {
                    continue;
                }

                // An attribute id of 0 means the mapping did not name one, and the Value attribute
                // is used.
                DataMonitoredItem monitoredItem = new DataMonitoredItem(mapping.NodeId, (mapping.AttributeId == 0) ? Attributes.Value : mapping.AttributeId);
                monitoredItem.SamplingInterval = samplingInterval;
                monitoredItem.QueueSize = 0;
                monitoredItem.DiscardOldest = true;
                // UserData ties each item back to its handle and mapping index, so data changes
                // and create results can find the mapping.
                monitoredItem.UserData = new MonitoredModelMapping() { Handle = handle, Index = ii };

                monitoredItems.Add(monitoredItem);
            }

            return monitoredItems;
        }

        /// <summary>
        /// Updates the node id of a mapping with the result of a translate operation.
        /// </summary>
        /// <param name="index">The index of the mapping.</param>
        /// <param name="mapping">The mapping.</param>
        /// <param name="result">The translate result.</param>
        /// <param name="ar">The async result.</param>
        /// <returns>True if the node id was updated.</returns>
        private bool SetNodeId(int index, ModelMapping mapping, BrowsePathResult result, ModelManagerAsyncResult ar)
        {
            // The mapping is left unchanged on every failure path, so the caller can skip it and
            // keep going with the other mappings while the reason stays in LastResults at the
            // mapping's index.
            if (StatusCode.IsBad(result.StatusCode))
            {
                ar.Handle.LastResults[index] = result.StatusCode;
                return false;
            }

            if (result.Targets == null || result.Targets.Count == 0)
            {
                ar.Handle.LastResults[index] = StatusCodes.BadNodeIdUnknown;
                return false;
            }

            // RemainingPathIndex is uint.MaxValue only when the whole path resolved, so any
            // smaller value means the target was reached only in part and the node id cannot be
            // used.
            if (result.Targets[0].RemainingPathIndex < int.MaxValue)
            {
                ar.Handle.LastResults[index] = StatusCodes.BadNodeIdUnknown;
                return false;
            }

            // The resolved node id is stored on the mapping itself, so later reads, writes or
            // subscriptions through the same handle skip translation for this mapping.
            mapping.NodeId = (NodeId)result.Targets[0].TargetId;
            mapping.StatusCode = StatusCodes.Good;
            return true;
        }

        /// <summary>
        /// Stores the async state for the read operation.
        /// </summary>
        /// <remarks>Contains all the information required to comple the request.</remarks>
        private class ReadAsyncState : ModelManagerAsyncResult
        {
            /// <summary>
            /// The values that to read from the server.
            /// </summary>
            public List<ReadValueId> ValuesToRead;

            /// <summary>
            /// Initializes the object with its callback data.
            /// </summary>
            public ReadAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }
        }

        /// <summary>
        /// Stores the async state for the write operation.
        /// </summary>
        /// <remarks>Contains all the information required to comple the request.</remarks>
        private class WriteAsyncState : ModelManagerAsyncResult
        {
            /// <summary>
            /// The values to be written.
            /// </summary>
            public List<WriteValue> ValuesToWrite;

            /// <summary>
            /// Initializes the object with its callback data.
            /// </summary>
            public WriteAsyncState(AsyncCallback callback, object userData, int timeout)
            :
                base(callback, userData, timeout)
            {
            }
        }

        /// <summary>
        /// Stores the async state for the subscribe operation.
        /// </summary>
        /// <remarks>Contains all the information required to comple the request.</remarks>
        private class SubscribeAsyncState : ModelManagerAsyncResult
        {
            /// <summary>
            /// The subscription that the monitored items will be added to.
            /// </summary>
            public Subscription Subscription;

            /// <summary>
            /// The sampling interval for the monitored items.
            /// </summary>
            public double SamplingInterval;

            /// <summary>
            /// The items to be monitored.
            /// </summary>
            public List<MonitoredItem> MonitoredItems;

            /// <summary>
            /// The result to be returned to the client.
            /// </summary>
            public ModelSubscription Result;

            /// <summary>
            /// Initializes the object with its callback data.
            /// </summary>
            public SubscribeAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }
        }

        /// <summary>
        /// Stores the async state for the unsubscribe operation.
        /// </summary>
        /// <remarks>Contains all the information required to comple the request.</remarks>
        private class UnsubscribeAsyncState : AsyncResultBase
        {
            /// <summary>
            /// The session that the request was sent to.
            /// </summary>
            public Session Session;

            /// <summary>
            /// The subscription that monitored items are to be removed from.
            /// </summary>
            public Subscription Subscription;

            /// <summary>
            /// The subscription handle specifies the monitored items to be removed.
            /// </summary>
            public ModelSubscription SubscriptionHandle;

            /// <summary>
            /// Any errors returned from the server.
            /// </summary>
            public List<StatusCode> Results;

            /// <summary>
            /// Initializes the object with its callback data.
            /// </summary>
            public UnsubscribeAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }
        }

        /// <summary>
        /// Stores the mapping at a particular index in a model table.
        /// </summary>
        private class MonitoredModelMapping
        {
            /// <summary>
            /// The handle which identifies the model instance.
            /// </summary>
            public ModelHandle Handle;

            /// <summary>
            /// The index of the mapping in the model table.
            /// </summary>
            public int Index;
        }

        /// <summary>
        /// Used as the result 
        /// </summary>
        private class ModelManagerAsyncResult : AsyncResultBase
        {
            /// <summary>
            /// The session that the request was sent to.
            /// </summary>
            public Session Session;

            /// <summary>
            /// The node from which the mapping paths are based.
            /// </summary>
            public NodeId RootId;

            /// <summary>
            /// An instance of object whose mappings have been read or a handle to
            /// a set of mappings previously read.
            /// </summary>
            public object InstanceOrHandle;

            /// <summary>
            /// A handle which identifies the set of mappings for an instance.
            /// </summary>
            public ModelHandle Handle;

            /// <summary>
            /// The nodes/attributes to read in the request.
            /// </summary>
            public List<BrowsePath> PathsToTranslate;

            /// <summary>
            /// Initializes the object with its callback data.
            /// </summary>
            public ModelManagerAsyncResult(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }
        }
        #endregion
    }
}
