/*
 * Shows a session's endpoint and connection state in a one-line status strip, recoloring the
 * status text and swapping the icon by state. ChangeSession detaches from any earlier session and
 * resets both labels. It then shows the new session's current endpoint and status before
 * subscribing to its status events. Each event is moved onto the UI thread and ignored unless it
 * comes from the session currently held. Dispose removes the same handler, so the session's event
 * stops referencing the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using NormeTra.UaBase;

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// A control that displays the connection status of a session.
    /// </summary>
    public partial class SessionStatusCtrl : UserControl, ISessionControl
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="T:NormeTra.UaClient.Controls.SessionStatusCtrl"/>.
        /// </summary>
        public SessionStatusCtrl()
        {
            // Builds the strip with both labels set to "---" and the Good icon.
            InitializeComponent();
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// The watched session, or null when none is set; incoming events are compared against it
        /// by reference.
        /// </summary>
        private Session m_session;
        /// <summary>
        /// Cached delegate for OnStatusUpdate, used to subscribe, to unsubscribe, and to re-post
        /// the call to the UI thread.
        /// </summary>
        private ServerConnectionStatusUpdateEventHandler m_StatusUpdate;
        #endregion

        #region Public Methods
        /// <summary>
        /// Changes the session monitored by the control.
        /// </summary>
        /// <param name="session">The session.</param>
        public void ChangeSession(Session session)
        {
            if (m_session != null)
            {
                m_session.ConnectionStatusUpdate -= m_StatusUpdate;
                m_session = null;
            }

            // The labels are reset before the new session is assigned, so passing null leaves both
            // showing "---".
            ConnectionStatusTB.Text = "---";
            CurrentEndpointTB.Text = "---";

            m_session = session;

            if (m_session != null)
            {
                // An error of 0 means no bracketed code is added after the status text.
                UpdateDisplay(m_session.EndpointDescription, m_session.ConnectionStatus, 0);

                if (m_StatusUpdate == null)
                {
                    m_StatusUpdate = OnStatusUpdate;
                }

                m_session.ConnectionStatusUpdate += m_StatusUpdate;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Updates the display.
        /// </summary>
        private void UpdateDisplay(EndpointDescription endpoint, ServerConnectionStatus status, StatusCode error)
        {
            if (endpoint != null)
            {
                CurrentEndpointTB.Text = endpoint.ToString();
            }
            else
            {
                CurrentEndpointTB.Text = "---";
            }

            var buffer = new System.Text.StringBuilder();
            buffer.Append(status);

            // Only a nonzero error is shown, as the status followed by " [", the error and "]".
            if (error != 0)
            {
                buffer.Append(" [");
                buffer.Append(error);
                buffer.Append("]");
            }

            ConnectionStatusTB.Text = buffer.ToString();

            // Working states get green text and the Good icon. Transitional states get Peru text
            // and the Uncertain icon. Failed states get red text and the Bad icon.
            switch (status)
            {
                case ServerConnectionStatus.Connected:
                case ServerConnectionStatus.SessionAutomaticallyRecreated:
                {
                    ConnectionStatusTB.ForeColor = Color.ForestGreen;
                    IconLB.Image = Properties.Resources.Good;
                    break;
                }

                case ServerConnectionStatus.Connecting:
                case ServerConnectionStatus.ConnectionWarningWatchdogTimeout:
                case ServerConnectionStatus.WaitingForRetry:
                {
                    ConnectionStatusTB.ForeColor = Color.Peru;
                    IconLB.Image = Properties.Resources.Uncertain;
                    break;
                }

                case ServerConnectionStatus.Disconnected:
                case ServerConnectionStatus.ConnectionErrorClientReconnect:
                case ServerConnectionStatus.ServerShutdown:
                case ServerConnectionStatus.Suspended:
                {
                    ConnectionStatusTB.ForeColor = Color.Red;
                    IconLB.Image = Properties.Resources.Bad;
                    break;
                }

                // Any status not listed above falls back to the default text color and the Good
                // icon.
                default:
                {
                    ConnectionStatusTB.ForeColor = Color.Empty;
                    IconLB.Image = Properties.Resources.Good;
                    break;
                }
            }
        }
        #endregion

        #region EventHandler Methods
        /// <summary>
        /// Called when the connection status changes.
        /// </summary>
        private void OnStatusUpdate(Session session, ServerConnectionStatusUpdateEventArgs e)
        {
            // When called off the UI thread, the handler posts itself to the control's thread and
            // returns. It runs again there, where InvokeRequired is false.
            if (InvokeRequired)
            {
                BeginInvoke(
                    m_StatusUpdate,
                    new object[] { session, e });
                return;
            }

            try
            {
                // A queued event can arrive after ChangeSession has switched or cleared the
                // session; such stale events are dropped.
                if (!ReferenceEquals(session, m_session))
                {
                    return;
                }

                UpdateDisplay(session.EndpointDescription, e.Status, e.Error);
            }
            catch (Exception exception)
            {
                // Display failures are shown in a dialog instead of propagating back into the
                // session's event.
                ExceptionDlg.Show(this.Text, exception);
            }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:NormeTra.UaClient.Controls.SessionStatusCtrl"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribe so the session's event no longer references this disposed control.
                if (m_session != null)
                {
                    m_session.ConnectionStatusUpdate -= m_StatusUpdate;
                    m_session = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
