namespace NormeTra.UaServer
{
    #region IAggregateCalculator Class
    /// <summary>
    /// An interface that must be implemented by aggregate calculators.
    /// </summary>
    public interface IAggregateCalculator
    {
        /// <summary>
        /// Gets the identifiers for the aggregate implemented.
        /// </summary>
        /// <value>The identifiers for the aggregate implemented.</value>
        NormeTra.UaBase.NodeId AggregateId { get; }

        /// <summary>
        /// Queues the raw value for processing.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>true if the calculator has enough values to calculate the aggregate.</returns>
        bool QueueRawValue(NormeTra.UaBase.DataValue value);

        /// <summary>
        /// Returns the calculated value.
        /// </summary>
        /// <param name="returnPartial">if set to <c>true</c> partial intervals will be returned.</param>
        /// <returns>The aggregated value.</returns>
        NormeTra.UaBase.DataValue GetProcessedValue(bool returnPartial);

        /// <summary>
        /// Determines whether the end time has pasted.
        /// </summary>
        /// <param name="currentTime">The current time.</param>
        /// <returns>
        ///   <c>true</c> if end time has passed; otherwise, <c>false</c>.
        /// </returns>
        bool HasEndTimePassed(System.DateTime currentTime);
    }
    #endregion

    #region AggregatorFactory Class
    /// <summary>
    /// An interface for a function that forms an aggregate calculator.
    /// </summary>
    /// <param name="aggregateId">The aggregate identifier.</param>
    /// <param name="startTime">The start time.</param>
    /// <param name="endTime">The end time.</param>
    /// <param name="processingInterval">The processing interval.</param>
    /// <param name="stepped">if set to <c>true</c> [stepped].</param>
    /// <param name="configuration">The configuration.</param>
    /// <returns>The new calculator availale.</returns>
    public delegate IAggregateCalculator AggregatorFactory(
        NormeTra.UaBase.NodeId aggregateId,
        System.DateTime startTime,
        System.DateTime endTime,
        double processingInterval,
        bool stepped,
        NormeTra.UaBase.AggregateConfiguration configuration);
    #endregion
}
