using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A received incoming connection.
    /// </summary>
    public class IncomingReverseConnection
    {
        /// <summary>
        /// Gets or sets the server endpoint url.
        /// </summary>
        /// <value>
        /// The endpoint url.
        /// </value>
        public string EndpointUrl { get; set; }

        /// <summary>
        /// Gets or sets the connection.
        /// </summary>
        /// <value>
        /// The connection.
        /// </value>
        public IProtocolConnection Connection { get; set; }

        /// <summary>
        /// Gets or sets the receive time.
        /// </summary>
        /// <value>
        /// The time the connection was established.
        /// </value>
        public long TimeReceived { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the connection has already been taken.
        /// </summary>
        /// <value>
        ///   <c>true</c> if assigned; otherwise, <c>false</c>.
        /// </value>
        public bool Assigned { get; set; }

        /// <summary>
        /// Gets or sets additional user data for the connection.
        /// </summary>
        /// <value>
        /// The user data.
        /// </value>
        public object UserData { get; set; }
    }

    /// <summary>
    /// Holds multiple incoming reverse connections received from a server.
    /// </summary>
    public class IncomingReverseConnectionGroup : IDisposable
    {
        private readonly object m_lock = new object();
        private System.Threading.ManualResetEvent m_event;

        private bool m_disposed = false;
 
        /// <summary>
        /// Unmanages the resources.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            // This disposes only the wait event. The connections are disposed only by Clear, so an
            // owner that wants them closed must call Clear before Dispose.
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (m_event != null)
                    {
                        m_event.Dispose();
                        m_event = null;
                    }
                }

                m_disposed = true;
            }
        }

        /// <summary>
        /// Frees any unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets or sets the server URI.
        /// </summary>
        /// <value>
        /// The server URI.
        /// </value>
        public string ServerUri { get; set; }

        /// <summary>
        /// Gets or sets a list of incoming connections from Server.
        /// </summary>
        /// <value>
        /// The connections list.
        /// </value>
        public List<IncomingReverseConnection> Connections { get; set; }

        /// <summary>
        /// Gets or sets custom user data.
        /// </summary>
        /// <value>
        /// The user data.
        /// </value>
        public object UserData { get; set; }

        /// <summary>
        /// Adds the specified connection to the list.
        /// </summary>
        /// <param name="endpointUrl">The endpointUrl.</param>
        /// <param name="connection">The connection.</param>
        public void Add(string endpointUrl, IProtocolConnection connection)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> IncomingReverseConnectionGroup.Add");
            }

            try
            {
                lock (m_lock)
                {
                    // The list is created on first use because Connections may still be null when
                    // it was never assigned through the setter.
                    if (Connections == null)
                    {
                        Connections = new List<IncomingReverseConnection>();
                    }

                    // The tick count is what Next compares, so a higher value marks a later
                    // arrival.
                    long tickCount = Utils.GetTickCount();

                    Connections.Add(new IncomingReverseConnection() { EndpointUrl = endpointUrl, Connection = connection, TimeReceived = tickCount });

                    if (TraceBase<TraceStackModuleInfo>.IncludeData)
                    {
                        TraceBase<TraceStackModuleInfo>.Data($"IncomingReverseConnectionGroup: Connection {tickCount} added.");
                    }

                    if (m_event != null)
                    {
                        // The event is set while the lock is held. A waiter that reset it under
                        // the same lock can therefore never miss this signal.
                        m_event.Set();
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= IncomingReverseConnectionGroup.Add");
                }
            }
        }

        /// <summary>
        /// Removes the specified connection from the list.
        /// </summary>
        /// <param name="connection">The connection.</param>
        public void Remove(IProtocolConnection connection)
        {
            lock (m_lock)
            {
                // Only the first entry holding this exact object reference is removed. The
                // connection is not disposed here.
                for (int i = 0; Connections != null && i < Connections.Count; i++)
                {
                    if (Object.ReferenceEquals(connection, Connections[i].Connection))
                    {
                        Connections.RemoveAt(i);

                        if (TraceBase<TraceStackModuleInfo>.IncludeData)
                        {
                            TraceBase<TraceStackModuleInfo>.Data("IncomingReverseConnectionGroup: Connection removed.");
                        }

                        return;
                    }
                }
            }

            if (TraceBase<TraceStackModuleInfo>.IncludeData)
            {
                TraceBase<TraceStackModuleInfo>.Data("IncomingReverseConnectionGroup not removed.");
            }
        }

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> IncomingReverseConnectionGroup.Clear");
            }

            try
            {
                lock (m_lock)
                {
                    if (Connections != null)
                    {
                        // Every connection is disposed before the list is emptied, including
                        // connections already handed out by Next.
                        for (int i = 0; i < Connections.Count; i++)
                        {
                            Connections[i].Connection.Dispose();
                        }

                        Connections.Clear();
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= IncomingReverseConnectionGroup.Clear");
                }
            }
        }

        /// <summary>
        /// Waits for a connection to be available.
        /// </summary>
        /// <param name="timeout">The timeout. If set to <c>-1</c> function will wait forever.</param>
        /// <returns></returns>
        /// <exception cref="TimeoutException"/>
        /// <exception cref="ObjectDisposedException"/>
        public IncomingReverseConnection WaitForConnection(int timeout = -1)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> IncomingReverseConnectionGroup.WaitForConnection");
            }

            try
            {
                // The loop runs again after each wake-up, because another waiter may have taken
                // the new connection first.
                while (true)
                {
                    lock (m_lock)
                    {
                        IncomingReverseConnection connection = Next();

                        if (connection != null)
                        {
                            if (TraceBase<TraceStackModuleInfo>.IncludeData)
                            {
                                TraceBase<TraceStackModuleInfo>.Data($"IncomingReverseConnectionGroup: Connection {connection.TimeReceived} selected");
                            }

                            return connection;
                        }

                        // The event is created only when someone actually has to wait, and it is
                        // reset under the lock before waiting so that only a later Add can wake
                        // this caller.
                        if (m_event == null)
                        {
                            m_event = new System.Threading.ManualResetEvent(false);
                        }

                        m_event.Reset();
                    }

                    // WaitOne(-1) waits forever. Any other timeout that expires throws
                    // TimeoutException, even if a connection arrives right afterwards.
                    if (!m_event.WaitOne(timeout))
                    {
                        throw new TimeoutException();
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= IncomingReverseConnectionGroup.WaitForConnection");
                }
            }
        }

        /// <summary>
        /// Selects a connection if one is available.
        /// </summary>
        /// <returns>
        /// Null if no connections are present
        /// </returns>
        public IncomingReverseConnection Next()
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> IncomingReverseConnectionGroup.Next");
            }

            try
            {
                lock (m_lock)
                {
                    // The newest unassigned entry wins. For example, with ticks 100 and 250 free,
                    // 250 is returned first and 100 on the next call.
                    IncomingReverseConnection connection = null;

                    if (Connections != null)
                    {
                        foreach (var entry in Connections)
                        {
                            if (!entry.Assigned)
                            {
                                if (connection == null || connection.TimeReceived < entry.TimeReceived)
                                {
                                    connection = entry;
                                }
                            }
                        }

                        if (connection != null)
                        {
                            // Each entry is handed out only once. It stays in the list until
                            // Remove or Clear, so the list can contain assigned entries.
                            connection.Assigned = true;
                        }
                    }

                    return connection;
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= IncomingReverseConnectionGroup.Next");
                }
            }
        }
    }

    /// <summary>
    /// Parameter for the incoming reverse connection event.
    /// </summary>
    public class IncomingReverseConnectionGroupUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Create a new instance of the <see cref="IncomingReverseConnectionGroupUpdateEventArgs"/>.
        /// </summary>
        public IncomingReverseConnectionGroupUpdateEventArgs(IncomingReverseConnectionGroup group)
        {
            ConnectionGroup = group;
        }

        /// <summary>
        /// Gets the incoming connection message of the event.
        /// </summary>
        /// <value>
        /// The incoming connection message.
        /// </value>
        public IncomingReverseConnectionGroup ConnectionGroup { get; }
    }
}
