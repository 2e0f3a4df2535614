namespace NormeTra.UaClient.Controls
{
    partial class GetEndpointsDlg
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
            this.BottomPN = new System.Windows.Forms.Panel();
            this.CancelBTN = new System.Windows.Forms.Button();
            this.DiscoverBTN = new System.Windows.Forms.Button();
            this.OkBTN = new System.Windows.Forms.Button();
            this.MainPN = new System.Windows.Forms.Panel();
            this.EndpointsLV = new System.Windows.Forms.ListView();
            this.EndpointUrlCH = new System.Windows.Forms.ColumnHeader();
            this.SecurityPolicyCH = new System.Windows.Forms.ColumnHeader();
            this.SecurityModeCH = new System.Windows.Forms.ColumnHeader();
            this.TransportProfileCH = new System.Windows.Forms.ColumnHeader();
            this.TopPN = new System.Windows.Forms.Panel();
            this.EndpointUrlCB = new System.Windows.Forms.ComboBox();
            this.MachineNameLB = new System.Windows.Forms.Label();
            this.UseXmlCheckBox = new System.Windows.Forms.CheckBox();
            this.BottomPN.SuspendLayout();
            this.MainPN.SuspendLayout();
            this.TopPN.SuspendLayout();
            this.SuspendLayout();
            // 
            // BottomPN
            // 
            this.BottomPN.Controls.Add(this.UseXmlCheckBox);
            this.BottomPN.Controls.Add(this.CancelBTN);
            this.BottomPN.Controls.Add(this.DiscoverBTN);
            this.BottomPN.Controls.Add(this.OkBTN);
            this.BottomPN.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.BottomPN.Location = new System.Drawing.Point(0, 333);
            this.BottomPN.Name = "BottomPN";
            this.BottomPN.Size = new System.Drawing.Size(584, 29);
            this.BottomPN.TabIndex = 0;
            // 
            // CancelBTN
            // 
            this.CancelBTN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelBTN.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBTN.Location = new System.Drawing.Point(506, 3);
            this.CancelBTN.Name = "CancelBTN";
            this.CancelBTN.Size = new System.Drawing.Size(75, 23);
            this.CancelBTN.TabIndex = 0;
            this.CancelBTN.Text = "Cancel";
            this.CancelBTN.UseVisualStyleBackColor = true;
            // 
            // DiscoverBTN
            // 
            this.DiscoverBTN.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.DiscoverBTN.Location = new System.Drawing.Point(255, 3);
            this.DiscoverBTN.Name = "DiscoverBTN";
            this.DiscoverBTN.Size = new System.Drawing.Size(75, 23);
            this.DiscoverBTN.TabIndex = 2;
            this.DiscoverBTN.Text = "Refresh";
            this.DiscoverBTN.UseVisualStyleBackColor = true;
            this.DiscoverBTN.Click += new System.EventHandler(this.GetEndpointsBTN_Click);
            // 
            // OkBTN
            // 
            this.OkBTN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.OkBTN.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkBTN.Location = new System.Drawing.Point(3, 3);
            this.OkBTN.Name = "OkBTN";
            this.OkBTN.Size = new System.Drawing.Size(75, 23);
            this.OkBTN.TabIndex = 1;
            this.OkBTN.Text = "OK";
            this.OkBTN.UseVisualStyleBackColor = true;
            // 
            // MainPN
            // 
            this.MainPN.Controls.Add(this.EndpointsLV);
            this.MainPN.Controls.Add(this.TopPN);
            this.MainPN.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainPN.Location = new System.Drawing.Point(0, 0);
            this.MainPN.Name = "MainPN";
            this.MainPN.Size = new System.Drawing.Size(584, 333);
            this.MainPN.TabIndex = 1;
            // 
            // EndpointsLV
            // 
            this.EndpointsLV.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.EndpointUrlCH,
            this.SecurityPolicyCH,
            this.SecurityModeCH,
            this.TransportProfileCH});
            this.EndpointsLV.Dock = System.Windows.Forms.DockStyle.Fill;
            this.EndpointsLV.FullRowSelect = true;
            this.EndpointsLV.Location = new System.Drawing.Point(0, 30);
            this.EndpointsLV.MultiSelect = false;
            this.EndpointsLV.Name = "EndpointsLV";
            this.EndpointsLV.Size = new System.Drawing.Size(584, 303);
            this.EndpointsLV.TabIndex = 0;
            this.EndpointsLV.UseCompatibleStateImageBehavior = false;
            this.EndpointsLV.View = System.Windows.Forms.View.Details;
            this.EndpointsLV.SelectedIndexChanged += new System.EventHandler(this.ServersLV_SelectedIndexChanged);
            this.EndpointsLV.DoubleClick += new System.EventHandler(this.ServersLB_DoubleClick);
            // 
            // EndpointUrlCH
            // 
            this.EndpointUrlCH.Text = "URL";
            this.EndpointUrlCH.Width = 114;
            // 
            // SecurityPolicyCH
            // 
            this.SecurityPolicyCH.Text = "Security Policy";
            // 
            // SecurityModeCH
            // 
            this.SecurityModeCH.Text = "Security Mode";
            // 
            // TransportProfileCH
            // 
            this.TransportProfileCH.Text = "Transport Profile";
            // 
            // TopPN
            // 
            this.TopPN.Controls.Add(this.EndpointUrlCB);
            this.TopPN.Controls.Add(this.MachineNameLB);
            this.TopPN.Dock = System.Windows.Forms.DockStyle.Top;
            this.TopPN.Location = new System.Drawing.Point(0, 0);
            this.TopPN.Name = "TopPN";
            this.TopPN.Size = new System.Drawing.Size(584, 30);
            this.TopPN.TabIndex = 4;
            // 
            // EndpointUrlCB
            // 
            this.EndpointUrlCB.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.EndpointUrlCB.FormattingEnabled = true;
            this.EndpointUrlCB.Location = new System.Drawing.Point(50, 4);
            this.EndpointUrlCB.Name = "EndpointUrlCB";
            this.EndpointUrlCB.Size = new System.Drawing.Size(531, 21);
            this.EndpointUrlCB.TabIndex = 1;
            // 
            // MachineNameLB
            // 
            this.MachineNameLB.Dock = System.Windows.Forms.DockStyle.Left;
            this.MachineNameLB.Location = new System.Drawing.Point(0, 0);
            this.MachineNameLB.Name = "MachineNameLB";
            this.MachineNameLB.Size = new System.Drawing.Size(44, 30);
            this.MachineNameLB.TabIndex = 0;
            this.MachineNameLB.Text = "Server";
            this.MachineNameLB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // UseXmlCheckBox
            // 
            this.UseXmlCheckBox.AutoSize = true;
            this.UseXmlCheckBox.Location = new System.Drawing.Point(84, 6);
            this.UseXmlCheckBox.Name = "UseXmlCheckBox";
            this.UseXmlCheckBox.Size = new System.Drawing.Size(148, 17);
            this.UseXmlCheckBox.TabIndex = 3;
            this.UseXmlCheckBox.Text = "Use XML When Available";
            this.UseXmlCheckBox.UseVisualStyleBackColor = true;
            // 
            // GetEndpointsDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 362);
            this.Controls.Add(this.MainPN);
            this.Controls.Add(this.BottomPN);
            this.Name = "GetEndpointsDlg";
            this.RightToLeftLayout = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Get Endpoints";
            this.BottomPN.ResumeLayout(false);
            this.BottomPN.PerformLayout();
            this.MainPN.ResumeLayout(false);
            this.TopPN.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel BottomPN;
        private System.Windows.Forms.Button CancelBTN;
        private System.Windows.Forms.Button DiscoverBTN;
        private System.Windows.Forms.Button OkBTN;
        private System.Windows.Forms.Panel MainPN;
        private System.Windows.Forms.Label MachineNameLB;
        private System.Windows.Forms.ComboBox EndpointUrlCB;
        private System.Windows.Forms.Panel TopPN;
        private System.Windows.Forms.ListView EndpointsLV;
        private System.Windows.Forms.ColumnHeader EndpointUrlCH;
        private System.Windows.Forms.ColumnHeader SecurityPolicyCH;
        private System.Windows.Forms.ColumnHeader SecurityModeCH;
        private System.Windows.Forms.ColumnHeader TransportProfileCH;
        private System.Windows.Forms.CheckBox UseXmlCheckBox;
    }
}
