using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The raw message result with the message data in the binary encoding specified by UA Part 6.
    /// </summary>
    public class TcpProtocolMessage : IProtocolMessage
    {
        /// <summary>
        /// Constructs an instance from the body received from a connection.
        /// </summary>
        /// <param name="body">The body.</param>
        public TcpProtocolMessage(ArraySegment<byte> body)
        {
            Body = body;
            // False lets MonitorConnection return Body to the connection's BufferManager after the
            // handlers return. A handler that keeps Body beyond that must set this to true.
            DoNotReleaseBuffer = false;
        }

        /// <summary>
        /// The message body.
        /// </summary>
        /// <value>The body.</value>
        public ArraySegment<byte> Body { get; private set; }

        /// <summary>
        /// If set to true the stack will not release the buffer when the message handlers return.
        /// </summary>
        public bool DoNotReleaseBuffer { get; set; }
    }
}
