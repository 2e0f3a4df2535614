using System.Collections.Generic;
using System.Windows.Forms;
using NormeTra.UaClient.Controls;

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// Manages WinForms-based controls that use a Session.
    /// </summary>
    public class ControlManager
    {
        #region Public Methods

        /// <summary>
        /// Change the session associated with the controls.
        /// </summary>
        /// <remarks>
        /// The method should be called prior to the session being closed.
        /// The method should call <see cref="ISessionControl.ChangeSession"/> for each control.
        /// </remarks>
        /// <param name="session">The new session.</param>
        public void ChangeSession(Session session)
        {
            // The session is stored before the loop, so controls registered later receive the same
            // session.
            m_session = session;

            if (m_forms != null)
            {
                foreach (ISessionControl control in m_forms)
                {
                    // An exception here stops the loop, and the controls not yet visited keep
                    // their old session.
                    control.ChangeSession(m_session);
                }
            }
        }

        /// <summary>
        /// Register the specified control form. It will be set the current <see cref="Session"/> 
        /// and future session changes will also be applied.  The method may also wire up events
        /// that notify the ControlManager when the status of the form changes.
        /// </summary>
        /// <param name="form">The form.</param>
        public void RegisterControl(ISessionControl form)
        {
            // The list is created on the first registration. ChangeSession before then only stores
            // the session.
            if (m_forms == null)
            {
                m_forms = new List<ISessionControl>();
            }

            // Controls are compared by reference. Registering the same control twice does nothing,
            // so it is never told twice or given a second closing handler.
            foreach (ISessionControl existingForm in m_forms)
            {
                if (form == existingForm)
                {
                    return;
                }
            }

            // The session is handed over before the control is added. If this throws, the control
            // stays unregistered.
            form.ChangeSession(m_session);
            m_forms.Add(form);
            
            // try to wire up the closing event.
            if (form is Form mainForm)
            {
                // Only controls that are Forms are removed automatically. Other controls stay in
                // the list until the manager is discarded.
                mainForm.FormClosing += new FormClosingEventHandler(ISessionForm_FormClosing);
            }
        }

        #endregion

        #region Private Event Handlers

        /// <summary>
        /// Handles the FormClosing event of the ISessionForm control.
        /// </summary>
        private void ISessionForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_forms != null)
            {
                for (int ii = 0; ii < m_forms.Count; ii++)
                {
                    // The sender is compared by reference, and at most one entry is removed.
                    if (m_forms[ii] == sender)
                    {
                        m_forms.RemoveAt(ii);
                        return;
                    }
                }
            }
        }
        #endregion

 

        #region Private Members

        private Session m_session;
        private List<ISessionControl> m_forms;

        #endregion
    }
}
