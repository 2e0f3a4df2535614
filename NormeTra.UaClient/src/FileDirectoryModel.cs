using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Provides access to file and directory methods.
    /// </summary>
    public class FileDirectoryModel : SessionMethodHelper
    {
        /// <summary>
        /// Creates a new instance with the global configuration of the Application.
        /// </summary>
        public FileDirectoryModel(ApplicationInstanceBase application)
        :
            base(application)
        {
        }

        /// <summary>
        /// Creates a new instance that uses the specified session.
        /// </summary>
        public FileDirectoryModel(Session session)
        : 
            base(session)
        {
        }

        #region CreateDirectory

        /// <summary>
        /// Creates the directory.
        /// </summary>
        /// <param name="parentId">The parent id.</param>
        /// <param name="directoryName">Name of the directory.</param>
        /// <returns>The node id of the new directory.</returns>
        public NodeId CreateDirectory(
            NodeId parentId,
            string directoryName)
        {
            IAsyncResult result = BeginCreateDirectory(
                parentId,
                directoryName,
                0,
                null,
                null);

            return EndCreateDirectory(result);
        }

        /// <summary>
        /// Begins an asynchronous call to CreateDirectory method on the FileDirectoryType node.
        /// </summary>
        /// <param name="parentId">The parent id.</param>
        /// <param name="directoryName">Name of the directory.</param>
        /// <param name="timeout">The operation timeout.</param>
        /// <param name="callback">The callback to invoke when the operation completes.</param>
        /// <param name="callbackData">Arbitrary data associated with the result object.</param>
        /// <returns>
        /// Returns the completion status that must be passed to the EndCreateDirectory method.
        /// </returns>
        public IAsyncResult BeginCreateDirectory(
            NodeId parentId,
            string  directoryName,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {
            // Zero or a negative timeout means use the default operation timeout, so the blocking
            // overloads pass 0 to pick up the default.
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }

            // The deadline is fixed now, before any connect attempt, so the time spent connecting
            // counts against the same timeout.
            var operation = new CreateDirectoryAsyncState(callback, callbackData, timeout)
            {
                Session = Session,
                ParentId = parentId,
                DirectoryName = directoryName,
                Deadline = DateTime.UtcNow.AddMilliseconds(timeout),
            };

            // connect before invoking the method.
            if (!IsConnected)
            {
                // The connect callback, not this method, issues the call once the connection
                // completes, so the operation is returned here without invoking anything yet.
                BeginConnect(OnCreateDirectoryConnectComplete, operation);
                // The session is captured again after BeginConnect because connecting may replace
                // the session object; the callbacks later compare this reference with the current
                // Session to detect a session swapped out mid-operation.
                operation.Session = Session;
                return operation;
            }

            // invoke the method.
            try
            {
                // The argument order must match the server method's input signature;
                // CreateDirectory takes only the directory name.
                var inputArguments = new List<Variant>();
                inputArguments.Add(directoryName);

                // The method is called on the parent directory node, so parentId is the object the
                // call targets and is not sent as an argument.
                operation.Session.BeginCall(
                    parentId,
                    MethodIds.FileDirectoryType_CreateDirectory,
                    inputArguments,
                    GetRequestSettings(operation.Deadline),
                    OnCreateDirectoryCallComplete,
                    operation);
            }
            catch (Exception e)
            {
                // Faulting the operation, rather than rethrowing, lets the exception surface to
                // the caller when it calls EndCreateDirectory.
                operation.Fault(e);
            }

            return operation;
        }

        /// <summary>
        /// Carries the inputs, deadline and result of one CreateDirectory call between the Begin
        /// method, the callbacks and the End method. NewNodeId stays null until the call succeeds.
        /// </summary>
        private class CreateDirectoryAsyncState : AsyncResultBase
        {
            public Session Session;
            public NodeId ParentId = null;
            public string  DirectoryName = null;
            public NodeId NewNodeId = null;
            public DateTime Deadline;

            public CreateDirectoryAsyncState(AsyncCallback callback, object callbackData, int timeout) 
            : 
                base(callback, callbackData, timeout)
            {
            }
        }

        /// <summary>
        /// Finishes an asynchronous call to CreateDirectory method on the FileDirectoryType node.
        /// </summary>
        /// <param name="result">The result returned from the BeginCreateDirectory method.</param>
        /// <returns>The node id of the new directory.</returns>
        /// <exception cref="ArgumentNullException">Thrown if result is null.</exception>
        public NodeId EndCreateDirectory(
            IAsyncResult result)
        {
            var operation = result as CreateDirectoryAsyncState;

            // Both a null result and a result from a different Begin method fail this type test,
            // and both are reported as ArgumentNullException.
            if (!(result is CreateDirectoryAsyncState))
            {
                throw new ArgumentNullException(nameof(result));
            }

            // wait for the operation to complete.
            AsyncResultBase.WaitForComplete(operation);

            // return output parameters.
             return operation.NewNodeId;
        }

        private void OnCreateDirectoryConnectComplete(IAsyncResult result)
        {
            // AsyncState is the operation object passed to BeginConnect or BeginCall, so this cast
            // holds only for results produced by this class.
            var operation = (CreateDirectoryAsyncState)result.AsyncState;

            try
            {
                operation.Session.EndConnect(result);

                // If the helper's Session was replaced while connecting, this operation belongs to
                // a stale session and is abandoned rather than sent on a session the caller no
                // longer uses.
                if (!Object.ReferenceEquals(operation.Session, Session))
                {
                    operation.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                var inputArguments = new List<Variant>();
                inputArguments.Add(operation.DirectoryName);

                operation.Session.BeginCall(
                    operation.ParentId,
                    MethodIds.FileDirectoryType_CreateDirectory,
                    inputArguments,
                    GetRequestSettings(operation.Deadline),
                    OnCreateDirectoryCallComplete,
                    operation);
            }
            catch (Exception e)
            {
                operation.Fault(e);
            }
        }   

        private void OnCreateDirectoryCallComplete(IAsyncResult result)
        {
            var operation = (CreateDirectoryAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> inputArgumentResults = null;
                List<Variant> outputArguments = null;
                StatusCode error = operation.Session.EndCall(result, out inputArgumentResults, out outputArguments);

                // The same session check is repeated after the call returns, so a result that
                // arrives on a replaced session is reported as abandoned even if the server
                // succeeded.
                if (!Object.ReferenceEquals(operation.Session, Session))
                {
                    operation.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for error.
                if (error.IsBad())
                {
                    operation.Fault(error);
                    return;
                }

                // check for missing output arguments.
                if (outputArguments == null || outputArguments.Count < 1)
                {
                    operation.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                // extract output arguments.
                operation.NewNodeId = outputArguments[0].GetValue<NodeId>(null);

                // operation completed.
                operation.OperationCompleted();
            }
            catch (Exception e)
            {
                operation.Fault(e);
            }
            
        }

        /// <summary>
        /// Builds request settings from the time left until the deadline, so the connect step and
        /// the call share one timeout budget. For example, with a 5000 ms timeout and 1200 ms spent
        /// connecting, the call gets about 3800 ms.
        /// </summary>
        private RequestSettings GetRequestSettings(DateTime deadline)
        {
            // TotalMilliseconds is fractional; the cast below truncates it, so 0.7 ms left would
            // become a zero timeout. That is why anything at or below zero is rejected first.
            double timeout = (deadline - DateTime.UtcNow).TotalMilliseconds;

            // When the deadline has already passed, the TimeoutException is thrown here and caught
            // by the caller's try block, which faults the operation instead of sending a request.
            if (timeout <= 0)
            {
                throw new TimeoutException();
            }

            return new RequestSettings()
            {
                OperationTimeout = (int)timeout,
                DiagnosticsMasks = DefaultRequestSettings.DiagnosticsMasks,
                MaxOperationsPerRequest = DefaultRequestSettings.MaxOperationsPerRequest
            };
        }

        #endregion

        #region CreateFile

        /// <summary>
        /// Creates the file without opening it.
        /// </summary>
        /// <param name="parentId">The parent id.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>The id of the new file.</returns>
        public NodeId CreateFile(
            NodeId parentId,
            string fileName)
        {
            // Receives the handle only because EndCreateFile requires it; the file is not opened
            // here, so the handle is discarded.
            uint fileHandle;

            IAsyncResult result = BeginCreateFile(
                parentId,
                fileName,
                false,
                0,
                null,
                null);

            return EndCreateFile(result, out fileHandle);
        }

        /// <summary>
        /// Creates the file with the option of opening it.
        /// </summary>
        /// <param name="parentId">The parent id.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="openFile">if set to <c>true</c> the file is opened for writing.</param>
        /// <param name="timeout">The operation timeout.</param>
        /// <param name="fileHandle">The file handle if the openFile parameter is true.</param>
        /// <returns>The id of the new file.</returns>
        public NodeId CreateFile(
            NodeId parentId,
            string fileName,
            bool openFile,
            int timeout,
            out uint fileHandle)
        {
            // A timeout of 0 or less falls back to the default operation timeout inside
            // BeginCreateFile.
            IAsyncResult result = BeginCreateFile(parentId, fileName, openFile, timeout, null, null);
            return EndCreateFile(result, out fileHandle);
        }

        /// <summary>
        /// Begins an asynchronous call to CreateFile method on the FileDirectoryType node.
        /// </summary>
        /// <param name="parentId">The parent id.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="openFile">if set to <c>true</c> the file is opened after creation.</param>
        /// <param name="timeout">The operation timeout.</param>
        /// <param name="callback">The callback to invoke when the operation completes.</param>
        /// <param name="callbackData">Arbitrary data associated with the result object.</param>
        /// <returns>
        /// Returns the completion status that must be passed to the EndCreateFile method.
        /// </returns>
        public IAsyncResult BeginCreateFile(
            NodeId parentId,
            string fileName,
            bool openFile,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }

            var operation = new CreateFileAsyncState(callback, callbackData, timeout)
            {
                Session = Session,
                ParentId = parentId,
                FileName = fileName,
                OpenFile = openFile,
                Deadline = DateTime.UtcNow.AddMilliseconds(timeout),
            };

            // connect before invoking the method.
            if (!IsConnected)
            {
                BeginConnect(OnCreateFileConnectComplete, operation);
                operation.Session = Session;
                return operation;
            }

            // invoke the method.
            try
            {
                var inputArguments = new List<Variant>();
                inputArguments.Add(fileName);
                // CreateFile expects the name first and then the open flag; swapping them would
                // not match the server method's signature.
                inputArguments.Add(openFile);

                operation.Session.BeginCall(
                    parentId,
                    MethodIds.FileDirectoryType_CreateFile,
                    inputArguments,
                    GetRequestSettings(operation.Deadline),
                    OnCreateFileCallComplete,
                    operation);
            }
            catch (Exception e)
            {
                operation.Fault(e);
            }

            return operation;
        }

        /// <summary>
        /// Holds one CreateFile request and its two results. FileHandle stays 0 unless the call
        /// succeeds and returns a handle.
        /// </summary>
        private class CreateFileAsyncState : AsyncResultBase
        {
            public Session Session;
            public NodeId ParentId;
            public string  FileName = null;
            public bool    OpenFile = false;
            public NodeId NewNodeId = null;
            public uint   FileHandle = 0;
            public DateTime Deadline;

            public CreateFileAsyncState(AsyncCallback callback, object callbackData, int timeout)
            :
                base(callback, callbackData, timeout)
            {
            }
        }

        /// <summary>
        /// Finishes an asynchronous call to CreateFile method on the FileDirectoryType node.
        /// </summary>
        /// <param name="result">The result returned from the BeginCreateFile method.</param>
        /// <param name="fileHandle">The file handle, if the OpenFile parameter was true.</param>
        /// <returns>The id of the new file.</returns>
        /// <exception cref="ArgumentNullException">Thrown if result is null.</exception>
        public NodeId EndCreateFile(
            IAsyncResult result,
            out uint fileHandle)
        {
            // The out parameter is assigned first because C# requires it to be set even if the
            // argument check below throws.
            fileHandle = 0;
            var operation = result as CreateFileAsyncState;

            if (operation == null)
            {
                throw new ArgumentNullException(nameof(result));
            }

            // wait for the operation to complete.
            AsyncResultBase.WaitForComplete(operation);

            // return output parameters.
            fileHandle = operation.FileHandle;
            return operation.NewNodeId;
        }

        private void OnCreateFileConnectComplete(IAsyncResult result)
        {
            var operation = (CreateFileAsyncState)result.AsyncState;

            try
            {
                operation.Session.EndConnect(result);

                if (!Object.ReferenceEquals(operation.Session, Session))
                {
                    operation.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                var inputArguments = new List<Variant>();
                inputArguments.Add(operation.FileName);
                inputArguments.Add(operation.OpenFile);

                operation.Session.BeginCall(
                    operation.ParentId,
                    MethodIds.FileDirectoryType_CreateFile,
                    inputArguments,
                    GetRequestSettings(operation.Deadline),
                    OnCreateFileCallComplete,
                    operation);
            }
            catch (Exception e)
            {
                operation.Fault(e);
            }
        }   

        private void OnCreateFileCallComplete(IAsyncResult result)
        {
            var operation = (CreateFileAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> inputArgumentResults = null;
                List<Variant> outputArguments = null;
                StatusCode error = operation.Session.EndCall(result, out inputArgumentResults, out outputArguments);

                if (!Object.ReferenceEquals(operation.Session, Session))
                {
                    operation.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for error.
                if (error.IsBad())
                {
                    operation.Fault(error);
                    return;
                }

                // check for missing output arguments.
                if (outputArguments == null || outputArguments.Count < 2)
                {
                    operation.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                // extract output arguments.
                operation.NewNodeId = outputArguments[0].GetValue<NodeId>(null);
                // The handle defaults to 0 when the second output is not a UInt32, which is also
                // the value when the file was not opened.
                operation.FileHandle = outputArguments[1].GetValue<UInt32>(0);

                // operation completed.
                operation.OperationCompleted();
            }
            catch (Exception e)
            {
                operation.Fault(e);
            }
        }
        #endregion

        #region Delete

        /// <summary>
        /// Deletes the file or folder.
        /// </summary>
        /// <param name="parentId">The parent id.</param>
        /// <param name="fileOrDirectoryId">The file or directory id.</param>
        public void Delete(
            NodeId parentId,
            NodeId fileOrDirectoryId     
        )
        {
            // Passing 0 for the timeout selects the default operation timeout.
            IAsyncResult result = BeginDelete(parentId,fileOrDirectoryId,0,null,null);
            EndDelete(result);
        }

        /// <summary>
        /// Begins an asynchronous call to DeleteFileSystemObject method on the FileDirectoryType node.
        /// </summary>
        /// <param name="parentId">The parent id.</param>
        /// <param name="fileOrDirectoryId">The id of the file or directory to delete.</param>
        /// <param name="timeout">The operation timeout.</param>
        /// <param name="callback">The callback to invoke when the operation completes.</param>
        /// <param name="callbackData">Arbitrary data associated with the result object.</param>
        /// <returns>
        /// Returns the completion status that must be passed to the EndDelete method.
        /// </returns>
        public IAsyncResult BeginDelete(
            NodeId parentId,
            NodeId fileOrDirectoryId,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }

            var operation = new DeleteAsyncState(callback, callbackData, timeout)
            {
                Session = Session,
                ParentId = parentId,
                FileOrDirectoryId = fileOrDirectoryId,
                Deadline = DateTime.UtcNow.AddMilliseconds(timeout),
            };

            // connect before invoking the method.
            if (!IsConnected)
            {
                BeginConnect(OnDeleteConnectComplete, operation);
                operation.Session = Session;
                return operation;
            }

            // invoke the method.
            try
            {
                var inputArguments = new List<Variant>();
                // Only the target node is sent as an argument; the parent is the object the method
                // is invoked on.
                inputArguments.Add(fileOrDirectoryId);

                operation.Session.BeginCall(
                    operation.ParentId,
                    MethodIds.FileDirectoryType_DeleteFileSystemObject,
                    inputArguments,
                    GetRequestSettings(operation.Deadline),
                    OnDeleteCallComplete,
                    operation);
            }
            catch (Exception e)
            {
                operation.Fault(e);
            }

            return operation;
        }

        /// <summary>
        /// Holds one delete request. It has no result field because the method returns no output
        /// arguments.
        /// </summary>
        private class DeleteAsyncState : AsyncResultBase
        {
            public Session Session;
            public NodeId ParentId = null;
            public NodeId FileOrDirectoryId = null;
            public DateTime Deadline;

            public DeleteAsyncState(AsyncCallback callback, object callbackData, int timeout) 
            : 
                base(callback, callbackData, timeout)
            {
            }
        }

        /// <summary>
        /// Finishes an asynchronous call to Delete method on the FileDirectoryType node.
        /// </summary>
        /// <param name="result">The result returned from the BeginDelete method.</param>
        /// <exception cref="ArgumentNullException">Thrown if result is null.</exception>
        public void EndDelete(
            IAsyncResult result)
        {
            var operation = result as DeleteAsyncState;

            if (!(result is DeleteAsyncState))
            {
                throw new ArgumentNullException(nameof(result));
            }

            // wait for the operation to complete.
            AsyncResultBase.WaitForComplete(operation);
        }

        private void OnDeleteConnectComplete(IAsyncResult result)
        {
            var operation = (DeleteAsyncState)result.AsyncState;

            try
            {
                operation.Session.EndConnect(result);

                if (!Object.ReferenceEquals(operation.Session, Session))
                {
                    operation.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                var inputArguments = new List<Variant>();
                inputArguments.Add(operation.FileOrDirectoryId);

                operation.Session.BeginCall(
                    operation.ParentId,
                    MethodIds.FileDirectoryType_DeleteFileSystemObject,
                    inputArguments,
                    GetRequestSettings(operation.Deadline),
                    OnDeleteCallComplete,
                    operation);
            }
            catch (Exception e)
            {
                operation.Fault(e);
            }
        }   

        private void OnDeleteCallComplete(IAsyncResult result)
        {
            var operation = (DeleteAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> inputArgumentResults = null;
                List<Variant> outputArguments = null;
                StatusCode error = operation.Session.EndCall(result, out inputArgumentResults, out outputArguments);

                // This check prevents a success from a replaced session being reported as
                // completion of the current one.
                if (!Object.ReferenceEquals(operation.Session, Session))
                {
                    operation.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for error.
                if (error.IsBad())
                {
                    operation.Fault(error);
                    return;
                }

                // operation completed.
                operation.OperationCompleted();
            }
            catch (Exception e)
            {
                operation.Fault(e);
            }
            
        }
        #endregion

        #region MoveOrCopy

        /// <summary>
        /// Moves or copies a file or folder.
        /// </summary>
        /// <param name="parentId">The parent id.</param>
        /// <param name="fileToMove">The node id of the file to move.</param>
        /// <param name="targetDirectory">The target directory's node id.</param>
        /// <param name="newName">The new name.</param>
        /// <param name="createCopy">if set to <c>true</c> a copy is created.</param>
        /// <returns>The new node id.</returns>
        public NodeId MoveOrCopy(
            NodeId parentId,
            NodeId fileToMove,
            NodeId targetDirectory,
            string newName,
            bool createCopy)
        {
            IAsyncResult result = BeginMoveOrCopy(
                parentId,
                fileToMove,
                targetDirectory,
                newName,
                createCopy,
                0,
                null,
                null);

            // EndMoveOrCopy blocks until the call completes or faults, and it rethrows any
            // recorded fault.
            return EndMoveOrCopy(result);
        }

        /// <summary>
        /// Begins an asynchronous call to MoveOrCopy method on the FileDirectoryType node.
        /// </summary>
        /// <param name="parentId">The parent id.</param>
        /// <param name="fileToMove">The file to move.</param>
        /// <param name="targetDirectory">The target directory.</param>
        /// <param name="newName">The new name.</param>
        /// <param name="createCopy">if set to <c>true</c> the file is copied.</param>
        /// <param name="timeout">The operation timeout.</param>
        /// <param name="callback">The callback to invoke when the operation completes.</param>
        /// <param name="callbackData">Arbitrary data associated with the result object.</param>
        /// <returns>
        /// Returns the completion status that must be passed to the EndMoveOrCopy method.
        /// </returns>
        public IAsyncResult BeginMoveOrCopy(
            NodeId parentId,
            NodeId fileToMove,
            NodeId targetDirectory,
            string newName,
            bool createCopy,
            int timeout,
            AsyncCallback callback,
            object callbackData)
        {
            if (timeout <= 0)
            {
                timeout = DefaultRequestSettings.OperationTimeout;
            }

            var operation = new MoveOrCopyAsyncState(callback, callbackData, timeout)
            {
                Session = Session,
                ParentId = parentId,
                FileToMove = fileToMove,
                TargetDirectory = targetDirectory,
                NewName = newName,
                CopyFile = createCopy,
                Deadline = DateTime.UtcNow.AddMilliseconds(timeout),
            };

            // connect before invoking the method.
            if (!IsConnected)
            {
                BeginConnect(OnMoveOrCopyConnectComplete, operation);
                operation.Session = Session;
                return operation;
            }

            // invoke the method.
            try
            {
                // The server expects the source node, then the target directory, then the copy
                // flag, then the new name. This order differs from the parameter order of
                // BeginMoveOrCopy, so a refactor must keep both argument lists in this sequence.
                var inputArguments = new List<Variant>();
                inputArguments.Add(operation.FileToMove);
                inputArguments.Add(operation.TargetDirectory);
                inputArguments.Add(operation.CopyFile);
                inputArguments.Add(operation.NewName);

                operation.Session.BeginCall(
                    operation.ParentId,
                    MethodIds.FileDirectoryType_MoveOrCopy,
                    inputArguments,
                    GetRequestSettings(operation.Deadline),
                    OnMoveOrCopyCallComplete,
                    operation);
            }
            catch (Exception e)
            {
                operation.Fault(e);
            }

            return operation;
        }

        /// <summary>
        /// Holds one MoveOrCopy request. CopyFile chooses between copying and moving, and NewNodeId
        /// receives the resulting node.
        /// </summary>
        private class MoveOrCopyAsyncState : AsyncResultBase
        {
            public Session Session;
            public NodeId ParentId = null;
            public NodeId FileToMove = null;
            public NodeId TargetDirectory = null;
            public string NewName = null;
            public bool  CopyFile = false;
            public NodeId NewNodeId = null;
            public DateTime Deadline;

            public MoveOrCopyAsyncState(AsyncCallback callback, object callbackData, int timeout) 
            : 
                base(callback, callbackData, timeout)
            {
            }
        }

        /// <summary>
        /// Finishes an asynchronous call to MoveOrCopy method on the FileDirectoryType node.
        /// </summary>
        /// <param name="result">The result returned from the BeginMoveOrCopy method.</param>
        /// <returns>The new node id for the file or directory.</returns>
        /// <exception cref="ArgumentNullException">Thrown if result is null.</exception>
        public NodeId EndMoveOrCopy(
            IAsyncResult result)
        {
            var operation = result as MoveOrCopyAsyncState;

            // A null result or one from another Begin method is rejected here before waiting.
            if (!(result is MoveOrCopyAsyncState))
            {
                throw new ArgumentNullException(nameof(result));
            }

            // wait for the operation to complete.
            AsyncResultBase.WaitForComplete(operation);

            // return output parameters.
             return operation.NewNodeId;
        }

        private void OnMoveOrCopyConnectComplete(IAsyncResult result)
        {
            var operation = (MoveOrCopyAsyncState)result.AsyncState;

            try
            {
                operation.Session.EndConnect(result);

                // An operation started on a session that has since been replaced is abandoned
                // rather than continued on the new session.
                if (!Object.ReferenceEquals(operation.Session, Session))
                {
                    operation.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                var inputArguments = new List<Variant>();
                inputArguments.Add(operation.FileToMove);
                inputArguments.Add(operation.TargetDirectory);
                inputArguments.Add(operation.CopyFile);
                inputArguments.Add(operation.NewName);

                operation.Session.BeginCall(
                    operation.ParentId,
                    MethodIds.FileDirectoryType_MoveOrCopy,
                    inputArguments,
                    GetRequestSettings(operation.Deadline),
                    OnMoveOrCopyCallComplete,
                    operation);
            }
            catch (Exception e)
            {
                operation.Fault(e);
            }
        }   

        private void OnMoveOrCopyCallComplete(IAsyncResult result)
        {
            var operation = (MoveOrCopyAsyncState)result.AsyncState;

            try
            {
                List<StatusCode> inputArgumentResults = null;
                List<Variant> outputArguments = null;
                StatusCode error = operation.Session.EndCall(result, out inputArgumentResults, out outputArguments);

                if (!Object.ReferenceEquals(operation.Session, Session))
                {
                    operation.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check for error.
                if (error.IsBad())
                {
                    operation.Fault(error);
                    return;
                }

                // check for missing output arguments.
                if (outputArguments == null || outputArguments.Count < 1)
                {
                    operation.Fault(StatusCodes.BadUnknownResponse);
                    return;
                }

                // extract output arguments.
                operation.NewNodeId = outputArguments[0].GetValue<NodeId>(null);

                // operation completed.
                operation.OperationCompleted();
            }
            catch (Exception e)
            {
                operation.Fault(e);
            }
        }

        #endregion
    }
}
