namespace NormeTra.UaClient
{
	/// <summary>
	/// Handles notifications for missed sequence numbers (i.e. lost notifications) events.
	/// </summary>
	public delegate void MissingSequenceNumberEventHandler(Subscription subscription, MissingSequenceNumberEventArgs e);
}
