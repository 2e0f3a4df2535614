/*
 * Serves the server diagnostics object of the address space. GetModelHandle asks ModelMapper for
 * the mappings of this instance and attaches a getter delegate to four of them, so reads of those
 * variables are answered live rather than from stored fields. The session and session-security
 * arrays are rebuilt on each read from ServerManager.SessionManager, the subscription array from
 * SubscriptionManager, and the summary from the ServerDiagnosticsSummary child model. Each array
 * element is copied under its session's or subscription's DiagnosticsLock, and the summary is
 * copied under a lock on this object. The array getters depend on m_server, which only the
 * constructor taking a ServerManager sets.
 */
using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    [UaTypeDefinition(NodeId = 2020u, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class ServerDiagnosticsModel : BaseObjectModel
    {
        #region Constructors
        /// <summary>
        /// Supplies the session and subscription managers that the array getters enumerate; the
        /// parameterless and copy constructors leave it null.
        /// </summary>
        private readonly ServerManager m_server;

        /// <summary>
        /// Runs the parameterless constructor first, which creates fresh summary child models, and
        /// then stores the server.
        /// </summary>
        public ServerDiagnosticsModel(ServerManager server) : this()
        {
            m_server = server;
        }

        public override ModelHandle GetModelHandle(StringTable namespaceUris, object instance)
        {
            // Any instance other than this one yields null, because the getters attached below
            // read this object's fields and lock this object.
            if (!ReferenceEquals(instance, this))
            {
                return null;
            }

            // The mappings come from ModelMapper first; only MappingData on the matching entries
            // is replaced, and all other mappings stay as ModelMapper produced them.
            var model = ModelMapper.GetModelHandle(namespaceUris, instance);

            if (model != null && model.Mappings.Count > 0)
            {
                // Every mapping is tested against all four names. The session arrays are matched
                // on a two-element path by its last element only, so the first element is not
                // checked. The subscription array and the summary are matched on a single-element
                // path.
                foreach (var mapping in model.Mappings)
                {
                    // <Variable SymbolicName="SessionDiagnosticsArray" v1:DataType="SessionDiagnosticsDataType" ValueRank="OneDimension" ArrayDimensions="0" AccessLevel="CurrentRead" />
                    if (mapping.BrowsePath.Length == 2 &&
                        mapping.BrowsePath[1] == "SessionDiagnosticsArray")
                    {
                        // Replaces any mapping data already present with a one-element delegate
                        // array that holds the value getter.
                        mapping.MappingData = new Delegate[]
                        {
                        new ModelMappingGetValueHandler(GetSessionDiagnosticsArray),
                        };
                    }

                    // <Variable SymbolicName="SessionSecurityDiagnosticsArray" v1:DataType="SessionSecurityDiagnosticsDataType" ValueRank="OneDimension" ArrayDimensions="0" AccessLevel="CurrentRead" />
                    if (mapping.BrowsePath.Length == 2 &&
                        mapping.BrowsePath[1] == "SessionSecurityDiagnosticsArray")
                    {
                        mapping.MappingData = new Delegate[]
                        {
                        new ModelMappingGetValueHandler(GetSessionSecurityDiagnosticsArray),
                        };
                    }

                    // <Variable SymbolicName="SubscriptionDiagnosticsArray" v1:DataType="SubscriptionDiagnosticsDataType" ValueRank="OneDimension" ArrayDimensions="0" AccessLevel="CurrentRead" />
                    if (mapping.BrowsePath.Length == 1 &&
                        mapping.BrowsePath[0] == "SubscriptionDiagnosticsArray")
                    {
                        mapping.MappingData = new Delegate[]
                        {
                        new ModelMappingGetValueHandler(GetSubscriptionDiagnosticsArray),
                        };
                    }

                    // <Variable SymbolicName="ServerDiagnosticsSummary" v1:DataType="ServerDiagnosticsSummaryType" ValueRank="Scalar" AccessLevel="CurrentRead" />
                    if (mapping.BrowsePath.Length == 1 &&
                        mapping.BrowsePath[0] == "ServerDiagnosticsSummary")
                    {
                        mapping.MappingData = new Delegate[]
                        {
                        new ModelMappingGetValueHandler(GetServerDiagnosticsSummary),
                        };
                    }
                }
            }

            return model;
        }

        /// <summary>
        /// Copies the twelve counters of the summary model into a new data-type value, so the
        /// result is a snapshot that later counter changes do not alter. A null model yields a
        /// freshly constructed summary with none of its counters copied.
        /// </summary>
        public static ServerDiagnosticsSummaryDataType GetServerDiagnosticsSummary(ServerDiagnosticsSummaryModel diagnostics)
        {
            ServerDiagnosticsSummaryDataType summary = new ServerDiagnosticsSummaryDataType();

            if (diagnostics != null)
            {
                summary.CumulatedSessionCount = diagnostics.CumulatedSessionCount;
                summary.CumulatedSubscriptionCount = diagnostics.CumulatedSubscriptionCount;
                summary.CurrentSessionCount = diagnostics.CurrentSessionCount;
                summary.CurrentSubscriptionCount = diagnostics.CurrentSubscriptionCount;
                summary.PublishingIntervalCount = diagnostics.PublishingIntervalCount;
                summary.RejectedRequestsCount = diagnostics.RejectedRequestsCount;
                summary.RejectedSessionCount = diagnostics.RejectedSessionCount;
                summary.SecurityRejectedRequestsCount = diagnostics.SecurityRejectedRequestsCount;
                summary.SecurityRejectedSessionCount = diagnostics.SecurityRejectedSessionCount;
                summary.ServerViewCount = diagnostics.ServerViewCount;
                summary.SessionAbortCount = diagnostics.SessionAbortCount;
                summary.SessionTimeoutCount = diagnostics.SessionTimeoutCount;
            }

            return summary;
        }

        /// <summary>
        /// Reads ServerDiagnosticsSummary while holding the lock on this object, so any update made
        /// under the same lock is never seen half done. The snapshot is then wrapped in an
        /// ExtensionObject.
        /// </summary>
        private DataValue GetServerDiagnosticsSummary(IMapperContext context)
        {
            lock (this)
            {
                return new DataValue
                {
                    WrappedValue = new Variant(new ExtensionObject(GetServerDiagnosticsSummary(ServerDiagnosticsSummary))),
                    SourceTimestamp = DateTime.UtcNow,
                    ServerTimestamp = DateTime.UtcNow
                };
            }
        }

        /// <summary>
        /// Builds a fresh array on every read, with one ExtensionObject per session returned by
        /// GetSessions, in that order. The context is passed on only if it is a RequestContext;
        /// otherwise null is passed.
        /// </summary>
        private DataValue GetSessionDiagnosticsArray(IMapperContext context)
        {
            List<ExtensionObject> diagnosticsArray = new List<ExtensionObject>();

            foreach (Session session in m_server.SessionManager.GetSessions(context as RequestContext))
            {
                // Use session lock to ensure session diagnostics remains consistent
                lock (session.DiagnosticsLock)
                {
                    // The copy is made through SessionDiagnosticsObjectModel while the session's
                    // lock is held, so each element is a snapshot taken under that lock.
                    diagnosticsArray.Add(new ExtensionObject(SessionDiagnosticsObjectModel.GetSessionDiagnostics(session.SessionDiagnostics.SessionDiagnostics)));
                }
            }

            // The array type is given explicitly, so a read with no sessions still yields an empty
            // ExtensionObject array rather than null.
            return new DataValue()
            {
                WrappedValue = new Variant(diagnosticsArray.ToArray(), TypeInfo.Arrays.ExtensionObject),
                SourceTimestamp = DateTime.UtcNow,
                ServerTimestamp = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Follows the same pattern as the session diagnostics array but copies each session's
        /// security diagnostics. The two arrays come from separate GetSessions calls, so sessions
        /// opened or closed between two reads can make their lengths differ.
        /// </summary>
        private DataValue GetSessionSecurityDiagnosticsArray(IMapperContext context)
        {
            List<ExtensionObject> diagnosticsArray = new List<ExtensionObject>();

            foreach (Session session in m_server.SessionManager.GetSessions(context as RequestContext))
            {
                // Use session lock to ensure session diagnostics remains consistent
                lock (session.DiagnosticsLock)
                {
                    diagnosticsArray.Add(new ExtensionObject(SessionDiagnosticsObjectModel.GetSessionSecurityDiagnostics(session.SessionDiagnostics.SessionSecurityDiagnostics)));
                }
            }

            return new DataValue()
            {
                WrappedValue = new Variant(diagnosticsArray.ToArray(), TypeInfo.Arrays.ExtensionObject),
                SourceTimestamp = DateTime.UtcNow,
                ServerTimestamp = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Collects the diagnostics of the subscriptions returned by
        /// SubscriptionManager.GetSubscriptions. Unlike the session arrays, it ignores the context,
        /// and the session id it passes is always null.
        /// </summary>
        private DataValue GetSubscriptionDiagnosticsArray(IMapperContext context)
        {
            List<ExtensionObject> diagnosticsArray = new List<ExtensionObject>();

            NodeId sessionId = null;

            foreach (Subscription subscription in m_server.SubscriptionManager.GetSubscriptions(sessionId))
            {
                // Use subscription lock to ensure subscription diagnostics remains consistent
                lock (subscription.DiagnosticsLock)
                {
                    diagnosticsArray.Add(new ExtensionObject(SubscriptionDiagnosticsModel.GetSubscriptionDiagnostics(subscription.Diagnostics)));
                }
            }

            return new DataValue()
            {
                WrappedValue = new Variant(diagnosticsArray.ToArray(), TypeInfo.Arrays.ExtensionObject),
                SourceTimestamp = DateTime.UtcNow,
                ServerTimestamp = DateTime.UtcNow
            };
        }

        public ServerDiagnosticsModel() : this(null, null)
        {
        }

        /// <summary>
        /// With no template, creates new summary child models and leaves the flag and arrays at
        /// their defaults. With a template, copies EnabledFlag, clones the arrays, and builds the
        /// summary child models through their own copy constructors. Array.Clone copies the element
        /// references, not the elements themselves. m_server is not copied.
        /// </summary>
        public ServerDiagnosticsModel(ServerDiagnosticsModel template, DummyArgument dummy = null) : base(template)
        {
            if (template == null)
            {
                ServerDiagnosticsSummary = new ServerDiagnosticsSummaryModel();
                SessionsDiagnosticsSummary = new SessionsDiagnosticsSummaryModel();
            }
            else
            {
                EnabledFlag = template.EnabledFlag;

                // A null sampling-interval array in the template is left null, the same outcome
                // the subscription array reaches through its conditional.
                if (template.SamplingIntervalDiagnosticsArray != null)
                {
                    SamplingIntervalDiagnosticsArray = template.SamplingIntervalDiagnosticsArray.Clone() as SamplingIntervalDiagnosticsDataType[];
                }

                ServerDiagnosticsSummary = new ServerDiagnosticsSummaryModel(template.ServerDiagnosticsSummary);
                SessionsDiagnosticsSummary = new SessionsDiagnosticsSummaryModel(template.SessionsDiagnosticsSummary);
                
                SubscriptionDiagnosticsArray = template.SubscriptionDiagnosticsArray == null ? null : template.SubscriptionDiagnosticsArray.Clone() as SubscriptionDiagnosticsDataType[];
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The value is stored through the base class SetField helper, as the array properties are;
        /// the two summary properties below are plain auto-properties.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public bool EnabledFlag
        {
            get
            {
                return m_EnabledFlag;
            }

            set
            {
                SetField(ref m_EnabledFlag, value, nameof(EnabledFlag));
            }
        }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public SamplingIntervalDiagnosticsDataType[] SamplingIntervalDiagnosticsArray
        {
            get
            {
                return m_SamplingIntervalDiagnosticsArray;
            }

            set
            {
                SetField(ref m_SamplingIntervalDiagnosticsArray, value, nameof(SamplingIntervalDiagnosticsArray));
            }
        }

        /// <summary>
        /// Both constructors set this to a non-null model, and the summary getter reads it under
        /// the lock on this object.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ServerDiagnosticsSummaryModel ServerDiagnosticsSummary { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public SessionsDiagnosticsSummaryModel SessionsDiagnosticsSummary { get; set; }

        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public SubscriptionDiagnosticsDataType[] SubscriptionDiagnosticsArray
        {
            get
            {
                return m_SubscriptionDiagnosticsArray;
            }

            set
            {
                SetField(ref m_SubscriptionDiagnosticsArray, value, nameof(SubscriptionDiagnosticsArray));
            }
        }
        #endregion
        
        #region Private Fields
        /// <summary>
        /// Backing fields for the properties that go through SetField.
        /// </summary>
        private bool m_EnabledFlag;
        private SamplingIntervalDiagnosticsDataType[] m_SamplingIntervalDiagnosticsArray;
        private SubscriptionDiagnosticsDataType[] m_SubscriptionDiagnosticsArray;
        #endregion
    }
}
