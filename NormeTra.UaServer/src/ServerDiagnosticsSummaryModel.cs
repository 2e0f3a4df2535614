/*
 * Models a server diagnostics summary variable whose value is a ServerDiagnosticsSummaryDataType,
 * with twelve uint counters exposed alongside it as separate instance declarations. The counters
 * live in this class's own private fields, and nothing shown here links them to Value, so setting
 * one does not change the other. Every counter setter goes through the inherited SetField, passing
 * its field by reference together with the property name as a string. Instances are built empty or
 * as copies of a template, and the copy constructor copies each counter through its property
 * setter.
 */
#region Using Directives


using NormeTra.UaBase;

#endregion
namespace NormeTra.UaServer
{
    #region ServerDiagnosticsSummaryModel Class

    /// <summary>
    /// Serversummary-Objekt.
    /// </summary>
    [UaTypeDefinition(NodeId = 2150, NamespaceUri = Namespaces.OpcUa)]
    public class ServerDiagnosticsSummaryModel : BaseDataVariableModel
    {
        #region Constructors

        /// <summary>
        /// Forwards a null template to the copy constructor, so every counter starts at the uint
        /// default of 0.
        /// </summary>
        public ServerDiagnosticsSummaryModel()
            : this(null)
        {
        }

        /// <summary>
        /// The dummy parameter defaults to null and is not read in this body; the template goes to
        /// the base constructor first, then the counters are copied.
        /// </summary>
        public ServerDiagnosticsSummaryModel(
            ServerDiagnosticsSummaryModel template, 
            DummyArgument dummy = null)
            : base(template)
        {
            // With no template, the counter fields keep their default of 0 and no setter is
            // called.
            if (template != null)
            {
                // Each assignment goes through the property setter, and therefore through
                // SetField, rather than writing the backing field directly; all twelve counters
                // are copied one by one, so a counter added later needs its own line here.
                CumulatedSessionCount = template.CumulatedSessionCount;
                CumulatedSubscriptionCount = template.CumulatedSubscriptionCount;
                CurrentSessionCount = template.CurrentSessionCount;
                CurrentSubscriptionCount = template.CurrentSubscriptionCount;
                PublishingIntervalCount = template.PublishingIntervalCount;
                RejectedRequestsCount = template.RejectedRequestsCount;
                RejectedSessionCount = template.RejectedSessionCount;
                SecurityRejectedRequestsCount = template.SecurityRejectedRequestsCount;
                SecurityRejectedSessionCount = template.SecurityRejectedSessionCount;
                ServerViewCount = template.ServerViewCount;
                SessionAbortCount = template.SessionAbortCount;
                SessionTimeoutCount = template.SessionTimeoutCount;
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The value of the variable.
        /// </summary>
        [UaInstanceDeclaration(IsValue = true, NamespaceUri = Namespaces.OpcUa)]
        public new ServerDiagnosticsSummaryDataType Value
        {
            // Hides the inherited untyped Value with an explicit cast, so a base value of another
            // type makes the getter throw an InvalidCastException; the setter stores whatever it
            // is given in the base without conversion.
            get { return (ServerDiagnosticsSummaryDataType)base.Value; }
            set { base.Value = value; }
        }

        /// <summary>
        /// The total number of sessions.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint CumulatedSessionCount
        {
            get { return m_CumulatedSessionCount; }
            // The string passed to SetField is the property's own name; keep it in step with the
            // property if the property is renamed.
            set { SetField<uint>(ref m_CumulatedSessionCount, value, "CumulatedSessionCount"); }
        }

        /// <summary>
        /// The total number of subscriptions.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint CumulatedSubscriptionCount
        {
            get { return m_CumulatedSubscriptionCount; }
            set { SetField<uint>(ref m_CumulatedSubscriptionCount, value, "CumulatedSubscriptionCount"); }
        }

        /// <summary>
        /// The number of active sessions.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint CurrentSessionCount
        {
            get { return m_CurrentSessionCount; }
            // Same pattern as the other counters: the getter returns the private field, and the
            // setter hands that field by reference to SetField with the property name.
            set { SetField<uint>(ref m_CurrentSessionCount, value, "CurrentSessionCount"); }
        }

        /// <summary>
        /// The number of active subscription.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint CurrentSubscriptionCount
        {
            get { return m_CurrentSubscriptionCount; }
            set { SetField<uint>(ref m_CurrentSubscriptionCount, value, "CurrentSubscriptionCount"); }
        }

        /// <summary>
        /// The number of current publishing intervals.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint PublishingIntervalCount
        {
            get { return m_PublishingIntervalCount; }
            set { SetField<uint>(ref m_PublishingIntervalCount, value, "PublishingIntervalCount"); }
        }

        /// <summary>
        /// The number of rejected requests.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint RejectedRequestsCount
        {
            get { return m_RejectedRequestsCount; }
            set { SetField<uint>(ref m_RejectedRequestsCount, value, "RejectedRequestsCount"); }
        }

        /// <summary>
        /// The number of sessions rejected due to server limits.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint RejectedSessionCount
        {
            get { return m_RejectedSessionCount; }
            set { SetField<uint>(ref m_RejectedSessionCount, value, "RejectedSessionCount"); }
        }

        /// <summary>
        /// The number of requests rejected due to security reasons.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint SecurityRejectedRequestsCount
        {
            get { return m_SecurityRejectedRequestsCount; }
            set { SetField<uint>(ref m_SecurityRejectedRequestsCount, value, "SecurityRejectedRequestsCount"); }
        }

        /// <summary>
        /// The number of sessions rejected due to security reasons.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint SecurityRejectedSessionCount
        {
            get { return m_SecurityRejectedSessionCount; }
            set { SetField<uint>(ref m_SecurityRejectedSessionCount, value, "SecurityRejectedSessionCount"); }
        }

        /// <summary>
        /// The number of active views.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint ServerViewCount
        {
            get { return m_ServerViewCount; }
            set { SetField<uint>(ref m_ServerViewCount, value, "ServerViewCount"); }
        }

        /// <summary>
        /// The number of aborted sessions.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint SessionAbortCount
        {
            get { return m_SessionAbortCount; }
            set { SetField<uint>(ref m_SessionAbortCount, value, "SessionAbortCount"); }
        }

        /// <summary>
        /// The number of sessions closed due to timeout.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint SessionTimeoutCount
        {
            get { return m_SessionTimeoutCount; }
            // Last of the twelve counters; like the others it is a uint, so values range from 0 to
            // 4294967295.
            set { SetField<uint>(ref m_SessionTimeoutCount, value, "SessionTimeoutCount"); }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Backing fields for the counter properties, one per property; all start at 0 until set.
        /// </summary>
        private uint m_CumulatedSessionCount;
        private uint m_CumulatedSubscriptionCount;
        private uint m_CurrentSessionCount;
        private uint m_CurrentSubscriptionCount;
        private uint m_PublishingIntervalCount;
        private uint m_RejectedRequestsCount;
        private uint m_RejectedSessionCount;
        private uint m_SecurityRejectedRequestsCount;
        private uint m_SecurityRejectedSessionCount;
        private uint m_ServerViewCount;
        private uint m_SessionAbortCount;
        private uint m_SessionTimeoutCount;
        #endregion
    }
    #endregion
}
