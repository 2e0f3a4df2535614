using System;
using System.IO;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Provides access to the methods provided by an UA File object.
    /// </summary>
    public class FileObjectStream : Stream
    {
        #region private members

        /// <summary>
        /// Carries one read from BeginRead through the optional open to the data callback; EndRead
        /// waits on it and returns BytesRead.
        /// </summary>
        private class ReadAsyncState : AsyncResultBase
        {
            public ReadAsyncState(AsyncCallback callback, Object callbackData, int timeout)
                : base(callback, callbackData, timeout)
            {

            }

            /// <summary>
            /// Absolute UTC time fixed in BeginRead; the open callback spends only what remains of
            /// it on the data request, so open plus read share one timeout.
            /// </summary>
            public DateTime Deadline;
            public int BytesToRead;
            public byte[] Buffer;
            public int Offset;
            /// <summary>
            /// Stays zero when the server returns no bytes, which EndRead reports as end of stream.
            /// </summary>
            public int BytesRead;
        }

        /// <summary>
        /// Carries one write through the optional open to the data callback; the buffer is a
        /// private copy, so the caller may reuse its array once BeginWrite returns.
        /// </summary>
        private class WriteAsyncState : AsyncResultBase
        {
            public WriteAsyncState(AsyncCallback callback, Object callbackData, int timeout)
                : base(callback, callbackData, timeout)
            {

            }

            /// <summary>
            /// Absolute UTC time fixed in BeginWrite; open plus write share one timeout budget.
            /// </summary>
            public DateTime Deadline;
            public int BytesToWrite;
            public byte[] Buffer;
            public int BytesWritten;
        }

        private FileModel m_file;
        /// <summary>
        /// Zero means no file is open yet; the first position, seek, read or write opens it and
        /// keeps the handle for the rest of the stream's life.
        /// </summary>
        private UInt32 m_fileHandle;
        /// <summary>
        /// Only the two constructors taking a mode set this; the FileModel constructor leaves the
        /// default value, so an open from that stream uses it unless BeginWrite adds Write.
        /// </summary>
        private FileAccessModes m_accessMode;

       #endregion

        #region public members

        /// <summary>
        /// Initializes the object with an active file model.
        /// </summary>
        /// <param name="model">The model for the File object to be accessed.</param>
        public FileObjectStream(FileModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // The model is used as given; Dispose later disposes it, so the stream takes ownership
            // of it.
            m_file = model;
        }

        /// <summary>
        /// Initializes the object with the application and endpoint to use for the connection.
        /// </summary>
        /// <param name="application">The application used to establish the connection.</param>
        /// <param name="endpointUrl">The endpoint URL for the server.</param>
        /// <param name="fileId">The file node id.</param>
        public FileObjectStream(ApplicationInstanceBase application, String endpointUrl, NodeId fileId)
            : this(application, endpointUrl, fileId, FileAccessModes.Read)
        {

        }

        /// <summary>
        /// Initializes the object with the application and endpoint to use for the connection.
        /// </summary>
        /// <param name="application">The application used to establish the connection.</param>
        /// <param name="endpointUrl">The endpoint URL for the server.</param>
        /// <param name="fileId">The file node id.</param>
        /// <param name="accessMode">The access modes for the file.</param>
        public FileObjectStream(ApplicationInstanceBase application, String endpointUrl, NodeId fileId, FileAccessModes accessMode)
        {
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }

            // Endpoint and node id are not checked here; a null value only fails when the file is
            // first opened.
            m_file = new FileModel(application);
            m_file.EndpointUrl = endpointUrl;
            m_file.FileNodeId = fileId;
            m_accessMode = accessMode;
        }

        /// <summary>
        /// Initializes the object with the session and file node id to use.
        /// </summary>
        /// <param name="session">The active session with the server.</param>
        /// <param name="fileId">The file node id.</param>
        public FileObjectStream(Session session, NodeId fileId)
            : this(session, fileId, FileAccessModes.Read)
        {

        }

        /// <summary>
        /// Initializes the object with the application and endpoint to use for the connection.
        /// </summary>
        /// <param name="session">The active session with the server.</param>
        /// <param name="fileId">The file node id.</param>
        /// <param name="accessMode">The access modes for the file.</param>
        public FileObjectStream(Session session, NodeId fileId, FileAccessModes accessMode)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            m_file = new FileModel(session);
            m_file.FileNodeId = fileId;
            m_accessMode = accessMode;
        }

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the current stream supports reading.
        /// </summary>
        public override bool CanRead
        {
            get { return true; }
        }

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the current stream supports seek operations.
        /// </summary>
        public override bool CanSeek
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value that determines whether the current stream can time out.
        /// </summary>
        public override bool CanTimeout
        {
            get { return true; }
        }

        /// <summary>
        /// When overridden in a derived class, gets a value indicating whether the current stream supports writing.
        /// </summary>
        public override bool CanWrite
        {
            // Reflects the mode at this moment; BeginWrite can add Write before the first open, so
            // this can turn true after a write.
            get { return (m_accessMode & FileAccessModes.Write) != 0; }
        }

        /// <summary>
        /// When overridden in a derived class, gets the length in bytes of the stream.
        /// </summary>
        public override long Length
        {
            get { return GetLength(); }
        }

        /// <summary>
        /// Gets the length in bytes of the stream.
        /// </summary>
        private long GetLength()
        {
            if (m_file == null)
            {
                throw new ObjectDisposedException("FileObjectStream");
            }

            // Length needs no open handle and uses ReadTimeout as given, even when it is zero or
            // negative.
            return m_file.GetLength(this.ReadTimeout);
        }

        /// <summary>
        /// When overridden in a derived class, gets or sets the position within the current stream.
        /// </summary>
        public override long Position
        {
            get { return GetPosition(); }
            set { SetPosition(value); }
        }

        /// <summary>
        /// Gets the byte position in the stream.
        /// </summary>
        private long GetPosition()
        {
            if (m_file == null)
            {
                throw new ObjectDisposedException("FileObjectStream");
            }

            // Opens lazily with the mode's default timeout; unlike Seek, ReadTimeout is not used
            // for the open.
            if (m_fileHandle == 0)
            {
                m_fileHandle = m_file.Open(m_accessMode);
            }

            return (long)m_file.GetPosition(m_fileHandle, this.ReadTimeout);
        }

        /// <summary>
        /// Sets the byte position in the stream.
        /// </summary>
        private void SetPosition(long position)
        {
            if (m_file == null)
            {
                throw new ObjectDisposedException("FileObjectStream");
            }

            if (m_fileHandle == 0)
            {
                m_fileHandle = m_file.Open(m_accessMode);
            }

            // A negative position casts to a very large UInt64 here, since no range check is made
            // before the cast.
            m_file.SetPosition(m_fileHandle, (UInt64)position, this.ReadTimeout);
        }

        /// <summary>
        /// Gets or sets a value, in miliseconds, that determines how long the stream will attempt to read before timing out.
        /// </summary>
        public override int ReadTimeout { get; set; }

        /// <summary>
        /// Gets or sets a value, in miliseconds, that determines how long the stream will attempt to write before timing out.
        /// </summary>
        public override int WriteTimeout { get; set; }

        /// <summary>
        /// When overridden in a derived class, reads a sequence of bytes from the current stream and advances the position within the stream by the number of bytes read.
        /// </summary>
        /// <param name="buffer">An array of bytes.
        /// When this method returns, the buffer contains the specified byte array with the values between offset and (offset + count - 1) replaced by the bytes read from the current source.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin storing the data read from the current stream.</param>
        /// <param name="count">The maximum number of bytes to be read from the current stream.</param>
        /// <returns>The total number of bytes read into the buffer. This can be less than the number of bytes requested if that number of bytes are not currently available, or zero if the end of the stream is reached.</returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            // The synchronous read runs the async path and blocks in EndRead, so both share the
            // same timeout and error handling.
            IAsyncResult result = BeginRead(buffer, offset, count, null, null);
            return EndRead(result);
        }

        /// <summary>
        /// Begins an asynchronous read operation.
        /// </summary>
        /// <param name="buffer">The buffer to read the data into.</param>
        /// <param name="count">The number of bytes to read.</param>
        /// <param name="callback">An optional asynchronous callback, to be called when the read is complete.</param>
        /// <param name="offset">The byte offset in buffer at which to begin writing data from the stream.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous read request from other requests.</param>
        /// <returns>An System.IAsyncResult that represents the asynchronous read, which could still be pending.</returns>
        public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            if (m_file == null)
            {
                throw new ObjectDisposedException("FileObjectStream");
            }

            // An empty buffer is rejected like null, so a zero-length read into an empty array
            // throws instead of returning zero.
            if (buffer == null || buffer.Length == 0)
            {
                throw new ArgumentNullException("buffer");
            }

            if (offset > buffer.Length || offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset");
            }

            // Written as a subtraction so offset plus count cannot overflow; with offset 6 in a
            // 10-byte buffer, count may be at most 4.
            if (count > buffer.Length - offset || count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            // determine earliest possible deadline.

            int timeout = this.ReadTimeout;

            // Zero or negative means no timeout was set, so the model's operation timeout is used
            // for both the open and the transfer.
            if (timeout <= 0)
            {
                timeout = m_file.DefaultRequestSettings.OperationTimeout;
            }

            // create the state for the read.

            ReadAsyncState asyncResult = new ReadAsyncState(callback, state, timeout);
            asyncResult.Buffer = buffer;
            asyncResult.Offset = offset;
            asyncResult.BytesToRead = count;
            // The deadline is measured from now, so the time spent opening is taken out of the
            // budget left for the read.
            asyncResult.Deadline = DateTime.UtcNow.AddMilliseconds(timeout);

            // need to open the stream first.

            if (m_fileHandle == 0)
            {
                // Opening is async too; the read is started from OnReadOpenComplete once the
                // handle is known.
                m_file.BeginOpen(m_accessMode, timeout, OnReadOpenComplete, asyncResult);
                return asyncResult;
            }

            // use existing file handle.

            try
            {
                m_file.BeginRead(m_fileHandle, asyncResult.BytesToRead, timeout, OnReadDataComplete, asyncResult);
            }
            catch (Exception e)
            {
                // A synchronous failure is stored in the result rather than thrown, so the caller
                // sees it from EndRead.
                asyncResult.Fault(e);
            }

            // return async state.

            return asyncResult;
        }

        /// <summary>
        /// Waits for the pending asynchronous read to complete.
        /// </summary>
        /// <param name="asyncResult">The reference to the pending asynchronous request to finish.</param>
        /// <returns>The total number of bytes read into the buffer. This is less the number of bytes requested if that number of bytes are not currently available, or zero if the end of the stream is reached</returns>
        public override int EndRead(System.IAsyncResult asyncResult)
        {
            // validations.

            ReadAsyncState state = asyncResult as ReadAsyncState;

            // Any other IAsyncResult, including one from BeginWrite, is refused, so results cannot
            // be mixed between read and write.
            if (!(asyncResult is ReadAsyncState))
            {
                throw new ArgumentNullException("asyncResult");
            }

            // wait for operation to complete.

            AsyncResultBase.WaitForComplete(state);

            // return result.

            return state.BytesRead;
        }

        /// <summary>
        /// Called when read open has completed.
        /// </summary>
        private void OnReadOpenComplete(IAsyncResult result)
        {
            // The read state was passed as the async state to BeginOpen, so this cast holds for
            // every open started by BeginRead.
            ReadAsyncState state = (ReadAsyncState)result.AsyncState;

            try
            {
                // The handle is stored before the deadline check, so a timed-out read still leaves
                // the file open for later calls.
                m_fileHandle = m_file.EndOpen(result);

                // Remaining budget; with a 5000 ms timeout and an open taking 1200 ms, the read
                // gets about 3800 ms.
                double timeout = (state.Deadline - DateTime.UtcNow).TotalMilliseconds;

                if (timeout <= 0)
                {
                    throw new TimeoutException();
                }

                m_file.BeginRead(m_fileHandle, state.BytesToRead, (int)timeout, OnReadDataComplete, state);
            }
            catch (Exception e)
            {
                state.Fault(e);
                return;
            }
        }

        /// <summary>
        /// Called when the read operation has completed.
        /// </summary>
        private void OnReadDataComplete(IAsyncResult result)
        {
            ReadAsyncState state = (ReadAsyncState)result.AsyncState;

            try
            {
                byte[] bytes = m_file.EndRead(result);

                // A null result leaves BytesRead at zero, the end-of-stream value.
                if (bytes != null)
                {
                    // copy returned data to buffer.

                    System.Buffer.BlockCopy(bytes, 0, state.Buffer, state.Offset, (bytes.Length > state.BytesToRead)?state.BytesToRead:bytes.Length);
                    // This is the server's length, not the copied count, so it can exceed
                    // BytesToRead when the server sends more than asked.
                    state.BytesRead = bytes.Length;
                }
                
                // Completion is signalled only after the copy, so EndRead never returns before the
                // caller's buffer is filled.
                state.OperationCompleted();
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <summary>
        /// When overridden in a derived class, writes a sequence of bytes to the current stream and advances the current position within this stream by the number of bytes written.
        /// </summary>
        /// <param name="buffer">An array of bytes. This method copies count bytes from buffer to the current stream.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes to the current stream.</param>
        /// <param name="count">The number of bytes to be written to the current stream.</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            // Blocks in EndWrite; a failure from any step surfaces here.
            IAsyncResult result = BeginWrite(buffer, offset, count, null, null);
            EndWrite(result);
        }

        /// <summary>
        /// Begins an asynchronous write operation.
        /// </summary>
        /// <param name="buffer">The buffer to write the data into.</param>
        /// <param name="count">The number of bytes to write.</param>
        /// <param name="callback">An optional asynchronous callback, to be called when the write is complete.</param>
        /// <param name="offset">The byte offset in buffer to read the data from.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous write request from other requests.</param>
        /// <returns>An System.IAsyncResult that represents the asynchronous write, which could still be pending.</returns>
        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            if (m_file == null)
            {
                throw new ObjectDisposedException("FileObjectStream");
            }

            if (buffer == null || buffer.Length == 0)
            {
                throw new ArgumentNullException("buffer");
            }

            if (offset > buffer.Length || offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset");
            }

            if (count > buffer.Length - offset || count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            // Copying the slice lets the caller change or reuse its buffer while the write is
            // still in progress.
            byte[] bytes = new byte[count];
            System.Buffer.BlockCopy(buffer, offset, bytes, 0, count);

            // determine earliest possible deadline.

            int timeout = this.WriteTimeout;

            if (timeout <= 0)
            {
                timeout = m_file.DefaultRequestSettings.OperationTimeout;
            }

            // create the state for the write.

            WriteAsyncState asyncResult = new WriteAsyncState(callback, state, timeout);
            asyncResult.Buffer = bytes;
            asyncResult.BytesToWrite = count;
            asyncResult.Deadline = DateTime.UtcNow.AddMilliseconds(timeout);

            // need to open the stream first.

            if (m_fileHandle == 0)
            {
                // A write on a stream opened for Read only gets Write added before its first open;
                // once a handle exists the mode is not changed.
                if ((m_accessMode & FileAccessModes.Write) == 0)
                {
                    m_accessMode |= FileAccessModes.Write;
                }

                // The write is started from OnWriteOpenComplete once the handle is known.
                m_file.BeginOpen(m_accessMode, timeout, OnWriteOpenComplete, asyncResult);
                return asyncResult;
            }

            // use existing file handle.

            try
            {
                m_file.BeginWrite(m_fileHandle, asyncResult.Buffer, timeout, OnWriteDataComplete, asyncResult);
            }
            catch (Exception e)
            {
                // Stored in the result so the failure is raised by EndWrite, not here.
                asyncResult.Fault(e);
            }

            // return async state.

            return asyncResult;
        }

        /// <summary>
        /// Waits for the pending asynchronous write to complete.
        /// </summary>
        /// <param name="asyncResult">The reference to the pending asynchronous write to finish.</param>
        public override void EndWrite(IAsyncResult asyncResult)
        {
            // validations.

            WriteAsyncState state = asyncResult as WriteAsyncState;

            // Only results from BeginWrite are accepted.
            if (!(asyncResult is WriteAsyncState))
            {
                throw new ArgumentNullException("asyncResult");
            }

            // wait for operation to complete.

            AsyncResultBase.WaitForComplete(state);
        }

        /// <summary>
        /// Called when open for write has completed.
        /// </summary>
        private void OnWriteOpenComplete(IAsyncResult result)
        {
            WriteAsyncState state = (WriteAsyncState)result.AsyncState;

            try
            {
                // The handle is kept even if the deadline has already passed, so later calls reuse
                // it.
                m_fileHandle = m_file.EndOpen(result);

                // Whatever is left of the write budget after opening goes to the write request.
                double timeout = (state.Deadline - DateTime.UtcNow).TotalMilliseconds;

                if (timeout <= 0)
                {
                    throw new TimeoutException();
                }

                m_file.BeginWrite(m_fileHandle, state.Buffer, (int)timeout, OnWriteDataComplete, state);
            }
            catch (Exception e)
            {
                state.Fault(e);
                return;
            }
        }

        /// <summary>
        /// Called when the write operation has completed.
        /// </summary>
        private void OnWriteDataComplete(IAsyncResult result)
        {
            WriteAsyncState state = (WriteAsyncState)result.AsyncState;

            try
            {
                m_file.EndWrite(result);
                // The whole copied buffer counts as written once EndWrite does not throw; no
                // partial count is tracked.
                state.BytesWritten = state.BytesToWrite;                
                state.OperationCompleted();
            }
            catch (Exception e)
            {
                state.Fault(e);
            }
        }

        /// <summary>
        /// Overridden in a derived class, closes the current stream and releases any resources (such as sockets and file handles) associated with the current stream.
        /// </summary>
        public override void Close()
        {
            if (m_file == null)
            {
                return;
            }

            // With no handle, no open was made, so only the model is released.
            if (m_fileHandle != 0)
            {
                m_file.Close(m_fileHandle);
            }

            // Dispose sets m_file to null, so a second Close does nothing.
            Dispose(true);
        }

        /// <summary>
        /// Releases the underlying file model.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The model is released only when disposing; a finalizer-style call leaves it alone.
            if (disposing)
            {
                if (m_file != null)
                {
                    m_file.Dispose();
                    m_file = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Does nothing. Read and Write on this stream are not buffered.
        /// </summary>
        public override void Flush()
        {
            // Nothing is buffered, so the only effect is to reject a disposed stream.
            if (m_file == null)
            {
                throw new ObjectDisposedException("FileObjectStream");
            }
        }

        /// <summary>
        /// When overridden in a derived class, sets the position within the current stream.
        /// </summary>
        /// <param name="offset">A byte offset relative to the origin parameter.</param>
        /// <param name="origin">A value of type System.IO.SeekOrigin indicating the reference point used to obtain the new position.</param>
        /// <returns>The new position within the current stream.</returns>
        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            if (m_file == null)
            {
                throw new ObjectDisposedException("FileObjectStream");
            }

            // Seek uses ReadTimeout for every step, even on a stream used for writing.
            int timeout = this.ReadTimeout;

            if (timeout <= 0)
            {
                timeout = m_file.DefaultRequestSettings.OperationTimeout;
            }

            if (m_fileHandle == 0)
            {
                m_fileHandle = m_file.Open(m_accessMode, timeout);
            }

            if (origin == System.IO.SeekOrigin.Begin)
            {
                if (offset < 0)
	            {
		            throw new ArgumentOutOfRangeException("offset");
	            }

                // The position returned is read back from the server, not taken from the offset.
                m_file.SetPosition(m_fileHandle, (UInt64)offset, timeout);
                return (long)m_file.GetPosition(m_fileHandle);
            }
            
            if (origin == System.IO.SeekOrigin.End)
            {
                // Offsets past the end are refused; only zero or negative offsets from the end are
                // allowed.
                if (offset > 0)
                {
                    throw new ArgumentOutOfRangeException("offset");
                }

                // seek to end of file.

                m_file.SetPosition(m_fileHandle, UInt64.MaxValue, timeout);

                // read back the length of the file.
                            
		        long length = (long)m_file.GetPosition(m_fileHandle);

                // apply offset.

                length += offset;

                // Seeking before the start clamps to zero; with length 100 and offset -150 the
                // position becomes 0.
                if (length < 0)
                {
                    length = 0;
                }

                // seek to adjusted position.

                m_file.SetPosition(m_fileHandle, (UInt64)length, timeout);
                return (long)m_file.GetPosition(m_fileHandle);
            }

            // A Current seek reads the server's position first; the new value is that position
            // plus the offset.
            if (origin == System.IO.SeekOrigin.Current)
            {
                // read the current position.

                long position = (long)m_file.GetPosition(m_fileHandle);

                // apply offset.

                position += offset;

                // Clamps to zero instead of throwing, so moving back 20 bytes from position 5
                // lands at 0.
                if (position < 0)
                {
                    position = 0;
                }

                // seek to adjusted position.

                m_file.SetPosition(m_fileHandle, (UInt64)position, timeout);
                return (long)m_file.GetPosition(m_fileHandle);
            }

            // Only reached for a SeekOrigin value outside Begin, End and Current.
            throw new ArgumentException("origin");
        }

        /// <summary>
        /// When overridden in a derived class, sets the length of the current stream.
        /// </summary>
        /// <param name="value">The desired length of the current stream in bytes.</param>
        public override void SetLength(long value)
        {
            if (m_file == null)
            {
                throw new ObjectDisposedException("FileObjectStream");
            }

            // Length cannot be changed; the disposed check runs first so a closed stream reports
            // that instead.
            throw new NotSupportedException();
        }
        #endregion
    }
}
