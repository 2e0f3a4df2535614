namespace NormeTra.UaServer
{
    #region AutoAcknowledgeMode Enumeration
    /// <summary>
    /// An enumeration that specifies behavior for automatically acknowledging conditions.
    /// </summary>
    public enum AutoAcknowledgeMode
    {
        /// <summary>
        /// Auto acknowlege is not supported.
        /// </summary>
        None,

        /// <summary>
        /// Auto acknowledge on activate.
        /// </summary>
        OnActivate,

        /// <summary>
        /// Auto acknowledge on inactivate.
        /// </summary>
        OnInactivate
    }
    #endregion

}
