/*
 * Shows a certificate that failed validation and lets the user reject, accept or trust it,
 * reporting the choice as the dialog result. ShowDialog appends the caller's status code to the
 * top label and passes the certificate, wrapped, to the embedded value control in read-only mode.
 * Reject returns Cancel, Accept returns Retry and Trust returns OK. Back has no dialog result and
 * only calls Back on the value control, so it never closes the form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NormeTra.UaBase;

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// Allows the user to view and accept an untrusted certificate.
    /// </summary>
    public class AcceptCertificateDlg : Form
    {
        #region Private Fields
        private IContainer components;
        private Panel MainPN;
        private EditComplexValueCtrl ValueCTRL;
        private Panel BottomPN;
        private FlowLayoutPanel ButtonsPN;
        private Button CancelBTN;
        private Button AcceptBTN;
        private Button BackBTN;
        private Label TopLB;
        private Button TrustBTN;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates an empty form.
        /// </summary>
        public AcceptCertificateDlg()
        {
            InitializeComponent();

            Icon = GuiUtils.GetDefaultIcon();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        public DialogResult ShowDialog(string name, ICertificate certificate, StatusCode error, string caption)
        {
            if (!string.IsNullOrEmpty(caption))
            {
                Text = caption;
            }

            // Appends rather than replaces, so the designer text ending in "Error was: " is
            // followed by the code; showing the same instance again would append a second code.
            TopLB.Text += error.ToString();

            // Clears the session before loading the certificate, so any session set earlier
            // through ChangeSession is not used for this display.
            ValueCTRL.ChangeSession(null);
            ValueCTRL.ShowValue(name, new CertificateWrapper(certificate), null, true);

            // show dialog
            return ShowDialog();
        }

        /// <summary>
        /// Changes the session used to retrieve type information.
        /// </summary>
        public void ChangeSession(Session session)
        {
            ValueCTRL.ChangeSession(session);
        }
        #endregion

        #region Event Handlers
        private void ValueCTRL_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Back stays visible only while the control reports it can go back, and this is
                // re-checked on every ValueChanged event.
                BackBTN.Visible = ValueCTRL.CanGoBack;
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        private void BackBTN_Click(object sender, EventArgs e)
        {
            try
            {
                ValueCTRL.Back();
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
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
            this.MainPN = new Panel();
            this.ValueCTRL = new EditComplexValueCtrl();
            this.BottomPN = new Panel();
            this.ButtonsPN = new FlowLayoutPanel();
            this.CancelBTN = new Button();
            this.AcceptBTN = new Button();
            this.TrustBTN = new Button();
            this.BackBTN = new Button();
            this.TopLB = new Label();
            this.MainPN.SuspendLayout();
            this.BottomPN.SuspendLayout();
            this.ButtonsPN.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainPN
            // 
            this.MainPN.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.MainPN.Controls.Add(this.ValueCTRL);
            this.MainPN.Dock = DockStyle.Fill;
            this.MainPN.Location = new Point(0, 59);
            this.MainPN.Name = "MainPN";
            this.MainPN.Size = new Size(449, 285);
            this.MainPN.TabIndex = 1;
            // 
            // ValueCTRL
            // 
            this.ValueCTRL.Dock = DockStyle.Fill;
            this.ValueCTRL.Location = new Point(0, 0);
            this.ValueCTRL.Name = "ValueCTRL";
            this.ValueCTRL.Size = new Size(449, 285);
            this.ValueCTRL.TabIndex = 0;
            this.ValueCTRL.ValueChanged += new EventHandler(this.ValueCTRL_ValueChanged);
            // 
            // BottomPN
            // 
            this.BottomPN.Controls.Add(this.ButtonsPN);
            this.BottomPN.Dock = DockStyle.Bottom;
            this.BottomPN.Location = new Point(0, 344);
            this.BottomPN.Name = "BottomPN";
            this.BottomPN.Size = new Size(449, 28);
            this.BottomPN.TabIndex = 0;
            // 
            // ButtonsPN
            // 
            this.ButtonsPN.Controls.Add(this.CancelBTN);
            this.ButtonsPN.Controls.Add(this.AcceptBTN);
            this.ButtonsPN.Controls.Add(this.TrustBTN);
            this.ButtonsPN.Controls.Add(this.BackBTN);
            this.ButtonsPN.Dock = DockStyle.Right;
            this.ButtonsPN.Location = new Point(-51, 0);
            this.ButtonsPN.Name = "ButtonsPN";
            this.ButtonsPN.RightToLeft = RightToLeft.Yes;
            this.ButtonsPN.Size = new Size(500, 28);
            this.ButtonsPN.TabIndex = 0;
            // 
            // CancelBTN
            // 
            this.CancelBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.CancelBTN.DialogResult = DialogResult.Cancel;
            this.CancelBTN.Location = new Point(422, 3);
            this.CancelBTN.Name = "CancelBTN";
            this.CancelBTN.RightToLeft = RightToLeft.Yes;
            this.CancelBTN.Size = new Size(75, 23);
            this.CancelBTN.TabIndex = 0;
            this.CancelBTN.Text = "Reject";
            this.CancelBTN.UseVisualStyleBackColor = true;
            // 
            // AcceptBTN
            // 
            this.AcceptBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.AcceptBTN.DialogResult = DialogResult.Retry;
            this.AcceptBTN.Location = new Point(341, 3);
            this.AcceptBTN.Name = "AcceptBTN";
            this.AcceptBTN.Size = new Size(75, 23);
            this.AcceptBTN.TabIndex = 4;
            this.AcceptBTN.Text = "Accept";
            this.AcceptBTN.UseVisualStyleBackColor = true;
            // 
            // TrustBTN
            // 
            this.TrustBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.TrustBTN.DialogResult = DialogResult.OK;
            this.TrustBTN.Location = new Point(260, 3);
            this.TrustBTN.Name = "TrustBTN";
            this.TrustBTN.Size = new Size(75, 23);
            this.TrustBTN.TabIndex = 5;
            this.TrustBTN.Text = "Trust";
            this.TrustBTN.UseVisualStyleBackColor = true;
            // 
            // BackBTN
            // 
            this.BackBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.BackBTN.Location = new Point(179, 3);
            this.BackBTN.Name = "BackBTN";
            this.BackBTN.Size = new Size(75, 23);
            this.BackBTN.TabIndex = 3;
            this.BackBTN.Text = "Back";
            this.BackBTN.UseVisualStyleBackColor = true;
            this.BackBTN.Click += new EventHandler(this.BackBTN_Click);
            // 
            // TopLB
            // 
            this.TopLB.Dock = DockStyle.Top;
            this.TopLB.Location = new Point(0, 0);
            this.TopLB.Name = "TopLB";
            this.TopLB.Padding = new Padding(3);
            this.TopLB.Size = new Size(449, 59);
            this.TopLB.TabIndex = 2;
            this.TopLB.Text = "The Server Certificate is not valid.\r\nThe error is not fatal and can be ignored.\r\nClicking the \"Trust\" button will add the Server Certificate to the Client Application Trust List. \r\nError was: ";
            // 
            // AcceptCertificateDlg
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(449, 372);
            this.Controls.Add(this.MainPN);
            this.Controls.Add(this.TopLB);
            this.Controls.Add(this.BottomPN);
            this.MaximumSize = new Size(3000, 1000);
            this.MinimumSize = new Size(50, 100);
            this.Name = "AcceptCertificateDlg";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Untrusted Certificate";
            this.MainPN.ResumeLayout(false);
            this.BottomPN.ResumeLayout(false);
            this.ButtonsPN.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
