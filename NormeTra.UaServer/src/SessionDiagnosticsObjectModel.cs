/*
 * Exposes a session's diagnostics as an object model whose three child values are built when they
 * are read rather than stored. GetModelHandle takes the handle built by ModelMapper and installs
 * get-value handlers on the mappings for the single-step browse paths SessionDiagnostics,
 * SessionSecurityDiagnostics and SubscriptionDiagnosticsArray. The first two handlers convert the
 * child models through the static GetSessionDiagnostics and GetSessionSecurityDiagnostics. The
 * third asks the server's SubscriptionManager for this session's subscriptions and converts each
 * one while holding its diagnostics lock. Every handler wraps its result in a DataValue stamped
 * with the current UTC time.
 */
namespace NormeTra.UaServer
{
    using System;
    using System.Collections.Generic;
    using NormeTra.UaBase;

    #region SessionDiagnosticsObjectModel Class
    /// <remarks />
    [UaTypeDefinition(NodeId = 2029u, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class SessionDiagnosticsObjectModel : BaseObjectModel
    {
        /// <summary>
        /// Set only by the ServerManager constructor; GetSubscriptionDiagnosticsArray reads its
        /// SubscriptionManager on every read.
        /// </summary>
        readonly ServerManager m_server;
        /// <summary>
        /// Backing store for the SubscriptionDiagnosticsArray property; the mapped read of that
        /// browse path builds a live array and does not return this.
        /// </summary>
        SubscriptionDiagnosticsDataType[] m_SubscriptionDiagnosticsArray;

        /// <summary>
        /// Runs the parameterless chain first, so both child models already exist before the server
        /// is stored.
        /// </summary>
        public SessionDiagnosticsObjectModel(ServerManager server) :this()
        {
            this.m_server = server;
        }

        /// <summary>
        /// Converts the child variable model into the data type by copying each member of the same
        /// name; the result is what a read of SessionDiagnostics returns.
        /// </summary>
        public static SessionDiagnosticsDataType GetSessionDiagnostics(SessionDiagnosticsVariableModel diagnostics)
        {
            var dataType = new SessionDiagnosticsDataType();

            // A null model still yields a default-constructed object, so the read returns an empty
            // structure rather than null.
            if (diagnostics != null)
            {
                dataType.SessionId = diagnostics.SessionId;
                dataType.SessionName = diagnostics.SessionName;
                dataType.ClientDescription = diagnostics.ClientDescription;
                dataType.ServerUri = diagnostics.ServerUri;
                dataType.EndpointUrl = diagnostics.EndpointUrl;
                // LocaleIds needs an explicit cast to StringCollection to fit the data type's
                // member.
                dataType.LocaleIds = (StringCollection)diagnostics.LocaleIds;
                dataType.ActualSessionTimeout = diagnostics.ActualSessionTimeout;
                dataType.MaxResponseMessageSize = diagnostics.MaxResponseMessageSize;
                dataType.ClientConnectionTime = diagnostics.ClientConnectionTime;
                dataType.ClientLastContactTime = diagnostics.ClientLastContactTime;
                dataType.CurrentSubscriptionsCount = diagnostics.CurrentSubscriptionsCount;
                dataType.CurrentMonitoredItemsCount = diagnostics.CurrentMonitoredItemsCount;
                dataType.CurrentPublishRequestsInQueue = diagnostics.CurrentPublishRequestsInQueue;
                dataType.TotalRequestCount = diagnostics.TotalRequestCount;
                dataType.UnauthorizedRequestCount = diagnostics.UnauthorizedRequestCount;
                dataType.ReadCount = diagnostics.ReadCount;
                dataType.HistoryReadCount = diagnostics.HistoryReadCount;
                dataType.WriteCount = diagnostics.WriteCount;
                dataType.HistoryUpdateCount = diagnostics.HistoryUpdateCount;
                dataType.CallCount = diagnostics.CallCount;
                dataType.CreateMonitoredItemsCount = diagnostics.CreateMonitoredItemsCount;
                dataType.ModifyMonitoredItemsCount = diagnostics.ModifyMonitoredItemsCount;
                dataType.SetMonitoringModeCount = diagnostics.SetMonitoringModeCount;
                dataType.SetTriggeringCount = diagnostics.SetTriggeringCount;
                dataType.DeleteMonitoredItemsCount = diagnostics.DeleteMonitoredItemsCount;
                dataType.CreateSubscriptionCount = diagnostics.CreateSubscriptionCount;
                dataType.ModifySubscriptionCount = diagnostics.ModifySubscriptionCount;
                dataType.SetPublishingModeCount = diagnostics.SetPublishingModeCount;
                dataType.PublishCount = diagnostics.PublishCount;
                dataType.RepublishCount = diagnostics.RepublishCount;
                dataType.TransferSubscriptionsCount = diagnostics.TransferSubscriptionsCount;
                dataType.DeleteSubscriptionsCount = diagnostics.DeleteSubscriptionsCount;
                dataType.AddNodesCount = diagnostics.AddNodesCount;
                dataType.AddReferencesCount = diagnostics.AddReferencesCount;
                dataType.DeleteNodesCount = diagnostics.DeleteNodesCount;
                dataType.DeleteReferencesCount = diagnostics.DeleteReferencesCount;
                dataType.BrowseCount = diagnostics.BrowseCount;
                dataType.BrowseNextCount = diagnostics.BrowseNextCount;
                dataType.TranslateBrowsePathsToNodeIdsCount = diagnostics.TranslateBrowsePathsToNodeIdsCount;
                dataType.QueryFirstCount = diagnostics.QueryFirstCount;
                dataType.QueryNextCount = diagnostics.QueryNextCount;
                dataType.RegisterNodesCount = diagnostics.RegisterNodesCount;
                dataType.UnregisterNodesCount = diagnostics.UnregisterNodesCount;
            }

            return dataType;
        }

        /// <summary>
        /// Same pattern as GetSessionDiagnostics: a null model gives an empty object, otherwise
        /// each security member is copied across.
        /// </summary>
        public static SessionSecurityDiagnosticsDataType GetSessionSecurityDiagnostics(SessionSecurityDiagnosticsModel diagnostics)
        {
            var dataType = new SessionSecurityDiagnosticsDataType();

            if (diagnostics != null)
            {
                dataType.SessionId = diagnostics.SessionId;
                dataType.ClientUserIdOfSession = diagnostics.ClientUserIdOfSession;
                // ClientUserIdHistory needs the same explicit StringCollection cast as LocaleIds
                // above.
                dataType.ClientUserIdHistory = (StringCollection)diagnostics.ClientUserIdHistory;
                dataType.AuthenticationMechanism = diagnostics.AuthenticationMechanism;
                dataType.Encoding = diagnostics.Encoding;
                dataType.TransportProtocol = diagnostics.TransportProtocol;
                dataType.SecurityMode = diagnostics.SecurityMode;
                dataType.SecurityPolicyUri = diagnostics.SecurityPolicyUri;
                dataType.ClientCertificate = diagnostics.ClientCertificate;
            }

            return dataType;
        }

        #region BaseObjectModel methods
        /// <summary cref="BaseObjectModel.GetModelHandle" />
        public override ModelHandle GetModelHandle(StringTable namespaceUris, object instance)
        {
            // Returns no handle unless the mapper is asking about this very instance.
            if (instance != this) return null;

            // Takes the default mappings first; only the three named children below get their
            // MappingData replaced, and every other mapping keeps what ModelMapper set.
            var handle = ModelMapper.GetModelHandle(namespaceUris, instance);

            if (handle != null && handle.Mappings.Count > 0)
            {
                foreach (var mapping in handle.Mappings)
                {
                    // Matches only a path of exactly one segment, so a same-named node deeper in
                    // the tree is left alone; the three names differ, so a mapping matches at most
                    // one test.
                    if (mapping.BrowsePath.Length == 1 && mapping.BrowsePath[0] == (QualifiedName)"SessionDiagnostics")
                    {
                        // The method group binds to the private overload taking IMapperContext and
                        // returning DataValue, not the static converter of the same name.
                        mapping.MappingData = new Delegate[] { new ModelMappingGetValueHandler(GetSessionDiagnostics) };
                    }

                    if (mapping.BrowsePath.Length == 1 && mapping.BrowsePath[0] == (QualifiedName)"SessionSecurityDiagnostics")
                    {
                        mapping.MappingData = new Delegate[] { new ModelMappingGetValueHandler(GetSessionSecurityDiagnostics) };
                    }

                    if (mapping.BrowsePath.Length == 1 && mapping.BrowsePath[0] == (QualifiedName)"SubscriptionDiagnosticsArray")
                    {
                        mapping.MappingData = new Delegate[] { new ModelMappingGetValueHandler(GetSubscriptionDiagnosticsArray) };
                    }
                }
            }

            return handle;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Re-reads the SessionDiagnostics property on each call, so a replaced child model is
        /// picked up on the next read.
        /// </summary>
        DataValue GetSessionDiagnostics(IMapperContext context)
        {
            var dataType = SessionDiagnosticsObjectModel.GetSessionDiagnostics(this.SessionDiagnostics);

            // DateTime.UtcNow is called twice, so the source and server timestamps can differ by a
            // few ticks.
            return new DataValue
            {
                WrappedValue = new Variant(dataType, TypeInfo.Scalars.ExtensionObject),
                SourceTimestamp = DateTime.UtcNow,
                ServerTimestamp = DateTime.UtcNow
            };
        }

        DataValue GetSessionSecurityDiagnostics(IMapperContext context)
        {
            var dataType = SessionDiagnosticsObjectModel.GetSessionSecurityDiagnostics(this.SessionSecurityDiagnostics);

            return new DataValue
            {
                WrappedValue = new Variant(dataType, TypeInfo.Scalars.ExtensionObject),
                SourceTimestamp = DateTime.UtcNow,
                ServerTimestamp = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Builds the array fresh on each read from the subscriptions the server currently holds
        /// for this session.
        /// </summary>
        DataValue GetSubscriptionDiagnosticsArray(IMapperContext context)
        {
            var SubscriptionDiagnosticsArray = new List<ExtensionObject>();
            // Looks subscriptions up by the SessionId held in the SessionDiagnostics child, so
            // that id has to be filled in for the list to match this session.
            var subscriptions = this.m_server.SubscriptionManager.GetSubscriptions(this.SessionDiagnostics.SessionId);

            foreach (Subscription subscription in subscriptions)
            {
                // Holding DiagnosticsLock during the copy keeps each subscription's counters from
                // being read half-updated; the lock is taken for one subscription at a time.
                lock (subscription.DiagnosticsLock)
                {
                    // The IEncodeable cast lets the diagnostics data type be wrapped as an
                    // ExtensionObject.
                    SubscriptionDiagnosticsArray.Add(new ExtensionObject((IEncodeable)SubscriptionDiagnosticsModel.GetSubscriptionDiagnostics(subscription.Diagnostics)));
                }
            }

            // With no subscriptions the list is empty and the variant carries a zero-length array
            // rather than null.
            return new DataValue
            {
                WrappedValue = new Variant(SubscriptionDiagnosticsArray.ToArray(), TypeInfo.Arrays.ExtensionObject),
                SourceTimestamp = DateTime.UtcNow,
                ServerTimestamp = DateTime.UtcNow
            };
        }
        #endregion

        #region Model Constructors
        /// <remarks />
        public SessionDiagnosticsObjectModel() : this(null, null) { }

        /// <remarks />
        public SessionDiagnosticsObjectModel(SessionDiagnosticsObjectModel template, DummyArgument dummy = null) : base(template, null)
        {
            // With no template, both child models are created new and the subscription array stays
            // null.
            if (template == null)
            {
                this.SessionDiagnostics = new SessionDiagnosticsVariableModel();
                this.SessionSecurityDiagnostics = new SessionSecurityDiagnosticsModel();
                return;
            }

            // Children are copied through their own template constructors, so the new instance
            // does not share child model objects with the template.
            SessionDiagnostics = new SessionDiagnosticsVariableModel(template.SessionDiagnostics);
            SessionSecurityDiagnostics = new SessionSecurityDiagnosticsModel(template.SessionSecurityDiagnostics);
            // Array.Clone is shallow: the array is new, but its elements are the same objects as
            // in the template.
            SubscriptionDiagnosticsArray = (template.SubscriptionDiagnosticsArray == null) ? null : (SubscriptionDiagnosticsDataType[])template.SubscriptionDiagnosticsArray.Clone();
        }
        #endregion

        #region Instance Declarations
        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public SessionDiagnosticsVariableModel SessionDiagnostics { get; set; }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public SessionSecurityDiagnosticsModel SessionSecurityDiagnostics { get; set; }

        /// <remarks />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public SubscriptionDiagnosticsDataType[] SubscriptionDiagnosticsArray
        {
            get
            {
                return m_SubscriptionDiagnosticsArray;
            }

            set
            {
                // Stores through SetField with the property name instead of assigning the field
                // directly.
                this.SetField(ref m_SubscriptionDiagnosticsArray, value, nameof(SubscriptionDiagnosticsArray));
            }
        }
        #endregion
    }
    #endregion
}
