namespace NormeTra.UaServer.Model
{
	using NormeTra.UaBase;
	using NormeTra.UaServer;

	/// <summary>
	/// Declares the methods of the Trace object.
	/// </summary>
	public interface ITraceObjectMethods
	{
		/// <summary>
		/// Sets the trace level.
		/// </summary>
		StatusCode SetTraceLevel(RequestContext context, TraceObjectModel model, bool masterTraceEnabled, TraceLevel defaultTraceLevel);

		/// <summary>
		/// Configures the trace output.
		/// </summary>
		StatusCode Configure(RequestContext context, TraceObjectModel model, uint maxEntriesPerLog, byte maxLogFileBackups, bool fastTrace);
	}
}
