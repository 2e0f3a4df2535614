using System;
using System.Drawing;
using System.Windows.Forms;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Utility functions used by the forms of the UA applications.
    /// </summary>
    public static class GuiUtils
    {
        #region Public Methods
        /// <summary>
        /// Returns the icon of the application executable, which the dialogs show in their title bar.
        /// </summary>
        /// <returns>The icon; null when the executable has none, which leaves the form's default icon.</returns>
        public static Icon GetDefaultIcon()
        {
            // The icon is read once and shared by every dialog.
            if (s_defaultIcon == null)
            {
                try
                {
                    s_defaultIcon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
                }
                catch (Exception)
                {
                    // no icon available: the form keeps its own.
                    s_defaultIcon = null;
                }
            }

            return s_defaultIcon;
        }
        #endregion

        #region Private Fields
        private static Icon s_defaultIcon;
        #endregion
    }
}
