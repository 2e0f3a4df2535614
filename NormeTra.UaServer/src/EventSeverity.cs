namespace NormeTra.UaServer
{
    #region EventSeverity Enumeration
    /// <summary>
    /// The severity of an event.
    /// </summary>
    public enum EventSeverity
    {
        /// <summary>
        /// Severity of maximum value.
        /// </summary>
        Max = 1000,

        /// <summary>
        /// High severity.
        /// </summary>
        High = 900,

        /// <summary>
        /// High/Medium severity.
        /// </summary>
        MediumHigh = 700,

        /// <summary>
        /// Medium severity.
        /// </summary>
        Medium = 500,

        /// <summary>
        /// Medium/Low severity.
        /// </summary>
        MediumLow = 300,

        /// <summary>
        /// Low severity.
        /// </summary>
        Low = 100,

        /// <summary>
        /// Minimum value.
        /// </summary>
        Min = 1
    }
    #endregion

}
