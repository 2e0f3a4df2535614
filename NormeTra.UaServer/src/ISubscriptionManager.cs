#region Using Directives

using NormeTra.UaBase;
using NormeTra.UaSchema;

#endregion

namespace NormeTra.UaServer
{
    #region PublishingState Enumeration

    /// <summary>
    /// Describes the internal state of the subscription with respect to publishing.
    /// </summary>
    public enum PublishingState
    {
        /// <summary>
        /// No notifications are available for publishing.
        /// </summary>
        Idle = 0,

        /// <summary>
        /// Notifications are available for publishing, but no publish request is queued.
        /// </summary>
        NotificationsAvailable,

        /// <summary>
        /// A publish reqquest is queued and may be used to publish notifications.
        /// </summary>
        WaitingForPublish,

        /// <summary>
        /// The subscription has expired.
        /// </summary>
        Expired
    }
    #endregion

    #region ISubscriptionManager Interface

    /// <summary>
    /// The interface that all subscription managers must implement.
    /// </summary>
    public interface ISubscriptionManager
    {
        /// <summary>
        /// Invoked when a subscription is created.
        /// </summary>
        event SubscriptionEventHandler SubscriptionCreated;

        /// <summary>
        /// Invoked when a subscription is deleted.
        /// </summary>
        event SubscriptionEventHandler SubscriptionDeleted;
    }
    #endregion
}
