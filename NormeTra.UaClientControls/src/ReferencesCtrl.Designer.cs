namespace NormeTra.UaClient.Controls
{
    partial class ReferencesCtrl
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ReferencesMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.References_ReadMI = new System.Windows.Forms.ToolStripMenuItem();
            this.ReferencesLV = new System.Windows.Forms.ListView();
            this.ReferenceTypeCH = new System.Windows.Forms.ColumnHeader();
            this.IsForwardCH = new System.Windows.Forms.ColumnHeader();
            this.ReferenceTargetCH = new System.Windows.Forms.ColumnHeader();
            this.NodeClassCH = new System.Windows.Forms.ColumnHeader();
            this.TypeDefinitionCH = new System.Windows.Forms.ColumnHeader();
            this.ReferencesMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // ReferencesMenu
            // 
            this.ReferencesMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.References_ReadMI});
            this.ReferencesMenu.Name = "ReferencesMenu";
            this.ReferencesMenu.Size = new System.Drawing.Size(110, 26);
            // 
            // References_ReadMI
            // 
            this.References_ReadMI.Name = "References_ReadMI";
            this.References_ReadMI.Size = new System.Drawing.Size(109, 22);
            this.References_ReadMI.Text = "Read...";
            this.References_ReadMI.Click += new System.EventHandler(this.References_ReadMI_Click);
            // 
            // ReferencesLV
            // 
            this.ReferencesLV.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ReferenceTypeCH,
            this.IsForwardCH,
            this.ReferenceTargetCH,
            this.NodeClassCH,
            this.TypeDefinitionCH});
            this.ReferencesLV.ContextMenuStrip = this.ReferencesMenu;
            this.ReferencesLV.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ReferencesLV.FullRowSelect = true;
            this.ReferencesLV.Location = new System.Drawing.Point(0, 0);
            this.ReferencesLV.Name = "ReferencesLV";
            this.ReferencesLV.Size = new System.Drawing.Size(800, 600);
            this.ReferencesLV.TabIndex = 3;
            this.ReferencesLV.UseCompatibleStateImageBehavior = false;
            this.ReferencesLV.View = System.Windows.Forms.View.Details;
            this.ReferencesLV.DoubleClick += new System.EventHandler(this.References_ReadMI_Click);
            this.ReferencesLV.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.ReferencesLV_ItemDrag);
            // 
            // ReferenceTypeCH
            // 
            this.ReferenceTypeCH.Text = "Reference Type";
            this.ReferenceTypeCH.Width = 103;
            // 
            // IsForwardCH
            // 
            this.IsForwardCH.Text = "Is Forward";
            this.IsForwardCH.Width = 106;
            // 
            // ReferenceTargetCH
            // 
            this.ReferenceTargetCH.Text = "Target";
            // 
            // NodeClassCH
            // 
            this.NodeClassCH.Text = "Node Class";
            this.NodeClassCH.Width = 79;
            // 
            // TypeDefinitionCH
            // 
            this.TypeDefinitionCH.Text = "Type Definition";
            this.TypeDefinitionCH.Width = 172;
            // 
            // ReferencesCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ReferencesLV);
            this.Name = "ReferencesCtrl";
            this.Size = new System.Drawing.Size(800, 600);
            this.ReferencesMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ContextMenuStrip ReferencesMenu;
        private System.Windows.Forms.ToolStripMenuItem References_ReadMI;
        private System.Windows.Forms.ListView ReferencesLV;
        private System.Windows.Forms.ColumnHeader ReferenceTypeCH;
        private System.Windows.Forms.ColumnHeader IsForwardCH;
        private System.Windows.Forms.ColumnHeader ReferenceTargetCH;
        private System.Windows.Forms.ColumnHeader NodeClassCH;
        private System.Windows.Forms.ColumnHeader TypeDefinitionCH;
    }
}
