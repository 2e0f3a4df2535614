/*
 * Describes an external source of historical events by the connection settings used to reach it:
 * endpoint URL, server, transport profile, security policy and mode, identity token policy and an
 * event filter. The class has no child models, so the copy constructor only duplicates each value
 * the template has set, and a null template leaves every property null. Setters write through
 * SetField with the property name.
 */
#region Using Directives
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A description for the <see cref="HistoricalExternalEventSourceModel"/> ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = 32625u, NamespaceUri = Namespaces.OpcUa)]
    public class HistoricalExternalEventSourceModel : BaseObjectModel
    {
        /// <summary>
        /// All backing fields are references or nullable, so a fresh instance has every setting
        /// unset.
        /// </summary>
        private string m_EndpointUrl;
        private EventFilter m_HistoricalEventFilter;
        private UserTokenPolicy m_IdentityTokenPolicy;
        private MessageSecurityMode? m_SecurityMode;
        private string m_SecurityPolicyUri;
        private string m_Server;
        private string m_TransportProfileUri;

        public HistoricalExternalEventSourceModel() : this(null, null)
        {
        }

        public HistoricalExternalEventSourceModel(HistoricalExternalEventSourceModel template, DummyArgument dummy = null) : base(template, null)
        {
            // Only a non-null template is copied; the empty case has no child objects to create,
            // so there is no else branch.
            if (template != null)
            {
                if (template.EndpointUrl != null)
                {
                    this.EndpointUrl = (string)template.EndpointUrl.Clone();
                }
                // The filter is cast to MonitoringFilter to call its Clone, and the result is
                // converted with as, so if the clone is not an EventFilter the copy gets null
                // rather than an exception. A null filter in the template is copied as null.
                this.HistoricalEventFilter = (template.HistoricalEventFilter == null) ? null : ((MonitoringFilter)template.HistoricalEventFilter).Clone() as EventFilter;
                if (template.IdentityTokenPolicy != null)
                {
                    // Same pattern for the token policy: Clone followed by as, so a clone of
                    // another type yields null rather than throwing.
                    this.IdentityTokenPolicy = template.IdentityTokenPolicy.Clone() as UserTokenPolicy;
                }
                // SecurityMode is a nullable enum, copied by value only when set.
                if (template.SecurityMode.HasValue)
                {
                    this.SecurityMode = template.SecurityMode.Value;
                }
                // The three remaining strings are each copied only when the template's value is
                // non-null.
                if (template.SecurityPolicyUri != null)
                {
                    this.SecurityPolicyUri = (string)template.SecurityPolicyUri.Clone();
                }
                if (template.Server != null)
                {
                    this.Server = (string)template.Server.Clone();
                }
                if (template.TransportProfileUri != null)
                {
                    this.TransportProfileUri = (string)template.TransportProfileUri.Clone();
                }
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string EndpointUrl
        {
            get
            {
                return m_EndpointUrl;
            }

            set
            {
                SetField(ref m_EndpointUrl, value, "EndpointUrl");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public EventFilter HistoricalEventFilter
        {
            get
            {
                return m_HistoricalEventFilter;
            }

            set
            {
                SetField(ref m_HistoricalEventFilter, value, "HistoricalEventFilter");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public UserTokenPolicy IdentityTokenPolicy
        {
            get
            {
                return m_IdentityTokenPolicy;
            }

            set
            {
                SetField(ref m_IdentityTokenPolicy, value, "IdentityTokenPolicy");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public MessageSecurityMode? SecurityMode
        {
            get
            {
                return m_SecurityMode;
            }

            set
            {
                SetField(ref m_SecurityMode, value, "SecurityMode");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string SecurityPolicyUri
        {
            get
            {
                return m_SecurityPolicyUri;
            }

            set
            {
                SetField(ref m_SecurityPolicyUri, value, "SecurityPolicyUri");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string Server
        {
            get
            {
                return m_Server;
            }

            set
            {
                SetField(ref m_Server, value, "Server");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string TransportProfileUri
        {
            get
            {
                return m_TransportProfileUri;
            }

            set
            {
                SetField(ref m_TransportProfileUri, value, "TransportProfileUri");
            }
        }

    }
}
