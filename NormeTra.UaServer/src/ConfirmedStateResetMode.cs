namespace NormeTra.UaServer
{
    #region ConfirmedStateResetMode Enumeration
    /// <summary>
    /// An enumeration that specifies behavior for resetting confirmed state of AlarmConditions.
    /// </summary>
    public enum ConfirmedStateResetMode
    {
        /// <summary>
        /// The node will reset the confirmed state when an alarm returns to normal state and will be acknowledged.
        /// </summary>
        OnResetAcked,

        /// <summary>
        /// The nodes will reset the confirmed state if an alarm is acknowledged.
        /// </summary>
        OnAcknowledge,

        /// <summary>
        /// The confirmed state for an alarm is never confirmed automatically.
        /// </summary>
        None,

        /// <summary>
        /// The confirmed state is reset when the condition becomes unacknowledged again.
        /// </summary>
        OnUnacknowledged
    }
    #endregion




}
