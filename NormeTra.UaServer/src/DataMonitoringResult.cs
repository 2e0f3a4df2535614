using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	/// <summary>
	/// A this object stores the results of the CreateMonitoredItems service for a MonitoredItem to be used with a data node.	
	/// </summary>
	public class DataMonitoringResult
	{
		/// <summary>
		/// Gets or sets the status code.
		/// </summary>
		/// <value>The status code.</value>
		public StatusCode StatusCode { get; set; }

		/// <summary>
		/// Gets or sets the client handle.
		/// </summary>
		/// <value>The client handle.</value>
		public uint ClientHandle { get; set; }

		/// <summary>
		/// Gets or sets the revised queue size.
		/// </summary>
		/// <value>The revised queue size.</value>
		public uint RevisedQueueSize { get; set; }

		/// <summary>
		/// Gets or sets the discard oldest.
		/// </summary>
		/// <value>The discard oldest.</value>
		public bool DiscardOldest { get; set; }

		/// <summary>
		/// Gets or sets the revised sampling interval.
		/// </summary>
		/// <value>The revised sampling interval.</value>
		public double RevisedSamplingInterval { get; set; }

		/// <summary>
		/// Gets or sets the SDK must apply filter.
		/// </summary>
		/// <value>The SDK must apply filter.</value>
		public bool SdkMustApplyFilter { get; set; }

		/// <summary>
		/// Gets or sets the filter.
		/// </summary>
		/// <value>The filter.</value>
		public MonitoringFilter Filter { get; set; }

		/// <summary>
		/// Gets or sets the filter data.
		/// </summary>
		/// <value>The filter data.</value>
		public object FilterData { get; set; }

		/// <summary>
		/// Gets or sets the filter result.
		/// </summary>
		/// <value>The filter result.</value>
		public MonitoringFilterResult FilterResult { get; set; }
	}
}
