namespace NormeTra.UaServer.Model
{
	using System.CodeDom.Compiler;

	/// <summary>
	/// A class that declares constants for all Objects in the Design.
	/// </summary>
	[GeneratedCode("UaModeler", "1.6.8")]
	public static class Objects
	{
		/// <summary>
		/// The identifier for the Trace Object.
		/// </summary>
		public const string Trace = "Server.Trace";
	}
}
