/*
 * Wraps CertificateStoresCtrl in a modal dialog and returns the store the user confirms.
 * ShowDialog passes the provider to the control, fills the tree by store type or by path, and
 * shows the form. It returns the selected store on OK and null otherwise. The OK button starts
 * disabled and is enabled when the control reports a selected store.
 */
using System;
using System.Windows.Forms;
using NormeTra.UaBase;

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// A dialog the lets the user select a certificate store.
    /// </summary>
    public partial class CertificateStoresDlg : Form
    {
        #region Public Methods
        /// <summary>
        /// Creates an instance of the dialog.
        /// </summary>
        public CertificateStoresDlg()
        {
            InitializeComponent();
            Icon = UaBase.GuiUtils.GetDefaultIcon();
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        public ICertificateStore ShowDialog(ISecurityProvider provider, string storeType, string storePath)
        {
            // Set first, because ChangeStorePath can expand nodes and create stores during its
            // search.
            CertificateStoresCTRL.SecurityProvider = provider;

            // update the control.
            if (String.IsNullOrEmpty(storePath))
            {
                // With no path there is nothing to preselect, so only the roots for the given type
                // are shown.
                CertificateStoresCTRL.ChangeStoreType(storeType);
            }
            else
            {
                CertificateStoresCTRL.ChangeStorePath(storePath);
            }
            
            // display the form.
            if (ShowDialog() != DialogResult.OK)
            {
                // Cancel or closing the window returns null.
                return null;
            }

            return CertificateStoresCTRL.SelectedStore;
        }
        #endregion

        #region Event Handlers

        private void CertificateStoresCTRL_AfterSelect(object sender, EventArgs e)
        {
            try
            {
                // The control raises AfterSelect only for store nodes. Here OK is enabled once
                // SelectedStore yields a store.
                OkBTN.Enabled = CertificateStoresCTRL.SelectedStore != null;
            }
            catch (Exception exception)
            {
                UaBase.ExceptionDlg.Show(Text, exception);
            }
        }
        #endregion
    }
}
