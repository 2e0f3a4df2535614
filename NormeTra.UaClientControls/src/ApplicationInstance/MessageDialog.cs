using System;
using System.Windows.Forms;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Shows a message to the user in front of the form that asks for it.
    /// </summary>
    public static class MessageDialog
    {
        #region Public Methods
        /// <summary>
        /// Shows a message box owned by a window.
        /// </summary>
        /// <param name="owner">The owner window; null shows the message without an owner.</param>
        /// <param name="text">The message.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="buttons">The buttons.</param>
        /// <param name="icon">The icon.</param>
        /// <returns>The button the user pressed.</returns>
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (owner == null)
            {
                return MessageBox.Show(text, caption, buttons, icon);
            }

            return MessageBox.Show(owner, text, caption, buttons, icon);
        }
        #endregion
    }
}
