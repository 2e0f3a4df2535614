/*
 * Shows an application's trusted, issuer and rejected certificate stores as one grid and lets the
 * user move certificates between those stores. Initialize must run first: it keeps the application
 * instance and fills a one-table DataSet with a row per certificate, which the grid displays
 * through its default view. The context-menu handlers read the ICertificate kept in each selected
 * row and call MoveCertificate, which changes the stores and then the row's Status cell. Each
 * change then ends with AcceptChanges on the DataSet. Certificate stores are looked up and edited
 * only by thumbprint.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using NormeTra.UaBase;
using NormeTra.UaClient;
using NormeTra.UaClient.Controls;

#endregion

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// A control to add or remove a certificate from a trust list.
    /// </summary>
    public class TrustListControl : UserControl
    {
        /// <summary>
        /// Status shown in the grid and used to pick a target store. Unknown means "in no store":
        /// GetCertificateStatus returns it when no store holds the thumbprint, and MoveCertificate
        /// with Unknown removes the certificate from every store. The menu logic also uses it for
        /// "no selection yet" and "mixed selection".
        /// </summary>
        enum CertificateStatus
        {
            Unknown = 0,
            Trusted = 1,
            UntrustedIssuer = 2,
            Rejected = 3
        }

        #region Public Methods

        /// <summary>
        /// Initializes the control.
        /// </summary>
        public TrustListControl()
        {
            InitializeComponent();
            // With auto-generation off, the grid shows only its designer columns, so the
            // Certificate column that holds the ICertificate object stays hidden.
            CertificatesGridView.AutoGenerateColumns = false;

            m_dataset = new DataSet();
            // Other methods read and write cells by position: 1 is Status, 6 is Thumbprint and 7
            // is Certificate. Changing the order of these Add calls breaks those indexes.
            m_dataset.Tables.Add("Certificates");
            m_dataset.Tables[0].Columns.Add("Subject", typeof(string));
            m_dataset.Tables[0].Columns.Add("Status", typeof(CertificateStatus));
            m_dataset.Tables[0].Columns.Add("Issuer", typeof(string));
            m_dataset.Tables[0].Columns.Add("IsCa", typeof(string));
            m_dataset.Tables[0].Columns.Add("ValidFrom", typeof(string));
            m_dataset.Tables[0].Columns.Add("ValidTo", typeof(string));
            m_dataset.Tables[0].Columns.Add("Thumbprint", typeof(string));
            m_dataset.Tables[0].Columns.Add("Certificate", typeof(ICertificate));
            CertificatesGridView.DataSource = m_dataset.Tables[0].DefaultView;
        }

        /// <summary>
        /// Opdates the trust list controll with the certificates in the application instance.
        /// </summary>
        public void Initialize(ApplicationInstance application)
        {
            // Kept for every later store lookup and move. The handlers dereference it, so they
            // assume Initialize has already run with a non-null application.
            m_application = application;

            // Clearing first makes Initialize safe to call again; it reloads from the stores
            // rather than adding to the existing rows.
            m_dataset.Tables[0].Rows.Clear();

            // Trusted is loaded first because AddCertificate skips its duplicate check only for
            // Trusted. A certificate that is also in the issuer or rejected store already has
            // status Trusted, so those later passes drop it.
            if (application.TrustedStore != null)
            {
                foreach (ICertificate certificate in application.TrustedStore)
                {
                    AddCertificate(CertificateStatus.Trusted, certificate);
                }
            }

            // A thumbprint that GetCertificateStatus finds in the trusted store is skipped here.
            // Non-CA certificates are also skipped by AddCertificate, so this pass adds only CAs
            // that are in no trusted store.
            if (application.IssuerStore != null)
            {
                foreach (ICertificate certificate in application.IssuerStore)
                {
                    AddCertificate(CertificateStatus.UntrustedIssuer, certificate);
                }
            }
            
            // Added only if neither the trusted nor the issuer store holds the thumbprint. For
            // example, a certificate in both the issuer and rejected stores appears once, as
            // UntrustedIssuer.
            if (application.RejectedStore != null)
            {
                foreach (ICertificate certificate in application.RejectedStore)
                {
                    AddCertificate(CertificateStatus.Rejected, certificate);
                }
            }

            // Leaves the freshly bound grid with no selected rows, so the context menu starts with
            // everything that needs a selection disabled.
            foreach (DataGridViewRow row in CertificatesGridView.SelectedRows)
            {
                row.Selected = false;
            }
        }

        /// <summary>
        /// Gets the certificate for the currently selected row.
        /// </summary>
        private ICertificate GetFirstSelectedCertificate()
        {
            // get row view for the selected row.
            foreach (DataGridViewRow row in CertificatesGridView.SelectedRows)
            {
                // DataBoundItem is a DataRowView because the grid is bound to the table's
                // DefaultView. The "as" check skips any row that is not bound.
                DataRowView rowView = row.DataBoundItem as DataRowView;

                if (rowView != null)
                {
                    // Returns the certificate from the first bound selected row the grid
                    // enumerates. That may not be the row the user clicked first. If no bound row
                    // is selected, the method returns null.
                    return (ICertificate)rowView.Row[7];
                }
            }

            return null;
        }

        /// <summary>
        /// Changes the row to match the specified status.
        /// </summary>
        private void SetCertificateStatus(string thumbprint, CertificateStatus status)
        {
            // Linear scan that updates only the first row whose thumbprint matches. If no row
            // matches, nothing changes; this happens when MoveCertificate runs for a certificate
            // that has no row yet.
            foreach (DataRow row in m_dataset.Tables[0].Rows)
            {
                if ((string)row[6] == thumbprint)
                {
                    row[1] = status;

                    return;
                }
            }
        }

        /// <summary>
        /// Returns the status of the certificate.
        /// </summary>
        private CertificateStatus GetCertificateStatus(string thumbprint)
        {
            // Checks the stores in a fixed order: trusted, then issuer, then rejected. A
            // thumbprint held by several stores reports the first one that has it. A null store
            // counts as not holding it.
            if (m_application.TrustedStore != null && m_application.TrustedStore.Find(thumbprint, false) != null)
            {
                return CertificateStatus.Trusted;
            }

            if (m_application.IssuerStore != null && m_application.IssuerStore.Find(thumbprint, false) != null)
            {
                return CertificateStatus.UntrustedIssuer;
            }

            if (m_application.RejectedStore != null && m_application.RejectedStore.Find(thumbprint, false) != null)
            {
                return CertificateStatus.Rejected;
            }

            return CertificateStatus.Unknown;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Removes the certificate from the stores that do not match the specifed status and add the certificate to stores that match.
        /// </summary>
        private void MoveCertificate(ICertificate certificate, CertificateStatus status)
        {
            // Removal runs before any add, for every store that does not match the target. With
            // status Unknown, the certificate is removed from all non-null stores and added to
            // none.
            if (m_application.TrustedStore != null)
            {
                if (status != CertificateStatus.Trusted)
                {
                    m_application.TrustedStore.Remove(certificate.Thumbprint);
                }
            }

            if (m_application.IssuerStore != null)
            {
                if (status != CertificateStatus.UntrustedIssuer)
                {
                    m_application.IssuerStore.Remove(certificate.Thumbprint);
                }
            }

            if (m_application.RejectedStore != null)
            {
                if (status != CertificateStatus.Rejected)
                {
                    m_application.RejectedStore.Remove(certificate.Thumbprint);
                }
            }

            // The Find check stops the same thumbprint from being added twice. Calling
            // MoveCertificate with the status a certificate already has therefore leaves its
            // stores unchanged.
            if (m_application.TrustedStore != null)
            {
                if (status == CertificateStatus.Trusted && m_application.TrustedStore.Find(certificate.Thumbprint, false) == null)
                {
                    m_application.TrustedStore.Add(certificate, false, false, null);
                }
            }

            if (m_application.IssuerStore != null)
            {
                if (status == CertificateStatus.UntrustedIssuer && m_application.IssuerStore.Find(certificate.Thumbprint, false) == null)
                {
                    m_application.IssuerStore.Add(certificate, false, false, null);
                }
            }

            if (m_application.RejectedStore != null)
            {
                if (status == CertificateStatus.Rejected && m_application.RejectedStore.Find(certificate.Thumbprint, false) == null)
                {
                    m_application.RejectedStore.Add(certificate, false, false, null);
                }
            }

            // The grid row is updated only after all store calls succeed. If a Remove or Add
            // throws, the row keeps its old status while the stores may be partly changed.
            SetCertificateStatus(certificate.Thumbprint, status);
        }

        /// <summary>
        /// Adds the specified certificate to the trust list.
        /// </summary>
        private void AddCertificate(CertificateStatus status, ICertificate certificate)
        {
            // For any status other than Trusted, a certificate already known under a different
            // status gets no row. Example: one in the trusted store that is passed here as
            // Rejected is ignored. Unknown certificates, and those whose found status matches, go
            // on.
            if (status != CertificateStatus.Trusted)
            {
                CertificateStatus foundStatus = GetCertificateStatus(certificate.Thumbprint);

                // check for already known certificats.
                if (foundStatus != CertificateStatus.Unknown)
                {
                    if (foundStatus != status)
                    {
                        return;
                    }
                }
            }

            // A certificate without the CA flag never gets an UntrustedIssuer row, even when it
            // sits in the issuer store.
            if (status == CertificateStatus.UntrustedIssuer)
            {
                // check if its an issuer.
                if (!certificate.IsCertificateAuthority)
                {
                    return;
                }
            }

            DataRow row = m_dataset.Tables[0].NewRow();
            row[0] = certificate.SubjectName;
            row[1] = status;

            // A certificate whose subject and issuer names are equal strings is shown as
            // self-signed. Otherwise the issuer name is shown.
            string issuer = "Self-signed";
            if (certificate.SubjectName != certificate.IssuerName)
            {
                issuer = certificate.IssuerName;
            }

            row[2] = issuer;
            // Stored as the text "True" or "False", not as a bool.
            row[3] = certificate.IsCertificateAuthority.ToString();
            // Dates are converted to local time and stored as yyyy-MM-dd strings. In this format,
            // sorting the text also sorts the dates in time order.
            row[4] = certificate.ValidFrom.ToLocalTime().ToString("yyyy-MM-dd");
            row[5] = certificate.ValidTo.ToLocalTime().ToString("yyyy-MM-dd");
            row[6] = certificate.Thumbprint;
            row[7] = certificate;

            m_dataset.Tables[0].Rows.Add(row);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Updates the context menu before it is displayed.
        /// </summary>
        private void PopupMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // View and Export act on one certificate, so they need exactly one selected row.
            // Delete works on any number of rows.
            ViewMenuItem.Enabled = CertificatesGridView.SelectedRows.Count == 1;
            ExportMenuItem.Enabled = CertificatesGridView.SelectedRows.Count == 1;
            DeleteMenuItem.Enabled = CertificatesGridView.SelectedRows.Count > 0;

            // The loop folds the selection into one status and one CA flag. isCA stays true or
            // false only if every row agrees; status becomes Unknown as soon as two rows differ.
            CertificateStatus status = CertificateStatus.Unknown;
            bool? isCA = null;

            foreach (DataGridViewRow row in CertificatesGridView.SelectedRows)
            {
                DataRowView rowView = row.DataBoundItem as DataRowView;

                if (rowView != null)
                {
                    CertificateStatus rowStatus = (CertificateStatus)rowView.Row[1];

                    // check for the first selected row.
                    if (status == CertificateStatus.Unknown)
                    {
                        status = rowStatus;
                        isCA = ((ICertificate)rowView.Row[7]).IsCertificateAuthority;
                        continue;
                    }

                    // check for inconsistent certs.
                    if (!isCA.HasValue || isCA.Value != ((ICertificate)rowView.Row[7]).IsCertificateAuthority)
                    {
                        isCA = null;
                    }

                    // mixed certificate types - none of options are valid.
                    if (status != rowStatus)
                    {
                        status = CertificateStatus.Unknown;
                        isCA = null;
                        break;
                    }
                }
            }

            // configure menu depending on the status of the selected items.
            switch (status)
            {
                // Example: two Trusted rows, one CA and one not, leave isCA null. Untrust is then
                // hidden and only Reject is offered.
                case CertificateStatus.Trusted: 
                {
                    TrustMenuItem.Visible = false;
                    UntrustMenuItem.Visible = isCA == true;
                    RejectMenuItem.Visible = true;
                    break;
                }

                // An issuer row is already untrusted, so only Trust and Reject apply. Untrust is
                // hidden whatever the CA flag is.
                case CertificateStatus.UntrustedIssuer:
                {
                    TrustMenuItem.Visible = true;
                    UntrustMenuItem.Visible = false;
                    RejectMenuItem.Visible = true;
                    break;
                }

                // A rejected row can be trusted, or moved to the issuer store, but only when every
                // selected row is a CA.
                case CertificateStatus.Rejected:
                {
                    TrustMenuItem.Visible = true;
                    UntrustMenuItem.Visible = isCA == true;
                    RejectMenuItem.Visible = false;
                    break;
                }

                default:
                {
                    TrustMenuItem.Visible = false;
                    UntrustMenuItem.Visible = false;
                    RejectMenuItem.Visible = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Displays information about the selected certificate.
        /// </summary>
        private void ViewMenuItem_Click(object sender, EventArgs e)
        {
            // This handler also runs on a double-click in the grid. An empty selection does
            // nothing, and any exception is shown in a dialog captioned with the control's Text.
            try
            {
                // get row view for the selected row.
                ICertificate certificate = GetFirstSelectedCertificate();

                if (certificate != null)
                {
                    var dlg = new EditComplexValueDlg();
                    dlg.ShowDialog("Certificate", new CertificateWrapper(certificate), certificate.SubjectName, true);
                }
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        /// <summary>
        /// Displays a dialog to allow the user to select a certificate file to import into the trust list.
        /// </summary>
        private void ImportMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_lastFile == null)
                {
                    // The first time, this starts from the working directory. DirectoryName of
                    // that FileInfo is its parent folder, so the first dialog opens there.
                    m_lastFile = new FileInfo(Environment.CurrentDirectory);
                }

                OpenFileDialog dialog = new OpenFileDialog();

                dialog.CheckFileExists = true;
                dialog.CheckPathExists = true;
                dialog.DefaultExt = "*.der";
                dialog.Filter = "Certificate Files (*.der)|*.der|All Files (*.*)|*.*";
                dialog.Multiselect = false;
                dialog.ValidateNames = true;
                dialog.FileName = "";
                dialog.InitialDirectory = m_lastFile.DirectoryName;
                dialog.RestoreDirectory = true;

                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // The path is remembered before the file is read, so the next Import or Export
                // dialog opens in this folder even if loading fails.
                m_lastFile = new FileInfo(dialog.FileName);

                ICertificate certificate = SecurityUtils.LoadCertificate(File.ReadAllBytes(m_lastFile.FullName), false);

                // An imported CA goes to the issuer store. Any other certificate is trusted
                // directly.
                CertificateStatus status = CertificateStatus.Trusted;

                if (certificate.IsCertificateAuthority)
                {
                    status = CertificateStatus.UntrustedIssuer;
                }

                // A certificate already in a store is moved; an unknown one is first written to
                // the store for its status and then gets a row through AddCertificate, so a failed
                // write leaves no row.
                if (GetCertificateStatus(certificate.Thumbprint) != CertificateStatus.Unknown)
                {
                    MoveCertificate(certificate, status);
                }
                else
                {
                    MoveCertificate(certificate, status);
                    AddCertificate(status, certificate);
                }

                // Commits the row changes from this import, so they no longer count as pending
                // edits in the DataSet.
                m_dataset.AcceptChanges();
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        /// <summary>
        /// Displays a dialog to allow the user to select a certificate file to save a certificate to.
        /// </summary>
        private void ExportMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // get row view for the selected row.
                ICertificate certificate = GetFirstSelectedCertificate();

                if (certificate == null)
                {
                    return;
                }

                // Shares the remembered path with Import, so both dialogs start in the folder used
                // last.
                if (m_lastFile == null)
                {
                    m_lastFile = new FileInfo(Environment.CurrentDirectory);
                }

                SaveFileDialog dialog = new SaveFileDialog();

                dialog.CheckFileExists = false;
                dialog.CheckPathExists = true;
                dialog.DefaultExt = ".der";
                dialog.Filter = "Certificate Files (*.der)|*.der|All Files (*.*)|*.*";
                dialog.ValidateNames = true;
                dialog.Title = "Save Certificate File";
                // Suggests a file name made of the certificate's common name and its thumbprint in
                // brackets, with a .der extension.
                dialog.FileName = String.Format("{0} [{1}].der", certificate.CommonName, certificate.Thumbprint);
                dialog.InitialDirectory = m_lastFile.DirectoryName;

                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                m_lastFile = new FileInfo(dialog.FileName);
                // Writes the bytes from GetRawData(false) and replaces any existing file at that
                // path.
                File.WriteAllBytes(m_lastFile.FullName, certificate.GetRawData(false));
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        /// <summary>
        /// Moves the selected certificates to the trusted list.
        /// </summary>
        private void TrustMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Every selected bound row is moved, whatever its current status. If one move
                // throws, the rows already moved stay moved and the rest are skipped.
                foreach (DataGridViewRow row in CertificatesGridView.SelectedRows)
                {
                    DataRowView rowView = row.DataBoundItem as DataRowView;

                    if (rowView != null)
                    {
                        ICertificate certificate = (ICertificate)rowView.Row[7];
                        MoveCertificate(certificate, CertificateStatus.Trusted);
                    }
                }

                m_dataset.AcceptChanges();
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        /// <summary>
        /// Moves untrusted issuer certificates to the untrusted issuer list.
        /// </summary>
        private void UntrustMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (DataGridViewRow row in CertificatesGridView.SelectedRows)
                {
                    DataRowView rowView = row.DataBoundItem as DataRowView;

                    if (rowView != null)
                    {
                        ICertificate certificate = (ICertificate)rowView.Row[7];

                        // Non-CA certificates in the selection are left unchanged. The menu shows
                        // Untrust only when every selected row is a CA, but this check applies on
                        // its own.
                        if (certificate.IsCertificateAuthority)
                        {
                            MoveCertificate(certificate, CertificateStatus.UntrustedIssuer);
                        }
                    }
                }

                m_dataset.AcceptChanges();
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        // <summary>
        // Moves the selected certificates to the rejected list.
        // </summary>
        private void RejectMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Every selected bound row goes to the rejected store and is removed from the
                // trusted and issuer stores.
                foreach (DataGridViewRow row in CertificatesGridView.SelectedRows)
                {
                    DataRowView rowView = row.DataBoundItem as DataRowView;

                    if (rowView != null)
                    {
                        ICertificate certificate = (ICertificate)rowView.Row[7];
                        MoveCertificate(certificate, CertificateStatus.Rejected);
                    }
                }

                m_dataset.AcceptChanges();
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        /// <summary>
        /// Removes the selected certificates from all stores and from the list.
        /// </summary>
        private void DeleteMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The rows are collected first, so deleting them cannot change the SelectedRows
                // collection while it is being enumerated.
                List<DataRow> rows = new List<DataRow>();

                foreach (DataGridViewRow row in CertificatesGridView.SelectedRows)
                {
                    DataRowView rowView = row.DataBoundItem as DataRowView;

                    if (rowView != null)
                    {
                        rows.Add(rowView.Row);
                    }
                }

                foreach (DataRow row in rows)
                {
                    ICertificate certificate = (ICertificate)row[7];
                    // With status Unknown, the certificate is removed from every store it is in.
                    // The row is then marked deleted.
                    MoveCertificate(certificate, CertificateStatus.Unknown);
                    row.Delete();
                }

                // AcceptChanges removes the rows that are marked deleted from the table, and so
                // from the grid.
                m_dataset.AcceptChanges();
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// One table bound to the grid. Rows are added or removed only by Initialize,
        /// AddCertificate and Delete.
        /// </summary>
        private readonly DataSet m_dataset;
        /// <summary>
        /// Null until Initialize runs. All store lookups and moves go through it.
        /// </summary>
        private ApplicationInstance m_application;
        /// <summary>
        /// Last file used by Import or Export. It chooses the folder each file dialog opens in.
        /// </summary>
        private FileInfo m_lastFile;
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposing the components container also disposes the context menu, which was created
            // with it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            PopupMenuStrip = new System.Windows.Forms.ContextMenuStrip(components);
            ViewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            Seperator01MenuItem = new System.Windows.Forms.ToolStripSeparator();
            TrustMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            UntrustMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            RejectMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            DeleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            Seperator02MenuItem = new System.Windows.Forms.ToolStripSeparator();
            ImportMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ExportMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            CertificatesGridView = new System.Windows.Forms.DataGridView();
            SubjectColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            StatusColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            IssuerColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            IsCaColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ValidFromColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ValidToColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ThumbprintColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            PopupMenuStrip.SuspendLayout();
            SuspendLayout();
            // 
            // PopupMenuStrip
            // 
            PopupMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { ViewMenuItem, Seperator01MenuItem, TrustMenuItem, UntrustMenuItem, RejectMenuItem, DeleteMenuItem, Seperator02MenuItem, ImportMenuItem, ExportMenuItem });
            PopupMenuStrip.Name = "PopupMenuStrip";
            PopupMenuStrip.Size = new System.Drawing.Size(120, 170);
            PopupMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.PopupMenuStrip_Opening);
            // 
            // ViewMenuItem
            // 
            ViewMenuItem.Name = "ViewMenuItem";
            ViewMenuItem.Size = new System.Drawing.Size(119, 22);
            ViewMenuItem.Text = "View...";
            ViewMenuItem.Click += new System.EventHandler(this.ViewMenuItem_Click);
            // 
            // Seperator01MenuItem
            // 
            Seperator01MenuItem.Name = "Seperator01MenuItem";
            Seperator01MenuItem.Size = new System.Drawing.Size(116, 6);
            // 
            // TrustMenuItem
            // 
            TrustMenuItem.Name = "TrustMenuItem";
            TrustMenuItem.Size = new System.Drawing.Size(152, 22);
            TrustMenuItem.Text = "Trust";
            TrustMenuItem.Click += new System.EventHandler(this.TrustMenuItem_Click);
            // 
            // UntrustMenuItem
            // 
            UntrustMenuItem.Name = "UntrustMenuItem";
            UntrustMenuItem.Size = new System.Drawing.Size(152, 22);
            UntrustMenuItem.Text = "Untrust";
            UntrustMenuItem.Click += new System.EventHandler(this.UntrustMenuItem_Click);
            // 
            // RejectMenuItem
            // 
            RejectMenuItem.Name = "RejectMenuItem";
            RejectMenuItem.Size = new System.Drawing.Size(152, 22);
            RejectMenuItem.Text = "Reject";
            RejectMenuItem.Click += new System.EventHandler(this.RejectMenuItem_Click);
            // 
            // DeleteMenuItem
            // 
            DeleteMenuItem.Name = "DeleteMenuItem";
            DeleteMenuItem.Size = new System.Drawing.Size(152, 22);
            DeleteMenuItem.Text = "Delete";
            DeleteMenuItem.Click += new System.EventHandler(this.DeleteMenuItem_Click);
            // 
            // Seperator02MenuItem
            // 
            Seperator02MenuItem.Name = "Seperator02MenuItem";
            Seperator02MenuItem.Size = new System.Drawing.Size(116, 6);
            // 
            // ImportMenuItem
            // 
            ImportMenuItem.Name = "ImportMenuItem";
            ImportMenuItem.Size = new System.Drawing.Size(119, 22);
            ImportMenuItem.Text = "Import...";
            ImportMenuItem.Click += new System.EventHandler(this.ImportMenuItem_Click);
            // 
            // ExportMenuItem
            // 
            ExportMenuItem.Name = "ExportMenuItem";
            ExportMenuItem.Size = new System.Drawing.Size(119, 22);
            ExportMenuItem.Text = "Export...";
            ExportMenuItem.Click += new System.EventHandler(this.ExportMenuItem_Click);
            // 
            // CertificatesGridView
            // 
            CertificatesGridView.AllowUserToAddRows = false;
            CertificatesGridView.AllowUserToDeleteRows = false;
            CertificatesGridView.AllowUserToOrderColumns = true;
            CertificatesGridView.AllowUserToResizeRows = false;
            CertificatesGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            CertificatesGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.EnableResizing;
            CertificatesGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { SubjectColumn, StatusColumn, IssuerColumn, IsCaColumn, ValidFromColumn, ValidToColumn, ThumbprintColumn });
            CertificatesGridView.ContextMenuStrip = PopupMenuStrip;
            CertificatesGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            CertificatesGridView.Location = new System.Drawing.Point(0, 0);
            CertificatesGridView.Name = "CertificatesGridView";
            CertificatesGridView.RowHeadersVisible = false;
            CertificatesGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            CertificatesGridView.Size = new System.Drawing.Size(922, 452);
            CertificatesGridView.TabIndex = 1;
            CertificatesGridView.DoubleClick += new System.EventHandler(this.ViewMenuItem_Click);
            // 
            // SubjectColumn
            // 
            SubjectColumn.DataPropertyName = "Subject";
            SubjectColumn.HeaderText = "Subject";
            SubjectColumn.Name = "SubjectColumn";
            SubjectColumn.ReadOnly = true;
            // 
            // StatusColumn
            // 
            StatusColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            StatusColumn.DataPropertyName = "Status";
            StatusColumn.HeaderText = "Status";
            StatusColumn.Name = "StatusColumn";
            StatusColumn.ReadOnly = true;
            StatusColumn.Width = 62;
            // 
            // IssuerColumn
            // 
            IssuerColumn.DataPropertyName = "Issuer";
            IssuerColumn.HeaderText = "Issuer";
            IssuerColumn.Name = "IssuerColumn";
            IssuerColumn.ReadOnly = true;
            // 
            // IsCaColumn
            // 
            IsCaColumn.DataPropertyName = "IsCA";
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            IsCaColumn.DefaultCellStyle = dataGridViewCellStyle1;
            IsCaColumn.HeaderText = "Is CA";
            IsCaColumn.Name = "IsCaColumn";
            IsCaColumn.ReadOnly = true;
            IsCaColumn.Width = 50;
            // 
            // ValidFromColumn
            // 
            ValidFromColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            ValidFromColumn.DataPropertyName = "ValidFrom";
            ValidFromColumn.HeaderText = "Valid From";
            ValidFromColumn.Name = "ValidFromColumn";
            ValidFromColumn.ReadOnly = true;
            ValidFromColumn.Width = 81;
            // 
            // ValidToColumn
            // 
            ValidToColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            ValidToColumn.DataPropertyName = "ValidTo";
            ValidToColumn.HeaderText = "Valid To";
            ValidToColumn.Name = "ValidToColumn";
            ValidToColumn.ReadOnly = true;
            ValidToColumn.Width = 71;
            // 
            // ThumbprintColumn
            // 
            ThumbprintColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            ThumbprintColumn.DataPropertyName = "Thumbprint";
            ThumbprintColumn.HeaderText = "Thumbprint";
            ThumbprintColumn.Name = "ThumbprintColumn";
            ThumbprintColumn.ReadOnly = true;
            // 
            // TrustListControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(CertificatesGridView);
            Name = "TrustListControl";
            Size = new System.Drawing.Size(922, 452);
            PopupMenuStrip.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// Container created in InitializeComponent. It owns the context menu strip and is disposed
        /// in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ContextMenuStrip PopupMenuStrip;
        private ToolStripMenuItem TrustMenuItem;
        private ToolStripMenuItem UntrustMenuItem;
        private ToolStripMenuItem RejectMenuItem;
        private ToolStripMenuItem DeleteMenuItem;
        private ToolStripSeparator Seperator02MenuItem;
        private ToolStripMenuItem ImportMenuItem;
        private ToolStripMenuItem ExportMenuItem;
        /// <summary>
        /// Bound to the certificates table. Its context menu and double-click both route to the
        /// handlers above.
        /// </summary>
        private DataGridView CertificatesGridView;
        private ToolStripSeparator Seperator01MenuItem;
        private ToolStripMenuItem ViewMenuItem;
        private DataGridViewTextBoxColumn SubjectColumn;
        private DataGridViewTextBoxColumn StatusColumn;
        private DataGridViewTextBoxColumn IssuerColumn;
        private DataGridViewTextBoxColumn IsCaColumn;
        private DataGridViewTextBoxColumn ValidFromColumn;
        private DataGridViewTextBoxColumn ValidToColumn;
        private DataGridViewTextBoxColumn ThumbprintColumn;
        #endregion // Component Designer generated code
    }
}
