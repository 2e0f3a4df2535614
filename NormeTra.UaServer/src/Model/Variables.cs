namespace NormeTra.UaServer.Model
{
	using System.CodeDom.Compiler;

	/// <summary>
	/// A class that declares constants for all Variables in the Design.
	/// </summary>
	[GeneratedCode("UaModeler", "1.6.8")]
	public static class Variables
	{
		/// <summary>
		/// The identifier for the TraceLevel_EnumStrings Variable.
		/// </summary>
		public const uint TraceLevel_EnumStrings = 6010;

		/// <summary>
		/// The identifier for the PublishSubscribe_NodeVersion Variable.
		/// </summary>
		public const string PublishSubscribe_NodeVersion = "Server.PublishSubscribe.NodeVersion";

		/// <summary>
		/// The identifier for the PublishSubscribe_PublishedDataSets_NodeVersion Variable.
		/// </summary>
		public const string PublishSubscribe_PublishedDataSets_NodeVersion = "Server.PublishSubscribe.PublishedDataSets.NodeVersion";

		/// <summary>
		/// The identifier for the Trace_MasterTraceEnabled Variable.
		/// </summary>
		public const string Trace_MasterTraceEnabled = "Server.Trace.MasterTraceEnabled";

		/// <summary>
		/// The identifier for the Trace_DefaultTraceLevel Variable.
		/// </summary>
		public const string Trace_DefaultTraceLevel = "Server.Trace.DefaultTraceLevel";

		/// <summary>
		/// The identifier for the Trace_MaxEntriesPerLog Variable.
		/// </summary>
		public const string Trace_MaxEntriesPerLog = "Server.Trace.MaxEntriesPerLog";

		/// <summary>
		/// The identifier for the Trace_MaxLogFileBackups Variable.
		/// </summary>
		public const string Trace_MaxLogFileBackups = "Server.Trace.MaxLogFileBackups";

		/// <summary>
		/// The identifier for the Trace_FastTrace Variable.
		/// </summary>
		public const string Trace_FastTrace = "Server.Trace.FastTrace";

		/// <summary>
		/// The identifier for the Trace_TraceFilePath Variable.
		/// </summary>
		public const string Trace_TraceFilePath = "Server.Trace.TraceFilePath";

		/// <summary>
		/// The identifier for the Trace_Configure_InputArguments Variable.
		/// </summary>
		public const string Trace_Configure_InputArguments = "Server.Trace.Configure.InputArguments";

		/// <summary>
		/// The identifier for the Trace_SetTraceLevel_InputArguments Variable.
		/// </summary>
		public const string Trace_SetTraceLevel_InputArguments = "Server.Trace.SetTraceLevel.InputArguments";

		/// <summary>
		/// The identifier for the Server_TraceLevel_EnumStrings Variable.
		/// </summary>
		public const uint Server_TraceLevel_EnumStrings = 6010;

		/// <summary>
		/// The identifier for the Server_Trace_DefaultTraceLevel Variable.
		/// </summary>
		public const string Server_Trace_DefaultTraceLevel = "Server.Trace.DefaultTraceLevel";

		/// <summary>
		/// The identifier for the Server_Trace_MasterTraceEnabled Variable.
		/// </summary>
		public const string Server_Trace_MasterTraceEnabled = "Server.Trace.MasterTraceEnabled";

		/// <summary>
		/// The identifier for the Server_Trace_MaxEntriesPerLog Variable.
		/// </summary>
		public const string Server_Trace_MaxEntriesPerLog = "Server.Trace.MaxEntriesPerLog";

		/// <summary>
		/// The identifier for the Server_Trace_MaxLogFileBackups Variable.
		/// </summary>
		public const string Server_Trace_MaxLogFileBackups = "Server.Trace.MaxLogFileBackups";

		/// <summary>
		/// The identifier for the Server_Trace_FastTrace Variable.
		/// </summary>
		public const string Server_Trace_FastTrace = "Server.Trace.FastTrace";

		/// <summary>
		/// The identifier for the Server_Trace_TraceFilePath Variable.
		/// </summary>
		public const string Server_Trace_TraceFilePath = "Server.Trace.TraceFilePath";

		/// <summary>
		/// The identifier for the Server_Trace_Configure_InputArguments Variable.
		/// </summary>
		public const string Server_Trace_Configure_InputArguments = "Server.Trace.Configure.InputArguments";

		/// <summary>
		/// The identifier for the Server_Trace_SetTraceLevel_InputArguments Variable.
		/// </summary>
		public const string Server_Trace_SetTraceLevel_InputArguments = "Server.Trace.SetTraceLevel.InputArguments";
	}
}
