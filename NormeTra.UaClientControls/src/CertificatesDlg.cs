/*
 * A modal dialog that lists the certificates of one store, lets the user switch store type or path
 * and delete selected certificates, and returns the first selected certificate when OK closes it.
 * ShowDialog records the caller's path in m_stores under its store type and sets the combo
 * selection, which raises the type handler that loads a store. It then hands the caller's store to
 * the list control and shows the form. The type-change and path-browse handlers both feed
 * CertificatesCTRL.ChangeStore. SecurityProvider must be set before any handler that creates a
 * store runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using NormeTra.UaBase;

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// Displays the list of certificates in the selected store.
    /// </summary>
    public partial class CertificatesDlg : Form
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public CertificatesDlg()
        {
            InitializeComponent();
            Icon = GuiUtils.GetDefaultIcon();

            // These entries must equal ICertificateStore.StoreType values, because ShowDialog
            // selects the entry by store type.
            StoreTypeCB.Items.Add("Directory");
            StoreTypeCB.Items.Add("Windows");

            m_stores = new Dictionary<string, string>();
        }
        #endregion

        /// <summary>
        /// Null until ShowDialog assigns it; the default store, the store browser and the
        /// type-change handler all read it.
        /// </summary>
        public ISecurityProvider SecurityProvider { get; private set; }


        /// <summary>
        /// Shows the dialog.
        /// </summary>
        public ICertificate ShowDialog(ISecurityProvider provider, ICertificateStore store, bool changeStore, string caption)
        {
            // Assigned first because CreateStore below and the SelectedIndexChanged handler raised
            // by setting SelectedItem both use it.
            SecurityProvider = provider;

            // if no store selected use the default.
            if (store == null)
            {
                // When no store is given, this default path is used.
                store = SecurityUtils.CreateStore(SecurityProvider, "LocalMachine\\UA Applications", false, false);
            }

            // A null or empty caption keeps the "View Trust List" title set in
            // InitializeComponent.
            if (!String.IsNullOrEmpty(caption))
            {
                Text = caption;
            }

            // The path is remembered per store type so that switching the type back restores it.
            // It must be stored before SelectedItem is set, because that raises
            // SelectedIndexChanged, which looks the path up here.
            m_stores[store.StoreType] = store.StorePath;

            OkButton.Visible = true;
            TopPN.Visible = changeStore;
            // Delete stays hidden in this flow, even though the selection handler still toggles
            // its Enabled state.
            RemoveTrustBTN.Visible = false;
            StoreTypeCB.SelectedItem = store.StoreType;
            // Set after SelectedItem because the handler that assignment raises also writes this
            // box.
            StorePathTB.Text = store.StorePath;

            // A store type that is not in the list falls back to the first entry.
            if (StoreTypeCB.SelectedIndex < 0)
            {
                // For example, a store of type "X" is remembered under "X", but "X" is not a combo
                // item, so the index stays -1. Selecting index 0 raises the handler for
                // "Directory". If no path is remembered for it, the path box is cleared and the
                // list is emptied, and the next line then loads the caller's store.
                StoreTypeCB.SelectedIndex = 0;
            }

            // The caller's store instance replaces whatever the selection handler loaded, so the
            // list always shows the store that was passed in.
            CertificatesCTRL.ChangeStore(store);

            // return the selected item.
            if (ShowDialog() != DialogResult.OK)
            {
                // Cancel or Done returns null.
                return null;
            }

            // This is the first certificate from the last non-empty selection. An empty selection
            // does not clear it.
            return m_certificate;
        }

        #region Event Handlers
        /// <summary>
        /// Closes the dialog.
        /// </summary>
        private void CancelBTN_Click(object sender, EventArgs e)
        {
            // CancelBTN's DialogResult is Cancel, so the modal ShowDialog returns Cancel and the
            // caller gets null.
            Close();
        }

        /// <summary>
        /// Shows the dialog that allows the user to select a different store.
        /// </summary>
        private void StorePathBTN_Click(object sender, EventArgs e)
        {
            try
            {
                CertificateStoresDlg dlg = new CertificateStoresDlg();

                // The current type and path are passed as the starting point for choosing a store.
                ICertificateStore store = dlg.ShowDialog(SecurityProvider, (string)StoreTypeCB.SelectedItem, StorePathTB.Text);

                // A null result leaves the path box, the list and m_stores unchanged.
                if (store != null)
                {
                    StorePathTB.Text = store.StorePath;
                    CertificatesCTRL.ChangeStore(store);
                    // The path is remembered under the returned store's type, and the combo
                    // selection is not changed to match it.
                    m_stores[store.StoreType] = store.StorePath;
                }
            }
            catch (Exception exception)
            {
                // Failures are shown in a message dialog under the form's caption instead of
                // escaping the event handler.
                ExceptionDlg.Show(this.Text, exception);
            }
        }

        /// <summary>
        /// Handles an event that indicates that the selected certificate was changed.
        /// </summary>
        private void CertificatesCTRL_AfterSelect(object sender, EventArgs e)
        {
            try
            {
                // Disabled first so that it stays disabled when the selection is empty.
                RemoveTrustBTN.Enabled = false;

                // Only the first selected certificate is kept, and an empty selection leaves
                // Delete disabled.
                foreach (ICertificate certificate in CertificatesCTRL.SelectedCertificates)
                {
                    RemoveTrustBTN.Enabled = true;
                    m_certificate = certificate;
                    break;
                }
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(this.Text, exception);
            }
        }

        /// <summary>
        /// Deletes the selected certificates.
        /// </summary>
        private void RemoveTrustBTN_Click(object sender, EventArgs e)
        {
            try
            {
                // SelectedCertificates returns a new list, so removing rows inside this loop does
                // not disturb the enumeration.
                foreach (ICertificate certificate in CertificatesCTRL.SelectedCertificates)
                {
                    CertificatesCTRL.Remove(certificate);
                }
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(this.Text, exception);
            }
        }

        /// <summary>
        /// Handles an event that indicates that a store type was selected.
        /// </summary>
        private void StoreTypeCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The type switch is wrapped in try, so a failure when creating or loading the
                // store is shown in a dialog instead of escaping the handler.
                string path = null;

                // check if a known store type.
                if (m_stores.TryGetValue((string)StoreTypeCB.SelectedItem, out path))
                {
                    StorePathTB.Text = path;
                    // A new store object is created from the path, so ChangeStore always reloads
                    // the list.
                    CertificatesCTRL.ChangeStore(SecurityUtils.CreateStore(SecurityProvider, path, false, false));
                }
                else
                {
                    // Types with no remembered path get an empty path box and an empty list.
                    StorePathTB.Text = String.Empty;
                    CertificatesCTRL.ChangeStore(null);
                }
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(this.Text, exception);
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Maps a store type string, matching the combo items, to the last path used for that type.
        /// </summary>
        private readonly Dictionary<string, string> m_stores;
        /// <summary>
        /// Stays null until the first non-empty selection, so OK with nothing ever selected returns
        /// null.
        /// </summary>
        private ICertificate m_certificate;

        /// <summary>
        /// Removes any components owned by the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on explicit disposal, not from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private IContainer components;
        private Panel MainPN;
        private CertificatesCtrl CertificatesCTRL;
        private TableLayoutPanel TopPN;
        private Label StorePathLB;
        private Label StoreTypeLB;
        private Button StorePathBTN;
        private ComboBox StoreTypeCB;
        private TextBox StorePathTB;
        private FlowLayoutPanel flowLayoutPanel1;
        private Panel BottomPN;
        private FlowLayoutPanel flowLayoutPanel2;
        private Button OkButton;
        private Button RemoveTrustBTN;
        private Button CancelBTN;

        /// <summary>
        /// OkButton carries DialogResult.OK, so it closes the modal form without a click handler,
        /// while Delete has None and leaves the form open. Docked controls are laid out from the
        /// last added to the first. TopPN and BottomPN are added after MainPN, so they claim their
        /// edges first and MainPN fills what remains.
        /// </summary>
        private void InitializeComponent()
        {
            this.MainPN = new System.Windows.Forms.Panel();
            this.CertificatesCTRL = new CertificatesCtrl();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.TopPN = new System.Windows.Forms.TableLayoutPanel();
            this.StorePathBTN = new System.Windows.Forms.Button();
            this.StorePathLB = new System.Windows.Forms.Label();
            this.StoreTypeLB = new System.Windows.Forms.Label();
            this.StoreTypeCB = new System.Windows.Forms.ComboBox();
            this.StorePathTB = new System.Windows.Forms.TextBox();
            this.BottomPN = new System.Windows.Forms.Panel();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.OkButton = new System.Windows.Forms.Button();
            this.RemoveTrustBTN = new System.Windows.Forms.Button();
            this.CancelBTN = new System.Windows.Forms.Button();
            this.MainPN.SuspendLayout();
            this.TopPN.SuspendLayout();
            this.BottomPN.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPN
            // 
            this.MainPN.Controls.Add(this.CertificatesCTRL);
            this.MainPN.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainPN.Location = new System.Drawing.Point(0, 56);
            this.MainPN.Name = "MainPN";
            this.MainPN.Size = new System.Drawing.Size(584, 276);
            this.MainPN.TabIndex = 1;
            // 
            // CertificatesCTRL
            // 
            this.CertificatesCTRL.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CertificatesCTRL.Location = new System.Drawing.Point(0, 0);
            this.CertificatesCTRL.Name = "CertificatesCTRL";
            this.CertificatesCTRL.Size = new System.Drawing.Size(584, 276);
            this.CertificatesCTRL.TabIndex = 1;
            this.CertificatesCTRL.AfterSelect += new System.EventHandler(this.CertificatesCTRL_AfterSelect);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Location = new System.Drawing.Point(21, 18);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(431, 81);
            this.flowLayoutPanel1.TabIndex = 4;
            // 
            // TopPN
            // 
            this.TopPN.ColumnCount = 3;
            this.TopPN.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.TopPN.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.TopPN.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.TopPN.Controls.Add(this.StorePathBTN, 2, 1);
            this.TopPN.Controls.Add(this.StorePathLB, 0, 1);
            this.TopPN.Controls.Add(this.StoreTypeLB, 0, 0);
            this.TopPN.Controls.Add(this.StoreTypeCB, 1, 0);
            this.TopPN.Controls.Add(this.StorePathTB, 1, 1);
            this.TopPN.Dock = System.Windows.Forms.DockStyle.Top;
            this.TopPN.Location = new System.Drawing.Point(0, 0);
            this.TopPN.Name = "TopPN";
            this.TopPN.RowCount = 3;
            this.TopPN.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TopPN.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.TopPN.RowStyles.Add(new System.Windows.Forms.RowStyle());

            this.TopPN.Size = new System.Drawing.Size(584, 56);
            this.TopPN.TabIndex = 0;
            // 
            // StorePathBTN
            // 
            this.StorePathBTN.Location = new System.Drawing.Point(559, 28);
            this.StorePathBTN.Margin = new System.Windows.Forms.Padding(1, 2, 1, 0);
            this.StorePathBTN.Name = "StorePathBTN";
            this.StorePathBTN.Size = new System.Drawing.Size(24, 24);
            this.StorePathBTN.TabIndex = 4;
            this.StorePathBTN.Text = "...";
            this.StorePathBTN.UseVisualStyleBackColor = true;
            this.StorePathBTN.Click += new System.EventHandler(this.StorePathBTN_Click);
            // 
            // StorePathLB
            // 
            this.StorePathLB.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.StorePathLB.AutoSize = true;
            this.StorePathLB.Location = new System.Drawing.Point(3, 26);
            this.StorePathLB.Name = "StorePathLB";
            this.StorePathLB.Size = new System.Drawing.Size(57, 26);
            this.StorePathLB.TabIndex = 2;
            this.StorePathLB.Text = "Store Path";
            this.StorePathLB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // StoreTypeLB
            // 
            this.StoreTypeLB.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.StoreTypeLB.AutoSize = true;
            this.StoreTypeLB.Location = new System.Drawing.Point(3, 0);
            this.StoreTypeLB.Name = "StoreTypeLB";
            this.StoreTypeLB.Size = new System.Drawing.Size(59, 26);
            this.StoreTypeLB.TabIndex = 0;
            this.StoreTypeLB.Text = "Store Type";
            this.StoreTypeLB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // StoreTypeCB
            // 
            this.StoreTypeCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.StoreTypeCB.FormattingEnabled = true;
            this.StoreTypeCB.Location = new System.Drawing.Point(68, 3);
            this.StoreTypeCB.Margin = new System.Windows.Forms.Padding(3, 3, 1, 2);
            this.StoreTypeCB.Name = "StoreTypeCB";
            this.StoreTypeCB.Size = new System.Drawing.Size(152, 21);
            this.StoreTypeCB.TabIndex = 1;
            this.StoreTypeCB.SelectedIndexChanged += new System.EventHandler(this.StoreTypeCB_SelectedIndexChanged);
            // 
            // StorePathTB
            // 
            this.StorePathTB.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.StorePathTB.Location = new System.Drawing.Point(68, 29);
            this.StorePathTB.Name = "StorePathTB";
            this.StorePathTB.ReadOnly = true;
            this.StorePathTB.Size = new System.Drawing.Size(487, 20);
            this.StorePathTB.TabIndex = 3;
            // 
            // BottomPN
            // 
            this.BottomPN.Controls.Add(this.flowLayoutPanel2);
            this.BottomPN.Controls.Add(this.CancelBTN);
            this.BottomPN.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.BottomPN.Location = new System.Drawing.Point(0, 332);
            this.BottomPN.Name = "BottomPN";
            this.BottomPN.Size = new System.Drawing.Size(584, 30);
            this.BottomPN.TabIndex = 2;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.Controls.Add(this.OkButton);
            this.flowLayoutPanel2.Controls.Add(this.RemoveTrustBTN);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Left;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(436, 30);
            this.flowLayoutPanel2.TabIndex = 4;
            // 
            // OkButton
            // 
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point(3, 3);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 25);
            this.OkButton.TabIndex = 3;
            this.OkButton.Text = "OK";
            this.OkButton.UseVisualStyleBackColor = true;
            // 
            // RemoveTrustBTN
            // 
            this.RemoveTrustBTN.DialogResult = System.Windows.Forms.DialogResult.None;
            this.RemoveTrustBTN.Enabled = false;
            this.RemoveTrustBTN.Location = new System.Drawing.Point(84, 3);
            this.RemoveTrustBTN.Name = "RemoveTrustBTN";
            this.RemoveTrustBTN.Size = new System.Drawing.Size(75, 25);
            this.RemoveTrustBTN.TabIndex = 2;
            this.RemoveTrustBTN.Text = "Delete";
            this.RemoveTrustBTN.UseVisualStyleBackColor = true;
            this.RemoveTrustBTN.Click += new System.EventHandler(this.RemoveTrustBTN_Click);
            // 
            // CancelBTN
            // 
            this.CancelBTN.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBTN.Location = new System.Drawing.Point(506, 3);
            this.CancelBTN.Name = "CancelBTN";
            this.CancelBTN.Size = new System.Drawing.Size(75, 25);
            this.CancelBTN.TabIndex = 0;
            this.CancelBTN.Text = "Done";
            this.CancelBTN.UseVisualStyleBackColor = true;
            this.CancelBTN.Click += new System.EventHandler(this.CancelBTN_Click);
            // 
            // CertificatesDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 362);
            this.Controls.Add(this.MainPN);
            this.Controls.Add(this.BottomPN);
            this.Controls.Add(this.TopPN);
            this.Name = "CertificatesDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "View Trust List";
            this.MainPN.ResumeLayout(false);
            this.TopPN.ResumeLayout(false);
            this.TopPN.PerformLayout();
            this.BottomPN.ResumeLayout(false);
            this.flowLayoutPanel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
