namespace NormeTra.UaServer
{
	using NormeTra.UaBase;

	/// <summary>
	/// The method callback.
	/// </summary>
	/// <param name="operationHandle">Handle to the running operation.</param>
	/// <param name="callbackData">The user-defined data which the service caller wants to get.</param>
	/// <param name="browseResult">The operation result.</param>
	/// <param name="doNotBlockThread">Signals the service handler that it was called asynchronously.</param>
	public delegate void TranslateCompletedEventHandler(
		BrowseOperationHandle operationHandle,
		object callbackData,
		BrowsePathResult browseResult,
		bool doNotBlockThread);
}
