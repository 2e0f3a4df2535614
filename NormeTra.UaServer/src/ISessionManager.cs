#region Using Directives

using System.Collections.Generic;
using NormeTra.UaBase;
using NormeTra.UaSchema;

#endregion

namespace NormeTra.UaServer
{
    #region ImpersonateEvent

    /// <summary>
    /// Called when identity information is received.
    /// </summary>
    /// <param name="session">The Session.</param>
    /// <param name="args">The event argumments.</param>
    public delegate void ImpersonateEventHandler(
        Session session,
        ImpersonateEventArgs args);

    /// <summary>
    /// Called when identify information has been validated.
    /// </summary>
    /// <param name="session">The Session.</param>
    /// <param name="args">The event argumments.</param>
    public delegate void IdentityValidationCompletedEventHandler(
        Session session,
        ImpersonateEventArgs args);
    #endregion

    #region ISessionManager Interface

    /// <summary>
    /// The interface that all session managers must implement.
    /// </summary>
    public interface ISessionManager
    {
        /// <summary>
        /// Occurs when a new user session is created.
        /// </summary>
        event SessionEventHandler SessionCreated;

        /// <summary>
        /// Occurs when a new channel is associated with a session.
        /// </summary>
        event SessionEventHandler SessionActivated;

        /// <summary>
        /// Occurs when a user session is closing.
        /// </summary>
        event SessionEventHandler SessionClosing;

        /// <summary>
        /// Occurs when the user identity associated with a session is changed.
        /// </summary>
        event ImpersonateEventHandler ImpersonateUser;

        /// <summary>
        /// Occurs after the user identity has been used to authenticate a session.
        /// </summary>
        event IdentityValidationCompletedEventHandler IdentityValidationCompleted;

        /// <summary>
        /// Returns a list of the active sessions.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <returns>A list of active sessions.</returns>
        List<Session> GetSessions(RequestContext context);
    }
    #endregion
}
