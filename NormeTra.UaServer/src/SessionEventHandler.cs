namespace NormeTra.UaServer
{
	/// <summary>
	/// Defines a handler for Session events.
	/// </summary>
	/// <param name="session">Target session.</param>
	/// <param name="reason">Indicates why the handler has been called.</param>
	public delegate void SessionEventHandler(Session session, SessionEventReason reason);
}
