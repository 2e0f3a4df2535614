namespace NormeTra.UaServer
{
    #region ConditionStateNames Class
    /// <summary>
    /// A set of standard strings that represent condition states.
    /// </summary>
    public static class ConditionStateNames
    {
        #region Constant Field Declaration
        /// <summary>
        /// The Disabled state name.
        /// </summary>
        public const string Disabled = "Disabled";

        /// <summary>
        /// The Enabled state name.
        /// </summary>
        public const string Enabled = "Enabled";

        /// <summary>
        /// The Inactive state name.
        /// </summary>
        public const string Inactive = "Inactive";

        /// <summary>
        /// The Active state name.
        /// </summary>
        public const string Active = "Active";

        /// <summary>
        /// The Unacknowledged state name.
        /// </summary>
        public const string Unacknowledged = "Unacknowledged";

        /// <summary>
        /// The Acknowledged state name.
        /// </summary>
        public const string Acknowledged = "Acknowledged";

        /// <summary>
        /// The Unconfirmed state name.
        /// </summary>
        public const string Unconfirmed = "Unconfirmed";

        /// <summary>
        /// The Confirmed state name.
        /// </summary>
        public const string Confirmed = "Confirmed";

        /// <summary>
        /// The Unsuppressed state name.
        /// </summary>
        public const string Unsuppressed = "Unsuppressed";

        /// <summary>
        /// The Suppressed state name.
        /// </summary>
        public const string Suppressed = "Suppressed";

        /// <summary>
        /// The In Service state name.
        /// </summary>
        public const string InService = "In Service";

        /// <summary>
        /// The Out Of Service state name.
        /// </summary>
        public const string OutOfService = "Out Of Service";

        /// <summary>
        /// The Not Silenced state name.
        /// </summary>
        public const string NotSilenced = "Not Silenced";

        /// <summary>
        /// The Silenced state name.
        /// </summary>
        public const string Silenced = "Silenced";

        /// <summary>
        /// The Unlatched state name;
        /// </summary>
        public const string Unlatched = "Unlatched";

        /// <summary>
        /// The Latched state name.
        /// </summary>
        public const string Latched = "Latched";

        /// <summary>
        /// The HighHigh inactive state name.
        /// </summary>
        public const string HighHighInactive = "HighHigh inactive";

        /// <summary>
        /// The HighHigh active state name.
        /// </summary>
        public const string HighHighActive = "HighHigh active";

        /// <summary>
        /// The High inactive state name.
        /// </summary>
        public const string HighInactive = "High inactive";

        /// <summary>
        /// The High active state name.
        /// </summary>
        public const string HighActive = "High active";

        /// <summary>
        /// The Low inactive state name.
        /// </summary>
        public const string LowInactive = "Low inactive";

        /// <summary>
        /// The Low active state name.
        /// </summary>
        public const string LowActive = "Low active";

        /// <summary>
        /// The LowLow inactive state name.
        /// </summary>
        public const string LowLowInactive = "LowLow inactive";

        /// <summary>
        /// The LowLow active state name.
        /// </summary>
        public const string LowLowActive = "LowLow active";
        #endregion
    }
    #endregion




}
