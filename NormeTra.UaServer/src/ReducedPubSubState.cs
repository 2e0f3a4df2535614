namespace NormeTra.UaServer
{
	using NormeTra.UaSchema;

	/// <summary>
	/// Defines constants for PubSub state that the agent may assume.
	/// </summary>
	public enum ReducedPubSubState
	{
		/// <summary>
		/// All PubSub operation (Connections and Datasets) is disabled.
		/// </summary>
		Disabled = 0,
		/// <summary>
		/// PubSub operation is paused.
		/// </summary>
		Paused = 1,
		/// <summary>
		/// All PubSub operation (Connections and Datasets) is enabled. This state does not necessarily represent
		/// that there are any configured connections or datasets nor that messages are actually being produced or
		/// consumed at any given moment on enabled connections. This state only reflects that the agent is ready
		/// to do so.
		/// </summary>
		Enabled = 2
	}
}
