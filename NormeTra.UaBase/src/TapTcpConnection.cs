/*
 * Wraps a TCP client and its stream as a protocol connection that reads length-prefixed messages
 * and writes outgoing buffers in order from a background queue. ReceiveMessageAsync reads an
 * 8-byte header and checks the size found at byte offset 4 against the listener's maximum chunk
 * size. It then reads the rest into a pooled buffer whose ownership passes to the caller.
 * SendMessage enqueues buffers under a lock and starts at most one Dequeue loop, which writes them
 * one by one and returns each buffer to the BufferManager afterwards. The first complete received
 * message moves State from Created to Connected; DisconnectAsync and Dispose both mark the
 * connection disposed and close the stream and client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace NormeTra.UaBase
{
    /// <summary>
    ///     A TCP connection managed by a TapTcpListener.
    /// </summary>
    public sealed class TapTcpConnection : IDisposable, IProtocolConnection
    {
        /// <summary>
        ///     TapTcpConnection constructor
        /// </summary>
        public TapTcpConnection(
            TapTcpListener listener,
            TcpClient client,
            Stream stream,
            ProtocolListenerSettings settings)
        {
            if (client == null) throw new ArgumentNullException("client");
            if (stream == null) throw new ArgumentNullException("stream");
            if (settings == null) throw new ArgumentNullException("settings");

            m_client = client;
            m_stream = stream;
            m_writeQueue = new Queue<ArraySegment<byte>>();
            m_writeQueueTaskActive = false;
            m_writeCancellation = new CancellationTokenSource();
            Listener = listener;
            // Buffers are sized from MaxMessageChunkSize in the settings; ReceiveMessageAsync
            // enforces the same setting, read through the listener, as the upper bound for
            // incoming messages.
            BufferManager = new BufferManager(nameof(TapTcpConnection), 0, settings.MaxMessageChunkSize);
            // Created marks a connection that has not yet received a full message; the listener's
            // hello check disposes connections still in this state after ten seconds.
            State = ConnectionState.Created;

            if (Trace.IncludeInfo)
            {
                Trace.Info("TapTcpConnection created. RemoteEndPoint {0}, LocalEndPoint {1}", client.Client.RemoteEndPoint,
                    client.Client.LocalEndPoint);
            }
        }

        #region Protected Methods

        /// <summary>
        ///     Frees all resources for the TapTcpConnection.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // The m_disposed flag makes repeated calls harmless. DisconnectAsync also sets it, so
            // Dispose after a disconnect does nothing and State stays Disconnected.
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (Trace.IncludeInfo)
                    {
                        if (m_client != null)
                        {
                            Trace.Info("TapTcpConnection.Dispose. RemoteEndPoint {0}, LocalEndPoint {1}",
                                m_client.Client.RemoteEndPoint, m_client.Client.LocalEndPoint);
                        }
                        else
                        {
                            Trace.Info("TapTcpConnection.Dispose");
                        }
                    }

                    if (m_stream != null)
                    {
                        m_stream.Close();
                        // Fields are nulled after closing so later readers of Stream and TcpClient
                        // see null.
                        m_stream = null;
                    }

                    if (m_client != null)
                    {
                        m_client.Close();
                        m_client = null;
                    }

                    m_writeCancellation.Dispose();
                }

                // State and the flag are set even when disposing is false, but the public Dispose
                // is the only caller and always passes true.
                State = ConnectionState.Disposed;
                m_disposed = true;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        ///     Frees all resources for the TapTcpConnection.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
        #region IProtocolConnection Members

        /// <summary>
        ///     The listenener managing the connection.
        /// </summary>
        public IProtocolListener Listener { get; private set; }

        /// <summary>
        ///     Manages the buffers used to read/write messages.
        /// </summary>
        public BufferManager BufferManager { get; private set; }

        /// <summary>
        ///     The state of the connection.
        /// </summary>
        public ConnectionState State { get; private set; }

        /// <summary>
        ///     Raised when a message arrives on the connection.
        /// </summary>
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>
        ///     An optional field for storing connection specific data.
        /// </summary>
        public object UserData { get; set; }
        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets the underlying TcpClient.
        /// </summary>
        public TcpClient TcpClient
        {
            // Null after Dispose or DisconnectAsync has closed the client.
            get { return m_client; }
        }

        /// <summary>
        ///     Gets the underlying stream.
        /// </summary>
        public Stream Stream
        {
            // Null after Dispose or DisconnectAsync has closed the stream.
            get { return m_stream; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Replaces the stream used by later reads and by Dequeue loops started afterwards. A
        /// Dequeue loop that is already running keeps writing to the stream it captured at start.
        /// The previous stream is neither closed nor disposed here.
        /// </summary>
        public void Upgrade(Stream stream)
        {
            m_stream = stream;
        }

        /// <summary>
        ///     Raises the <see cref="MessageReceived" /> event.
        /// </summary>
        /// <param name="args">Contains the data associated with the event.</param>
        internal bool OnMessageReceived(MessageReceivedEventArgs args)
        {
            // The delegate is copied to a local so a handler removed concurrently cannot make the
            // invocation hit null.
            var receivedHandler = MessageReceived;
            if (receivedHandler != null)
            {
                try
                {
                    receivedHandler(this, args);
                    // True means a handler on this connection consumed the message; the listener
                    // then raises MessageProcessed instead of its own MessageReceived.
                    return true;
                }
                catch (ErrorMessageStatusException e)
                {
                    if (Trace.IncludeError)
                    {
                        Trace.Error(e,
                            "[TapTcpConnection.OnMessageReceived] ErrorMessage on raising MessageReceived event.");
                    }
                }
                catch (Exception e)
                {
                    // Other handler exceptions are always logged as warnings, while
                    // ErrorMessageStatusException is logged only when error tracing is on. In both
                    // cases the method returns false, so the listener also offers the message to
                    // its own MessageReceived handlers.
                    Trace.Warning(e,
                        "[TapTcpConnection.OnMessageReceived] Error raising MessageReceived event.");
                }
            }
            return false;
        }

        /// <summary>
        ///     Disconnects the connection.
        /// </summary>
        /// <param name="message">An optional response to send before disconnecting.</param>
        /// <param name="ct">The cancellation token to cancel operation.</param>
        public async Task DisconnectAsync(ArraySegment<byte> message, CancellationToken ct)
        {
            // Returns quietly when the connection is already disposed or disconnected, so a second
            // call does not try to close things again.
            if (m_disposed)
            {
                return;
            }

            try
            {
                TcpClient? client = m_client;
                if (Trace.IncludeInfo)
                {
                    if (client != null)
                    {
                        Trace.Info("TapTcpConnection.DisconnectAsync. RemoteEndPoint {0}, LocalEndPoint {1}",
                            client.Client.RemoteEndPoint, client.Client.LocalEndPoint);
                    }
                    else
                    {
                        Trace.Info("TapTcpConnection.DisconnectAsync");
                    }
                }
                // The flag is set before the final message is written, so concurrent SendMessage
                // and ReceiveMessageAsync calls throw ObjectDisposedException instead of queuing
                // or reading more.
                m_disposed = true;
                lock (m_writeQueue)
                {
                    // Queued but unsent buffers are dropped so they are not interleaved with the
                    // final message; a Dequeue loop already running may still write the message it
                    // has already taken.
                    m_writeQueue.Clear();
                }

                Stream? stream = m_stream;
                if (stream != null && message.Count > 0)
                {
                    // The final message goes straight to the stream, bypassing the queue; an empty
                    // segment skips this step. Write failures are ignored so that the socket is
                    // still closed below.
                    await stream.WriteAsync(message.Array!, message.Offset, message.Count, ct).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                // not important
            }

            TcpClient? c = m_client;
            if (c != null)
            {
                try
                {
                    // Shutting down the send direction first tells the peer that no more data
                    // follows the final message.
                    c.Client.Shutdown(SocketShutdown.Send);
                }
                catch (Exception)
                {
                    // not important
                }
                c.Close();
                m_client = null;
            }
            Stream? s = m_stream;
            if (s != null)
            {
                s.Close();
                m_stream = null;
            }

            m_writeCancellation.Dispose();
            // Disconnected, not Disposed, is the final state on this path; the listener's monitor
            // loop treats both the same.
            State = ConnectionState.Disconnected;
        }

        /// <summary>
        ///     Receives a message from the connection.
        /// </summary>
        /// <returns>A byte[] containing the message.</returns>
        /// <exception cref="StatusException"></exception>
        public async Task<ArraySegment<byte>> ReceiveMessageAsync(CancellationToken ct)
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(nameof(TapTcpConnection));
            }

            // read the message type and size.
            byte[] chunk = BufferManager.TakeBuffer(0, nameof(TapTcpConnection) + ".ReceiveMessage");

            try
            {
                // read header.
                if (await ReceiveAsync(chunk, 0, MessageHeaderSize, ct).ConfigureAwait(false) == 0)
                {
                    // A zero-byte read means the peer closed the connection before a full header
                    // arrived.
                    throw new StatusException(StatusCodes.BadDisconnect);
                }

                // check the message size.
                var messageSize = BitConverter.ToInt32(chunk, 4);

                // For example, with a maximum chunk size of 65536, a size of 70000 is rejected as
                // too large, and a size of 5 is rejected below because it cannot hold the 8-byte
                // header.
                if (messageSize > Listener.Settings.MaxMessageChunkSize)
                {
                    throw new StatusException(StatusCodes.BadTcpMessageTooLarge);
                }

                if (messageSize < MessageHeaderSize)
                {
                    throw new StatusException(StatusCodes.BadEncodingLimitsExceeded);
                }

                // check if the connection has been closed.
                if (m_disposed)
                {
                    throw new StatusException(StatusCodes.BadDisconnect);
                }

                // read the rest of the message.
                int bytesRead = await ReceiveAsync(chunk, MessageHeaderSize, messageSize - MessageHeaderSize, ct).ConfigureAwait(false);

                if (bytesRead == 0)
                {
                    throw new StatusException(StatusCodes.BadDisconnect);
                }

                // A complete message moves the connection out of Created, which stops the
                // listener's hello timeout from closing it.
                State = ConnectionState.Connected;
                // On success the pooled buffer belongs to the caller, who must return it to
                // BufferManager.
                return new ArraySegment<byte>(chunk, 0, messageSize);
            }
            catch (Exception)
            {
                // On any failure the buffer is returned here before the exception propagates, so
                // callers never receive or own it.
                BufferManager.ReturnBuffer(chunk, nameof(TapTcpConnection) + ".ReceiveMessage");
                throw;
            }
        }

        /// <summary>
        ///     Reads a fixed length buffer from the stream.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset within the buffer to start reading.</param>
        /// <param name="bytesToRead">The number of bytes to read.</param>
        /// <exception cref="ObjectDisposedException"></exception>
        private async Task<int> ReceiveAsync(byte[] buffer, int offset, int bytesToRead, CancellationToken ct)
        {
            var bytesRead = 0;

            // Loops until bytesToRead reaches zero, because a single ReadAsync may return fewer
            // bytes than requested.
            do
            {
                if (m_disposed)
                {
                    throw new ObjectDisposedException(nameof(TapTcpConnection));
                }

                bytesRead = await m_stream.ReadAsync(buffer, offset, bytesToRead, ct).ConfigureAwait(false);

                if (bytesRead == 0)
                {
                    // End of stream before the requested count is reported as 0 even if some bytes
                    // were already read; callers treat this as a disconnect.
                    return 0;
                }

                offset += bytesRead;
                bytesToRead -= bytesRead;
            } while (bytesToRead > 0);

            // This is the count from the last read, not the total. It is nonzero whenever the full
            // range was filled, and callers only test it against zero.
            return bytesRead;
        }

        /// <summary>
        /// 
        ///     Sends a message via the connection.
        /// </summary>
        /// <param name="buffer">The buffer to send.</param>
        public void SendMessage(ArraySegment<byte> buffer, IProtocolMessage? request = null)
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(nameof(TapTcpConnection));
            }

            // The queue object also serves as the lock for m_writeQueueTaskActive and for starting
            // the writer. Dequeue and DisconnectAsync use the same lock.
            lock (m_writeQueue)
            {
                // A peer that does not drain its data lets the queue grow. At 10000 pending
                // buffers the connection cancels in-flight writes and disposes itself, and the new
                // buffer is not queued.
                if (m_writeQueue.Count >= MaxWriteQueueSize)
                {
                    m_writeCancellation.Cancel();
                    if (Trace.IncludeWarning)
                    {
                        Trace.Warning(nameof(TapTcpConnection) + ".SendMessage: Aborting. Exceeding " + nameof(MaxWriteQueueSize));
                    }
                    Dispose();
                    return;
                }

                m_writeQueue.Enqueue(buffer);

                if (!m_writeQueueTaskActive)
                {
                    m_writeQueueTaskActive = true;

                    // Only one Dequeue loop runs at a time, so buffers are written in enqueue
                    // order without overlapping writes.
                    Task.Run(() => Dequeue());
                }
            }
        }

        /// <summary>
        /// Sends a set of messages via the connection.
        /// </summary>
        /// <param name="buffers">The buffers to send.</param>
        public void SendMessage(IList<ArraySegment<byte>> buffers, IProtocolMessage? request = null)
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(nameof(TapTcpConnection));
            }

            lock (m_writeQueue)
            {
                // The limit is tested once for the whole list, against the count before any of its
                // buffers are added.
                if (m_writeQueue.Count >= MaxWriteQueueSize)
                {
                    m_writeCancellation.Cancel();
                    if (Trace.IncludeWarning)
                    {
                        Trace.Warning(GetType().Name + ".SendMessage: Aborting. Exceeding " + nameof(MaxWriteQueueSize));
                    }
                    Dispose();
                    return;
                }

                // Buffers are enqueued in list order, and the writer loop is started at most once,
                // on the first buffer if none is running.
                foreach (ArraySegment<byte> buffer in buffers)
                {
                    m_writeQueue.Enqueue(buffer);

                    if (!m_writeQueueTaskActive)
                    {
                        m_writeQueueTaskActive = true;

                        Task.Run(() => Dequeue());
                    }
                }
            }
        }

        /// <summary>
        /// Reads messages from the queue and sends them via the connection.
        /// </summary>
        private async void Dequeue()
        {
            // The stream is read once, so a later Upgrade or close does not switch streams partway
            // through this loop.
            Stream stream = m_stream;

            while (true)
            {
                ArraySegment<byte> message;

                lock (m_writeQueue)
                {
                    // The flag is cleared inside the same lock as the empty check. A concurrent
                    // SendMessage therefore either enqueues before this check and is drained here,
                    // or sees the flag cleared and starts a new loop.
                    if (m_writeQueue.Count == 0)
                    {
                        m_writeQueueTaskActive = false;
                        break;
                    }

                    message = m_writeQueue.Dequeue();
                }

                try
                {
                    if (stream != null)
                    {
                        // Writes use the connection's cancellation token, so reaching the queue
                        // limit aborts a blocked write.
                        await stream.WriteAsync(message.Array!, message.Offset, message.Count, m_writeCancellation.Token).ConfigureAwait(false);
                    }
                    else
                    {
                        // Without a stream nothing can be sent; every remaining queued buffer is
                        // returned to the pool and the loop stops.
                        lock (m_writeQueue)
                        {
                            m_writeQueueTaskActive = false;

                            while (m_writeQueue.Count > 0)
                            {
                                BufferManager.ReturnBuffer(m_writeQueue.Dequeue().Array!, nameof(TapTcpConnection) + ".Dequeue");
                            }
                        }
                        return;
                    }
                }
                catch (Exception e)
                {
                    // Cancellation or a closed stream ends the loop the same way and returns all
                    // queued buffers. Other write errors are logged and the loop moves on to the
                    // next message.
                    if (e is ObjectDisposedException or TaskCanceledException)
                    {
                        lock (m_writeQueue)
                        {
                            m_writeQueueTaskActive = false;

                            while (m_writeQueue.Count > 0)
                            {
                                BufferManager.ReturnBuffer(m_writeQueue.Dequeue().Array!, "TapTcpConnection.Dequeue");
                            }
                        }
                        return;
                    }
                    Trace.Warning(e, nameof(TapTcpConnection) + ".Dequeue: WriteAsync failed.");
                }
                finally
                {
                    // The dequeued message's buffer is returned whether its write succeeded,
                    // failed or ended the loop, so each queued buffer goes back to BufferManager
                    // once it is sent or discarded.
                    BufferManager.ReturnBuffer(message.Array!, nameof(TapTcpConnection) + ".Dequeue");
                }
            }

            try
            {
                // Flushing happens only after the queue is empty, so it runs once per burst of
                // messages rather than once per message.
                await stream.FlushAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Trace.Warning(e, nameof(TapTcpConnection) + ".Dequeue: FlushAsync failed.");
            }
        }

        #endregion

        #region Private Fields
        private bool m_disposed;
        /// <summary>
        /// Length of the header; the 4-byte total message size is read at offset 4 within it.
        /// </summary>
        private const int MessageHeaderSize = 8;
        /// <summary>
        /// Upper bound on pending outgoing buffers before SendMessage aborts the connection.
        /// </summary>
        private const int MaxWriteQueueSize = 10000;
        private TcpClient? m_client;
        private Stream? m_stream;
        private readonly Queue<ArraySegment<byte>> m_writeQueue;
        /// <summary>
        /// True while a Dequeue loop is running; it is read and written only under the m_writeQueue
        /// lock.
        /// </summary>
        private bool m_writeQueueTaskActive;
        private CancellationTokenSource m_writeCancellation;
        #endregion
    }
}
