using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Shows the name and version of the application and the state of its licence; shown when the
    /// application runs in demo mode.
    /// </summary>
    public class AboutDlg : Form
    {
        #region Private Fields
        private IContainer components;
        private Label ApplicationLB;
        private Label VersionLB;
        private TextBox LicenseTB;
        private Panel BottomPN;
        private Button OkBTN;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates the form for a licence.
        /// </summary>
        /// <param name="license">The licence found by the licence check; null when none was found.</param>
        public AboutDlg(ApplicationLicense license)
        {
            InitializeComponent();

            Icon = GuiUtils.GetDefaultIcon();

            // GetEntryAssembly returns null when the process was started from unmanaged code, so
            // the executing assembly is used instead.
            Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            AssemblyName name = assembly.GetName();

            ApplicationLB.Text = name.Name;
            VersionLB.Text = "Version " + name.Version;

            // Without a licence only the demo mode is reported.
            if (license == null)
            {
                LicenseTB.Text = "No licence was found. The application runs in demo mode.";
            }
            else
            {
                // The text box is read-only and multiline, so a status string with line breaks is
                // shown in full.
                LicenseTB.Text = license.GetStatusString();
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
            this.ApplicationLB = new Label();
            this.VersionLB = new Label();
            this.LicenseTB = new TextBox();
            this.BottomPN = new Panel();
            this.OkBTN = new Button();
            this.BottomPN.SuspendLayout();
            this.SuspendLayout();
            // 
            // ApplicationLB
            // 
            this.ApplicationLB.Dock = DockStyle.Top;
            this.ApplicationLB.Font = new Font(this.Font, FontStyle.Bold);
            this.ApplicationLB.Location = new Point(0, 0);
            this.ApplicationLB.Name = "ApplicationLB";
            this.ApplicationLB.Padding = new Padding(3);
            this.ApplicationLB.Size = new Size(384, 23);
            this.ApplicationLB.TabIndex = 0;
            // 
            // VersionLB
            // 
            this.VersionLB.Dock = DockStyle.Top;
            this.VersionLB.Location = new Point(0, 23);
            this.VersionLB.Name = "VersionLB";
            this.VersionLB.Padding = new Padding(3);
            this.VersionLB.Size = new Size(384, 23);
            this.VersionLB.TabIndex = 1;
            // 
            // LicenseTB
            // 
            this.LicenseTB.Dock = DockStyle.Fill;
            this.LicenseTB.Location = new Point(0, 46);
            this.LicenseTB.Multiline = true;
            this.LicenseTB.Name = "LicenseTB";
            this.LicenseTB.ReadOnly = true;
            this.LicenseTB.Size = new Size(384, 87);
            this.LicenseTB.TabIndex = 2;
            // 
            // BottomPN
            // 
            this.BottomPN.Controls.Add(this.OkBTN);
            this.BottomPN.Dock = DockStyle.Bottom;
            this.BottomPN.Location = new Point(0, 133);
            this.BottomPN.Name = "BottomPN";
            this.BottomPN.Size = new Size(384, 31);
            this.BottomPN.TabIndex = 3;
            // 
            // OkBTN
            // 
            this.OkBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.OkBTN.DialogResult = DialogResult.OK;
            this.OkBTN.Location = new Point(306, 4);
            this.OkBTN.Name = "OkBTN";
            this.OkBTN.Size = new Size(75, 23);
            this.OkBTN.TabIndex = 0;
            this.OkBTN.Text = "OK";
            this.OkBTN.UseVisualStyleBackColor = true;
            // 
            // AboutDlg
            // 
            this.AcceptButton = this.OkBTN;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.OkBTN;
            this.ClientSize = new Size(384, 164);
            this.Controls.Add(this.LicenseTB);
            this.Controls.Add(this.VersionLB);
            this.Controls.Add(this.ApplicationLB);
            this.Controls.Add(this.BottomPN);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutDlg";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "About";
            this.BottomPN.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
