using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// What an encoder or decoder needs besides the data: the namespace and server tables that the
    /// indexes refer to, the factory that maps encoding ids to types, and the limits that a decoder
    /// enforces on input (0 or less means no limit).
    /// </summary>
    public class MessageContext
    {
        #region Constructors
        /// <summary>
        /// Creates a context with the default limits and the global factory.
        /// </summary>
        public MessageContext()
        {
            MaxStringLength = DefaultMaxStringLength;
            MaxByteStringLength = DefaultMaxByteStringLength;
            MaxArrayLength = DefaultMaxArrayLength;
            MaxMessageSize = DefaultMaxMessageSize;
            NamespaceUris = new NamespaceTable();
            ServerUris = new StringTable();
            Factory = EncodeableFactory.GlobalFactory;
        }

        /// <summary>
        /// Creates a context with the limits of an endpoint configuration.
        /// </summary>
        public MessageContext(EndpointConfiguration configuration) : this()
        {
            if (configuration != null)
            {
                MaxStringLength = configuration.MaxStringLength;
                MaxByteStringLength = configuration.MaxByteStringLength;
                MaxArrayLength = configuration.MaxArrayLength;
                MaxMessageSize = configuration.MaxMessageSize;
            }
        }

        /// <summary>
        /// Creates a copy of a context (the tables and the factory are shared).
        /// </summary>
        public MessageContext(MessageContext context) : this()
        {
            if (context != null)
            {
                MaxStringLength = context.MaxStringLength;
                MaxByteStringLength = context.MaxByteStringLength;
                MaxArrayLength = context.MaxArrayLength;
                MaxMessageSize = context.MaxMessageSize;
                NamespaceUris = context.NamespaceUris;
                ServerUris = context.ServerUris;
                Factory = context.Factory;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The largest number of characters a decoded string may have.
        /// </summary>
        public int MaxStringLength { get; set; }

        /// <summary>
        /// The largest number of bytes a decoded byte string may have.
        /// </summary>
        public int MaxByteStringLength { get; set; }

        /// <summary>
        /// The largest number of elements a decoded array may have.
        /// </summary>
        public int MaxArrayLength { get; set; }

        /// <summary>
        /// The largest size in bytes of a message.
        /// </summary>
        public int MaxMessageSize { get; set; }

        /// <summary>
        /// The namespace URIs that namespace indexes refer to.
        /// </summary>
        public NamespaceTable NamespaceUris { get; set; }

        /// <summary>
        /// The server URIs that server indexes refer to.
        /// </summary>
        public StringTable ServerUris { get; set; }

        /// <summary>
        /// The factory used to find the type of an encoded extension object.
        /// </summary>
        public EncodeableFactory Factory { get; set; }
        #endregion

        #region Static Members
        /// <summary>
        /// A context that uses the global factory and the default limits.
        /// </summary>
        public static MessageContext GlobalContext
        {
            get
            {
                if (s_globalContext == null)
                {
                    s_globalContext = new MessageContext();
                }

                return s_globalContext;
            }
        }

        /// <summary>
        /// The context of the message processed on the current thread.
        /// </summary>
        public static MessageContext ThreadContext
        {
            get { return s_threadContext; }
            set { s_threadContext = value; }
        }

        /// <summary>Default for MaxStringLength.</summary>
        public const int DefaultMaxStringLength = 1048576;

        /// <summary>Default for MaxByteStringLength.</summary>
        public const int DefaultMaxByteStringLength = 1048576;

        /// <summary>Default for MaxArrayLength.</summary>
        public const int DefaultMaxArrayLength = 65535;

        /// <summary>Default for MaxMessageSize.</summary>
        public const int DefaultMaxMessageSize = 4194304;
        #endregion

        #region Private Fields
        private static MessageContext s_globalContext;

        [ThreadStatic]
        private static MessageContext s_threadContext;
        #endregion
    }
}
