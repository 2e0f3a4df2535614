namespace NormeTra.UaServer.Model
{
	/// <summary>
	/// A class that declares string constants for all BrowseNames in the Design Model.
	/// </summary>
	public static class BrowseNames
	{
		/// <summary>
		/// The BrowseName for the Configure Component.
		/// </summary>
		public const string Configure = "Configure";

		/// <summary>
		/// The BrowseName for the DefaultTraceLevel Component.
		/// </summary>
		public const string DefaultTraceLevel = "DefaultTraceLevel";

		/// <summary>
		/// The BrowseName for the FastTrace Component.
		/// </summary>
		public const string FastTrace = "FastTrace";

		/// <summary>
		/// The BrowseName for the MasterTraceEnabled Component.
		/// </summary>
		public const string MasterTraceEnabled = "MasterTraceEnabled";

		/// <summary>
		/// The BrowseName for the MaxEntriesPerLog Component.
		/// </summary>
		public const string MaxEntriesPerLog = "MaxEntriesPerLog";

		/// <summary>
		/// The BrowseName for the MaxLogFileBackups Component.
		/// </summary>
		public const string MaxLogFileBackups = "MaxLogFileBackups";

		/// <summary>
		/// The BrowseName for the SetTraceLevel Component.
		/// </summary>
		public const string SetTraceLevel = "SetTraceLevel";

		/// <summary>
		/// The BrowseName for the Trace Component.
		/// </summary>
		public const string Trace = "Trace";

		/// <summary>
		/// The BrowseName for the TraceFilePath Component.
		/// </summary>
		public const string TraceFilePath = "TraceFilePath";

		/// <summary>
		/// The BrowseName for the TraceLevel Component.
		/// </summary>
		public const string TraceLevel = "TraceLevel";
	}
}
