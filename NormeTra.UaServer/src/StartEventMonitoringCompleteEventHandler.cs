namespace NormeTra.UaServer
{
	/// <summary>
	/// The method callback.
	/// </summary>
	/// <param name="operationHandle">Handle to the running operation.</param>
	/// <param name="callbackData">The user-defined data which the service caller wants to get.</param>
	/// <param name="itemHandle">The monitored item handle.</param>
	/// <param name="result">The operation result.</param>
	/// <param name="doNotBlockThread">Signals the service handler that it was called asynchronously.</param>
	public delegate void StartEventMonitoringCompleteEventHandler(
		NotifierOperationHandle operationHandle,
		object callbackData,
		MonitoredItemHandle itemHandle,
		EventMonitoringResult result,
		bool doNotBlockThread);
}
