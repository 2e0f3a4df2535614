/*
 * A modal dialog for editing one element of a content filter. ShowDialog loads the element's
 * operator into the combo box and each operand into a list view row, keeping the operand object in
 * the row's Tag. It then runs the form and, on OK, builds a new element from the rows' Tags.
 * Changing the operator trims or pads the rows to the operand count that
 * FilterOperand.GetOperandCount reports. The menu and double-click handlers open sub-editors on a
 * clone of the selected row's operand and write the result back into that row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NormeTra.UaBase;

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// A dialog used to edit a content filter
    /// </summary>
    public class ContentFilterDlg : Form, ISessionControl
    {
        #region ISessionControl Members

        /// <summary>
        /// Changes the session context associated with the form.
        /// </summary>
        public void ChangeSession(Session session)
        {
            // Kept only to be handed to EditComplexValueDlg when literal or attribute operands are
            // edited.
            m_session = session;
        }       
        #endregion

        private Session m_session;
        /// <summary>
        /// Set by ShowDialog and passed, with m_index, to ElementOperandDlg.
        /// </summary>
        private ContentFilter m_filter;
        /// <summary>
        /// Position of the edited element within m_filter; also gives a new ElementOperand its
        /// default Index.
        /// </summary>
        private int m_index;
        /// <summary>
        /// True while the selected operator reports -1 operands (a variable count);
        /// PopupMenu_Opening reads it.
        /// </summary>
        private bool m_variableArgs;

        public ContentFilterDlg()
        {
            InitializeComponent();
            Icon = GuiUtils.GetDefaultIcon();
                        
            // Preset operator choices; ShowDialog appends the element's own operator if it is not
            // among them.
            OperatorCB.Items.Add(FilterOperator.Equals);
            OperatorCB.Items.Add(FilterOperator.And);
            OperatorCB.Items.Add(FilterOperator.Or);
            OperatorCB.Items.Add(FilterOperator.Not);
            OperatorCB.Items.Add(FilterOperator.Like);
            OperatorCB.Items.Add(FilterOperator.Between);
            OperatorCB.Items.Add(FilterOperator.GreaterThan);
            OperatorCB.Items.Add(FilterOperator.GreaterThanOrEqual);
            OperatorCB.Items.Add(FilterOperator.InList);
            OperatorCB.Items.Add(FilterOperator.IsNull);
            OperatorCB.Items.Add(FilterOperator.LessThan);
            OperatorCB.Items.Add(FilterOperator.LessThanOrEqual);
            OperatorCB.Items.Add(FilterOperator.BitwiseAnd);
            OperatorCB.Items.Add(FilterOperator.BitwiseOr);
            OperatorCB.Items.Add(FilterOperator.Cast);
            OperatorCB.Items.Add(FilterOperator.OfType);
        }

        #region Public Methods
        public ContentFilterElement ShowDialog(
            ContentFilter filter,
            int index)
        {
            if (filter == null) throw new ArgumentNullException(nameof(filter));
            // Valid indexes run from 0 to Count - 1, so a filter of three elements accepts 0, 1 or
            // 2.
            if (index < 0 || filter.Elements.Count <= index) throw new ArgumentException(nameof(index));

            m_filter = filter;
            m_index = index;

            // Clears rows left from an earlier call, since the same form instance can be shown
            // again.
            OperandsLV.Items.Clear();

            ContentFilterElement element = filter.Elements[index];

            for (int ii = 0; ii < element.FilterOperands.Count; ii++)
            {
                // Each operand is unwrapped from its ExtensionObject, and its row is labelled with
                // its position.
                AddItem(ii, ExtensionObject.GetObject<FilterOperand>(element.FilterOperands[ii]));
            }

            // Without this, selecting an operator missing from the preset list would not take
            // effect.
            if (!OperatorCB.Items.Contains(element.FilterOperator))
            {
                OperatorCB.Items.Add(element.FilterOperator);
            }

            // When this changes the selection, SelectedIndexChanged fires and may trim or pad the
            // rows just loaded to fit the operator.
            OperatorCB.SelectedItem = element.FilterOperator;

            foreach (ColumnHeader header in OperandsLV.Columns)
            {
                // A width of -2 asks the list view to auto-size each column.
                header.Width = -2;
            }

            // The passed filter is never written to; on Cancel the caller gets null, on OK a
            // freshly built element.
            if (ShowDialog() == DialogResult.Cancel)
            {
                return null;
            }

            element = new ContentFilterElement();
            
            element.FilterOperator = (FilterOperator)OperatorCB.SelectedItem;
            
            foreach(ListViewItem item in OperandsLV.Items)
            {
                // Rows whose Tag is not a FilterOperand are left out of the result.
                FilterOperand operand = item.Tag as FilterOperand;
                
                if (operand != null)
                {
                    element.FilterOperands.Add(new ExtensionObject(operand));
                }
            }

            return element;
        }

        private ListViewItem AddItem(int index, FilterOperand operand)
        {
            ListViewItem item = new ListViewItem();

            // Creates sub-items 1 and 2 so that UpdateItem can index them.
            item.SubItems.Add(string.Empty);
            item.SubItems.Add(string.Empty);

            UpdateItem(item, index, operand);
            OperandsLV.Items.Add(item);
            return item;
        }

        private void UpdateItem(ListViewItem item, int index, FilterOperand operand)
        {
            // Format "0" gives the plain number, e.g. index 2 shows as "[2]"; sub-item 1 fills the
            // Type column and sub-item 2 the Operand column.
            item.Text = "[" + index.ToString("0") + "]";
            item.SubItems[1].Text = operand.GetType().Name;
            item.SubItems[2].Text = operand.ToString();
            // The Tag is what OK and the edit handlers read, so the row text is only a view of it.
            item.Tag = operand;
        }
        #endregion

        #region Event Handlers

        private void OperatorCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                m_variableArgs = false;

                // GetOperandCount returns -1 for operators that take any number of operands.
                int operandCount = FilterOperand.GetOperandCount((FilterOperator)OperatorCB.SelectedItem);

                if (operandCount == -1)
                {
                    // Keeps the current rows but never fewer than two: 5 rows stay 5, while 1 row
                    // is padded to 2.
                    operandCount = Math.Max(2, OperandsLV.Items.Count);
                    m_variableArgs = true;
                }

                // Removes from the end so the remaining indexes stay valid; with 3 rows and a
                // count of 1, rows 2 and then 1 go.
                for (int ii = OperandsLV.Items.Count - 1; ii >= operandCount; ii--)
                {
                    OperandsLV.Items[ii].Remove();
                }

                for (int ii = OperandsLV.Items.Count; ii < operandCount; ii++)
                {
                    // Padding rows start as literal integer 0 operands.
                    LiteralOperand operand = new LiteralOperand();
                    operand.Value = new Variant((int)0);
                    AddItem(ii, operand);
                }
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        private void LiteralBTN_Click(object sender, EventArgs e)
        {
            try
            {
                if (OperandsLV.SelectedItems.Count > 0)
                {
                    // If the row holds another kind of operand, a new literal 0 replaces it once
                    // the edit is accepted.
                    LiteralOperand operand = OperandsLV.SelectedItems[0].Tag as LiteralOperand;

                    if (operand == null)
                    {
                        operand = new LiteralOperand();
                        operand.Value = new Variant((int)0);
                    }

                    EditComplexValueDlg dlg = new EditComplexValueDlg();

                    dlg.ChangeSession(m_session);
                    dlg.StartPosition = FormStartPosition.Manual;
                    dlg.Size = this.Size;
                    dlg.Location = this.Location;

                    // The editor works on a clone, so cancelling leaves the row's operand
                    // untouched; a non-null result is an ExtensionObject wrapping the edited
                    // operand.
                    object result = dlg.ShowDialog((string)null, (LiteralOperand)operand.Clone(), (string)null, false);

                    if (result != null)
                    {
                        // Uses the row's current position as its label.
                        UpdateItem(OperandsLV.SelectedItems[0], OperandsLV.SelectedItems[0].Index, (LiteralOperand)((ExtensionObject)result).Body);

                        foreach (ColumnHeader header in OperandsLV.Columns)
                        {
                            header.Width = -2;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        private void ElementBTN_Click(object sender, EventArgs e)
        {
            try
            {
                if (OperandsLV.SelectedItems.Count > 0)
                {
                    ElementOperand operand = OperandsLV.SelectedItems[0].Tag as ElementOperand;

                    if (operand == null)
                    {
                        operand = new ElementOperand();
                        // Defaults to the previous element, or 0 when editing the first; with
                        // m_index 3 the Index is 2.
                        operand.Index = (uint)((m_index > 0) ? m_index - 1 : 0);
                    }

                    ElementOperandDlg dlg = new ElementOperandDlg();
                    dlg.StartPosition = FormStartPosition.Manual;
                    dlg.Size = this.Size;
                    dlg.Location = this.Location;

                    // A null return leaves the row as it was.
                    operand = dlg.ShowDialog(m_filter, m_index, (ElementOperand)operand.Clone());

                    if (operand != null)
                    {
                        UpdateItem(OperandsLV.SelectedItems[0], OperandsLV.SelectedItems[0].Index, operand);

                        foreach (ColumnHeader header in OperandsLV.Columns)
                        {
                            header.Width = -2;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        private void AttributeBTN_Click(object sender, EventArgs e)
        {
            try
            {
                if (OperandsLV.SelectedItems.Count > 0)
                {
                    SimpleAttributeOperand operand = OperandsLV.SelectedItems[0].Tag as SimpleAttributeOperand;

                    if (operand == null)
                    {
                        operand = new SimpleAttributeOperand();
                        // A new attribute operand defaults to the Value attribute reached by the
                        // "EventType" browse path on BaseEventType.
                        operand.TypeDefinitionId = ObjectTypeIds.BaseEventType;
                        operand.AttributeId = Attributes.Value;
                        operand.BrowsePath = new QualifiedNameCollection(new QualifiedName[] { (QualifiedName)"EventType" });
                    }

                    EditComplexValueDlg dlg = new EditComplexValueDlg();

                    dlg.ChangeSession(m_session);
                    dlg.StartPosition = FormStartPosition.Manual;
                    dlg.Size = this.Size;
                    dlg.Location = this.Location;

                    object result = dlg.ShowDialog((string)null, (SimpleAttributeOperand)operand.Clone(), (string)null, false);

                    if (result != null)
                    {
                        UpdateItem(OperandsLV.SelectedItems[0], OperandsLV.SelectedItems[0].Index, (SimpleAttributeOperand)((ExtensionObject)result).Body);

                        foreach (ColumnHeader header in OperandsLV.Columns)
                        {
                            header.Width = -2;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        private void OperandsLV_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                // The Edit menu item shares this handler; it acts only on a single selection and
                // dispatches by the type held in Tag.
                if (OperandsLV.SelectedItems.Count != 1)
                {
                    return;
                }

                if (OperandsLV.SelectedItems[0].Tag is LiteralOperand)
                {
                    LiteralBTN_Click(sender, e);
                }

                if (OperandsLV.SelectedItems[0].Tag is ElementOperand)
                {
                    ElementBTN_Click(sender, e);
                }

                if (OperandsLV.SelectedItems[0].Tag is SimpleAttributeOperand)
                {
                    AttributeBTN_Click(sender, e);
                }
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        private void PopupMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Edit is enabled only when exactly one row is selected.
                EditMI.Enabled = OperandsLV.SelectedItems.Count == 1;

                // For variable-count operators, OK and the Element and Attribute items are enabled
                // here.
                if (m_variableArgs)
                {
                    OkBTN.Enabled = true;
                    ElementMI.Enabled = true;
                    AttributeMI.Enabled = true;
                }
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        private void DeleteMI_Click(object sender, EventArgs e)
        {
            try
            {
                // The selection is copied first because removing rows while enumerating
                // SelectedItems would change that collection.
                List<ListViewItem> items = new List<ListViewItem>();

                foreach(ListViewItem item in OperandsLV.SelectedItems)
                {
                    items.Add(item);
                }

                foreach (ListViewItem item in items)
                {
                    // Remaining rows keep their old [n] labels; the returned element follows row
                    // order, not the labels.
                    item.Remove();
                }
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }
        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private Panel BottomPN;
        private Button CancelBTN;
        private Button OkBTN;
        private ToolTip ToolTip;
        private ListView OperandsLV;
        private TableLayoutPanel MonitoredItemPN;
        private Label MonitoringModeLB;
        private ComboBox OperatorCB;
        private ContextMenuStrip PopupMenu;
        private ToolStripMenuItem EditMI;
        private ToolStripMenuItem DeleteMI;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem LiteralMI;
        private ToolStripMenuItem ElementMI;
        private ToolStripMenuItem AttributeMI;

        /// <summary>
        /// Disposes the designer's component container, which owns the tooltip and the context
        /// menu.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the list view's Columns.AddRange order is index, type, operand, which
        /// is why sub-item 1 is the type. It also wires the operator change, double-click and menu
        /// click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ColumnHeader IndexCH;
            ColumnHeader OperandCH;
            ColumnHeader TypeCH;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContentFilterDlg));
            BottomPN = new Panel();
            CancelBTN = new Button();
            OkBTN = new Button();
            ToolTip = new ToolTip(components);
            OperatorCB = new ComboBox();
            OperandsLV = new ListView();
            MonitoredItemPN = new TableLayoutPanel();
            MonitoringModeLB = new Label();
            PopupMenu = new ContextMenuStrip(components);
            EditMI = new ToolStripMenuItem();
            DeleteMI = new ToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripSeparator();
            LiteralMI = new ToolStripMenuItem();
            ElementMI = new ToolStripMenuItem();
            AttributeMI = new ToolStripMenuItem();
            IndexCH = new ColumnHeader();
            OperandCH = new ColumnHeader();
            TypeCH = new ColumnHeader();
            BottomPN.SuspendLayout();
            MonitoredItemPN.SuspendLayout();
            PopupMenu.SuspendLayout();
            SuspendLayout();
            // 
            // IndexCH
            // 
            IndexCH.Text = "";
            IndexCH.Width = 11;
            // 
            // OperandCH
            // 
            OperandCH.Text = "Operand";
            OperandCH.Width = 182;
            // 
            // TypeCH
            // 
            TypeCH.Text = "Type";
            TypeCH.Width = 118;
            // 
            // BottomPN
            // 
            BottomPN.Controls.Add(CancelBTN);
            BottomPN.Controls.Add(OkBTN);
            BottomPN.Dock = DockStyle.Bottom;
            BottomPN.Location = new System.Drawing.Point(0, 333);
            BottomPN.Name = "BottomPN";
            BottomPN.Size = new System.Drawing.Size(384, 29);
            BottomPN.TabIndex = 0;
            // 
            // CancelBTN
            // 
            CancelBTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            CancelBTN.DialogResult = DialogResult.Cancel;
            CancelBTN.Location = new System.Drawing.Point(310, 3);
            CancelBTN.Name = "CancelBTN";
            CancelBTN.Size = new System.Drawing.Size(70, 23);
            CancelBTN.TabIndex = 3;
            CancelBTN.Text = "Cancel";
            ToolTip.SetToolTip(CancelBTN, "Close the dialog.");
            CancelBTN.UseVisualStyleBackColor = true;
            // 
            // OkBTN
            // 
            OkBTN.DialogResult = DialogResult.OK;
            OkBTN.Location = new System.Drawing.Point(3, 3);
            OkBTN.Name = "OkBTN";
            OkBTN.Size = new System.Drawing.Size(70, 23);
            OkBTN.TabIndex = 0;
            OkBTN.Text = "OK";
            ToolTip.SetToolTip(OkBTN, "Create the new monitored items using a synchronous call.");
            OkBTN.UseVisualStyleBackColor = true;
            // 
            // OperatorCB
            // 
            OperatorCB.DropDownStyle = ComboBoxStyle.DropDownList;
            OperatorCB.FormattingEnabled = true;
            OperatorCB.Location = new System.Drawing.Point(57, 3);
            OperatorCB.Name = "OperatorCB";
            OperatorCB.Size = new System.Drawing.Size(129, 21);
            OperatorCB.TabIndex = 10;
            ToolTip.SetToolTip(OperatorCB, "The monitoring mode to use when creating the items.");
            OperatorCB.SelectedIndexChanged += new EventHandler(OperatorCB_SelectedIndexChanged);
            // 
            // OperandsLV
            // 
            OperandsLV.AllowDrop = true;
            OperandsLV.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            OperandsLV.Columns.AddRange(new ColumnHeader[] { IndexCH, TypeCH, OperandCH });
            MonitoredItemPN.SetColumnSpan(OperandsLV, 3);
            OperandsLV.ContextMenuStrip = PopupMenu;
            OperandsLV.FullRowSelect = true;
            OperandsLV.Location = new System.Drawing.Point(3, 30);
            OperandsLV.Name = "OperandsLV";
            OperandsLV.Size = new System.Drawing.Size(378, 300);
            OperandsLV.TabIndex = 20;
            OperandsLV.UseCompatibleStateImageBehavior = false;
            OperandsLV.View = View.Details;
            OperandsLV.DoubleClick += new EventHandler(OperandsLV_DoubleClick);
            // 
            // MonitoredItemPN
            // 
            MonitoredItemPN.ColumnCount = 3;
            MonitoredItemPN.ColumnStyles.Add(new ColumnStyle());
            MonitoredItemPN.ColumnStyles.Add(new ColumnStyle());
            MonitoredItemPN.ColumnStyles.Add(new ColumnStyle());
            MonitoredItemPN.Controls.Add(OperandsLV, 0, 2);
            MonitoredItemPN.Controls.Add(MonitoringModeLB, 0, 0);
            MonitoredItemPN.Controls.Add(OperatorCB, 1, 0);
            MonitoredItemPN.Dock = DockStyle.Fill;
            MonitoredItemPN.Location = new System.Drawing.Point(0, 0);
            MonitoredItemPN.Name = "MonitoredItemPN";
            MonitoredItemPN.RowCount = 3;
            MonitoredItemPN.RowStyles.Add(new RowStyle());
            MonitoredItemPN.RowStyles.Add(new RowStyle());
            MonitoredItemPN.RowStyles.Add(new RowStyle());
            MonitoredItemPN.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            MonitoredItemPN.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            MonitoredItemPN.Size = new System.Drawing.Size(384, 333);
            MonitoredItemPN.TabIndex = 0;
            // 
            // MonitoringModeLB
            // 
            MonitoringModeLB.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            MonitoringModeLB.AutoSize = true;
            MonitoringModeLB.Location = new System.Drawing.Point(3, 0);
            MonitoringModeLB.Name = "MonitoringModeLB";
            MonitoringModeLB.Size = new System.Drawing.Size(48, 27);
            MonitoringModeLB.TabIndex = 9;
            MonitoringModeLB.Text = "Operator";
            MonitoringModeLB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // PopupMenu
            // 
            PopupMenu.Items.AddRange(new ToolStripItem[] { EditMI, DeleteMI, toolStripMenuItem1, LiteralMI, ElementMI, AttributeMI });
            PopupMenu.Name = "PopupMenu";
            PopupMenu.Size = new System.Drawing.Size(131, 120);
            PopupMenu.Opening += new System.ComponentModel.CancelEventHandler(PopupMenu_Opening);
            // 
            // EditMI
            // 
            EditMI.Name = "EditMI";
            EditMI.Size = new System.Drawing.Size(130, 22);
            EditMI.Text = "Edit...";
            EditMI.Click += new EventHandler(OperandsLV_DoubleClick);
            // 
            // DeleteMI
            // 
            DeleteMI.Name = "DeleteMI";
            DeleteMI.Size = new System.Drawing.Size(130, 22);
            DeleteMI.Text = "Delete";
            DeleteMI.Click += new EventHandler(DeleteMI_Click);
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new System.Drawing.Size(127, 6);
            // 
            // LiteralMI
            // 
            LiteralMI.Name = "LiteralMI";
            LiteralMI.Size = new System.Drawing.Size(130, 22);
            LiteralMI.Text = "Literal...";
            LiteralMI.Click += new EventHandler(LiteralBTN_Click);
            // 
            // ElementMI
            // 
            ElementMI.Name = "ElementMI";
            ElementMI.Size = new System.Drawing.Size(130, 22);
            ElementMI.Text = "Element...";
            ElementMI.Click += new EventHandler(ElementBTN_Click);
            // 
            // AttributeMI
            // 
            AttributeMI.Name = "AttributeMI";
            AttributeMI.Size = new System.Drawing.Size(130, 22);
            AttributeMI.Text = "Attribute...";
            AttributeMI.Click += new EventHandler(AttributeBTN_Click);
            // 
            // ContentFilterDlg
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(384, 362);
            Controls.Add(MonitoredItemPN);
            Controls.Add(BottomPN);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "ContentFilterDlg";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Content Filter";
            BottomPN.ResumeLayout(false);
            MonitoredItemPN.ResumeLayout(false);
            MonitoredItemPN.PerformLayout();
            PopupMenu.ResumeLayout(false);
            ResumeLayout(false);
        }
        #endregion
    }
}
