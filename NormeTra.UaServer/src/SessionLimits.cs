using System;
using NormeTra.UaBase;
using NormeTra.UaSchema;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Specifies session limits of an UA Server.
    /// </summary>
    public class SessionLimits
    {
        #region Public Members

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionLimits"/> class.
        /// </summary>
        /// <param name="application">The <see cref="ApplicationInstanceBase"/> instance.</param>
        public SessionLimits(ApplicationInstanceBase application)
            : this(GetSettings(application))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionLimits"/> class.
        /// </summary>
        /// <param name="settings">Settings to be applied.</param>
        public SessionLimits(SessionSettings settings)
        {
            // The public constructor taking an application reaches this check only through
            // GetSettings, which already throws on a null application.
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // Each assignment goes through a property setter, so zero becomes the default and
            // out-of-range values are raised or capped with a trace note.
            MaxRequestAge = settings.MaxRequestAge;
            MaxSessionCount = settings.MaxSessionCount;
            MaxSessionsPerClient = settings.MaxSessionsPerClient;
            MaxOutstandingServiceRequests = settings.MaxOutstandingServiceRequests;
            // MinSessionTimeout is set before MaxSessionTimeout so the check below compares two
            // values that have already been clamped.
            MinSessionTimeout = settings.MinSessionTimeout;
            MaxSessionTimeout = settings.MaxSessionTimeout;
            // Each setter clamps its own value in isolation, so a large minimum can still exceed
            // the maximum; this check is the only place that keeps Max >= Min. For example, a
            // MinSessionTimeout of 120000 and a MaxSessionTimeout of 0 give a maximum of 600000
            // from the default, which is kept. A maximum of 90000 with that same minimum is raised
            // to 120000.
            if (MaxSessionTimeout < MinSessionTimeout)
            {
                MaxSessionTimeout = MinSessionTimeout;
                TraceServerModuleInfo.Info("Overriding MaxSessionTimeout Setting with minimum of {0}ms.", this.MinSessionTimeout);
            }
            // This must run before MaxBrowseContinuationPoints is assigned, because that setter
            // uses the current MaxNodesPerBrowse both as its default and as its lower limit.
            MaxNodesPerBrowse = settings.MaxNodesPerBrowse;
            MaxNodesPerTranslateBrowsePathsToNodeIds = settings.MaxNodesPerTranslateBrowsePathsToNodeIds;
            MaxNodesPerRead = settings.MaxNodesPerRead;
            MaxNodesPerWrite = settings.MaxNodesPerWrite;
            MaxNodesPerMethodCall = settings.MaxNodesPerMethodCall;
            // This must run before MaxHistoryContinuationPoints is assigned, because that setter
            // reads MaxNodesPerHistoryDataRead.
            MaxNodesPerHistoryDataRead = settings.MaxNodesPerHistoryDataRead;
            MaxNodesPerHistoryDataUpdate = settings.MaxNodesPerHistoryDataUpdate;
            MaxNodesPerHistoryEventRead = settings.MaxNodesPerHistoryEventRead;
            MaxNodesPerHistoryEventUpdate = settings.MaxNodesPerHistoryEventUpdate;
            MaxMonitoredItemsPerCall = settings.MaxMonitoredItemsPerCall;
            MaxNodesPerNodeManagement = settings.MaxNodesPerNodeManagement;
            MaxNodesPerRegisterNodes = settings.MaxNodesPerRegisterNodes;
            // The value is computed from MaxNodesPerBrowse at the moment of assignment. For
            // example, with MaxNodesPerBrowse at 2000, both 0 and 500 become 2000. Changing
            // MaxNodesPerBrowse afterwards does not update this limit.
            MaxBrowseContinuationPoints = settings.MaxBrowseContinuationPoints;
            // The value is computed from MaxNodesPerHistoryDataRead at the moment of assignment,
            // so it is never below that limit as it stood then.
            MaxHistoryContinuationPoints = settings.MaxHistoryContinuationPoints;
            MaxQueryContinuationPoints = settings.MaxQueryContinuationPoints;
            MinNonceLength = settings.MinNonceLength;
            // This flag is copied without any clamping.
            DisableNonceLengthCheck = settings.DisableNonceLengthCheck;
            // These two limits are capped from above instead of raised from below; a nonzero value
            // under the default is kept as given.
            MaxHistoryDataValuesPerRead = settings.MaxHistoryDataValuesPerRead;
            MaxHistoryEventsPerRead = settings.MaxHistoryEventsPerRead;
        }

        /// <summary>
        /// Gets or sets a value indicating the maximum age of a request.
        /// </summary>
        /// <value>The maximum request age.</value>
        public uint MaxRequestAge
        {
            get
            {
                return m_maxRequestAge;
            }

            set
            {
                // The default and the lower limit are both 60000 ms, so any value from 1 to 59999
                // is raised to 60000.
                m_maxRequestAge = ClampLowerLimit(value, DefaultMaxRequestAge, MaxRequestAgeLowerLimit, nameof(MaxRequestAge));
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of sessions on a server.
        /// </summary>
        /// <value>The maximum session count.</value>
        public uint MaxSessionCount
        {
            get
            {
                return m_maxSessionCount;
            }

            set
            {
                // Zero gives 100 sessions; no value ends up below one session.
                m_maxSessionCount = ClampLowerLimit(value, DefaultMaxSessionCount, MaxSessionCountLowerLimit, nameof(MaxSessionCount));
            }
        }

        /// <summary>
        /// Gets or sets the value indicating the maximum number of sessions per client on a server.
        /// </summary>
        /// <value>Max session count.</value>
        public uint MaxSessionsPerClient
        {
            get
            {
                return m_maxSessionPerClient;
            }
            set
            {
                // Zero gives uint.MaxValue, which leaves the per-client count unlimited; a value
                // of 1 is raised to 2.
                m_maxSessionPerClient = ClampLowerLimit(value, DefaultMaxSessionsPerClient, MaxSessionsPerClientLowerLimit, nameof(MaxSessionsPerClient));
            }
        }

        /// <summary>
        /// Gets or sets the value indicating the maximum number of outstanding service request per session.
        /// </summary>
        /// <value>Max outstanding service requests.</value>
        public uint MaxOutstandingServiceRequests
        {
            get
            {
                return m_maxOutstandingServiceRequests;
            }
            set
            {
                m_maxOutstandingServiceRequests = ClampLowerLimit(value, DefaultMaxOutstandingServiceRequests, MaxOutstandingServiceRequestsLowerLimit, nameof(MaxOutstandingServiceRequests));
            }
        }

        /// <summary>
        /// Gets or sets the maximum session timeout.
        /// </summary>
        /// <value>Max session timeout.</value>
        public uint MaxSessionTimeout
        {
            get
            {
                return m_maxSessionTimeout;
            }

            set
            {
                // Values are in milliseconds. Zero gives 600000 ms, which is 10 minutes; anything
                // under 60000 is raised to 60000.
                m_maxSessionTimeout = ClampLowerLimit(value, DefaultMaxSessionTimeout, MaxSessionTimeoutLowerLimit, nameof(MaxSessionTimeout));
            }
        }

        /// <summary>
        /// Gets or sets the minimum session timeout.
        /// </summary>
        /// <value>Min session timeout.</value>
        public uint MinSessionTimeout
        {
            get
            {
                return m_minSessionTimeout;
            }

            set
            {
                // Values are in milliseconds. Zero gives 20000 ms; anything under 1000 is raised
                // to 1000.
                m_minSessionTimeout = ClampLowerLimit(value, DefaultMinSessionTimeout, MinSessionTimeoutLowerLimit, nameof(MinSessionTimeout));
            }
        }

        /// <summary>
        /// Gets or sets the minimum length of session nonces.
        /// </summary>
        public uint MinNonceLength
        {
            get
            {
                return m_minNonceLength;
            }

            set
            {
                // The default equals the lower limit, so the nonce length is always at least 32
                // bytes, whatever is configured. Whether the length is checked at all is
                // controlled separately by DisableNonceLengthCheck.
                m_minNonceLength = ClampLowerLimit(value, DefaultMinNonceLength, MinNonceLengthLowerLimit, nameof(MinNonceLength));
            }
        }

        /// <summary>
        /// Gets or sets whether the check of the length of session nonces is disabled. Useful for testing compatibility with clients known to send the wrong length.
        /// </summary>
        public bool DisableNonceLengthCheck { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of nodes per browse operation for sessions.
        /// </summary>
        /// <value>Max nodes per browse.</value>
        public uint MaxNodesPerBrowse
        {
            get
            {
                return m_maxNodesPerBrowse;
            }

            set
            {
                // Raising this value after construction does not raise
                // MaxBrowseContinuationPoints, which was derived from the earlier value.
                m_maxNodesPerBrowse = ClampLowerLimit(value, DefaultMaxNodesPerBrowse, MaxNodesPerBrowseLowerLimit, nameof(MaxNodesPerBrowse));
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of nodes per TranslateBrowsePathsToNodeIds operation for sessions.
        /// </summary>
        /// <value>MaxNodesPerTranslateBrowsePathsToNodeIds.</value>
        public uint MaxNodesPerTranslateBrowsePathsToNodeIds
        {
            get
            {
                return m_maxNodesPerTranslateBrowsePathsToNodeIds;
            }

            set
            {
                m_maxNodesPerTranslateBrowsePathsToNodeIds = ClampLowerLimit(value, DefaultMaxNodesPerTranslateBrowsePathsToNodeIds, MaxNodesPerTranslateBrowsePathsToNodeIdsLowerLimit, nameof(MaxNodesPerTranslateBrowsePathsToNodeIds));
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of nodes per read operation for sessions.
        /// </summary>
        /// <value>Max nodes per read.</value>
        public uint MaxNodesPerRead
        {
            get
            {
                return m_maxNodesPerRead;
            }

            set
            {
                // For example, 500 is raised to 10000 and logged; 20000 is kept unchanged.
                m_maxNodesPerRead = ClampLowerLimit(value, DefaultMaxNodesPerRead, MaxNodesPerReadLowerLimit, nameof(MaxNodesPerRead));
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of nodes per write operation for sessions.
        /// </summary>
        /// <value>Max nodes per write.</value>
        public uint MaxNodesPerWrite
        {
            get
            {
                return m_maxNodesPerWrite;
            }

            set
            {
                m_maxNodesPerWrite = ClampLowerLimit(value, DefaultMaxNodesPerWrite, MaxNodesPerWriteLowerLimit, nameof(MaxNodesPerWrite));
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of nodes per method call operation for sessions.
        /// </summary>
        /// <value>Max nodes per method call.</value>
        public uint MaxNodesPerMethodCall
        {
            get
            {
                return m_maxNodesPerMethodCall;
            }

            set
            {
                m_maxNodesPerMethodCall = ClampLowerLimit(value, DefaultMaxNodesPerMethodCall, MaxNodesPerMethodCallLowerLimit, nameof(MaxNodesPerMethodCall));
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of nodes per read history operation for sessions.
        /// </summary>
        /// <value>Max nodes per read history.</value>
        public uint MaxNodesPerHistoryDataRead
        {
            get
            {
                return m_maxNodesPerHistoryDataRead;
            }

            set
            {
                // MaxHistoryContinuationPoints is derived from this value only when it is
                // assigned, not kept in step with later changes.
                m_maxNodesPerHistoryDataRead = ClampLowerLimit(value, DefaultMaxNodesPerHistoryDataRead, MaxNodesPerHistoryDataReadLowerLimit, nameof(MaxNodesPerHistoryDataRead));
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of nodes per update history operation for sessions.
        /// </summary>
        /// <value>Maximum nodes per update history.</value>
        public uint MaxNodesPerHistoryDataUpdate
        {
            get
            {
                return m_maxNodesPerHistoryDataUpdate;
            }

            set
            {
                m_maxNodesPerHistoryDataUpdate = ClampLowerLimit(value, DefaultMaxNodesPerHistoryDataUpdate, MaxNodesPerHistoryDataUpdateLowerLimit, nameof(MaxNodesPerHistoryDataUpdate));
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of nodes per history event read operation.
        /// </summary>
        /// <value>Maximum nodes per history event read.</value>
        public uint MaxNodesPerHistoryEventRead
        {
            get
            {
                return m_maxNodesPerHistoryEventRead;
            }

            set
            {
                m_maxNodesPerHistoryEventRead = ClampLowerLimit(value, DefaultMaxNodesPerHistoryEventRead, MaxNodesPerHistoryEventReadLowerLimit, nameof(MaxNodesPerHistoryEventRead));
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of nodes per history event update operation.
        /// </summary>
        /// <value>Maximum nodes per history event update.</value>
        public uint MaxNodesPerHistoryEventUpdate
        {
            get
            {
                return m_maxNodesPerHistoryEventUpdate;
            }

            set
            {
                m_maxNodesPerHistoryEventUpdate = ClampLowerLimit(value, DefaultMaxNodesPerHistoryEventUpdate, MaxNodesPerHistoryEventUpdateLowerLimit, nameof(MaxNodesPerHistoryEventUpdate));
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of monitored items per call operation for sessions.
        /// </summary>
        /// <value>Max monitored items per call.</value>
        public uint MaxMonitoredItemsPerCall
        {
            get
            {
                return m_maxMonitoredItemsPerCall;
            }

            set
            {
                m_maxMonitoredItemsPerCall = ClampLowerLimit(value, DefaultMaxMonitoredItemsPerCall, MaxMonitoredItemsPerCallLowerLimit, nameof(MaxMonitoredItemsPerCall));
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of nodes per AddNodes, AddReferences, DeleteNodes and DeleteReferences operation for sessions.
        /// </summary>
        /// <value>Max nodes per node management.</value>
        public uint MaxNodesPerNodeManagement
        {
            get
            {
                return m_maxNodesPerNodeManagement;
            }

            set
            {
                // The lower limit is 100, which is smaller than the limits of the other per-call
                // node counts.
                m_maxNodesPerNodeManagement = ClampLowerLimit(value, DefaultMaxNodesPerNodeManagement, MaxNodesPerNodeManagementLowerLimit, nameof(MaxNodesPerNodeManagement));
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of nodes per RegisterNodes operation for sessions.
        /// </summary>
        /// <value>Max nodes per register nodes.</value>
        public uint MaxNodesPerRegisterNodes
        {
            get
            {
                return m_maxNodesPerRegisterNodes;
            }

            set
            {
                m_maxNodesPerRegisterNodes = ClampLowerLimit(value, DefaultMaxNodesPerRegisterNodes, MaxNodesPerRegisterNodesLowerLimit, nameof(MaxNodesPerRegisterNodes));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the maximum number of continuation points for browse services.
        /// </summary>
        /// <value>Max browse continuation points.</value>
        public uint MaxBrowseContinuationPoints
        {
            get
            {
                return m_maxBrowseContinuationPoints;
            }

            set
            {
                // The current MaxNodesPerBrowse serves as both the default and the lower limit, so
                // only values above it take effect.
                m_maxBrowseContinuationPoints = ClampLowerLimit(value, MaxNodesPerBrowse, MaxNodesPerBrowse, nameof(MaxBrowseContinuationPoints));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the maximum number of continuation points for history services.
        /// </summary>
        /// <value>Max history continuation points.</value>
        public uint MaxHistoryContinuationPoints
        {
            get
            {
                return m_maxHistoryContinuationPoints;
            }
            set
            {
                // The current MaxNodesPerHistoryDataRead serves as both the default and the lower
                // limit, so only values above it take effect.
                m_maxHistoryContinuationPoints = ClampLowerLimit(value, MaxNodesPerHistoryDataRead, MaxNodesPerHistoryDataRead, nameof(MaxHistoryContinuationPoints));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the maximum number of continuation points for query services.
        /// </summary>
        /// <value>Max query continuation points.</value>
        public uint MaxQueryContinuationPoints
        {
            get
            {
                return m_maxQueryContinuationPoints;
            }
            set
            {
                // Zero and any other value below 1 both become 1, so at least one query
                // continuation point is always allowed.
                m_maxQueryContinuationPoints = ClampLowerLimit(value, 1, 1, nameof(MaxQueryContinuationPoints));
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of data values per read request.
        /// </summary>
        public uint MaxHistoryDataValuesPerRead
        {
            get
            {
                return m_maxHistoryDataValuesPerRead;
            }
            set
            {
                // Zero gives 10000; anything above 50000 is capped at 50000. There is no lower
                // bound, so 1 stays 1.
                m_maxHistoryDataValuesPerRead = ClampUpperLimit(value, DefaultMaxHistoryDataValuesPerRead, MaxHistoryDataValuesPerReadUpperLimit, nameof(MaxHistoryDataValuesPerRead));
            }
        }

        /// <summary>
        /// Gets or sets the maximum number of events per read request.
        /// </summary>
        public uint MaxHistoryEventsPerRead
        {
            get
            {
                return m_maxHistoryEventsPerRead;
            }
            set
            {
                // Zero gives 10000; anything above 50000 is capped at 50000. There is no lower
                // bound, so 1 stays 1.
                m_maxHistoryEventsPerRead = ClampUpperLimit(value, DefaultMaxHistoryEventsPerRead, MaxHistoryEventsPerReadUpperLimit, nameof(MaxHistoryEventsPerRead));
            }
        }

        #endregion
        #region Private Fields

        /// <summary>
        /// The maximum age of a request.
        /// </summary>
        private uint m_maxRequestAge;

        /// <summary>
        /// Default maximum request age of 60 seconds.
        /// </summary>
        public const uint DefaultMaxRequestAge = 60000;

        /// <summary>
        /// Minimum of maximum request age of 60 seconds.
        /// </summary>
        public const uint MaxRequestAgeLowerLimit = 60000;

        /// <summary>
        /// The maximum number of sessions.
        /// </summary>
        private uint m_maxSessionCount;

        /// <summary>
        /// By default maximum of 100 sessions are supported.
        /// </summary>
        public const uint DefaultMaxSessionCount = 100;

        /// <summary>
        /// At least one session is required for functionality.
        /// </summary>
        public const uint MaxSessionCountLowerLimit = 1;

        /// <summary>
        /// The maximum number of sessions per client.
        /// </summary>
        private uint m_maxSessionPerClient;

        /// <summary>
        /// Default value of unlimited sessions.
        /// </summary>
        public const uint DefaultMaxSessionsPerClient = uint.MaxValue;

        /// <summary>
        /// At least two sessions per client are required for functionality.
        /// </summary>
        public const uint MaxSessionsPerClientLowerLimit = 2;

        /// <summary>
        /// The maximum nunmber of service requests outstanding per session.
        /// </summary>
        private uint m_maxOutstandingServiceRequests;

        /// <summary>
        /// By default maximum of 1000 outstanding service requests per session are supported.
        /// </summary>
        public const uint DefaultMaxOutstandingServiceRequests = 1000;

        /// <summary>
        /// At least one service request per session is required for functionality.
        /// </summary>
        public const uint MaxOutstandingServiceRequestsLowerLimit = 1;

        /// <summary>
        /// The maximum session timeout.
        /// </summary>
        private uint m_maxSessionTimeout;

        /// <summary>
        /// By default maximum session timeout is 10 minutes.
        /// </summary>
        public const uint DefaultMaxSessionTimeout = 60000 * 10;

        /// <summary>
        /// At least one minute of max session timeout is required.
        /// </summary>
        public const uint MaxSessionTimeoutLowerLimit = 60000;

        /// <summary>
        /// The minimum session timeout.
        /// </summary>
        private uint m_minSessionTimeout;

        /// <summary>
        /// By default minimum session timeout is 20 seconds.
        /// </summary>
        public const uint DefaultMinSessionTimeout = 1000 * 20;

        /// <summary>
        /// At least one second of minimum session timeout is required.
        /// </summary>
        public const uint MinSessionTimeoutLowerLimit = 1000;

        /// <summary>
        /// The minimum session nonce length.
        /// </summary>
        private uint m_minNonceLength;

        /// <summary>
        /// Only 32 bytes required.
        /// </summary>
        public const uint DefaultMinNonceLength = 32;

        /// <summary>
        /// At least 32 bytes are required for required security.
        /// </summary>
        public const uint MinNonceLengthLowerLimit = 32;

        /// <summary>
        /// The maximum amount of nodes per browse operation.
        /// </summary>
        private uint m_maxNodesPerBrowse;

        /// <summary>
        /// By default a maximum of 1000 nodes are supported per browse operation.
        /// </summary>
        public const uint DefaultMaxNodesPerBrowse = 1000;

        /// <summary>
        /// At least 1000 nodes per browse are required according to specification.
        /// </summary>
        public const uint MaxNodesPerBrowseLowerLimit = 1000;

        /// <summary>
        /// The maximum amount of nodes per TranslateBrowsePathsToNodeIds operation.
        /// </summary>
        private uint m_maxNodesPerTranslateBrowsePathsToNodeIds;

        /// <summary>
        /// By default a maximum of 1000 nodes are supported per TranslateBrowsePathsToNodeIds operation.
        /// </summary>
        public const uint DefaultMaxNodesPerTranslateBrowsePathsToNodeIds = 1000;

        /// <summary>
        /// At least 1000 nodes per TranslateBrowsePathsToNodeIds are required according to specification.
        /// </summary>
        public const uint MaxNodesPerTranslateBrowsePathsToNodeIdsLowerLimit = 1000;

        /// <summary>
        /// The maximum amount of nodes per read operation.
        /// </summary>
        private uint m_maxNodesPerRead;

        /// <summary>
        /// By default a maximum of 10,000 nodes are supported per read operation.
        /// </summary>
        public const uint DefaultMaxNodesPerRead = 10000;

        /// <summary>
        /// At least 10000 nodes per read required according to specification.
        /// </summary>
        public const uint MaxNodesPerReadLowerLimit = 10000;

        /// <summary>
        /// The maximum amount of nodes per write operation.
        /// </summary>
        private uint m_maxNodesPerWrite;

        /// <summary>
        /// By default a maximum of 10,000 nodes are supported per write operation.
        /// </summary>
        public const uint DefaultMaxNodesPerWrite = 10000;

        /// <summary>
        /// At least 10000 nodes per write required according to specification.
        /// </summary>
        public const uint MaxNodesPerWriteLowerLimit = 10000;

        /// <summary>
        /// The maximum amount of nodes per method call operation.
        /// </summary>
        private uint m_maxNodesPerMethodCall;

        /// <summary>
        /// By default a maximum of 10,000 nodes are supported per method call operation.
        /// </summary>
        public const uint DefaultMaxNodesPerMethodCall = 10000;

        /// <summary>
        /// At least 10000 nodes per method call are required according to specification.
        /// </summary>
        public const uint MaxNodesPerMethodCallLowerLimit = 10000;

        /// <summary>
        /// The maximum amount of nodes per history data read operation.
        /// </summary>
        private uint m_maxNodesPerHistoryDataRead;

        /// <summary>
        /// By default a maximum of 1,000 nodes are supported per history data read operation.
        /// </summary>
        public const uint DefaultMaxNodesPerHistoryDataRead = 1000;

        /// <summary>
        /// At least 1000 nodes per history data read are required.
        /// </summary>
        public const uint MaxNodesPerHistoryDataReadLowerLimit = 1000;

        /// <summary>
        /// The maximum amount of nodes per history data update operation.
        /// </summary>
        private uint m_maxNodesPerHistoryDataUpdate;

        /// <summary>
        /// By default a maximum of 1,000 nodes are supported per history data update operation.
        /// </summary>
        public const uint DefaultMaxNodesPerHistoryDataUpdate = 1000;

        /// <summary>
        /// At least 1000 nodes per history data update are required.
        /// </summary>
        public const uint MaxNodesPerHistoryDataUpdateLowerLimit = 1000;

        /// <summary>
        /// The maximum amount of nodes per historian event read operation.
        /// </summary>
        private uint m_maxNodesPerHistoryEventRead;

        /// <summary>
        /// By default a maximum of 1,000 nodes are supported per historian event operation.
        /// </summary>
        public const uint DefaultMaxNodesPerHistoryEventRead = 1000;

        /// <summary>
        /// At least 1000 nodes per history event read are required.
        /// </summary>
        public const uint MaxNodesPerHistoryEventReadLowerLimit = 1000;

        /// <summary>
        /// The maximum amount of nodes per historian event update operation.
        /// </summary>
        private uint m_maxNodesPerHistoryEventUpdate;

        /// <summary>
        /// By default a maximum of 1,000 nodes are supported per historian event operation.
        /// </summary>
        public const uint DefaultMaxNodesPerHistoryEventUpdate = 1000;

        /// <summary>
        /// At least 1000 nodes per history event update are required.
        /// </summary>
        public const uint MaxNodesPerHistoryEventUpdateLowerLimit = 1000;

        /// <summary>
        /// The maximum amount of monitored items per call operation.
        /// </summary>
        private uint m_maxMonitoredItemsPerCall;
        /// <summary>
        /// By default a maximum of 10,000 monitored items are supported per call operation
        /// </summary>
        public const uint DefaultMaxMonitoredItemsPerCall = 10000;

        /// <summary>
        /// At least 10000 monitored items per call container are required according to specification.
        /// </summary>
        public const uint MaxMonitoredItemsPerCallLowerLimit = 10000;

        /// <summary>
        /// The maximum amount of nodes per AddNodes, AddReferences, DeleteNodes and DeleteReferences operation.
        /// </summary>
        private uint m_maxNodesPerNodeManagement;

        /// <summary>
        /// By default a maximum of 100 nodes are supported per AddNodes, AddReferences, DeleteNodes and DeleteReferences operation.
        /// </summary>
        public const uint DefaultMaxNodesPerNodeManagement = 100;

        /// <summary>
        /// At least 100 nodes per AddNodes, AddReferences, DeleteNodes and DeleteReferences are required according to specification.
        /// </summary>
        public const uint MaxNodesPerNodeManagementLowerLimit = 100;

        /// <summary>
        /// The maximum amount of nodes per RegisterNodes operation.
        /// </summary>
        private uint m_maxNodesPerRegisterNodes;

        /// <summary>
        /// By default a maximum of 1000 nodes are supported per RegisterNodes operation.
        /// </summary>
        public const uint DefaultMaxNodesPerRegisterNodes = 1000;

        /// <summary>
        /// At least 1000 nodes per RegisterNodes are required according to specification.
        /// </summary>
        public const uint MaxNodesPerRegisterNodesLowerLimit = 1000;

        /// <summary>
        /// Maximum number of browse continuation points for browse services.
        /// </summary>
        private uint m_maxBrowseContinuationPoints;

        /// <summary>
        /// Maximum number of continuation points for history services.
        /// </summary>
        private uint m_maxHistoryContinuationPoints;

        /// <summary>
        /// Maximum number of query continuation points for query services.
        /// </summary>
        private uint m_maxQueryContinuationPoints;
        /// <summary>
        /// The maximum number of data values per request operation.
        /// </summary>
        private uint m_maxHistoryDataValuesPerRead;

        /// <summary>
        /// 10, 000 values are the standard UaServerSdk settings
        /// </summary>
        public const uint DefaultMaxHistoryDataValuesPerRead = 10000;

        /// <summary>
        /// 50,000 values are the upper limit of the UaServerSdk
        /// </summary>
        public const uint MaxHistoryDataValuesPerReadUpperLimit = 50000;

        /// <summary>
        /// The maximum number of events per request operation.
        /// </summary>
        private uint m_maxHistoryEventsPerRead;

        /// <summary>
        /// 10, 000 events are the standard UaServerSdk settings
        /// </summary>
        public const uint DefaultMaxHistoryEventsPerRead = 10000;

        /// <summary>
        /// 50,000 events are the upper limit of the UaServerSdk
        /// </summary>
        public const uint MaxHistoryEventsPerReadUpperLimit = 50000;
        #endregion

        #region Private Members

        /// <summary>
        /// Clamps the passed value between default and lower limit.
        /// </summary>
        /// <param name="value">The value to be checked.</param>
        /// <param name="defaultValue">The default value to be used if value 0.</param>
        /// <param name="lowerLimit">The lower limit which must not be exceeded by the value.</param>
        /// <param name="name">The name of the member to be used for override tracing.</param>
        /// <returns>Resulting value.</returns>
        private static uint ClampLowerLimit(uint value, uint defaultValue, uint lowerLimit, string name)
        {
            // Zero is the only value that selects the default. The default is then checked against
            // the limit like any other value, so a default below the limit would still be raised.
            value = value != 0 ? value : defaultValue;
            // The comparison runs on uint values, so nothing can wrap. A default of uint.MaxValue
            // passes through unchanged.
            if (value < lowerLimit)
            {
                value = lowerLimit;
                // A trace note is written only when a value is raised; taking the default for zero
                // is not logged.
                TraceServerModuleInfo.Info("Overriding {0} Setting with lower limit of {1}.", name, value);
            }

            return value;
        }

        /// <summary>
        /// Clamps the passed value between default and upper limit.
        /// </summary>
        /// <param name="value">The value to be checked.</param>
        /// <param name="defaultValue">The default value to be used if value 0.</param>
        /// <param name="upperLimit">The upper limit which must not be exceeded by the value.</param>
        /// <param name="name">The name of the member to be used for override tracing.</param>
        /// <returns>Resulting value.</returns>
        private static uint ClampUpperLimit(uint value, uint defaultValue, uint upperLimit, string name)
        {
            // As with the lower clamp, zero is the only value that selects the default, and the
            // default is then checked against the upper limit.
            value = value != 0 ? value : defaultValue;
            if (value > upperLimit)
            {
                value = upperLimit;
                // A trace note is written only when a value is capped; taking the default for zero
                // is not logged.
                TraceServerModuleInfo.Info("Overriding {0} Setting with upper limit of {1}.", name, value);
            }

            return value;
        }

        /// <summary>
        /// Gets the session settings from the application configuration extensions.
        /// </summary>
        /// <param name="application">The <see cref="ApplicationInstanceBase"/> instance.</param>
        /// <returns>The <see cref="SessionSettings"/> instance.</returns>
        private static SessionSettings GetSettings(ApplicationInstanceBase application)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }

            // When no SessionSettings extension is configured, a new instance is used instead. Its
            // values pass through the same setters, so zero fields fall back to the defaults.
            return application.GetConfigurationExtension<SessionSettings>(true, null) ?? new SessionSettings();
        }

        #endregion
    }
}
