namespace NormeTra.UaServer
{
	using NormeTra.UaBase;
	using NormeTra.UaSchema;

	/// <summary>
	/// The method callback.
	/// </summary>
	/// <param name="operationHandle">Handle to the running operation.</param>
	/// <param name="callbackData">The user-defined data which the service caller wants to get.</param>
	/// <param name="result">The operation result.</param>
	/// <param name="doNotBlockThread">Signals the service handler that it was called asynchronously.</param>
	public delegate void SetMonitoringModeCompleteEventHandler(
		MonitoredItemOperationHandle operationHandle,
		object callbackData,
		StatusCode result,
		bool doNotBlockThread);
}
