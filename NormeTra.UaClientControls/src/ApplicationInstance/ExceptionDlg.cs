using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Displays an exception, its status code and the exceptions that caused it.
    /// </summary>
    public class ExceptionDlg : Form
    {
        #region Private Fields
        private IContainer components;
        private TextBox MessageTB;
        private Panel BottomPN;
        private Button CloseBTN;
        private CheckBox ShowStackTracesCK;
        private Exception m_exception;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates an empty form.
        /// </summary>
        public ExceptionDlg()
        {
            InitializeComponent();

            Icon = GuiUtils.GetDefaultIcon();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Shows the exception in a modal dialog.
        /// </summary>
        /// <param name="caption">The caption; null uses the caption of the designer.</param>
        /// <param name="e">The exception.</param>
        public static void Show(string caption, Exception e)
        {
            // A modal form is not disposed when it closes, so the using block disposes it.
            using (ExceptionDlg dialog = new ExceptionDlg())
            {
                dialog.ShowDialog(caption, e);
            }
        }

        /// <summary>
        /// Shows the exception.
        /// </summary>
        /// <param name="caption">The caption.</param>
        /// <param name="e">The exception.</param>
        public void ShowDialog(string caption, Exception e)
        {
            // A null or empty caption keeps the designer caption "Error".
            if (!String.IsNullOrEmpty(caption))
            {
                Text = caption;
            }

            m_exception = e;
            // The text is always built without stack traces first; the check box rebuilds it while
            // the dialog is open.
            ShowText(false);
            ShowDialog();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Writes the exception and its inner exceptions into the text box.
        /// </summary>
        private void ShowText(bool showStackTraces)
        {
            StringBuilder buffer = new StringBuilder();

            // Walks from the outermost exception to the innermost cause, so the first entry is
            // what the caller caught.
            for (Exception e = m_exception; e != null; e = e.InnerException)
            {
                // The blank-line separator goes only between entries, never before the first.
                if (buffer.Length > 0)
                {
                    buffer.Append("\r\n\r\n");
                }

                // A status exception carries the status code the server or stack reported.
                StatusException sre = e as StatusException;

                if (sre != null)
                {
                    buffer.AppendFormat("[{0}] ", sre.StatusCode);
                }

                buffer.AppendFormat("{0} ({1})", e.Message, e.GetType().Name);

                if (showStackTraces && !String.IsNullOrEmpty(e.StackTrace))
                {
                    buffer.Append("\r\n");
                    // A multiline TextBox breaks lines only on "\r\n". The first Replace turns a
                    // lone "\n" into "\r\n" but turns an existing "\r\n" into "\r\r\n", which the
                    // second Replace restores: "a\r\nb" becomes "a\r\r\nb", then "a\r\nb".
                    buffer.Append(e.StackTrace.Replace("\n", "\r\n").Replace("\r\r\n", "\r\n"));
                }
            }

            MessageTB.Text = buffer.ToString();
            // Moves the caret to the start with nothing selected, so the box opens at the top of
            // the text.
            MessageTB.Select(0, 0);
        }
        #endregion

        #region Event Handlers
        private void ShowStackTracesCK_CheckedChanged(object sender, EventArgs e)
        {
            ShowText(ShowStackTracesCK.Checked);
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
            this.MessageTB = new TextBox();
            this.BottomPN = new Panel();
            this.ShowStackTracesCK = new CheckBox();
            this.CloseBTN = new Button();
            this.BottomPN.SuspendLayout();
            this.SuspendLayout();
            // 
            // MessageTB
            // 
            this.MessageTB.BackColor = SystemColors.Window;
            this.MessageTB.Dock = DockStyle.Fill;
            this.MessageTB.Location = new Point(0, 0);
            this.MessageTB.Multiline = true;
            this.MessageTB.Name = "MessageTB";
            this.MessageTB.ReadOnly = true;
            this.MessageTB.ScrollBars = ScrollBars.Both;
            this.MessageTB.Size = new Size(584, 233);
            this.MessageTB.TabIndex = 1;
            this.MessageTB.WordWrap = false;
            // 
            // BottomPN
            // 
            this.BottomPN.Controls.Add(this.ShowStackTracesCK);
            this.BottomPN.Controls.Add(this.CloseBTN);
            this.BottomPN.Dock = DockStyle.Bottom;
            this.BottomPN.Location = new Point(0, 233);
            this.BottomPN.Name = "BottomPN";
            this.BottomPN.Size = new Size(584, 31);
            this.BottomPN.TabIndex = 0;
            // 
            // ShowStackTracesCK
            // 
            this.ShowStackTracesCK.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.ShowStackTracesCK.AutoSize = true;
            this.ShowStackTracesCK.Location = new Point(4, 8);
            this.ShowStackTracesCK.Name = "ShowStackTracesCK";
            this.ShowStackTracesCK.Size = new Size(116, 17);
            this.ShowStackTracesCK.TabIndex = 1;
            this.ShowStackTracesCK.Text = "Show Stack Traces";
            this.ShowStackTracesCK.UseVisualStyleBackColor = true;
            this.ShowStackTracesCK.CheckedChanged += new EventHandler(this.ShowStackTracesCK_CheckedChanged);
            // 
            // CloseBTN
            // 
            this.CloseBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.CloseBTN.DialogResult = DialogResult.Cancel;
            this.CloseBTN.Location = new Point(506, 4);
            this.CloseBTN.Name = "CloseBTN";
            this.CloseBTN.Size = new Size(75, 23);
            this.CloseBTN.TabIndex = 0;
            this.CloseBTN.Text = "Close";
            this.CloseBTN.UseVisualStyleBackColor = true;
            // 
            // ExceptionDlg
            // 
            this.AcceptButton = this.CloseBTN;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.CloseBTN;
            this.ClientSize = new Size(584, 264);
            this.Controls.Add(this.MessageTB);
            this.Controls.Add(this.BottomPN);
            this.MinimumSize = new Size(300, 150);
            this.Name = "ExceptionDlg";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Error";
            this.BottomPN.ResumeLayout(false);
            this.BottomPN.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
