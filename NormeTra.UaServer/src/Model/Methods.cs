namespace NormeTra.UaServer.Model
{
	using System.CodeDom.Compiler;

	/// <summary>
	/// A class that declares constants for all Methods in the Model Design.
	/// </summary>
	[GeneratedCode("UaModeler", "1.6.8")]
	public static class Methods
	{
		/// <summary>
		/// The identifier for the Server_Trace_Configure Method.
		/// </summary>
		public const string Server_Trace_Configure = "Server.Trace.Configure";

		/// <summary>
		/// The identifier for the Server_Trace_SetTraceLevel Method.
		/// </summary>
		public const string Server_Trace_SetTraceLevel = "Server.Trace.SetTraceLevel";
	}
}
