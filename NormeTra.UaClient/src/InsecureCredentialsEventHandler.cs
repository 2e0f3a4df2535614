namespace NormeTra.UaClient
{
	/// <summary>
	/// Handles notifications that an attempt to create a session with insecure credentials occurred.
	/// </summary>
	public delegate void InsecureCredentialsEventHandler(Session sender, InsecureCredentialsEventArgs e);
}
