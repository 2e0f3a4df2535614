namespace NormeTra.UaClient
{
    /// <summary>
    /// A delegate for the event MonitoredItemOperationComplete
    /// of the Subscription.
    /// </summary>
    public delegate void MonitoredItemOperationCompleteEventHandler(Subscription subscription, MonitoredItemOperationCompleteEventArgs e);

    /// <summary>
    /// A delegate for the event NewEvents
    /// of the Subscription.
    /// </summary>
    public delegate void NewEventsEventHandler(Subscription subscription, NewEventsEventArgs e);

    /// <summary>
    /// A delegate for the event NotificationMessageReceived
    /// of the Subscription.
    /// </summary>
    public delegate void NotificationMessageReceivedEventHandler(Subscription subscription, NotificationMessageReceivedEventArgs e);

    /// <summary>
    /// A delegate for the event RepublishError
    /// of the Subscription.
    /// </summary>
    public delegate void RepublishErrorEventHandler(Subscription subscription, RepublishErrorEventArgs e);

    /// <summary>
    /// Specifies if the initial connect should be retried
    /// in case a connection error occures
    /// </summary>
    public enum RetryInitialConnect
    {
        /// <summary>
        /// Do not retry initial connect
        /// </summary>
        No = 0,

        /// <summary>
        /// Retry initial connect
        /// </summary>
        Yes = 1
    }

    /// <summary>
    /// Defines a selection of security options for the client binding.
    /// </summary>
    public enum SecuritySelection
    {
        /// <summary>
        /// Sets no security.
        /// </summary>
        None,

        /// <summary>
        /// Selects the best security available.
        /// </summary>
        BestAvailable,

        /// <summary>
        /// Selects the best security available (same as <see cref="BestAvailable"/>).
        /// </summary>
        Best = BestAvailable,

        /// <summary>
        /// Selects the best security available (same as <see cref="BestAvailable"/>).
        /// </summary>
        BestSecure = BestAvailable,

        /// <summary>
        /// Sets no security (same as <see cref="None"/>).
        /// </summary>
        Unsecured = None
    }

    /// <summary>
    /// The enumeration values specifies all available
    /// connection states of a server.
    /// </summary>
    public enum ServerConnectionStatus
    {
        /// <summary>
        /// The session to this server is disconnected.
        /// </summary>
        Disconnected = 0,

        /// <summary>
        /// The session to this server is establsihed.
        /// </summary>
        Connected = 1,

        /// <summary>
        /// The connection to the server has a fatal error – the watchdog timer has detected a publish timeout.
        /// </summary>
        ConnectionWarningWatchdogTimeout = 2,

        /// <summary>
        /// The connection to the server has a fatal error – the reconnect handler renewed an existing session.
        /// </summary>
        ConnectionErrorClientReconnect = 3,

        /// <summary>
        /// The server set its state to 'ShutdownInProgress' and provides the estimated downtime.
        /// </summary>
        ServerShutdownInProgress = 4,

        /// <summary>
        /// The server is now shutting down. Subsequent calls on the client session to the server might fail.
        /// </summary>
        ServerShutdown = 5,

        /// <summary>
        /// The client reconnect handler created a new session to the server with the same configuration like the old session.
        /// </summary>
        SessionAutomaticallyRecreated = 6,

        /// <summary>
        /// The session to this server is connecting.
        /// </summary>
        Connecting = 7,

        /// <summary>
        /// The server has sent an expiry date of the license. This license was exceeded.
        /// </summary>
        LicenseExpired = 8,

        /// <summary>
        /// The connect failed and the session waits before it tries again.
        /// </summary>
        WaitingForRetry = 9,

        /// <summary>
        /// The session to this server is suspended: it is kept but does not communicate.
        /// </summary>
        Suspended = 10
    }

    /// <summary>
    /// A delegate for the event ServerConnectionStatusUpdate
    /// of the Session.
    /// </summary>
    public delegate void ServerConnectionStatusUpdateEventHandler(Session sender, ServerConnectionStatusUpdateEventArgs e);

    /// <summary>
    ///A delegate for the event validation failed
    ///of the Session.
    /// </summary>
    public delegate void SessionValidationEventHandler(Session sender, SessionValidationEventArgs e);

    /// <summary>
    /// Defines how the subscription is cleaned on the server,
    /// in case the client cannot communicate with the server address space.
    /// </summary>
    public enum SubscriptionCleanupPolicy
    {
        /// <summary>
        /// Keeps the subscription on the server and no MonitoredItems will be modified.
        /// </summary>
        Keep = 0,

        /// <summary>
        /// Deletes the subscription on the server and sets subscription id and MonitoredItem id invalid.
        /// </summary>
        Delete = 1
    }

    /// <summary>
    /// The enum specifies all available subscription connection state changes.
    /// </summary>
    public enum SubscriptionConnectionStatus
    {
        /// <summary>
        /// The subscription is deleted from the server.
        /// </summary>
        Deleted = 0,

        /// <summary>
        /// A new subscription is created on the server.
        /// </summary>
        Created = 1,

        /// <summary>
        /// A subscription is transferred from another session.
        /// </summary>
        Transferred = 2,

        /// <summary>
        /// The session cannot communicate with the subscribed server address space because the subscription is not kept alive.
        /// </summary>
        WarningKeepAliveLate = 3,

        /// <summary>
        /// The session cannot communicate with the subscribed server address space.
        /// </summary>
        Error = 4,

        /// <summary>
        /// The subscription is not yet created on the server.
        /// </summary>
        NotCreated = 5
    }

    /// <summary>
    /// A delegate for the event SubscriptionRecreated
    /// of the Subscription.
    /// </summary>
    public delegate void SubscriptionRecreatedEventHandler(Subscription subscription, SubscriptionRecreatedEventArgs e);

    /// <summary>
    /// A delegate for the event StatusChanged
    /// of the Subscription.
    /// </summary>
    public delegate void SubscriptionStatusChangedEventHandler(Subscription subscription, SubscriptionStatusChangedEventArgs e);

    /// <summary>
	/// Specifies a description of a type.
	/// </summary>
    public enum TypeDescriptionSelection
    {
        /// <summary>
        /// The set of generated types contains no base (inherited) types.
        /// </summary>
        Basic = 0,

        /// <summary>
        /// The set of generated types contains all fields form base (inherited) types.
        /// </summary>
        FullyInherited = 1
    }

    /// <summary>
    /// A delegate for the event UpdateEndpoint
    /// of the Session.
    /// </summary>
    public delegate void UpdateEndpointEventHandler(Session sender, UpdateEndpointEventArgs e);

    /// <summary>
    /// Specifies the user identity type.
    /// </summary>
    public enum UserIdentityType
    {
        /// <summary>
        /// Anonymous.
        /// </summary>
        Anonymous = 0,

        /// <summary>
        /// The UserName.
        /// </summary>
        UserName = 1,

        /// <summary>
        /// A X509v3 certificate.
        /// </summary>
        Certificate = 2,

        /// <summary>
        /// A kerberos token.
        /// </summary>
        Kerberos = 3,

        /// <summary>
        /// XML token.
        /// </summary>
        XmlToken = 4
    }
}
