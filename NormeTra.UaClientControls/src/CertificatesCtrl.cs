/*
 * A Windows Forms control that lists the certificates of one store in a four-column list view
 * showing common name, issuer, private-key flag and CA flag. ChangeStore sets the store and
 * refills the list from it. Add and Remove then change the store and the list together, matching
 * certificates by thumbprint. Each list item keeps its certificate in Tag, which selection,
 * viewing and dragging read back. Certificates travel between such controls by drag and drop as
 * base64 strings of their raw data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NormeTra.UaBase;

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// Displays the list of certificates in the selected store.
    /// </summary>
    public partial class CertificatesCtrl : UserControl
    {
        #region Events
        /// <summary>
        /// The event handler to call when the selected certificate changes.
        /// </summary>
        public event EventHandler AfterSelect { add { m_AfterSelect += value; } remove { m_AfterSelect -= value; } }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public CertificatesCtrl()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the store associated with the control.
        /// </summary>
        public ICertificateStore Store
        {
            // Null until ChangeStore is given a store.
            get { return m_store; }
        }

        /// <summary>
        /// Gets the selected certificates.
        /// </summary>
        public IEnumerable<ICertificate> SelectedCertificates
        {
            get
            {
                // A new list is built on each read, so callers get a snapshot in the order of
                // SelectedItems.
                List<ICertificate> certificates = new List<ICertificate>();

                foreach (ListViewItem item in CertificatesLV.SelectedItems)
                {
                    certificates.Add((ICertificate)item.Tag);
                }

                return certificates;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Adds the certificate to the store.
        /// </summary>
        public void Add(ICertificate certificate)
        {
            if (certificate == null)
            {
                return;
            }

            // Add dereferences the store, so ChangeStore must have set one first. A certificate
            // whose thumbprint is already in the store is ignored, so neither the store nor the
            // list gets a duplicate.
            if (m_store.Find(certificate.Thumbprint, false) != null)
            {
                return;
            }

            // The store is written before the list item is created, so if the store throws, the
            // list is left unchanged.
            m_store.Add(certificate, true, false, null);

            // add the certificate to the list.
            AddItem(certificate);

            // resize columns to fit data.
            foreach (ColumnHeader item in CertificatesLV.Columns)
            {
                // A width of -2 makes the list view size each column to fit both its header and
                // its content.
                item.Width = -2;
            }
        }

        /// <summary>
        /// Removes the specified certificate.
        /// </summary>
        public void Remove(ICertificate certificate)
        {
            if (certificate == null)
            {
                return;
            }

            // Only the first item with a matching thumbprint is removed, from the store and then
            // from the list. The loop breaks straight after removing that item, so it never
            // continues over the changed collection. If no item matches, the store is not touched.
            foreach (ListViewItem item in CertificatesLV.Items)
            {
                ICertificate current = (ICertificate)item.Tag;

                if (current.Thumbprint != certificate.Thumbprint)
                {
                    continue;
                }

                m_store.Remove(certificate.Thumbprint);
                item.Remove();
                break;
            }
        }

        /// <summary>
        /// Switches to the specified store.
        /// </summary>
        public void ChangeStore(ICertificateStore store)
        {
            // Passing the same store again does not reload the list. Passing null clears the list
            // and leaves the control with no store.
            if (store == m_store)
            {
                return;
            }

            CertificatesLV.Items.Clear();
            m_store = store;

            if (m_store != null)
            {
                foreach (ICertificate certificate in m_store)
                {
                    AddItem(certificate);
                }

                // resize columns to fit data.
                foreach (ColumnHeader item in CertificatesLV.Columns)
                {
                    item.Width = -2;
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Adds an item for the certificate.
        /// </summary>
        private ListViewItem AddItem(ICertificate certificate)
        {
            ListViewItem item = new ListViewItem();

            // These three empty subitems make indices 1 to 3 exist for UpdateItem; item.Text
            // itself is subitem 0.
            item.SubItems.Add(String.Empty);
            item.SubItems.Add(String.Empty);
            item.SubItems.Add(String.Empty);

            UpdateItem(item, certificate);

            CertificatesLV.Items.Add(item);

            return item;
        }

        /// <summary>
        /// Updates the item from the certificate.
        /// </summary>
        private void UpdateItem(ListViewItem item, ICertificate certificate)
        {
            item.Text = certificate.CommonName;

            if (certificate.IsSelfSigned)
            {
                item.SubItems[1].Text = "Self-Signed";
            }
            else
            {
                item.SubItems[1].Text = String.Empty;

                // Each part with a key overwrites the issuer column with its value, and the loop
                // stops at the first CN part. Example: for parts "O=Example" then "CN=Root CA" the
                // column shows "Root CA". For parts "O=Example" then "C=US" it shows "US", the
                // last value.
                foreach (string rdn in SecurityUtils.ParseDistinguishedName(certificate.IssuerName))
                {
                    int index = rdn.IndexOf('=');

                    // An index of zero means the part starts with '=' and has no key. Such a part,
                    // like one with no '=' at all, is shown whole.
                    if (index > 0)
                    {
                        item.SubItems[1].Text = rdn.Substring(index + 1);

                        if (rdn.StartsWith("CN=", StringComparison.OrdinalIgnoreCase))
                        {
                            break;
                        }
                    }
                    else
                    {
                        item.SubItems[1].Text = rdn;
                    }
                }
            }

            // Boolean ToString gives "True" or "False".
            item.SubItems[2].Text = certificate.HasPrivateKey.ToString();
            item.SubItems[3].Text = certificate.IsCertificateAuthority.ToString();

            // SelectedCertificates, Remove, viewing and dragging all read the certificate back
            // from Tag.
            item.Tag = certificate;
        }
        #endregion

        #region Private Fields
        private ICertificateStore m_store;
        #endregion

        #region Event Handlers
        /// <summary>
        /// Displays the certificate contents.
        /// </summary>
        private void Certificate_ViewMI_Click(object sender, EventArgs e)
        {
            try
            {
                // Double-clicking the list also runs this handler. It acts only when exactly one
                // item is selected.
                if (CertificatesLV.SelectedItems.Count != 1)
                {
                    return;
                }

                EditComplexValueDlg dlg = new EditComplexValueDlg();

                dlg.ShowDialog(null, new CertificateWrapper((ICertificate)CertificatesLV.SelectedItems[0].Tag), null, true);
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        /// <summary>
        /// Handles a file drag enter event.
        /// </summary>
        private void CertificatesLV_DragEnter(object sender, DragEventArgs e)
        {
            // Only string data gets the Copy effect. Any other data keeps the default effect, so
            // it cannot be dropped.
            if (e.Data.GetDataPresent(typeof(string)))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Handles a file drop event.
        /// </summary>
        private void CertificatesLV_DragDrop(object sender, DragEventArgs e)
        {
            // The dropped string is treated as base64 of raw certificate data, the form ItemDrag
            // produces. A failure in decoding, loading or adding shows one generic message.
            string filenames = (string)e.Data.GetData(typeof(string));

            try
            {
                Add(SecurityUtils.LoadCertificate(Convert.FromBase64String(filenames), false));
            }
            catch
            {
                MessageDialog.Show(ParentForm, "Do not recognize the data dropped in the control.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Handles an item drag event.
        /// </summary>
        private void CertificatesLV_ItemDrag(object sender, ItemDragEventArgs e)
        {
            try
            {
                if (CertificatesLV.SelectedItems.Count <= 0)
                {
                    return;
                }

                // When several items are selected, only the first is dragged.
                ICertificate certificate = (ICertificate)CertificatesLV.SelectedItems[0].Tag;

                CertificatesLV.DoDragDrop(Convert.ToBase64String(certificate.GetRawData(false)), DragDropEffects.Copy);
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        /// <summary>
        /// Handles a selected certificate changed event.
        /// </summary>
        private void CertificatesLV_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            try
            {
                // AfterSelect is raised with null arguments for every per-item selection change,
                // deselection included. Moving the selection from one item to another can
                // therefore raise it twice.
                if (m_AfterSelect != null)
                {
                    m_AfterSelect(this, null);
                }
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Backing delegate for the AfterSelect accessors.
        /// </summary>
        private EventHandler m_AfterSelect;
        /// <summary>
        /// Removes any components owned by the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container owns the popup menu, so disposing it frees the menu.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private ContextMenuStrip PopupMenu;
        private ToolStripMenuItem Certificate_ViewMI;
        private ListView CertificatesLV;

        /// <summary>
        /// The columns are added as Subject, IssuerName, Private Key and Is CA, matching subitems 0
        /// to 3 in UpdateItem. AllowDrop must stay true for DragEnter and DragDrop to fire.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.PopupMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Certificate_ViewMI = new System.Windows.Forms.ToolStripMenuItem();
            this.CertificatesLV = new System.Windows.Forms.ListView();
            System.Windows.Forms.ColumnHeader columnHeader1 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeader5 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeader3 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.PopupMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "Subject";
            columnHeader1.Width = 103;
            // 
            // columnHeader5
            // 
            columnHeader5.Text = "IssuerName";
            // 
            // columnHeader3
            // 
            columnHeader3.Text = "Private Key";
            columnHeader3.Width = 79;
            // 
            // columnHeader4
            // 
            columnHeader4.Text = "Is CA";
            columnHeader4.Width = 172;
            // 
            // PopupMenu
            // 
            this.PopupMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Certificate_ViewMI});
            this.PopupMenu.Name = "ReferencesMenu";
            this.PopupMenu.Size = new System.Drawing.Size(109, 26);
            // 
            // Certificate_ViewMI
            // 
            this.Certificate_ViewMI.Name = "Certificate_ViewMI";
            this.Certificate_ViewMI.Size = new System.Drawing.Size(108, 22);
            this.Certificate_ViewMI.Text = "View...";
            this.Certificate_ViewMI.Click += new System.EventHandler(this.Certificate_ViewMI_Click);
            // 
            // CertificatesLV
            // 
            this.CertificatesLV.AllowDrop = true;
            this.CertificatesLV.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnHeader1,
            columnHeader5,
            columnHeader3,
            columnHeader4});
            this.CertificatesLV.ContextMenuStrip = this.PopupMenu;
            this.CertificatesLV.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CertificatesLV.FullRowSelect = true;
            this.CertificatesLV.Location = new System.Drawing.Point(0, 0);
            this.CertificatesLV.Name = "CertificatesLV";
            this.CertificatesLV.Size = new System.Drawing.Size(720, 316);
            this.CertificatesLV.TabIndex = 3;
            this.CertificatesLV.UseCompatibleStateImageBehavior = false;
            this.CertificatesLV.View = System.Windows.Forms.View.Details;
            this.CertificatesLV.DoubleClick += new System.EventHandler(this.Certificate_ViewMI_Click);
            this.CertificatesLV.DragDrop += new System.Windows.Forms.DragEventHandler(this.CertificatesLV_DragDrop);
            this.CertificatesLV.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.CertificatesLV_ItemSelectionChanged);
            this.CertificatesLV.DragEnter += new System.Windows.Forms.DragEventHandler(this.CertificatesLV_DragEnter);
            this.CertificatesLV.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.CertificatesLV_ItemDrag);
            // 
            // CertificatesCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.CertificatesLV);
            this.Name = "CertificatesCtrl";
            this.Size = new System.Drawing.Size(720, 316);
            this.PopupMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
