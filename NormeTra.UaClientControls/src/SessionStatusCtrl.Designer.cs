namespace NormeTra.UaClient.Controls
{
    partial class SessionStatusCtrl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.StatusStrip = new System.Windows.Forms.StatusStrip();
            this.IconLB = new System.Windows.Forms.ToolStripStatusLabel();
            this.ConnectionStatusTB = new System.Windows.Forms.ToolStripStatusLabel();
            this.CurrentEndpointTB = new System.Windows.Forms.ToolStripStatusLabel();
            this.StatusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // StatusStrip
            // 
            this.StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.IconLB,
            this.ConnectionStatusTB,
            this.CurrentEndpointTB});
            this.StatusStrip.Location = new System.Drawing.Point(0, -2);
            this.StatusStrip.Name = "StatusStrip";
            this.StatusStrip.Size = new System.Drawing.Size(781, 24);
            this.StatusStrip.SizingGrip = false;
            this.StatusStrip.TabIndex = 2;
            // 
            // IconLB
            // 
            this.IconLB.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.IconLB.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.IconLB.Image = global::NormeTra.UaClient.Controls.Properties.Resources.Good;
            this.IconLB.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.IconLB.Name = "IconLB";
            this.IconLB.Padding = new System.Windows.Forms.Padding(5, 3, 0, 0);
            this.IconLB.Size = new System.Drawing.Size(21, 19);
            // 
            // ConnectionStatusTB
            // 
            this.ConnectionStatusTB.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ConnectionStatusTB.Name = "ConnectionStatusTB";
            this.ConnectionStatusTB.Size = new System.Drawing.Size(22, 19);
            this.ConnectionStatusTB.Text = "---";
            // 
            // CurrentEndpointTB
            // 
            this.CurrentEndpointTB.Name = "CurrentEndpointTB";
            this.CurrentEndpointTB.Size = new System.Drawing.Size(22, 19);
            this.CurrentEndpointTB.Text = "---";
            // 
            // SessionStatusCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.StatusStrip);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MaximumSize = new System.Drawing.Size(4096, 22);
            this.MinimumSize = new System.Drawing.Size(0, 22);
            this.Name = "SessionStatusCtrl";
            this.Size = new System.Drawing.Size(781, 22);
            this.StatusStrip.ResumeLayout(false);
            this.StatusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.StatusStrip StatusStrip;
        private System.Windows.Forms.ToolStripStatusLabel ConnectionStatusTB;
        private System.Windows.Forms.ToolStripStatusLabel CurrentEndpointTB;
        private System.Windows.Forms.ToolStripStatusLabel IconLB;
    }
}
