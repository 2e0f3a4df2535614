namespace NormeTra.UaClient
{
	/// <summary>
	/// Handles notifications for dataChange events from a subscription.
	/// </summary>
	public delegate void DataChangedEventHandler(Subscription subscription, DataChangedEventArgs e);
}
