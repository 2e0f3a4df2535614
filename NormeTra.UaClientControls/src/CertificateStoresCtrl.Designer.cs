namespace NormeTra.UaClient.Controls
{
    partial class CertificateStoresCtrl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.FoldersTV = new System.Windows.Forms.TreeView();
            this.SuspendLayout();
            // 
            // FoldersTV
            // 
            this.FoldersTV.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FoldersTV.Location = new System.Drawing.Point(0, 0);
            this.FoldersTV.Name = "FoldersTV";
            this.FoldersTV.Size = new System.Drawing.Size(348, 432);
            this.FoldersTV.TabIndex = 1;
            this.FoldersTV.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.FoldersTV_BeforeExpand);
            this.FoldersTV.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.FoldersTV_AfterSelect);
            this.FoldersTV.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.FoldersTV_AfterExpand);
            // 
            // CertificateStoresCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.FoldersTV);
            this.Name = "CertificateStoresCtrl";
            this.Size = new System.Drawing.Size(348, 432);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TreeView FoldersTV;
    }
}
