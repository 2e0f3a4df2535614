namespace NormeTra.UaServer
{
	using NormeTra.UaSchema;

	/// <summary>
	/// Defines the reason for the session events. 
	/// </summary>
	public enum SessionEventReason
	{
		/// <summary>
		/// The session event was caused by a CreateSession service call.
		/// </summary>
		Created,
		/// <summary>
		/// The session is being impersonated.
		/// </summary>
		Impersonating,
		/// <summary>
		/// The session got activated, e.g. by using the ActivateSession service or switching the user.
		/// </summary>
		Activated,
		/// <summary>
		/// The session is about to be closed and destroyed.
		/// </summary>
		Closing
	}
}
