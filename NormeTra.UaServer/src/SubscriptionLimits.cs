using System;
using NormeTra.UaBase;
using NormeTra.UaSchema;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Handles the subscription limits per Session or Server.
    /// </summary>
    public class SubscriptionLimits
    {
        #region Private Members
#region MaxNotificationsPerPublish
        private uint m_maxNotificationsPerPublish;

        /// <summary>
        /// Defines the default value for the maximum number of notifications that the Server supports in one PublishResponse.
        /// </summary>
        public const uint DefaultMaxNotificationsPerPublish = 10000;

        /// <summary>
        /// Defines the minimum value of the maximum number of notifications in a PublishResponse. This setting cannot be overridden.
        /// </summary>
        public const uint MaxNotificationsPerPublishLowerLimit = 1;
#endregion
#region MaxPublishRequestCount
        private uint m_maxPublishRequestCount;

        /// <summary>
        /// Defines the default value for the number of Publish requests that the Server allows to be outstanding per Session.
        /// </summary>
        public const uint DefaultMaxPublishRequestCount = 100;

        /// <summary>
        /// Defines the minimum value of the Publish requests that the Server allows to be outstanding per Session. This setting cannot be overridden.
        /// </summary>
        public const uint MaxPublishRequestCountLowerLimit = 2;
#endregion
#region MaxSubscriptionCount
        private uint m_maxSubscriptionCount;

        /// <summary>
        /// Defines the default maximum number of Subscriptions that the Server supports.
        /// </summary>
        public const uint DefaultMaxSubscriptionCount = 10;

        /// <summary>
        /// Defines the minimum value for the maximum number of Subscriptions that the Server supports. This setting cannot be overridden.
        /// </summary>
        public const uint MaxSubscriptionCountLowerLimit = 10;
#endregion
#region MaxSubscriptionsPerSession
        private uint m_maxSubscriptionsPerSession;

        /// <summary>
        /// Defines the minimum value for the maximum number of Subscriptions per Session that the Server supports. This setting cannot be overridden.
        /// </summary>
        public const uint MaxSubscriptionsPerSessionLowerLimit = 1;
#endregion
#region MaxPublishingInterval
        private double m_maxPublishingInterval;

        /// <summary>
        /// Defines the default value of the maximum publishing interval, which is the maximum interval that the Server supports for publishing.
        /// </summary>
        public const uint DefaultMaxPublishingInterval = 600000;
#endregion
#region MinPublishingInterval
        private double m_minPublishingInterval;
#endregion
#region PublishingIntervalResolution
        private double m_publishingIntervalResolution;

        /// <summary>
        /// Defines the default value for the granularity of publishing interval of a Session.
        /// </summary>
        public const uint DefaultPublishingIntervalResolution = 100;

        /// <summary>
        /// Defines the minimum value of the granularity of publishing interval of a Session. This setting cannot be overridden.
        /// </summary>
        public const uint PublishingIntervalResolutionLowerLimit = 50;
#endregion
#region MaxKeepAliveInterval
        private double m_maxKeepAliveInterval;

        /// <summary>
        /// Defines the default value of the maximum keep-alive interval that a Server supports.
        /// </summary>
        public const uint DefaultMaxKeepAliveInterval = 3600000;
#endregion
#region MinKeepAliveInterval
        private double m_minKeepAliveInterval;

        /// <summary>
        /// Defines the default value of the minimum keep-alive interval that a Server supports.
        /// </summary>
        public const uint DefaultMinKeepAliveInterval = 1000;

        /// <summary>
        /// Defines the minimum value of the minimum keep-alive interval that a Server supports. This setting cannot be overridden.
        /// </summary>
        public const uint MinKeepAliveIntervalLowerLimit = 1000;
#endregion
#region MaxLifetime
        private double m_maxLifetime;

        /// <summary>
        /// Defines the default value of the maximum lifetime that the Server allows for a newly created Subscription.
        /// </summary>
        public const uint DefaultMaxLifetime = 3600000;
#endregion
#region MinLifetime
        private double m_minLifetime;

        /// <summary>
        /// Defines the default value of the minimum lifetime of a Subscription.
        /// </summary>
        public const uint DefaultMinLifetime = 20000;

        /// <summary>
        /// Defines the minimum value of the minimum lifetime of the Subscription. This setting cannot be overridden.
        /// </summary>
        public const uint MinLifetimeLowerLimit = 20000;
#endregion
#region MaxMessageQueueSize
        private uint m_maxMessageQueueSize;

        /// <summary>
        /// Defines the default value of the maximum number of messages that can be stored in the message queue for each subscription.
        /// </summary>
        public const uint DefaultMaxMessageQueueSize = 100;

        /// <summary>
        /// Defines the minimum value of the maximum number of messages stored in the message queue for each subscription. This setting cannot be overridden.
        /// </summary>
        public const uint MaxMessageQueueSizeLowerLimit = 1;
#endregion
#region MaxDataValueQueueSize
        private uint m_maxDataValueQueueSize;

        /// <summary>
        /// Defines the default value of the maximum number of data value notifications that can be queued.
        /// </summary>
        public const uint DefaultMaxDataValueQueueSize = 1000;

        /// <summary>
        /// Defines the minimum value of the maximum number of data value notifications that can be queued. This setting cannot be overridden.
        /// </summary>
        public const uint MaxDataValueQueueSizeLowerLimit = 1000;
#endregion
#region MinEventQueueSize
        private uint m_minEventQueueSize;

        /// <summary>
        /// Defines the default value of the minimum number of events that can be stored in the event queue.
        /// </summary>
        public const uint DefaultMinEventQueueSize = 1000;

        /// <summary>
        /// Defines the minimum value of the minimum number of events that can be stored in the event queue. This setting cannot be overridden.
        /// </summary>
        public const uint MinEventQueueSizeLowerLimit = 1000;
#endregion
#region MaxEventQueueSize
        private uint m_maxEventQueueSize;

        /// <summary>
        /// Defines the default value of the maximum number of events that can be stored in the event queue.
        /// </summary>
        public const uint DefaultMaxEventQueueSize = 10000;
#endregion
#region MaxMonitoredItemsPerSubscription
        private uint m_maxMonitoredItemsPerSubscription;

        /// <summary>
        /// Defines the default value of the maximum number of monitored items that a subscription can support.
        /// </summary>
        public const uint DefaultMaxMonitoredItemsPerSubscription = UInt32.MaxValue;

        /// <summary>
        /// Defines the minimum value of the maximum number of monitored items that a subscription can support. This setting cannot be overridden.
        /// </summary>
        public const uint MaxMonitoredItemsPerSubscriptionLowerLimit = 1;
#endregion
#endregion

        #region Construction
        /// <summary>
        /// Construct a new instance of the SubscriptionLimits instance.
        /// </summary>
        /// <param name="application">the application instance to read the configuration from.</param>
        public SubscriptionLimits(ApplicationInstanceBase application)
        : this (GetSettings(application))
        {
        }

        /// <summary>
        /// Construct a new instance of the SubscriptionLimits instance.
        /// </summary>
        /// <param name="settings">the subscription settings instance to read the configuration from.</param>
        public SubscriptionLimits(SubscriptionSettings settings)
        {
            // Each setter below reads properties assigned before it, so the assignment order in
            // this constructor is part of the contract.
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            MaxNotificationsPerPublish = settings.MaxNotificationsPerPublish;
            MaxPublishRequestCount = settings.MaxPublishRequestCount;
            MaxSubscriptionCount = settings.MaxSubscriptionCount;
            // Must run after MaxSubscriptionCount. A zero here takes the already clamped
            // server-wide count as its default, so an unset value equals the server limit (at
            // least 10).
            MaxSubscriptionsPerSession = settings.MaxSubscriptionsPerSession;
            PublishingIntervalResolution = settings.PublishingIntervalResolution;
            // Order matters: PublishingIntervalResolution must be set first, because it is both
            // the default and the lower limit here. MaxPublishingInterval must follow, because it
            // reads this value as its own lower limit.
            MinPublishingInterval = settings.MinPublishingInterval;
            MaxPublishingInterval = settings.MaxPublishingInterval;
            // MinKeepAliveInterval must be set before MaxKeepAliveInterval and MinLifetime,
            // because both read it as their lower bound. Moving it later would clamp them against
            // zero.
            MinKeepAliveInterval = settings.MinKeepAliveInterval;
            MaxKeepAliveInterval = settings.MaxKeepAliveInterval;
            // MinLifetime must come before MaxLifetime, which uses it as its lower limit. The same
            // rule puts MinEventQueueSize before MaxEventQueueSize.
            MinLifetime = settings.MinLifetime;
            MaxLifetime = settings.MaxLifetime;
            MaxMessageQueueSize = settings.MaxMessageQueueSize;
            MaxDataValueQueueSize = settings.MaxDataValueQueueSize;
            MinEventQueueSize = settings.MinEventQueueSize;
            MaxEventQueueSize = settings.MaxEventQueueSize;
            MaxMonitoredItemsPerSubscription = settings.MaxMonitoredItemsPerSubscription;
        }
        #endregion

        #region Public Method and Settings
        /// <summary>
        /// Gets or sets the number of maximum notifications per publish (default: 10000).
        /// </summary>
        public uint MaxNotificationsPerPublish
        {
            get { return m_maxNotificationsPerPublish; }

            set { m_maxNotificationsPerPublish = ClampLowerLimit(value, DefaultMaxNotificationsPerPublish, MaxNotificationsPerPublishLowerLimit, nameof(MaxNotificationsPerPublish)); }
        }

        /// <summary>
        /// Gets or sets the number of publish requests that are allowed to be outstanding per Session (default 100).
        /// </summary>
        public uint MaxPublishRequestCount
        {
            get { return m_maxPublishRequestCount; }

            // At least 2 outstanding requests per Session are always kept. A configured 1 becomes
            // 2.
            set { m_maxPublishRequestCount = ClampLowerLimit(value, DefaultMaxPublishRequestCount, MaxPublishRequestCountLowerLimit, nameof(MaxPublishRequestCount)); }
        }

        /// <summary>
        /// Gets or sets the number of maximum Subscriptions that the Server supports (default: 10).
        /// </summary>
        public uint MaxSubscriptionCount
        {
            get { return m_maxSubscriptionCount; }

            // The default and the lower limit are both 10. Any configured value from 1 to 9 is
            // raised to 10 and logged.
            set { m_maxSubscriptionCount = ClampLowerLimit(value, DefaultMaxSubscriptionCount, MaxSubscriptionCountLowerLimit, nameof(MaxSubscriptionCount)); }
        }

        /// <summary>
        /// Gets or sets the number of maximum Subscriptions per Session that the Server supports (default: MaxSubscriptionCount).
        /// </summary>
        public uint MaxSubscriptionsPerSession
        {
            get { return m_maxSubscriptionsPerSession; }

            // The default comes from the current MaxSubscriptionCount property, not a constant.
            // Only a zero picks it up.
            set { m_maxSubscriptionsPerSession = ClampLowerLimit(value, MaxSubscriptionCount, MaxSubscriptionsPerSessionLowerLimit, nameof(MaxSubscriptionsPerSession)); }
        }

        /// <summary>
        /// Gets or sets the maximum publish interval in milliseconds. It cannot be set below MinPublishingInterval (default: 600000).
        /// </summary>
        public double MaxPublishingInterval
        {
            get { return m_maxPublishingInterval; }

            // The bound is read only at assignment. A later change to MinPublishingInterval does
            // not re-check this value, so a maximum below the minimum is possible if properties
            // are set out of order.
            set { m_maxPublishingInterval = ClampLowerLimit(value, DefaultMaxPublishingInterval, MinPublishingInterval, nameof(MaxPublishingInterval)); }
        }

        /// <summary>
        /// Gets or sets the minimum publish interval in milliseconds, which is used by the Server in case the client requests a very low publish interval. It cannot be set below PublishingIntervalResolution (default: PublishingIntervalResolution).
        /// </summary>
        public double MinPublishingInterval
        {
            get { return m_minPublishingInterval; }

            // Zero and values below the resolution both end up at the resolution. With everything
            // unset, the resolution is 100, so this is 100 and MaxPublishingInterval becomes
            // 600000.
            set { m_minPublishingInterval = ClampLowerLimit(value, PublishingIntervalResolution, PublishingIntervalResolution, nameof(MinPublishingInterval)); }
        }

        /// <summary>
        /// Gets or sets the granularity, which is used by the Server to round publishing intervals to support better scalability.
        /// </summary>
        public double PublishingIntervalResolution
        {
            get { return m_publishingIntervalResolution; }

            // Values from 1 to 49 are raised to 50. Because MinPublishingInterval is bounded by
            // this value, the resolution also sets the floor for publishing intervals.
            set { m_publishingIntervalResolution = ClampLowerLimit(value, DefaultPublishingIntervalResolution, PublishingIntervalResolutionLowerLimit, nameof(PublishingIntervalResolution)); }
        }

        /// <summary>
        /// Gets or sets the maximum keep-alive interval in milliseconds, which is used by the Server in case the client requests a very high keep-alive interval. The Server only accepts keep-alive intervals that are smaller than or equal to this value (default: 3600000).
        /// </summary>
        public double MaxKeepAliveInterval
        {
            get { return m_maxKeepAliveInterval; }

            // Clamped against MinKeepAliveInterval as it stands now. Raising the minimum
            // afterwards leaves this value unchanged.
            set { m_maxKeepAliveInterval = ClampLowerLimit(value, DefaultMaxKeepAliveInterval, MinKeepAliveInterval, nameof(MaxKeepAliveInterval)); }
        }

        /// <summary>
        /// Gets or sets the minimum keep-alive interval in milliseconds, which is used by the Server in case the client requests a very low keep-alive interval. The Server only accepts keep-alive intervals that are greater than or equal to this value, and defines a minimum value of 1000 ms (default: 1000).
        /// </summary>
        public double MinKeepAliveInterval
        {
            get { return m_minKeepAliveInterval; }

            // Zero gives 1000, and values below 1000 are raised to 1000. The result also feeds the
            // lower bounds of MaxKeepAliveInterval and MinLifetime.
            set { m_minKeepAliveInterval = ClampLowerLimit(value, DefaultMinKeepAliveInterval, MinKeepAliveIntervalLowerLimit, nameof(MinKeepAliveInterval)); }
        }

        /// <summary>
        /// Gets or sets the maximum lifetime in milliseconds. It cannot be set below MinLifetime (default: 3600000).
        /// </summary>
        public double MaxLifetime
        {
            get { return m_maxLifetime; }

            // Clamped against the current MinLifetime only. Zero gives 3600000, and a value below
            // MinLifetime is raised to it.
            set { m_maxLifetime = ClampLowerLimit(value, DefaultMaxLifetime, MinLifetime, nameof(MaxLifetime)); }
        }

        /// <summary>
        /// Gets or sets the minimum lifetime in milliseconds. The minimum lifetime cannot be configured with a value below 20000 ms or below MinKeepAliveInterval (default: 20000).
        /// </summary>
        public double MinLifetime
        {
            get { return m_minLifetime; }

            // The lower limit is the larger of 20000 and MinKeepAliveInterval. With a minimum
            // keep-alive of 5000, a value of 15000 becomes 20000. With a minimum keep-alive of
            // 30000, a value of 25000 becomes 30000.
            set { m_minLifetime = ClampLowerLimit(value, DefaultMinLifetime, Math.Max(MinLifetimeLowerLimit, MinKeepAliveInterval), nameof(MinLifetime)); }
        }

        /// <summary>
        /// Gets or sets the outstanding notification message queue size per subscription. Notification messages are used to report data changes and events (default: 100).
        /// </summary>
        public uint MaxMessageQueueSize
        {
            get { return m_maxMessageQueueSize; }

            set { m_maxMessageQueueSize = ClampLowerLimit(value, DefaultMaxMessageQueueSize, MaxMessageQueueSizeLowerLimit, nameof(MaxMessageQueueSize)); }
        }

        /// <summary>
        /// Gets or sets the maximum number of data value notifications that can be queued. It cannot be set below 1000 (default: 1000).
        /// </summary>
        public uint MaxDataValueQueueSize
        {
            get { return m_maxDataValueQueueSize; }
            // The default equals the lower limit of 1000. Values from 1 to 999 are raised and
            // logged.
            set { m_maxDataValueQueueSize = ClampLowerLimit(value, DefaultMaxDataValueQueueSize, MaxDataValueQueueSizeLowerLimit, nameof(MaxDataValueQueueSize)); }
        }

        /// <summary>
        /// Gets or sets the minium event notification queue size. The minimum queue size cannot be set below 1000 (default: 1000).
        /// </summary>
        public uint MinEventQueueSize
        {
            get { return m_minEventQueueSize; }

            // Zero gives 1000, and any value below 1000 is raised to 1000.
            set { m_minEventQueueSize = ClampLowerLimit(value, DefaultMinEventQueueSize, DefaultMinEventQueueSize, nameof(MinEventQueueSize)); }
        }

        /// <summary>
        /// Gets or sets the maximum number of event notifications that can be queued. It cannot be set below MinEventQueueSize (default: 10000).
        /// </summary>
        public uint MaxEventQueueSize
        {
            get { return m_maxEventQueueSize; }

            // Clamped against the current MinEventQueueSize, which is at least 1000. Zero gives
            // 10000.
            set { m_maxEventQueueSize = ClampLowerLimit(value, DefaultMaxEventQueueSize, MinEventQueueSize, nameof(MaxEventQueueSize)); }
        }

        /// <summary>
        /// Gets or sets the maximum number of Monitored Items per subscription. A value of zero selects the default (default: UInt32.MaxValue).
        /// </summary>
        public uint MaxMonitoredItemsPerSubscription
        {
            get { return m_maxMonitoredItemsPerSubscription; }

            // Zero selects UInt32.MaxValue, which leaves the per-subscription item count
            // effectively unbounded.
            set { m_maxMonitoredItemsPerSubscription = ClampLowerLimit(value, DefaultMaxMonitoredItemsPerSubscription, MaxMonitoredItemsPerSubscriptionLowerLimit, nameof(MaxMonitoredItemsPerSubscription)); }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Clamp the lower value of a setting to the lower limit
        /// </summary>
        /// <param name="value">value to check</param>
        /// <param name="defaultValue">default value to set if value zero</param>
        /// <param name="lowerLimit">the absolute lowest number allowed for the value</param>
        /// <param name="name">Name of the setting, used to log the modified setting</param>
        private static uint ClampLowerLimit(uint value, uint defaultValue, uint lowerLimit, string name)
        {
            // Zero is treated as "not configured" and replaced before the limit check. A default
            // below the limit would therefore still be raised.
            value = value != 0 ? value : defaultValue;

            // Only a raised value is logged. A zero replaced by its default passes silently when
            // the default already meets the limit.
            if (value < lowerLimit)
            {
                value = lowerLimit;
                TraceServerModuleInfo.Info("Overriding {0} Setting with lower limit of {1}.", name, value);
            }

            return value;
        }

        /// <summary>
        /// Clamp the lower value of a setting to the lower limit
        /// </summary>
        /// <param name="value">value to check</param>
        /// <param name="defaultValue">default value to set if value zero</param>
        /// <param name="lowerLimit">the absolute lowest number allowed for the value</param>
        /// <param name="name">Name of the setting, used to log the modified setting</param>
        private static double ClampLowerLimit(double value, double defaultValue, double lowerLimit, string name)
        {
            // Same rules as the uint overload. The uint defaults and limits widen to double. A
            // negative value is not zero, so it skips the default and is raised to the lower
            // limit.
            value = value != 0 ? value : defaultValue;

            // Only a raised value is logged. Values above the limit are kept as given, since no
            // upper bound is applied.
            if (value < lowerLimit)
            {
                value = lowerLimit;
                TraceServerModuleInfo.Info("Overriding {0} Setting with lower limit of {1}.", name, value);
            }

            return value;
        }

        /// <summary>
        /// Extract the SubscriptionSettings instance from the given application instance.
        /// </summary>
        /// <param name="application">the application instance to extract the settings from.</param>
        /// <returns>The subscription settings or defaults.</returns>
        private static SubscriptionSettings GetSettings(ApplicationInstanceBase application)
        {
            // Checked here because the constructor chains through this method before any
            // constructor body runs.
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }
            // A missing configuration extension falls back to a new SubscriptionSettings. Its
            // values then go through the same zero-means-default and lower-limit rules.
            return application.GetConfigurationExtension<SubscriptionSettings>(true, null) ?? new SubscriptionSettings();
        }
        #endregion
    }
}
