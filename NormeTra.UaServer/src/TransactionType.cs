namespace NormeTra.UaServer
{
	using System;

	/// <summary>
	/// Defines the requested transaction type of a request.
	/// </summary>
	public enum TransactionType
	{
		/// <summary>
		/// The transaction type could not be determined.
		/// </summary>
		Unknown,

		#region Index for Global Transaction Statistics (1 .. 20)

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		Read,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		HistoryReadRaw,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		HistoryReadProcessed,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		HistoryReadAtTime,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		HistoryReadEvents,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		Write,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		HistoryUpdateData,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		HistoryUpdateStructured,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		HistoryDeleteRaw,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		HistoryDeleteAtTime,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		HistoryUpdateEvents,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		HistoryDeleteEvents,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		Call,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		CreateMonitoredItems,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		ModifyMonitoredItems,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		SetMonitoringMode,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		DeleteMonitoredItems,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		Browse,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		BrowseNext,

		/// <summary>
		/// Is used for global transaction statistics.
		/// </summary>
		Translate,

		#endregion
	}
}
