namespace NormeTra.UaServer
{
	/// <summary>
	/// Defines a handler for untrusted user certificate event.
	/// </summary>
	/// <param name="sender">Sender of the event. Can be of type <see cref="ServerApplication"/>.</param>
	/// <param name="e">Event argument for the handler.</param>
	public delegate void UntrustedUserCertificateEventHandler(object sender, UntrustedUserCertificateEventArgs e);
}
