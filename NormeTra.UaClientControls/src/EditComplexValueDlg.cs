/*
 * Hosts the complex-value editor control in a modal form and returns the edited value, or null
 * when the form closes without OK. Each ShowDialog overload sets the caption, resets or sets the
 * session, and loads the value into the control. It then calls the ValueChanged handler directly,
 * so Back and Set Type match the control's state before the form opens. OK closes the form only
 * after the control's EndEdit succeeds, and every other way of closing yields null.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NormeTra.UaBase;

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// Allows the user to edit a complex value.
    /// </summary>
    public class EditComplexValueDlg : Form
    {
        #region Private Fields
        private IContainer components;
        private Panel MainPN;
        private EditComplexValueCtrl ValueCTRL;
        private Panel BottomPN;
        private FlowLayoutPanel ButtonsPN;
        private Button CancelBTN;
        private Button OkBTN;
        private Button BackBTN;
        private Button SetTypeBTN;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates an empty form.
        /// </summary>
        public EditComplexValueDlg()
        {
            InitializeComponent();

            Icon = GuiUtils.GetDefaultIcon();

            // CancelBTN already carries DialogResult.Cancel, so this makes Escape close the form
            // the same way.
            CancelButton = CancelBTN;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        public object ShowDialog(string name, object value, string caption, bool readOnly)
        {
            if (!string.IsNullOrEmpty(caption))
            {
                Text = caption;
            }

            // Read-only views hide OK, and only OkBTN_Click sets an OK result, so a read-only call
            // always returns null.
            OkBTN.Visible = !readOnly;
            ValueCTRL.ChangeSession(null);
            // The raw object is wrapped in a Variant with no type info, and the result is
            // unwrapped through Value, so an edited null value cannot be told apart from a cancel.
            ValueCTRL.ShowValue(name, new Variant(value, null), null, readOnly);
            // Called directly with null event args to set Back and Set Type visibility for the
            // newly loaded value; the handler does not read its arguments.
            ValueCTRL_ValueChanged(this, null);

            // show dialog
            if (ShowDialog() != DialogResult.OK)
            {
                return null;
            }

            // return results.
            return ValueCTRL.GetValue().Value;
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        public Variant? ShowDialog(string name, Variant value, TypeInfo expectedType, string caption, bool readOnly)
        {
            if (!string.IsNullOrEmpty(caption))
            {
                Text = caption;
            }

            OkBTN.Visible = !readOnly;
            ValueCTRL.ChangeSession(null);
            // Here the caller supplies the Variant and its expected type directly, and the
            // nullable return separates a cancel (null) from any edited Variant.
            ValueCTRL.ShowValue(name, value, expectedType, readOnly);
            ValueCTRL_ValueChanged(this, null);

            // show dialog
            if (ShowDialog() != DialogResult.OK)
            {
                return null;
            }

            // return results.
            return ValueCTRL.GetValue();
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        public object ShowDialog(Session session, string name, NodeId nodeId, ModelHandle handle, string caption)
        {
            if (!string.IsNullOrEmpty(caption))
            {
                Text = caption;
            }

            OkBTN.Visible = true;
            // Uses the caller's session, while the other overloads clear it, and the mapped value
            // is always opened editable.
            ValueCTRL.ChangeSession(session);
            ValueCTRL.ShowMappedValue(name, nodeId, handle, false);
            ValueCTRL_ValueChanged(this, null);

            // show dialog
            if (ShowDialog() != DialogResult.OK)
            {
                return null;
            }

            // return results.
            return ValueCTRL.GetValue();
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
                // Both buttons follow the control's current state; this runs on every ValueChanged
                // and once at the start of each ShowDialog.
                BackBTN.Visible = ValueCTRL.CanGoBack;
                SetTypeBTN.Visible = ValueCTRL.CanChangeType;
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

        private void OkBTN_Click(object sender, EventArgs e)
        {
            try
            {
                // EndEdit runs before the result is set, so if it throws, the exception dialog is
                // shown and the form stays open for correction.
                ValueCTRL.EndEdit();
                DialogResult = DialogResult.OK;
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        private void SetTypeBTN_Click(object sender, EventArgs e)
        {
            try
            {
                ValueCTRL.SetType();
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
            this.OkBTN = new Button();
            this.BackBTN = new Button();
            this.SetTypeBTN = new Button();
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
            this.MainPN.Location = new Point(0, 0);
            this.MainPN.Name = "MainPN";
            this.MainPN.Size = new Size(584, 334);
            this.MainPN.TabIndex = 1;
            // 
            // ValueCTRL
            // 
            this.ValueCTRL.Dock = DockStyle.Fill;
            this.ValueCTRL.Location = new Point(0, 0);
            this.ValueCTRL.Name = "ValueCTRL";
            this.ValueCTRL.Size = new Size(584, 334);
            this.ValueCTRL.TabIndex = 0;
            this.ValueCTRL.ValueChanged += new EventHandler(this.ValueCTRL_ValueChanged);
            // 
            // BottomPN
            // 
            this.BottomPN.Controls.Add(this.ButtonsPN);
            this.BottomPN.Dock = DockStyle.Bottom;
            this.BottomPN.Location = new Point(0, 334);
            this.BottomPN.Name = "BottomPN";
            this.BottomPN.Size = new Size(584, 28);
            this.BottomPN.TabIndex = 0;
            // 
            // ButtonsPN
            // 
            this.ButtonsPN.Controls.Add(this.CancelBTN);
            this.ButtonsPN.Controls.Add(this.OkBTN);
            this.ButtonsPN.Controls.Add(this.BackBTN);
            this.ButtonsPN.Controls.Add(this.SetTypeBTN);
            this.ButtonsPN.Dock = DockStyle.Right;
            this.ButtonsPN.Location = new Point(-74, 0);
            this.ButtonsPN.Name = "ButtonsPN";
            this.ButtonsPN.RightToLeft = RightToLeft.Yes;
            this.ButtonsPN.Size = new Size(658, 28);
            this.ButtonsPN.TabIndex = 0;
            // 
            // CancelBTN
            // 
            this.CancelBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.CancelBTN.DialogResult = DialogResult.Cancel;
            this.CancelBTN.Location = new Point(585, 3);
            this.CancelBTN.Margin = new Padding(3, 3, 0, 3);
            this.CancelBTN.Name = "CancelBTN";
            this.CancelBTN.RightToLeft = RightToLeft.Yes;
            this.CancelBTN.Size = new Size(70, 23);
            this.CancelBTN.TabIndex = 0;
            this.CancelBTN.Text = "Cancel";
            this.CancelBTN.UseVisualStyleBackColor = true;
            // 
            // OkBTN
            // 
            this.OkBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.OkBTN.Location = new Point(512, 3);
            this.OkBTN.Margin = new Padding(3, 3, 0, 3);
            this.OkBTN.Name = "OkBTN";
            this.OkBTN.Size = new Size(70, 23);
            this.OkBTN.TabIndex = 4;
            this.OkBTN.Text = "OK";
            this.OkBTN.UseVisualStyleBackColor = true;
            this.OkBTN.Click += new EventHandler(this.OkBTN_Click);
            // 
            // BackBTN
            // 
            this.BackBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.BackBTN.Location = new Point(439, 3);
            this.BackBTN.Margin = new Padding(3, 3, 0, 3);
            this.BackBTN.Name = "BackBTN";
            this.BackBTN.Size = new Size(70, 23);
            this.BackBTN.TabIndex = 3;
            this.BackBTN.Text = "Back";
            this.BackBTN.UseVisualStyleBackColor = true;
            this.BackBTN.Click += new EventHandler(this.BackBTN_Click);
            // 
            // SetTypeBTN
            // 
            this.SetTypeBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.SetTypeBTN.Location = new Point(366, 3);
            this.SetTypeBTN.Margin = new Padding(3, 3, 0, 3);
            this.SetTypeBTN.Name = "SetTypeBTN";
            this.SetTypeBTN.RightToLeft = RightToLeft.No;
            this.SetTypeBTN.Size = new Size(70, 23);
            this.SetTypeBTN.TabIndex = 5;
            this.SetTypeBTN.Text = "Set Type...";
            this.SetTypeBTN.UseVisualStyleBackColor = true;
            this.SetTypeBTN.Click += new EventHandler(this.SetTypeBTN_Click);
            // 
            // EditComplexValueDlg
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(584, 362);
            this.Controls.Add(this.MainPN);
            this.Controls.Add(this.BottomPN);
            this.MaximumSize = new Size(3000, 1000);
            this.MinimumSize = new Size(50, 100);
            this.Name = "EditComplexValueDlg";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Edit Value";
            this.MainPN.ResumeLayout(false);
            this.BottomPN.ResumeLayout(false);
            this.ButtonsPN.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
