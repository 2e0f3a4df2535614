/*
 * Holds a subscription's diagnostic settings and counters as individually settable properties and
 * turns them into a SubscriptionDiagnosticsDataType snapshot. GetModelHandle attaches a get-value
 * handler to the mapping with an empty browse path, so a read of the variable calls the private
 * GetSubscriptionDiagnostics. That handler builds the snapshot from the current property values
 * and wraps it as an ExtensionObject with current UTC timestamps. The static converter is also
 * used by SessionDiagnosticsObjectModel for each subscription of a session. The template
 * constructor copies every property and clones SessionId, and each setter stores through SetField.
 */
namespace NormeTra.UaServer
{
    using System;
    using NormeTra.UaBase;

    #region SubscriptionDiagnosticsModel Class
    /// <remarks />
    [UaTypeDefinition(NodeId = 2172u, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class SubscriptionDiagnosticsModel : BaseDataVariableModel
    {
        readonly ServerManager m_server;
        /// <summary>
        /// Backing fields for the properties below; until set, each holds its type's default (0,
        /// false or null), which is what a snapshot of an untouched instance reports.
        /// </summary>
        uint m_CurrentKeepAliveCount;
        uint m_CurrentLifetimeCount;
        uint m_DataChangeNotificationsCount;
        uint m_DisableCount;
        uint m_DisabledMonitoredItemCount;
        uint m_DiscardedMessageCount;
        uint m_EnableCount;
        uint m_EventNotificationsCount;
        uint m_EventQueueOverflowCount;
        uint m_LatePublishRequestCount;
        uint m_MaxKeepAliveCount;
        uint m_MaxLifetimeCount;
        uint m_MaxNotificationsPerPublish;
        uint m_ModifyCount;
        uint m_MonitoredItemCount;
        uint m_MonitoringQueueOverflowCount;
        uint m_NextSequenceNumber;
        uint m_NotificationsCount;
        byte m_Priority;
        bool m_PublishingEnabled;
        double m_PublishingInterval;
        uint m_PublishRequestCount;
        uint m_RepublishMessageCount;
        uint m_RepublishMessageRequestCount;
        uint m_RepublishRequestCount;
        NodeId m_SessionId;
        uint m_SubscriptionId;
        uint m_TransferredToAltClientCount;
        uint m_TransferredToSameClientCount;
        uint m_TransferRequestCount;
        uint m_UnacknowledgedMessageCount;

        /// <summary>
        /// Runs the parameterless chain first, so every property is at its default before the
        /// server is stored.
        /// </summary>
        public SubscriptionDiagnosticsModel(ServerManager server) :this()
        {
            this.m_server = server;
        }

        /// <summary>
        /// Builds the data type by copying each property into the member of the same name; the
        /// result feeds both this variable's own read and the session's subscription array.
        /// </summary>
        public static SubscriptionDiagnosticsDataType GetSubscriptionDiagnostics(SubscriptionDiagnosticsModel diagnostics)
        {
            // A null model gives a default-constructed object instead of null, so callers can
            // always wrap the result.
            if (diagnostics == null) return new SubscriptionDiagnosticsDataType();

            // The data type spells its overflow member EventQueueOverFlowCount; it is filled from
            // EventQueueOverflowCount at the end of this initializer.
            var dataType = new SubscriptionDiagnosticsDataType
            {
                SessionId = diagnostics.SessionId,
                SubscriptionId = diagnostics.SubscriptionId,
                Priority = diagnostics.Priority,
                PublishingInterval = diagnostics.PublishingInterval,
                MaxKeepAliveCount = diagnostics.MaxKeepAliveCount,
                MaxLifetimeCount = diagnostics.MaxLifetimeCount,
                MaxNotificationsPerPublish = diagnostics.MaxNotificationsPerPublish,
                PublishingEnabled = diagnostics.PublishingEnabled,
                ModifyCount = diagnostics.ModifyCount,
                EnableCount = diagnostics.EnableCount,
                DisableCount = diagnostics.DisableCount,
                RepublishRequestCount = diagnostics.RepublishRequestCount,
                RepublishMessageRequestCount = diagnostics.RepublishMessageRequestCount,
                RepublishMessageCount = diagnostics.RepublishMessageCount,
                TransferRequestCount = diagnostics.TransferRequestCount,
                TransferredToAltClientCount = diagnostics.TransferredToAltClientCount,
                TransferredToSameClientCount = diagnostics.TransferredToSameClientCount,
                PublishRequestCount = diagnostics.PublishRequestCount,
                DataChangeNotificationsCount = diagnostics.DataChangeNotificationsCount,
                EventNotificationsCount = diagnostics.EventNotificationsCount,
                NotificationsCount = diagnostics.NotificationsCount,
                LatePublishRequestCount = diagnostics.LatePublishRequestCount,
                CurrentKeepAliveCount = diagnostics.CurrentKeepAliveCount,
                CurrentLifetimeCount = diagnostics.CurrentLifetimeCount,
                UnacknowledgedMessageCount = diagnostics.UnacknowledgedMessageCount,
                DiscardedMessageCount = diagnostics.DiscardedMessageCount,
                MonitoredItemCount = diagnostics.MonitoredItemCount,
                DisabledMonitoredItemCount = diagnostics.DisabledMonitoredItemCount,
                MonitoringQueueOverflowCount = diagnostics.MonitoringQueueOverflowCount,
                NextSequenceNumber = diagnostics.NextSequenceNumber,
                EventQueueOverFlowCount = diagnostics.EventQueueOverflowCount
            };

            return dataType;
        }

        #region BaseObjectModel methods
        /// <summary cref="BaseObjectModel.GetModelHandle" />
        public override ModelHandle GetModelHandle(StringTable namespaceUris, object instance)
        {
            // Hands back no handle unless the mapper is asking about this same instance.
            if (instance != this) return null;

            // Starts from the default mappings, and only the root mapping's data is replaced
            // below.
            var handle = ModelMapper.GetModelHandle(namespaceUris, instance);

            if (handle != null && handle.Mappings.Count > 0)
            {
                foreach (var mapping in handle.Mappings)
                {
                    // An empty browse path is the mapping for this variable itself rather than one
                    // of its child properties.
                    if (mapping.BrowsePath.Length == 0)
                    {
                        // The method group binds to the private instance overload taking
                        // IMapperContext, not the static converter that takes a model.
                        mapping.MappingData = new Delegate[] { new ModelMappingGetValueHandler(GetSubscriptionDiagnostics) };
                    }
                }
            }

            return handle;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds its result from the individual properties on each read, not from the Value
        /// property.
        /// </summary>
        DataValue GetSubscriptionDiagnostics(IMapperContext context)
        {
            var dataType = SubscriptionDiagnosticsModel.GetSubscriptionDiagnostics(this);

            // The snapshot travels as a scalar ExtensionObject; the two UtcNow calls can differ by
            // a few ticks.
            return new DataValue
            {
                WrappedValue = new Variant(dataType, TypeInfo.Scalars.ExtensionObject),
                SourceTimestamp = DateTime.UtcNow,
                ServerTimestamp = DateTime.UtcNow
            };
        }
        #endregion

        #region Model Constructors
        /// <remarks />
        public SubscriptionDiagnosticsModel() : this(null, null) { }

        /// <remarks />
        public SubscriptionDiagnosticsModel(SubscriptionDiagnosticsModel template, DummyArgument dummy = null) : base(template, null)
        {
            // With no template, every property keeps its default value.
            if (template != null)
            {
                // Copies go through the property setters, so each one passes through SetField like
                // any other assignment.
                CurrentKeepAliveCount = template.CurrentKeepAliveCount;
                CurrentLifetimeCount = template.CurrentLifetimeCount;
                DataChangeNotificationsCount = template.DataChangeNotificationsCount;
                DisableCount = template.DisableCount;
                DisabledMonitoredItemCount = template.DisabledMonitoredItemCount;
                DiscardedMessageCount = template.DiscardedMessageCount;
                EnableCount = template.EnableCount;
                EventNotificationsCount = template.EventNotificationsCount;
                EventQueueOverflowCount = template.EventQueueOverflowCount;
                LatePublishRequestCount = template.LatePublishRequestCount;
                MaxKeepAliveCount = template.MaxKeepAliveCount;
                MaxLifetimeCount = template.MaxLifetimeCount;
                MaxNotificationsPerPublish = template.MaxNotificationsPerPublish;
                ModifyCount = template.ModifyCount;
                MonitoredItemCount = template.MonitoredItemCount;
                MonitoringQueueOverflowCount = template.MonitoringQueueOverflowCount;
                NextSequenceNumber = template.NextSequenceNumber;
                NotificationsCount = template.NotificationsCount;
                // Priority is a byte, so the copied value lies between 0 and 255.
                Priority = template.Priority;
                PublishingEnabled = template.PublishingEnabled;
                // PublishingInterval is the only double here; it is copied as is, with no rounding
                // or range check.
                PublishingInterval = template.PublishingInterval;
                PublishRequestCount = template.PublishRequestCount;
                RepublishMessageCount = template.RepublishMessageCount;
                RepublishMessageRequestCount = template.RepublishMessageRequestCount;
                RepublishRequestCount = template.RepublishRequestCount;
                // SessionId is the only reference-typed property; it is cloned so the copy and
                // template do not share one NodeId, and a null template value stays null.
                SessionId = (template.SessionId == null) ? null : template.SessionId.Clone() as NodeId;
                SubscriptionId = template.SubscriptionId;
                TransferredToAltClientCount = template.TransferredToAltClientCount;
                TransferredToSameClientCount = template.TransferredToSameClientCount;
                TransferRequestCount = template.TransferRequestCount;
                UnacknowledgedMessageCount = template.UnacknowledgedMessageCount;
            }
        }
        #endregion

        #region Main Value
        /// <remarks />
        [UaInstanceDeclaration(IsValue = true, NamespaceUri = "http://opcfoundation.org/UA/")]
        public SubscriptionDiagnosticsDataType Value
        {
            get
            {
                // A direct cast, so a stored value of any other type throws InvalidCastException,
                // while null passes through as null.
                return (SubscriptionDiagnosticsDataType)base.Value;
            }

            set
            {
                // Stores into the base value unchanged; the mapped read builds its snapshot from
                // the properties and does not consult this.
                base.Value = value;
            }
        }
        #endregion

        #region Instance Declarations
        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint CurrentKeepAliveCount
        {
            get
            {
                return m_CurrentKeepAliveCount;
            }

            set
            {
                // Setters store through SetField with nameof, so the name passed always matches
                // the property after a rename.
                this.SetField(ref m_CurrentKeepAliveCount, value, nameof(CurrentKeepAliveCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint CurrentLifetimeCount
        {
            get
            {
                return m_CurrentLifetimeCount;
            }

            set
            {
                // Like every uint counter here, it holds 0 to 4294967295; this class does no
                // arithmetic on it and only stores and copies what callers assign.
                this.SetField(ref m_CurrentLifetimeCount, value, nameof(CurrentLifetimeCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint DataChangeNotificationsCount
        {
            get
            {
                return m_DataChangeNotificationsCount;
            }

            set
            {
                // Copied into the snapshot's DataChangeNotificationsCount member by
                // GetSubscriptionDiagnostics.
                this.SetField(ref m_DataChangeNotificationsCount, value, nameof(DataChangeNotificationsCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint DisableCount
        {
            get
            {
                return m_DisableCount;
            }

            set
            {
                // Assigned only by callers and the template constructor; nothing in this class
                // increments it.
                this.SetField(ref m_DisableCount, value, nameof(DisableCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint DisabledMonitoredItemCount
        {
            get
            {
                return m_DisabledMonitoredItemCount;
            }

            set
            {
                // Reported as DisabledMonitoredItemCount in the snapshot, next to
                // MonitoredItemCount.
                this.SetField(ref m_DisabledMonitoredItemCount, value, nameof(DisabledMonitoredItemCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint DiscardedMessageCount
        {
            get
            {
                return m_DiscardedMessageCount;
            }

            set
            {
                // Copied into the snapshot's DiscardedMessageCount member.
                this.SetField(ref m_DiscardedMessageCount, value, nameof(DiscardedMessageCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint EnableCount
        {
            get
            {
                return m_EnableCount;
            }

            set
            {
                // Filled in by callers; the snapshot copies it next to DisableCount.
                this.SetField(ref m_EnableCount, value, nameof(EnableCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint EventNotificationsCount
        {
            get
            {
                return m_EventNotificationsCount;
            }

            set
            {
                // Copied into the snapshot's EventNotificationsCount member, alongside
                // DataChangeNotificationsCount and NotificationsCount.
                this.SetField(ref m_EventNotificationsCount, value, nameof(EventNotificationsCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint EventQueueOverflowCount
        {
            get
            {
                return m_EventQueueOverflowCount;
            }

            set
            {
                // The snapshot receives this value under the differently cased
                // EventQueueOverFlowCount member.
                this.SetField(ref m_EventQueueOverflowCount, value, nameof(EventQueueOverflowCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint LatePublishRequestCount
        {
            get
            {
                return m_LatePublishRequestCount;
            }

            set
            {
                // Copied into the snapshot's LatePublishRequestCount member.
                this.SetField(ref m_LatePublishRequestCount, value, nameof(LatePublishRequestCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint MaxKeepAliveCount
        {
            get
            {
                return m_MaxKeepAliveCount;
            }

            set
            {
                // Stored as given, with no check against CurrentKeepAliveCount.
                this.SetField(ref m_MaxKeepAliveCount, value, nameof(MaxKeepAliveCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint MaxLifetimeCount
        {
            get
            {
                return m_MaxLifetimeCount;
            }

            set
            {
                // Stored as given, with no check against CurrentLifetimeCount.
                this.SetField(ref m_MaxLifetimeCount, value, nameof(MaxLifetimeCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint MaxNotificationsPerPublish
        {
            get
            {
                return m_MaxNotificationsPerPublish;
            }

            set
            {
                // Copied unchanged into the snapshot, where 0 stays 0.
                this.SetField(ref m_MaxNotificationsPerPublish, value, nameof(MaxNotificationsPerPublish));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint ModifyCount
        {
            get
            {
                return m_ModifyCount;
            }

            set
            {
                // Copied into the snapshot's ModifyCount member.
                this.SetField(ref m_ModifyCount, value, nameof(ModifyCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint MonitoredItemCount
        {
            get
            {
                return m_MonitoredItemCount;
            }

            set
            {
                // Paired in the snapshot with DisabledMonitoredItemCount; nothing here keeps the
                // disabled count at or below this one.
                this.SetField(ref m_MonitoredItemCount, value, nameof(MonitoredItemCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint MonitoringQueueOverflowCount
        {
            get
            {
                return m_MonitoringQueueOverflowCount;
            }

            set
            {
                // Copied into the snapshot's MonitoringQueueOverflowCount member.
                this.SetField(ref m_MonitoringQueueOverflowCount, value, nameof(MonitoringQueueOverflowCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint NextSequenceNumber
        {
            get
            {
                return m_NextSequenceNumber;
            }

            set
            {
                // Stored as assigned; this class does not advance it.
                this.SetField(ref m_NextSequenceNumber, value, nameof(NextSequenceNumber));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint NotificationsCount
        {
            get
            {
                return m_NotificationsCount;
            }

            set
            {
                // Copied into the snapshot's NotificationsCount member; it is not computed from
                // the data change and event counts.
                this.SetField(ref m_NotificationsCount, value, nameof(NotificationsCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public byte Priority
        {
            get
            {
                return m_Priority;
            }

            set
            {
                // A byte, so callers can only assign values from 0 to 255.
                this.SetField(ref m_Priority, value, nameof(Priority));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public bool PublishingEnabled
        {
            get
            {
                return m_PublishingEnabled;
            }

            set
            {
                // A bool that defaults to false until assigned.
                this.SetField(ref m_PublishingEnabled, value, nameof(PublishingEnabled));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public double PublishingInterval
        {
            get
            {
                return m_PublishingInterval;
            }

            set
            {
                // A double, so any value, including negative or NaN, is stored as given.
                this.SetField(ref m_PublishingInterval, value, nameof(PublishingInterval));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint PublishRequestCount
        {
            get
            {
                return m_PublishRequestCount;
            }

            set
            {
                // Copied into the snapshot's PublishRequestCount member.
                this.SetField(ref m_PublishRequestCount, value, nameof(PublishRequestCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint RepublishMessageCount
        {
            get
            {
                return m_RepublishMessageCount;
            }

            set
            {
                // Copied into the snapshot next to the other republish counters.
                this.SetField(ref m_RepublishMessageCount, value, nameof(RepublishMessageCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint RepublishMessageRequestCount
        {
            get
            {
                return m_RepublishMessageRequestCount;
            }

            set
            {
                // Copied into the snapshot's RepublishMessageRequestCount member.
                this.SetField(ref m_RepublishMessageRequestCount, value, nameof(RepublishMessageRequestCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint RepublishRequestCount
        {
            get
            {
                return m_RepublishRequestCount;
            }

            set
            {
                // Copied into the snapshot's RepublishRequestCount member.
                this.SetField(ref m_RepublishRequestCount, value, nameof(RepublishRequestCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId SessionId
        {
            get
            {
                return m_SessionId;
            }

            set
            {
                // Unlike the template constructor, this setter keeps the reference it is given
                // without cloning it.
                this.SetField(ref m_SessionId, value, nameof(SessionId));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint SubscriptionId
        {
            get
            {
                return m_SubscriptionId;
            }

            set
            {
                // Copied into the snapshot's SubscriptionId member, next to SessionId.
                this.SetField(ref m_SubscriptionId, value, nameof(SubscriptionId));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint TransferredToAltClientCount
        {
            get
            {
                return m_TransferredToAltClientCount;
            }

            set
            {
                // Copied into the snapshot's TransferredToAltClientCount member.
                this.SetField(ref m_TransferredToAltClientCount, value, nameof(TransferredToAltClientCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint TransferredToSameClientCount
        {
            get
            {
                return m_TransferredToSameClientCount;
            }

            set
            {
                // Copied into the snapshot's TransferredToSameClientCount member.
                this.SetField(ref m_TransferredToSameClientCount, value, nameof(TransferredToSameClientCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint TransferRequestCount
        {
            get
            {
                return m_TransferRequestCount;
            }

            set
            {
                // Copied into the snapshot's TransferRequestCount member.
                this.SetField(ref m_TransferRequestCount, value, nameof(TransferRequestCount));
            }
        }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint UnacknowledgedMessageCount
        {
            get
            {
                return m_UnacknowledgedMessageCount;
            }

            set
            {
                // The last counter copied by GetSubscriptionDiagnostics and by the template
                // constructor.
                this.SetField(ref m_UnacknowledgedMessageCount, value, nameof(UnacknowledgedMessageCount));
            }
        }
        #endregion
    }
    #endregion
}
