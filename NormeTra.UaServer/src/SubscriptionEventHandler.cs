namespace NormeTra.UaServer
{
	/// <summary>
	/// Defines a handler for subscription events.
	/// </summary>
	/// <param name="subscription">The subscription which is to be modified.</param>
	/// <param name="deleted">It shows whether the subscription is about to destruct or not.</param>
	public delegate void SubscriptionEventHandler(Subscription subscription, bool deleted);
}
