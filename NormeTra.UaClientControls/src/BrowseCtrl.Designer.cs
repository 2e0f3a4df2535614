#nullable disable

namespace NormeTra.UaClient.Controls
{
    partial class BrowseCtrl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && m_session != null)
            {
                m_session.ConnectionStatusUpdate -= m_StatusUpdate;
                m_session = null;
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.BrowseMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Browse_ReadMI = new System.Windows.Forms.ToolStripMenuItem();
            this.BrowseTV = new System.Windows.Forms.TreeView();
            this.Browse_Separator01 = new System.Windows.Forms.ToolStripSeparator();
            this.Browse_RefreshMI = new System.Windows.Forms.ToolStripMenuItem();
            this.BrowseMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // BrowseMenu
            // 
            this.BrowseMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Browse_ReadMI,
            this.Browse_Separator01,
            this.Browse_RefreshMI});
            this.BrowseMenu.Name = "BrowseMenu";
            this.BrowseMenu.Size = new System.Drawing.Size(153, 76);
            // 
            // Browse_ReadMI
            // 
            this.Browse_ReadMI.Name = "Browse_ReadMI";
            this.Browse_ReadMI.Size = new System.Drawing.Size(152, 22);
            this.Browse_ReadMI.Text = "Read...";
            this.Browse_ReadMI.Click += new System.EventHandler(this.Browse_ReadMI_Click);
            // 
            // BrowseTV
            // 
            this.BrowseTV.ContextMenuStrip = this.BrowseMenu;
            this.BrowseTV.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BrowseTV.Location = new System.Drawing.Point(0, 0);
            this.BrowseTV.Name = "BrowseTV";
            this.BrowseTV.Size = new System.Drawing.Size(800, 600);
            this.BrowseTV.TabIndex = 3;
            this.BrowseTV.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.BrowseTV_BeforeExpand);
            this.BrowseTV.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.BrowseTV_AfterSelect);
            this.BrowseTV.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BrowseTV_MouseDown);
            this.BrowseTV.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.BrowseTV_ItemDrag);
            // 
            // Browse_Separator01
            // 
            this.Browse_Separator01.Name = "Browse_Separator01";
            this.Browse_Separator01.Size = new System.Drawing.Size(149, 6);
            // 
            // Browse_RefreshMI
            // 
            this.Browse_RefreshMI.Name = "Browse_RefreshMI";
            this.Browse_RefreshMI.Size = new System.Drawing.Size(152, 22);
            this.Browse_RefreshMI.Text = "Refresh";
            this.Browse_RefreshMI.Click += new System.EventHandler(this.Browse_RefreshMI_Click);
            // 
            // BrowseCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.BrowseTV);
            this.Name = "BrowseCtrl";
            this.Size = new System.Drawing.Size(800, 600);
            this.BrowseMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ContextMenuStrip BrowseMenu;
        private System.Windows.Forms.ToolStripMenuItem Browse_ReadMI;
        private System.Windows.Forms.TreeView BrowseTV;
        private System.Windows.Forms.ToolStripSeparator Browse_Separator01;
        private System.Windows.Forms.ToolStripMenuItem Browse_RefreshMI;
    }
}
