using System;

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// A control or form that works on a <see cref="Session"/> handed to it by the <see cref="ControlManager"/>.
    /// </summary>
    public interface ISessionControl
    {
        /// <summary>
        /// Sets the session to use; null when the session is closed.
        /// </summary>
        /// <param name="session">The new session.</param>
        void ChangeSession(Session session);
    }

    /// <summary>
    /// Handles the <see cref="BrowseCtrl.NodeSelected"/> event.
    /// </summary>
    /// <param name="sender">The browse control.</param>
    /// <param name="e">The selected node.</param>
    public delegate void NodeSelectedEventHandler(object sender, NodeSelectedEventArgs e);
}
