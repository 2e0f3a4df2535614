using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Provides access services for a UA file.
    /// </summary>
    public class FileModel : SessionMethodHelper
    {
        #region Public Properties

        /// <summary>
        /// The fileNode on which the methods are called.
        /// </summary>
        /// <value>The file node id.</value>
        public NodeId FileNodeId { get; set; }

        /// <summary>
        /// The node id of the size property. 
        /// </summary>
        /// <value>The length node id or Null.NodeId if no such property exists.</value>
        public NodeId FileLengthNodeId { get; set; }

        #endregion

        #region Construtors

        /// <summary>
        /// Initializes an instance of the object with default settings.
        /// </summary>
        /// <param name="application">The Application object that owns the session pool.</param>
        public FileModel(
            ApplicationInstanceBase application)
        : base(application)
        {
        }

        /// <summary>
        /// Attaches the object to an existing session.
        /// </summary>
        /// <param name="session">The session that object should be attached to.</param>
        public FileModel(Session session)
        : base(session)
        {
        }

        #endregion   

        #region Open

        /// <summary>
        /// Invokes the Open method.
        /// </summary>
        /// <param name="mode">Determines whether the file is opened for reading, writing or both.</param>
        /// <returns>A unique handle assigned to the open file</returns>
        public uint Open(FileAccessModes mode)
        {
            // begin operation.
            IAsyncResult result = BeginOpen(
                mode,
                0,
                null,
                null);

            // wait until operation completes.
            return EndOpen(result);
        }

        /// <summary>
        /// Invokes the Open method.
        /// </summary>
        /// <param name="mode">Determines whether the file is opened for reading, writing or both.</param>
        /// <returns>A unique handle assigned to the open file</returns>
        public uint Open(
            FileAccessModes mode,
            int timeout)
        {
            // begin operation.
            IAsyncResult result = BeginOpen(
                mode,
                timeout,
                null,
                null);

            // wait until operation completes.
            return EndOpen(result);
        }

        #region OpenAsyncState Class
        /// <remarks />
        private class OpenAsyncState : AsyncResultBase
        {
            public Session Session = null;
            public FileAccessModes Mode;
            public uint FileHandle = 0;            
            public DateTime Deadline;

            public OpenAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }
        }
        #endregion

        /// <summary>
        /// Begins an asynchronous operation to Open.
        /// </summary>
        public IAsyncResult BeginOpen(
            FileAccessModes mode,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {
            // Zero or a negative value means "use the default", so the blocking overloads pass 0
            // to get DefaultRequestSettings.OperationTimeout.
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }

            // create context.
            OpenAsyncState ar = new OpenAsyncState(callback, callbackData, timeout);

            // save session.
            ar.Session = Session;

            // save mode.
            ar.Mode = mode;

            // save deadline.
            ar.Deadline = DateTime.UtcNow.AddMilliseconds(timeout);

            // check whether session exists.
            if (!IsConnected)
            {
                // The call goes on in OnOpenConnectComplete, once the connection exists.
                BeginConnect(OnOpenConnectComplete, ar);
                // Session is read again after BeginConnect because connecting may create or
                // replace it; the callbacks compare this copy with the current Session.
                ar.Session = Session;
                return ar;
            }

            // invoke open method.
            try
            {
                // set method input parameters.
                List<Variant> inputArguments = new List<Variant>();
                // The access mode is sent as a single byte, the type the Open method takes for its
                // mode argument.
                inputArguments.Add((byte)ar.Mode);

                // begin open operation.
                ar.Session.BeginCall(
                    FileNodeId,
                    MethodIds.FileType_Open,
                    inputArguments,
                    GetRequestSettings(ar.Deadline),
                    OnOpenCallComplete,
                    ar);
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }

            // return the results.
            return ar;
        }

        /// <summary>
        /// Finishes an asynchronous operation to Open.
        /// </summary>
        public uint EndOpen(IAsyncResult result)
        {
            // The "as" cast gives null for a foreign IAsyncResult; the type test below rejects
            // that before the wait uses it.
            OpenAsyncState ar = result as OpenAsyncState;

            if (!(result is OpenAsyncState))
            {
                // An IAsyncResult that did not come from BeginOpen is reported as an argument
                // error, even when it is not null.
                throw new ArgumentNullException("result");
            }

            // wait for operation to complete.
            AsyncResultBase.WaitForComplete(ar);

            // return the results.
            return ar.FileHandle;
        }

        /// <summary>
        /// Called when the connect operation completes.
        /// </summary>
        private void OnOpenConnectComplete(IAsyncResult result)
        {
            OpenAsyncState ar = (OpenAsyncState)result.AsyncState;

            // complete connect operation.
            try
            {
                ar.Session.EndConnect(result);

                // If Session has been replaced while connecting, the operation belongs to a
                // session that is no longer current and is abandoned.
                if (ar.Session != this.Session)
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // set method input parameters.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add((byte)ar.Mode);

                // begin open operation.
                ar.Session.BeginCall(
                    FileNodeId,
                    MethodIds.FileType_Open,
                    inputArguments,
                    GetRequestSettings(ar.Deadline),
                    OnOpenCallComplete,
                    ar);
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Called when the call operation completes.
        /// </summary>
        private void OnOpenCallComplete(IAsyncResult result)
        {
            OpenAsyncState ar = (OpenAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> results;
                List<Variant> outputArguments;

                // complete call operation.
                StatusCode error = ar.Session.EndCall(
                    result, 
                    out results,
                    out outputArguments);

                // A result that arrives on a session that has since been replaced is discarded, so
                // it is never reported as current.
                if (ar.Session != this.Session)
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }
                
                // check for error.
                if (error.IsBad())
                {
                    ar.Fault(error);
                    return;
                }
                
                // A good status with no output argument gives no file handle, so this is treated
                // as an unknown response rather than returning 0.
                if (outputArguments == null || outputArguments.Count < 1)
                {
                    ar.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }
                
                // The default of 0 is returned when the output argument is not a uint.
                ar.FileHandle = outputArguments[0].GetValue<uint>(0);                
                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Gets the request settings to use with the Server object.
        /// </summary>
        /// <returns>The request settings.</returns>
        private RequestSettings GetRequestSettings(DateTime deadline)
        {
            // The time left before the deadline becomes the timeout of the request. For example, a
            // 5000 ms deadline with 1200 ms spent on connecting leaves 3800 ms for the call.
            double time = (deadline-DateTime.UtcNow).TotalMilliseconds;

            // Once the deadline has passed, no request is sent; the TimeoutException is caught by
            // the caller and faults the operation.
            if (time <= 0)
            {
                throw new TimeoutException();
            }

            RequestSettings settings = new RequestSettings();
            // The cast is safe because the time left is always below the original int timeout.
            settings.OperationTimeout = (int)time;
            settings.DiagnosticsMasks = DefaultRequestSettings.DiagnosticsMasks;
            settings.MaxOperationsPerRequest = DefaultRequestSettings.MaxOperationsPerRequest;
            return settings;
        }
        #endregion

        #region Close

        /// <summary>
        /// Invokes the Close method.
        /// </summary>
        /// <param name="fileHandle">The file handle returned by Open.</param>
        public void Close(uint fileHandle)
        {
            // begin operation.
            IAsyncResult result = BeginClose(
                fileHandle,
                0,
                null,
                null);

            // wait until operation completes.
            EndClose(result);
        }

        /// <summary>
        /// Invokes the Close method.
        /// </summary>
        /// <param name="fileHandle">The file handle returned by Open.</param>
        public void Close(
            uint fileHandle,
            int timeout)
        {
            // begin operation.
            IAsyncResult result = BeginClose(
                fileHandle,
                timeout,
                null,
                null);

            // wait until operation completes.
            EndClose(result);
        }

        #region CloseAsyncState Class
        /// <remarks />
        private class CloseAsyncState : AsyncResultBase
        {
            public Session Session = null;
            public uint FileHandle;            
            public DateTime Deadline;

            public CloseAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }
        }
        #endregion

        /// <summary>
        /// Begins an asynchronous operation to Close.
        /// </summary>
        public IAsyncResult BeginClose(
            uint fileHandle,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }

            // create context.
            CloseAsyncState ar = new CloseAsyncState(callback, callbackData, timeout);

            // save session.
            ar.Session = Session;

            // save handle.
            ar.FileHandle = fileHandle;           

            // save deadline.
            ar.Deadline = DateTime.UtcNow.AddMilliseconds(timeout);

            // check whether session exists.
            if (!IsConnected)
            {
                BeginConnect(OnCloseConnectComplete, ar);
                ar.Session = Session;
                return ar;
            }

            // invoke close method.
            try
            {
                // set method input parameters.
                List<Variant> inputArguments = new List<Variant>();
                // The handle is the one returned by Open; the server uses it to know which open
                // file to close.
                inputArguments.Add(ar.FileHandle);

                // begin close operation.
                ar.Session.BeginCall(
                    FileNodeId,
                    MethodIds.FileType_Close,
                    inputArguments,
                    GetRequestSettings(ar.Deadline),
                    OnCloseCallComplete,
                    ar);
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }

            // return the results.
            return ar;
        }

        /// <summary>
        /// Finishes an asynchronous operation to Close.
        /// </summary>
        public void EndClose(IAsyncResult result)
        {
            CloseAsyncState ar = result as CloseAsyncState;

            if (!(result is CloseAsyncState))
            {
                throw new ArgumentNullException("result");
            }

            // wait for operation to complete.
            AsyncResultBase.WaitForComplete(ar);            
        }

        /// <summary>
        /// Called when the connect operation completes.
        /// </summary>
        private void OnCloseConnectComplete(IAsyncResult result)
        {
            CloseAsyncState ar = (CloseAsyncState)result.AsyncState;

            // complete connect operation.
            try
            {
                ar.Session.EndConnect(result);

                if (ar.Session != this.Session)
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // set method input parameters.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(ar.FileHandle);

                // begin close operation.
                ar.Session.BeginCall(
                    FileNodeId,
                    MethodIds.FileType_Close,
                    inputArguments,
                    GetRequestSettings(ar.Deadline),
                    OnCloseCallComplete,
                    ar);
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Called when the call operation completes.
        /// </summary>
        private void OnCloseCallComplete(IAsyncResult result)
        {
            CloseAsyncState ar = (CloseAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> results;
                List<Variant> outputArguments;

                // complete call operation.
                StatusCode error = ar.Session.EndCall(
                    result, 
                    out results,
                    out outputArguments);

                if (ar.Session != this.Session)
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }
                
                // check for error.
                if (error.IsBad())
                {
                    ar.Fault(error);
                    return;
                }

                // The session is closed only after a successful Close, when MustCloseSession is
                // set.
                if (MustCloseSession)
                {
                    Disconnect();
                }

                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }
        }
        #endregion

        #region GetLength

        /// <summary>
        /// Gets the length of the file.
        /// </summary>
        public long GetLength()
        {
            return GetLength(0);
        }

        /// <summary>
        /// Gets the length of the file.
        /// </summary>
        public long GetLength(int timeout)
        {
            // begin operation.
            IAsyncResult result = BeginGetLength(
                timeout,
                null,
                null);

            // wait until operation completes.
            return EndGetLength(result);
        }

        #region GetLengthAsyncState Class
        /// <remarks />
        private class GetLengthAsyncState : AsyncResultBase
        {
            public Session Session = null;
            public long Length;            
            public DateTime Deadline;

            public GetLengthAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }
        }
        #endregion

        /// <summary>
        /// Begins an asynchronous operation to GetLength.
        /// </summary>
        public IAsyncResult BeginGetLength(
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }

            // create context.
            GetLengthAsyncState ar = new GetLengthAsyncState(callback, callbackData, timeout);

            // save session.
            ar.Session = Session;            

            // save deadline.
            ar.Deadline = DateTime.UtcNow.AddMilliseconds(timeout);

            // check whether session exists.
            if (!IsConnected)
            {
                // GetLength goes through DoGetLength after connecting, so it may need a translate
                // step before the read.
                BeginConnect(OnGetLengthConnectComplete, ar);
                ar.Session = Session;
                return ar;
            }

            // request the length.
            try
            {
                // DoGetLength either reads the size right away or first resolves its node id; the
                // callback completes the operation in both cases.
                DoGetLength(ar);
                return ar;
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }

            // return the results.
            return ar;
        }

        /// <summary>
        /// Finishes an asynchronous operation to GetLength.
        /// </summary>
        public long EndGetLength(IAsyncResult result)
        {
            GetLengthAsyncState ar = result as GetLengthAsyncState;

            if (!(result is GetLengthAsyncState))
            {
                throw new ArgumentNullException("result");
            }

            // wait for operation to complete.
            AsyncResultBase.WaitForComplete(ar);

            // return the results.
            return ar.Length;
        }

        /// <summary>
        /// Does the get length async.
        /// </summary>
        private void DoGetLength(GetLengthAsyncState ar)
        {
            // need to search because the property node id is unknown.
            if (NodeId.IsNull(FileLengthNodeId))
            {
                // create the browse path.
                BrowsePath browsePath = new BrowsePath();
                browsePath.StartingNode = FileNodeId;
                // The size is located as a property named "Size" reached by a forward HasProperty
                // reference from the file node, with subtypes excluded.
                browsePath.RelativePath.Elements.Add(new RelativePathElement() { 
                    ReferenceTypeId = ReferenceTypeIds.HasProperty,
                    IsInverse = false,
                    IncludeSubtypes = false,
                    TargetName = new QualifiedName("Size")
                });

                // translate the path.
                List<BrowsePath> browsePaths = new List<BrowsePath>();
                browsePaths.Add(browsePath);
                
                // No RequestSettings are passed here, so this step is not bounded by the deadline
                // the way the read is.
                this.Session.BeginTranslateBrowsePath(
                    browsePaths, 
                    OnGetLengthTranslateComplete, 
                    ar);

                return;
            }
            
            // create the read value id.
            ReadValueId valueToRead = new ReadValueId();
            valueToRead.NodeId = FileLengthNodeId;
            valueToRead.AttributeId = Attributes.Value;
            
            // create the read list.
            List<ReadValueId> valuesToRead = new List<ReadValueId>();
            valuesToRead.Add(valueToRead);
            
            // The value is read with no timestamps, since only the number is used.
            this.Session.BeginRead(
                valuesToRead,
                0,
                TimestampsToReturn.Neither,
                GetRequestSettings(ar.Deadline),
                OnGetLengthReadComplete,
                ar);

            return;
        }

        /// <summary>
        /// Called when the connect operation completes.
        /// </summary>
        private void OnGetLengthConnectComplete(IAsyncResult result)
        {
            GetLengthAsyncState ar = (GetLengthAsyncState)result.AsyncState;

            // complete connect operation.
            try
            {
                ar.Session.EndConnect(result);

                if (ar.Session != this.Session)
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                DoGetLength(ar);
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Called when the translate operation completes.
        /// </summary>
        private void OnGetLengthTranslateComplete(IAsyncResult result)
        {
            GetLengthAsyncState ar = (GetLengthAsyncState)result.AsyncState;

            // complete translation.
            try
            {
                List<BrowsePathResult> results = ar.Session.EndTranslateBrowsePath(result);

                if (ar.Session != this.Session)
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check results.
                if (results == null || results.Count == 0 || results[0].StatusCode.IsBad())
                {
                    // The result is -1 rather than a fault when the Size property cannot be found,
                    // so callers must treat -1 as "length unknown".
                    ar.Length = -1;
                    ar.OperationCompleted();
                    return;
                }

                // check targets.
                if (results[0].Targets == null || results[0].Targets.Count == 0 || NodeId.IsNull(results[0].Targets[0].TargetId) || results[0].Targets[0].TargetId.IsAbsolute)
                {
                    // A target that is null, or is absolute (held on another server), cannot be
                    // read through this session, so the length is reported as unknown.
                    ar.Length = -1;
                    ar.OperationCompleted();
                    return;
                }

                // The resolved id is cached on the object, so later calls skip the translate step
                // and read the property directly.
                FileLengthNodeId = (NodeId)results[0].Targets[0].TargetId;
                // FileLengthNodeId is now set, so this second pass takes the read branch and
                // cannot loop back into translation.
                DoGetLength(ar);
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Called when a read operation completes.
        /// </summary>
        private void OnGetLengthReadComplete(IAsyncResult result)
        {
            GetLengthAsyncState ar = (GetLengthAsyncState)result.AsyncState;

            // complete read operation.
            try
            {
                List<DataValue> values = ar.Session.EndRead(result);

                if (ar.Session != this.Session)
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }
                
                // check for error.
                if (values == null || values.Count == 0 || values[0].StatusCode.IsBad())
                {
                    ar.Length = -1;
                    ar.OperationCompleted();
                    return;
                }

                // When the value cannot be read as a ulong, the UInt64.MaxValue default lands in
                // the branch below and gives -1.
                ulong length = values[0].GetValue<ulong>(UInt64.MaxValue);
                
                // A size above Int64.MaxValue cannot be held in a long, so it is reported as -1,
                // the same value used when the size is unknown.
                if (length > Int64.MaxValue)
                {
                    ar.Length = -1;
                }
                else
                {
                    ar.Length = (long)length;
                }
                
                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }
        }
        #endregion

        #region GetPosition

        /// <summary>
        /// Gets the current position of a file.
        /// </summary>
        /// <param name="fileHandle">The handle for the open file.</param>
        public ulong GetPosition(uint fileHandle)
        {
            // begin operation.
            IAsyncResult result = BeginGetPosition(
                fileHandle,
                0,
                null,
                null);

            // wait until operation completes.
            return EndGetPosition(result);
        }

        /// <summary>
        /// Gets the current position of a file.
        /// </summary>
        /// <param name="fileHandle">The handle for the open file.</param>
        public ulong GetPosition(
            uint fileHandle,
            int timeout)
        {
            // begin operation.
            IAsyncResult result = BeginGetPosition(
                fileHandle,
                timeout,
                null,
                null);

            // wait until operation completes.
            return EndGetPosition(result);
        }

        #region GetPositionAsyncState Class
        /// <remarks />
        private class GetPositionAsyncState : AsyncResultBase
        {
            public Session Session = null;
            public uint FileHandle;
            public ulong Position = 0;            
            public DateTime Deadline;

            public GetPositionAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }
        }
        #endregion

        /// <summary>
        /// Begins an asynchronous operation to GetPosition.
        /// </summary>
        public IAsyncResult BeginGetPosition(
            uint fileHandle,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }

            // create context.
            GetPositionAsyncState ar = new GetPositionAsyncState(callback, callbackData, timeout);

            // save session.
            ar.Session = Session;

            // save handle.
            ar.FileHandle = fileHandle;           

            // save deadline.
            ar.Deadline = DateTime.UtcNow.AddMilliseconds(timeout);

            // check whether session exists.
            if (!IsConnected)
            {
                // Once connected, OnGetPositionConnectComplete sends the GetPosition call.
                BeginConnect(OnGetPositionConnectComplete, ar);
                ar.Session = Session;
                return ar;
            }

            // invoke getPosition method.
            try
            {
                // set method input parameters.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(ar.FileHandle);

                // begin getPosition operation.
                ar.Session.BeginCall(
                    FileNodeId,
                    MethodIds.FileType_GetPosition,
                    inputArguments,
                    GetRequestSettings(ar.Deadline),
                    OnGetPositionCallComplete,
                    ar);
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }

            // return the results.
            return ar;
        }

        /// <summary>
        /// Finishes an asynchronous operation to GetPosition.
        /// </summary>
        public ulong EndGetPosition(IAsyncResult result)
        {
            GetPositionAsyncState ar = result as GetPositionAsyncState;

            if (!(result is GetPositionAsyncState))
            {
                throw new ArgumentNullException("result");
            }

            // wait for operation to complete.
            AsyncResultBase.WaitForComplete(ar);

            // return the results.
            return ar.Position;
        }

        /// <summary>
        /// Called when the connect operation completes.
        /// </summary>
        private void OnGetPositionConnectComplete(IAsyncResult result)
        {
            GetPositionAsyncState ar = (GetPositionAsyncState)result.AsyncState;

            // complete connect operation.
            try
            {
                ar.Session.EndConnect(result);

                if (ar.Session != this.Session)
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // set method input parameters.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(ar.FileHandle);

                // begin getPosition operation.
                ar.Session.BeginCall(
                    FileNodeId,
                    MethodIds.FileType_GetPosition,
                    inputArguments,
                    GetRequestSettings(ar.Deadline),
                    OnGetPositionCallComplete,
                    ar);
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Called when the call operation completes.
        /// </summary>
        private void OnGetPositionCallComplete(IAsyncResult result)
        {
            GetPositionAsyncState ar = (GetPositionAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> results;
                List<Variant> outputArguments;

                // complete call operation.
                StatusCode error = ar.Session.EndCall(
                    result, 
                    out results,
                    out outputArguments);

                if (ar.Session != this.Session)
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }
                
                // check for error.
                if (error.IsBad())
                {
                    ar.Fault(error);
                    return;
                }
                
                // With no output argument there is no position to return, so the operation faults
                // instead of reporting 0.
                if (outputArguments == null || outputArguments.Count < 1)
                {
                    ar.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }
                
                // The default of 0 is returned if the output argument is not a ulong.
                ar.Position = outputArguments[0].GetValue<ulong>(0);                
                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }
        }
        #endregion

        #region SetPosition
        
        /// <summary>
        /// Sets the current position of a file.
        /// </summary>
        /// <param name="fileHandle">The file's handle.</param>
        /// <param name="position">The desired by position.</param>
        public void SetPosition(uint fileHandle, ulong position)
        {
            // begin operation.
            IAsyncResult result = BeginSetPosition(
                fileHandle,
                position,
                0,
                null,
                null);

            // wait until operation completes.
            EndSetPosition(result);
        }

        /// <summary>
        /// Sets the current position of a file.
        /// </summary>
        /// <param name="fileHandle">The file's handle.</param>
        /// <param name="position">The desired by position.</param>
        public void SetPosition(
            uint fileHandle,
            ulong position,
            int timeout)
        {
            // begin operation.
            IAsyncResult result = BeginSetPosition(
                fileHandle,
                position,
                timeout,
                null,
                null);

            // wait until operation completes.
            EndSetPosition(result);
        }

        #region SetPositionAsyncState Class
        /// <remarks />
        private class SetPositionAsyncState : AsyncResultBase
        {
            public Session Session = null;
            public uint FileHandle;
            public ulong Position;            
            public DateTime Deadline;

            public SetPositionAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }
        }
        #endregion

        /// <summary>
        /// Begins an asynchronous operation to SetPosition.
        /// </summary>
        public IAsyncResult BeginSetPosition(
            uint fileHandle,
            ulong position,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }

            // create context.
            SetPositionAsyncState ar = new SetPositionAsyncState(callback, callbackData, timeout);

            // save session.
            ar.Session = Session;

            // save handle.
            ar.FileHandle = fileHandle;

            // save position.
            ar.Position = position;

            // save deadline.
            ar.Deadline = DateTime.UtcNow.AddMilliseconds(timeout);

            // check whether session exists.
            if (!IsConnected)
            {
                BeginConnect(OnSetPositionConnectComplete, ar);
                ar.Session = Session;
                return ar;
            }

            // invoke setPosition method.
            try
            {
                // set method input parameters.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(ar.FileHandle);
                // The position is sent as a ulong after the handle; the argument order must match
                // the method's input signature.
                inputArguments.Add(ar.Position);

                // begin setPosition operation.
                ar.Session.BeginCall(
                    FileNodeId,
                    MethodIds.FileType_SetPosition,
                    inputArguments,
                    GetRequestSettings(ar.Deadline),
                    OnSetPositionCallComplete,
                    ar);
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }

            // return the results.
            return ar;
        }

        /// <summary>
        /// Finishes an asynchronous operation to SetPosition.
        /// </summary>
        public void EndSetPosition(IAsyncResult result)
        {
            SetPositionAsyncState ar = result as SetPositionAsyncState;

            if (!(result is SetPositionAsyncState))
            {
                throw new ArgumentNullException("result");
            }

            // wait for operation to complete.
            AsyncResultBase.WaitForComplete(ar);            
        }

        /// <summary>
        /// Called when the connect operation completes.
        /// </summary>
        private void OnSetPositionConnectComplete(IAsyncResult result)
        {
            SetPositionAsyncState ar = (SetPositionAsyncState)result.AsyncState;

            // complete connect operation.
            try
            {
                ar.Session.EndConnect(result);

                if (ar.Session != this.Session)
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // set method input parameters.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(ar.FileHandle);
                inputArguments.Add(ar.Position);

                // begin setPosition operation.
                ar.Session.BeginCall(
                    FileNodeId,
                    MethodIds.FileType_SetPosition,
                    inputArguments,
                    GetRequestSettings(ar.Deadline),
                    OnSetPositionCallComplete,
                    ar);
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Called when the call operation completes.
        /// </summary>
        private void OnSetPositionCallComplete(IAsyncResult result)
        {
            SetPositionAsyncState ar = (SetPositionAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> results;
                List<Variant> outputArguments;

                // complete call operation.
                StatusCode error = ar.Session.EndCall(
                    result, 
                    out results,
                    out outputArguments);

                if (ar.Session != this.Session)
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }
                
                // check for error.
                if (error.IsBad())
                {
                    ar.Fault(error);
                    return;
                }

                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }
        }
        #endregion

        #region Read
        
        /// <summary>
        /// Reads a sequence of bytes from a file.
        /// </summary>
        /// <param name="fileHandle">The file handle.</param>
        /// <param name="bytesToRead">The number of bytes to read.</param>
        /// <param name="timeout">The time out.</param>
        /// <returns></returns>
        public byte[] Read(
            uint fileHandle,
            int bytesToRead,
            int timeout)
        {
            // begin operation.
            IAsyncResult result = BeginRead(
                fileHandle,
                bytesToRead,
                timeout,
                null,
                null);

            // wait until operation completes.
            return EndRead(result);
        }

        #region ReadAsyncState Class
        /// <remarks />
        private class ReadAsyncState : AsyncResultBase
        {
            public Session Session = null;
            public uint FileHandle;
            public int BytesToRead = 0;
            public byte[] BytesRead = null;            
            public DateTime Deadline;

            public ReadAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }
        }
        #endregion

        /// <summary>
        /// Begins an asynchronous operation to Read.
        /// </summary>
        public IAsyncResult BeginRead(
            uint fileHandle,
            int bytesToRead,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }

            // create context.
            ReadAsyncState ar = new ReadAsyncState(callback, callbackData, timeout);

            // save session.
            ar.Session = Session;

            // save handle.
            ar.FileHandle = fileHandle;

            // save byte count.
            ar.BytesToRead = bytesToRead;

            // save deadline.
            ar.Deadline = DateTime.UtcNow.AddMilliseconds(timeout);

            // check whether session exists.
            if (!IsConnected)
            {
                BeginConnect(OnReadConnectComplete, ar);
                ar.Session = Session;
                return ar;
            }

            // invoke read method.
            try
            {
                // set method input parameters.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(ar.FileHandle);
                // The count is sent as an int after the handle, in the order the Read method
                // expects.
                inputArguments.Add(ar.BytesToRead);

                // begin read operation.
                ar.Session.BeginCall(
                    FileNodeId,
                    MethodIds.FileType_Read,
                    inputArguments,
                    GetRequestSettings(ar.Deadline),
                    OnReadCallComplete,
                    ar);
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }

            // return the results.
            return ar;
        }

        /// <summary>
        /// Finishes an asynchronous operation to Read.
        /// </summary>
        public byte[] EndRead(IAsyncResult result)
        {
            ReadAsyncState ar = result as ReadAsyncState;

            if (!(result is ReadAsyncState))
            {
                throw new ArgumentNullException("result");
            }

            // wait for operation to complete.
            AsyncResultBase.WaitForComplete(ar);

            // return the results.
            return ar.BytesRead;
        }

        /// <summary>
        /// Called when the connect operation completes.
        /// </summary>
        private void OnReadConnectComplete(IAsyncResult result)
        {
            ReadAsyncState ar = (ReadAsyncState)result.AsyncState;

            // complete connect operation.
            try
            {
                ar.Session.EndConnect(result);

                if (ar.Session != this.Session)
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // set method input parameters.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(ar.FileHandle);
                inputArguments.Add(ar.BytesToRead);

                // begin read operation.
                ar.Session.BeginCall(
                    FileNodeId,
                    MethodIds.FileType_Read,
                    inputArguments,
                    GetRequestSettings(ar.Deadline),
                    OnReadCallComplete,
                    ar);
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Called when the call operation completes.
        /// </summary>
        private void OnReadCallComplete(IAsyncResult result)
        {
            ReadAsyncState ar = (ReadAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> results;
                List<Variant> outputArguments;

                // complete call operation.
                StatusCode error = ar.Session.EndCall(
                    result, 
                    out results,
                    out outputArguments);

                if (ar.Session != this.Session)
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }
                
                // check for error.
                if (error.IsBad())
                {
                    ar.Fault(error);
                    return;
                }
                
                if (outputArguments == null || outputArguments.Count < 1)
                {
                    ar.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }
                
                // A value that is not a byte array gives null, so callers of EndRead must handle a
                // null result as well as an empty one.
                ar.BytesRead = outputArguments[0].GetValue<byte[]>(null);                
                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }
        }
        #endregion

        #region Write
        
        /// <summary>
        /// Writes a sequence of bytes to a file.
        /// </summary>
        /// <param name="fileHandle">The file handle.</param>
        /// <param name="bytesToWrite">The bytes to write.</param>
        /// <param name="timeout">The time out.</param>
        public void Write(
            uint fileHandle,
            byte[] bytesToWrite,
            int timeout)
        {
            // begin operation.
            IAsyncResult result = BeginWrite(
                fileHandle,
                bytesToWrite,
                timeout,
                null,
                null);

            // wait until operation completes.
            EndWrite(result);
        }

        #region WriteAsyncState Class
        /// <remarks />
        private class WriteAsyncState : AsyncResultBase
        {
            public Session Session = null;
            public uint FileHandle;
            public byte[] BytesToWrite = null;
            public DateTime Deadline;

            public WriteAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }
        }
        #endregion

        /// <summary>
        /// Begins an asynchronous operation to Write.
        /// </summary>
        public IAsyncResult BeginWrite(
            uint fileHandle,
            byte[] bytesToWrite,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }

            // create context.
            WriteAsyncState ar = new WriteAsyncState(callback, callbackData, timeout);

            // save session.
            ar.Session = Session;

            // save handle.
            ar.FileHandle = fileHandle;

            // save data.
            ar.BytesToWrite = bytesToWrite;

            // save deadline.
            ar.Deadline = DateTime.UtcNow.AddMilliseconds(timeout);

            // check whether session exists.
            if (!IsConnected)
            {
                // Write connects first when needed, then sends the data in OnWriteConnectComplete.
                BeginConnect(OnWriteConnectComplete, ar);
                ar.Session = Session;
                return ar;
            }

            // invoke write method.
            try
            {
                // set method input parameters.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(ar.FileHandle);
                // The byte array is stored by reference, so changing it before the call is sent
                // changes the data that gets written.
                inputArguments.Add(ar.BytesToWrite);

                // begin write operation.
                ar.Session.BeginCall(
                    FileNodeId,
                    MethodIds.FileType_Write,
                    inputArguments,
                    GetRequestSettings(ar.Deadline),
                    OnWriteCallComplete,
                    ar);
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }

            // return the results.
            return ar;
        }

        /// <summary>
        /// Finishes an asynchronous operation to Write.
        /// </summary>
        public void EndWrite(IAsyncResult result)
        {
            WriteAsyncState ar = result as WriteAsyncState;

            if (!(result is WriteAsyncState))
            {
                throw new ArgumentNullException("result");
            }

            // wait for operation to complete.
            AsyncResultBase.WaitForComplete(ar);            
        }

        /// <summary>
        /// Called when the connect operation completes.
        /// </summary>
        private void OnWriteConnectComplete(IAsyncResult result)
        {
            WriteAsyncState ar = (WriteAsyncState)result.AsyncState;

            // complete connect operation.
            try
            {
                ar.Session.EndConnect(result);

                if (ar.Session != this.Session)
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // set method input parameters.
                List<Variant> inputArguments = new List<Variant>();
                inputArguments.Add(ar.FileHandle);
                inputArguments.Add(ar.BytesToWrite);

                // begin write operation.
                ar.Session.BeginCall(
                    FileNodeId,
                    MethodIds.FileType_Write,
                    inputArguments,
                    GetRequestSettings(ar.Deadline),
                    OnWriteCallComplete,
                    ar);
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }
        }

        /// <summary>
        /// Called when the call operation completes.
        /// </summary>
        private void OnWriteCallComplete(IAsyncResult result)
        {
            WriteAsyncState ar = (WriteAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> results;
                List<Variant> outputArguments;

                // complete call operation.
                StatusCode error = ar.Session.EndCall(
                    result, 
                    out results,
                    out outputArguments);

                if (ar.Session != this.Session)
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }
                
                // check for error.
                if (error.IsBad())
                {
                    ar.Fault(error);
                    return;
                }

                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                // mark operation as completed with unexpected error.
                ar.Fault(e);
            }
        }
        #endregion
    }
}
