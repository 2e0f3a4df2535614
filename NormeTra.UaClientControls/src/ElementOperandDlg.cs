using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NormeTra.UaBase;

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// Lets the user pick the element of a content filter that an element operand refers to.
    /// </summary>
    public class ElementOperandDlg : Form
    {
        #region Private Fields
        private IContainer components;
        private Label ElementLB;
        private ComboBox ElementCB;
        private Panel BottomPN;
        private Button OkBTN;
        private Button CancelBTN;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates an empty form.
        /// </summary>
        public ElementOperandDlg()
        {
            InitializeComponent();

            Icon = GuiUtils.GetDefaultIcon();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="filter">The content filter.</param>
        /// <param name="index">The index of the element that holds the operand; it cannot refer to itself.</param>
        /// <param name="operand">The operand to edit.</param>
        /// <returns>The edited operand, or null on cancel.</returns>
        public ElementOperand ShowDialog(ContentFilter filter, int index, ElementOperand operand)
        {
            // Both arguments are required; operand is edited in place.
            if (filter == null) throw new ArgumentNullException(nameof(filter));
            if (operand == null) throw new ArgumentNullException(nameof(operand));

            ElementCB.Items.Clear();

            for (int ii = 0; ii < filter.Elements.Count; ii++)
            {
                // The element that holds the operand is left out, so the list positions differ
                // from element indices after it. With 4 elements and index 1 the items are [0],
                // [2] and [3], and element 2 is at position 1.
                if (ii == index)
                {
                    continue;
                }

                ElementCB.Items.Add(new ElementItem(ii, filter.Elements[ii]));

                if (ii == operand.Index)
                {
                    // Selects the item just added, which is the element the operand already refers
                    // to.
                    ElementCB.SelectedIndex = ElementCB.Items.Count - 1;
                }
            }

            // An operand that names no other element starts on the first one.
            if (ElementCB.SelectedIndex < 0 && ElementCB.Items.Count > 0)
            {
                ElementCB.SelectedIndex = 0;
            }

            // Only OK applies the choice; Cancel or closing the window returns null and leaves
            // operand unchanged.
            if (ShowDialog() != DialogResult.OK)
            {
                return null;
            }

            ElementItem item = ElementCB.SelectedItem as ElementItem;

            // No item is selected when the filter has no element besides the one at index.
            if (item == null)
            {
                return null;
            }

            // The filter index kept in the item is stored, not the list position, and the same
            // operand instance is returned.
            operand.Index = (uint)item.Index;
            return operand;
        }
        #endregion

        #region ElementItem Class
        /// <summary>
        /// An element of the filter with its index, shown as "[index] element".
        /// </summary>
        private class ElementItem
        {
            public ElementItem(int index, ContentFilterElement element)
            {
                Index = index;
                Element = element;
            }

            public int Index { get; private set; }
            public ContentFilterElement Element { get; private set; }

            public override string ToString()
            {
                return String.Format("[{0}] {1}", Index, Element);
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
            this.ElementLB = new Label();
            this.ElementCB = new ComboBox();
            this.BottomPN = new Panel();
            this.OkBTN = new Button();
            this.CancelBTN = new Button();
            this.BottomPN.SuspendLayout();
            this.SuspendLayout();
            // 
            // ElementLB
            // 
            this.ElementLB.AutoSize = true;
            this.ElementLB.Location = new Point(4, 9);
            this.ElementLB.Name = "ElementLB";
            this.ElementLB.Size = new Size(45, 13);
            this.ElementLB.TabIndex = 0;
            this.ElementLB.Text = "Element";
            // 
            // ElementCB
            // 
            this.ElementCB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ElementCB.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ElementCB.Location = new Point(60, 6);
            this.ElementCB.Name = "ElementCB";
            this.ElementCB.Size = new Size(320, 21);
            this.ElementCB.TabIndex = 1;
            // 
            // BottomPN
            // 
            this.BottomPN.Controls.Add(this.OkBTN);
            this.BottomPN.Controls.Add(this.CancelBTN);
            this.BottomPN.Dock = DockStyle.Bottom;
            this.BottomPN.Location = new Point(0, 35);
            this.BottomPN.Name = "BottomPN";
            this.BottomPN.Size = new Size(384, 31);
            this.BottomPN.TabIndex = 2;
            // 
            // OkBTN
            // 
            this.OkBTN.DialogResult = DialogResult.OK;
            this.OkBTN.Location = new Point(4, 4);
            this.OkBTN.Name = "OkBTN";
            this.OkBTN.Size = new Size(75, 23);
            this.OkBTN.TabIndex = 0;
            this.OkBTN.Text = "OK";
            this.OkBTN.UseVisualStyleBackColor = true;
            // 
            // CancelBTN
            // 
            this.CancelBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.CancelBTN.DialogResult = DialogResult.Cancel;
            this.CancelBTN.Location = new Point(305, 4);
            this.CancelBTN.Name = "CancelBTN";
            this.CancelBTN.Size = new Size(75, 23);
            this.CancelBTN.TabIndex = 1;
            this.CancelBTN.Text = "Cancel";
            this.CancelBTN.UseVisualStyleBackColor = true;
            // 
            // ElementOperandDlg
            // 
            this.AcceptButton = this.OkBTN;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.CancelBTN;
            this.ClientSize = new Size(384, 66);
            this.Controls.Add(this.ElementLB);
            this.Controls.Add(this.ElementCB);
            this.Controls.Add(this.BottomPN);
            this.MinimumSize = new Size(300, 100);
            this.Name = "ElementOperandDlg";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Element Operand";
            this.BottomPN.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
