using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NormeTra.UaBase;

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// Asked when a browse returns more references than one page holds: the user may set a text
    /// filter and choose whether to fetch the next page, all pages or no more.
    /// </summary>
    public class FilterBrowseDlg : Form
    {
        #region Private Fields
        private IContainer components;
        private Label InfoLB;
        private Label FilterLB;
        private TextBox FilterTB;
        private Panel BottomPN;
        private Button NextBTN;
        private Button AllBTN;
        private Button StopBTN;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates an empty form.
        /// </summary>
        public FilterBrowseDlg()
        {
            InitializeComponent();

            Icon = GuiUtils.GetDefaultIcon();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="filter">The text filter; changed by the user unless the dialog is cancelled.</param>
        /// <returns>
        /// False to fetch the next page and ask again, true to fetch all remaining pages, null to
        /// fetch no more.
        /// </returns>
        public bool? ShowDialog(ref string filter)
        {
            FilterTB.Text = filter;

            DialogResult result = ShowDialog();

            // Closing the window stops the browse and keeps the old filter.
            if (result != DialogResult.Yes && result != DialogResult.No && result != DialogResult.Ignore)
            {
                return null;
            }

            // Leading and trailing blanks are removed; the filter is updated for Next, All and
            // Stop alike.
            filter = FilterTB.Text.Trim();

            if (result == DialogResult.Yes)
            {
                return true;
            }

            if (result == DialogResult.No)
            {
                return false;
            }

            // Stop ends the browse like closing the window, but it keeps the edited filter.
            return null;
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
            this.InfoLB = new Label();
            this.FilterLB = new Label();
            this.FilterTB = new TextBox();
            this.BottomPN = new Panel();
            this.NextBTN = new Button();
            this.AllBTN = new Button();
            this.StopBTN = new Button();
            this.BottomPN.SuspendLayout();
            this.SuspendLayout();
            // 
            // InfoLB
            // 
            this.InfoLB.Location = new Point(4, 4);
            this.InfoLB.Name = "InfoLB";
            this.InfoLB.Size = new Size(376, 30);
            this.InfoLB.TabIndex = 0;
            this.InfoLB.Text = "The server has more references for this node. Only those whose name contains the filter text are shown.";
            // 
            // FilterLB
            // 
            this.FilterLB.AutoSize = true;
            this.FilterLB.Location = new Point(4, 41);
            this.FilterLB.Name = "FilterLB";
            this.FilterLB.Size = new Size(29, 13);
            this.FilterLB.TabIndex = 1;
            this.FilterLB.Text = "Filter";
            // 
            // FilterTB
            // 
            this.FilterTB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.FilterTB.Location = new Point(48, 38);
            this.FilterTB.Name = "FilterTB";
            this.FilterTB.Size = new Size(332, 20);
            this.FilterTB.TabIndex = 2;
            // 
            // BottomPN
            // 
            this.BottomPN.Controls.Add(this.NextBTN);
            this.BottomPN.Controls.Add(this.AllBTN);
            this.BottomPN.Controls.Add(this.StopBTN);
            this.BottomPN.Dock = DockStyle.Bottom;
            this.BottomPN.Location = new Point(0, 64);
            this.BottomPN.Name = "BottomPN";
            this.BottomPN.Size = new Size(384, 31);
            this.BottomPN.TabIndex = 3;
            // 
            // NextBTN
            // 
            this.NextBTN.DialogResult = DialogResult.No;
            this.NextBTN.Location = new Point(4, 4);
            this.NextBTN.Name = "NextBTN";
            this.NextBTN.Size = new Size(75, 23);
            this.NextBTN.TabIndex = 0;
            this.NextBTN.Text = "Next";
            this.NextBTN.UseVisualStyleBackColor = true;
            // 
            // AllBTN
            // 
            this.AllBTN.DialogResult = DialogResult.Yes;
            this.AllBTN.Location = new Point(85, 4);
            this.AllBTN.Name = "AllBTN";
            this.AllBTN.Size = new Size(75, 23);
            this.AllBTN.TabIndex = 1;
            this.AllBTN.Text = "All";
            this.AllBTN.UseVisualStyleBackColor = true;
            // 
            // StopBTN
            // 
            this.StopBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.StopBTN.DialogResult = DialogResult.Ignore;
            this.StopBTN.Location = new Point(305, 4);
            this.StopBTN.Name = "StopBTN";
            this.StopBTN.Size = new Size(75, 23);
            this.StopBTN.TabIndex = 2;
            this.StopBTN.Text = "Stop";
            this.StopBTN.UseVisualStyleBackColor = true;
            // 
            // FilterBrowseDlg
            // 
            this.AcceptButton = this.NextBTN;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(384, 95);
            this.Controls.Add(this.InfoLB);
            this.Controls.Add(this.FilterLB);
            this.Controls.Add(this.FilterTB);
            this.Controls.Add(this.BottomPN);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FilterBrowseDlg";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "More References";
            this.BottomPN.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
