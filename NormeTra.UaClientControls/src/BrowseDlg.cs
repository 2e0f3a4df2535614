using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NormeTra.UaBase;

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// Lets the user browse the address space of a server and pick a node. Shown modeless it is a
    /// source for dragging nodes into other forms.
    /// </summary>
    public class BrowseDlg : Form, ISessionControl
    {
        #region Private Fields
        private IContainer components;
        private BrowseCtrl BrowseCTRL;
        private Panel BottomPN;
        private Button OkBTN;
        private Button CancelBTN;
        private List<ReferenceDescription> m_selection;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates an empty form.
        /// </summary>
        public BrowseDlg()
        {
            InitializeComponent();

            Icon = GuiUtils.GetDefaultIcon();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Shows the address space below a root node without waiting for the user.
        /// </summary>
        /// <param name="session">The session to browse with.</param>
        /// <param name="rootId">The root node; null for the Objects folder.</param>
        /// <param name="referenceTypeId">The references followed; null for the hierarchical references.</param>
        /// <param name="nodeClassMask">The node classes shown; 0 for all.</param>
        public void Show(Session session, NodeId rootId, NodeId referenceTypeId, uint nodeClassMask)
        {
            // Nothing is returned from a modeless browser, so only Close is offered.
            OkBTN.Visible = false;
            CancelBTN.Text = "Close";

            Initialize(session, rootId, referenceTypeId, nodeClassMask, null);

            Show();
        }

        /// <summary>
        /// Lets the user pick a node below a root node.
        /// </summary>
        /// <param name="session">The session to browse with.</param>
        /// <param name="rootId">The root node; null for the Objects folder.</param>
        /// <param name="referenceTypeId">The references followed; null for the hierarchical references.</param>
        /// <param name="nodeClassMask">The node classes shown; 0 for all.</param>
        /// <param name="selection">A hierarchy returned earlier, selected when the dialog opens; may be null.</param>
        /// <returns>
        /// The picked node followed by its parents up to the first type node, or null when cancelled.
        /// </returns>
        public List<ReferenceDescription> ShowDialog(Session session, NodeId rootId, NodeId referenceTypeId, uint nodeClassMask, IList<ReferenceDescription> selection)
        {
            OkBTN.Visible = true;
            m_selection = null;

            Initialize(session, rootId, referenceTypeId, nodeClassMask, selection);

            if (ShowDialog() != DialogResult.OK)
            {
                return null;
            }

            return m_selection;
        }

        /// <summary>
        /// Changes the session used to browse.
        /// </summary>
        public void ChangeSession(Session session)
        {
            BrowseCTRL.ChangeSession(session);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Fills the browse control.
        /// </summary>
        private void Initialize(Session session, NodeId rootId, NodeId referenceTypeId, uint nodeClassMask, IList<ReferenceDescription> selection)
        {
            // The parameters are stored first, so a new session builds the tree with them; with
            // the same session Reset has already built it.
            BrowseCTRL.Reset(rootId, referenceTypeId, nodeClassMask);
            BrowseCTRL.ChangeSession(session);

            if (selection != null)
            {
                BrowseCTRL.SelectNode(selection);
            }
        }
        #endregion

        #region Event Handlers
        private void OkBTN_Click(object sender, EventArgs e)
        {
            try
            {
                // A node must be picked before the dialog can be confirmed.
                if (NodeId.IsNull(BrowseCTRL.SelectedNodeId))
                {
                    MessageDialog.Show(this, "Select a node first.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // The hierarchy is taken while the tree still shows the selection (a closed
                // dialog's tree may have lost it).
                m_selection = new List<ReferenceDescription>(BrowseCTRL.GetSelectedHierarchy(true));
                DialogResult = DialogResult.OK;
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        private void CancelBTN_Click(object sender, EventArgs e)
        {
            // A modal dialog ends through its DialogResult; a modeless one is closed.
            if (!Modal)
            {
                Close();
            }
        }
        #endregion

        #region Component Designer
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.BrowseCTRL = new BrowseCtrl();
            this.BottomPN = new Panel();
            this.OkBTN = new Button();
            this.CancelBTN = new Button();
            this.BottomPN.SuspendLayout();
            this.SuspendLayout();
            // 
            // BrowseCTRL
            // 
            this.BrowseCTRL.Dock = DockStyle.Fill;
            this.BrowseCTRL.Location = new Point(0, 0);
            this.BrowseCTRL.Name = "BrowseCTRL";
            this.BrowseCTRL.Size = new Size(384, 331);
            this.BrowseCTRL.TabIndex = 0;
            // 
            // BottomPN
            // 
            this.BottomPN.Controls.Add(this.OkBTN);
            this.BottomPN.Controls.Add(this.CancelBTN);
            this.BottomPN.Dock = DockStyle.Bottom;
            this.BottomPN.Location = new Point(0, 331);
            this.BottomPN.Name = "BottomPN";
            this.BottomPN.Size = new Size(384, 31);
            this.BottomPN.TabIndex = 1;
            // 
            // OkBTN
            // 
            this.OkBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.OkBTN.Location = new Point(4, 4);
            this.OkBTN.Name = "OkBTN";
            this.OkBTN.Size = new Size(75, 23);
            this.OkBTN.TabIndex = 0;
            this.OkBTN.Text = "OK";
            this.OkBTN.UseVisualStyleBackColor = true;
            this.OkBTN.Click += new EventHandler(this.OkBTN_Click);
            // 
            // CancelBTN
            // 
            this.CancelBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.CancelBTN.DialogResult = DialogResult.Cancel;
            this.CancelBTN.Location = new Point(305, 4);
            this.CancelBTN.Name = "CancelBTN";
            this.CancelBTN.Size = new Size(75, 23);
            this.CancelBTN.TabIndex = 1;
            this.CancelBTN.Text = "Cancel";
            this.CancelBTN.UseVisualStyleBackColor = true;
            this.CancelBTN.Click += new EventHandler(this.CancelBTN_Click);
            // 
            // BrowseDlg
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.CancelBTN;
            this.ClientSize = new Size(384, 362);
            this.Controls.Add(this.BrowseCTRL);
            this.Controls.Add(this.BottomPN);
            this.MinimumSize = new Size(200, 200);
            this.Name = "BrowseDlg";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Browse Address Space";
            this.BottomPN.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
