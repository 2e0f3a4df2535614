#nullable disable

namespace NormeTra.UaClient.Controls
{
    partial class AttributesCtrl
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
            this.AttributesMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Attributes_ReadMI = new System.Windows.Forms.ToolStripMenuItem();
            this.AttributesLV = new System.Windows.Forms.ListView();
            this.AttributeNameCH = new System.Windows.Forms.ColumnHeader();
            this.AttributeDataTypeCH = new System.Windows.Forms.ColumnHeader();
            this.AttributeValueCH = new System.Windows.Forms.ColumnHeader();
            this.AttributesMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // AttributesMenu
            // 
            this.AttributesMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Attributes_ReadMI});
            this.AttributesMenu.Name = "AttributesMenu";
            this.AttributesMenu.Size = new System.Drawing.Size(110, 26);
            // 
            // Attributes_ReadMI
            // 
            this.Attributes_ReadMI.Name = "Attributes_ReadMI";
            this.Attributes_ReadMI.Size = new System.Drawing.Size(109, 22);
            this.Attributes_ReadMI.Text = "Read...";
            this.Attributes_ReadMI.Click += new System.EventHandler(this.Attributes_ReadMI_Click);
            // 
            // AttributesLV
            // 
            this.AttributesLV.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.AttributeNameCH,
            this.AttributeDataTypeCH,
            this.AttributeValueCH});
            this.AttributesLV.ContextMenuStrip = this.AttributesMenu;
            this.AttributesLV.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AttributesLV.FullRowSelect = true;
            this.AttributesLV.Location = new System.Drawing.Point(0, 0);
            this.AttributesLV.Name = "AttributesLV";
            this.AttributesLV.Size = new System.Drawing.Size(800, 600);
            this.AttributesLV.TabIndex = 3;
            this.AttributesLV.UseCompatibleStateImageBehavior = false;
            this.AttributesLV.View = System.Windows.Forms.View.Details;
            this.AttributesLV.DoubleClick += new System.EventHandler(this.Attributes_ReadMI_Click);
            this.AttributesLV.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.AttributesLV_ItemDrag);
            // 
            // AttributeNameCH
            // 
            this.AttributeNameCH.Text = "Name";
            // 
            // AttributeDataTypeCH
            // 
            this.AttributeDataTypeCH.Text = "Data Type";
            this.AttributeDataTypeCH.Width = 87;
            // 
            // AttributeValueCH
            // 
            this.AttributeValueCH.Text = "Value";
            // 
            // AttributesCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.AttributesLV);
            this.Name = "AttributesCtrl";
            this.Size = new System.Drawing.Size(800, 600);
            this.AttributesMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ContextMenuStrip AttributesMenu;
        private System.Windows.Forms.ToolStripMenuItem Attributes_ReadMI;
        private System.Windows.Forms.ListView AttributesLV;
        private System.Windows.Forms.ColumnHeader AttributeNameCH;
        private System.Windows.Forms.ColumnHeader AttributeDataTypeCH;
        private System.Windows.Forms.ColumnHeader AttributeValueCH;
    }
}
