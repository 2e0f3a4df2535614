/*
 * Edits an event filter in a modal WinForms dialog with two lists: the select clauses, each a
 * SimpleAttributeOperand, and the where clauses, each a ContentFilterElement. Each row keeps its
 * operand or element in its Tag. ShowDialog loads the rows, runs the form, and on OK builds a new
 * ItemEventFilter from the Tags in row order. Rows are added through browse dialogs or by dropping
 * serialized reference lists, changed in sub-dialogs, and deleted from context menus. The stored
 * session supplies display names and is handed to every child dialog, and a modeless browse dialog
 * kept in m_dialog is closed when this form closes.
 */
using System;
using System.Windows.Forms;
using NormeTra.UaBase;
using NormeTra.UaClient;
using System.Xml;
using System.IO;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace NormeTra.UaClient.Controls
{
	/// <summary>
	/// A dialog used to edit an event filter.
	/// </summary>
	public class EventFilterDlg : System.Windows.Forms.Form, ISessionControl
	{
		#region Private Methods
		/// <summary>
		/// Sets the session that the control is browsing.
		/// </summary>
		/// <param name="session">A session from the Sessions managed by an SessionsCTRL control.</param>
		public void ChangeSession(Session session)
		{
			// Only stores the session; rows already shown keep the type text computed when they
			// were last updated.
			m_session = session;
		}

		/// <summary>
		/// Displays the model for editing.
		/// </summary>
		/// <param name="filter">An event filter with one or more select clauses.</param>
		public ItemEventFilter ShowDialog(ItemEventFilter filter)
		{
			if (filter == null)
			{
				throw new ArgumentNullException("filter");
			}

			// load filter.
			for (int ii = 0; ii < filter.SelectClauses.Count; ii++)
			{
				// The loop index becomes the bracketed row label, so row n shows "[n]".
				AddSelectClause(ii, filter.SelectClauses[ii]);
			}

			foreach (ColumnHeader column in SelectClauseLV.Columns)
			{
				// A width of -2 makes the ListView size the column to fit its header text.
				column.Width = -2;
			}

			for (int ii = 0; ii < filter.WhereClauses.Count; ii++)
			{
				AddWhereClause(ii, filter.WhereClauses[ii]);
			}

			foreach (ColumnHeader column in WhereClauseLV.Columns)
			{
				column.Width = -2;
			}

			// check that the user did not cancel the dialog.
			if (ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
			{
				// On cancel the caller's filter is not replaced, but UpdateSelectClause may
				// already have filled in a missing TypeDefinitionId on its select operands.
				return null;
			}

			// create result.
			ItemEventFilter result = new ItemEventFilter();

			// The result holds the very objects stored in the Tags, in current list order, so
			// added, edited and deleted rows are all reflected, and rows loaded at the start are
			// the caller's own instances.
			foreach (ListViewItem item in SelectClauseLV.Items)
			{
				result.SelectClauses.Add((SimpleAttributeOperand)item.Tag);
			}

			foreach (ListViewItem item in WhereClauseLV.Items)
			{
				result.WhereClauses.Add((ContentFilterElement)item.Tag);
			}

			// return results.
			return result;
		}

		private ListViewItem AddSelectClause(int index, SimpleAttributeOperand operand)
		{
			ListViewItem item = new ListViewItem();
			// Two empty sub-items make SubItems[1] and SubItems[2] exist before UpdateSelectClause
			// writes to them.
			item.SubItems.Add(String.Empty);
			item.SubItems.Add(String.Empty);
			UpdateSelectClause(item, index, operand);
			SelectClauseLV.Items.Add(item);
			return item;
		}

		private void UpdateSelectClause(ListViewItem item, int index, SimpleAttributeOperand operand)
		{
			// A missing type definition is set to BaseEventType on the operand itself, not on a
			// copy made for display.
			if (operand.TypeDefinitionId == null)
			{
				operand.TypeDefinitionId = ObjectTypeIds.BaseEventType;
			}

			item.Text = "[" + index.ToString("0") + "]";
			// With a session the cache turns the NodeId into a display name; without one the raw
			// NodeId text is shown.
			item.SubItems[1].Text = (m_session != null) ? m_session.Cache.GetDisplayText(operand.TypeDefinitionId) : operand.TypeDefinitionId.ToString();
			item.SubItems[2].Text = AbsoluteName.ToString(operand.BrowsePath); 
			// The Tag is what ShowDialog and Select_EditMI_Click read back as the operand for this
			// row.
			item.Tag = operand;
		}

		private ListViewItem AddWhereClause(int index, ContentFilterElement element)
		{
			ListViewItem item = new ListViewItem();
			// Where rows need just one extra cell, for the element text.
			item.SubItems.Add(String.Empty);
			UpdateWhereClause(item, index, element);
			WhereClauseLV.Items.Add(item);
			return item;
		}

		private void UpdateWhereClause(ListViewItem item, int index, ContentFilterElement element)
		{
			item.Text = "[" + index.ToString("0") + "]";
			// The session is passed through so the element text can use display names when a
			// session is set.
			item.SubItems[1].Text = ItemEventFilter.ToString(m_session, element);
			item.Tag = element;
		}

		/// <summary>
		/// Creates an simple attribute operand from a browse path.
		/// </summary>
		/// <param name="references">The references.</param>
		/// <returns>A new instance of the simple attribute operand.</returns>
		private static SimpleAttributeOperand CreateSimpleAttributeOperandFromReferences(List<ReferenceDescription> references)
		{
			// references[0] is the node that was picked, and later entries lead up towards its
			// type. An empty list throws there, and the calling handlers catch that and show it.
			SimpleAttributeOperand operand = new SimpleAttributeOperand();

			// A picked Variable selects its Value attribute; objects and object types select their
			// NodeId attribute.
			operand.AttributeId = ((references[0].NodeClass == NodeClass.Variable)?Attributes.Value:Attributes.NodeId);

			if (references.Count > 1)
			{
				int start = 0;

				// Example: [Severity (Variable), BaseEventType (ObjectType)] stops at start 1, so
				// the type is BaseEventType and the path is [Severity]. If no ObjectType is
				// present, start ends at Count, every name goes into the path and the type stays
				// unset.
				for (start = 0; start < references.Count; start++)
				{
					if (references[start].NodeClass == NodeClass.ObjectType)
					{
						operand.TypeDefinitionId = (NodeId)references[start].NodeId;
						break;
					}
				}

				// Walking back from the entry just below the type orders the path from the type
				// down to the picked node.
				for (int ii = start-1; ii >= 0; ii--)
				{
					operand.BrowsePath.Add(references[ii].BrowseName);
				}
			}

			return operand;
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Reuses a single modeless BrowseDlg, creating it and hooking its closing event only when
		/// none is open.
		/// </summary>
		private void BrowseBTN_Click(object sender, EventArgs e)
		{
			try
			{
				// check if the dialog is already showing.
				BrowseDlg dialog = m_dialog;

				// show the dialog.
				if (dialog == null)
				{
					dialog = new BrowseDlg();
					// Lets Browse_FormClosing clear m_dialog, so the next click builds a fresh
					// dialog.
					dialog.FormClosing += Browse_FormClosing;
					dialog.Show(m_session, ObjectTypeIds.BaseEventType, ReferenceTypeIds.HierarchicalReferences, (uint)(NodeClass.Object | NodeClass.Variable | NodeClass.ObjectType));
					m_dialog = dialog;
				}

				// update the location and size.
				dialog.ChangeSession(m_session);
				dialog.StartPosition = FormStartPosition.Manual;
				// Places the browser to the left of this form when there is room. For example, X
				// 500 with width 300 gives 200, while X 200 gives 0.
				dialog.Location = new System.Drawing.Point((Location.X > dialog.Size.Width)?Location.X-dialog.Size.Width:0, Location.Y);
				// The browser takes this form's size.
				dialog.Size = new System.Drawing.Size(Size.Width, Size.Height);
				dialog.BringToFront();
			}
			catch (Exception exception)
			{
				ExceptionDlg.Show(Text, exception);
			}
		}
		
		/// <summary>
		/// Handles a form closing event.
		/// </summary>
		private void Browse_FormClosing(object sender, FormClosingEventArgs e)
		{
			// check if this is the current folder dialog.
			if (m_dialog == sender)
			{
				// The sender is compared so that only the tracked dialog clears the field.
				m_dialog = null;
			}
		}

		/// <summary>
		/// Handles a form closing event.
		/// </summary>
		private void EventFilterDlg_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (m_dialog != null)
			{
				// Closes the modeless browser along with this form.
				m_dialog.Close();
			}

		}
		#endregion

		#region DragDrop Event Handlers
		private void EventFilterDlg_DragEnter(object sender, DragEventArgs e)
		{
			// Only string data is accepted; for anything else the effect stays None and the drop
			// is refused.
			if (e.Data.GetDataPresent(typeof(System.String)))
			{
				e.Effect = DragDropEffects.Copy;
			}
		}

		private void EventFilterDlg_DragDrop(object sender, DragEventArgs e)
		{
			// Both lists share this handler, and the sender below decides which list receives the
			// new row.
			string text = (string)e.Data.GetData(typeof(System.String));

			try
			{
				// DTD processing is prohibited and no resolver is set, so external entities are
				// not fetched while the XML is read.
				using (XmlReader reader = new XmlTextReader(new System.IO.StringReader(text)) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
				{
					// Malformed XML or a different type makes ReadObject throw, which ends in the
					// error message below.
					ReferenceDescriptionCollection references = (ReferenceDescriptionCollection)new DataContractSerializer(typeof(ReferenceDescriptionCollection)).ReadObject(reader);
					SimpleAttributeOperand operand = new SimpleAttributeOperand();

					// Unlike CreateSimpleAttributeOperandFromReferences, the last entry is always
					// taken as the type. With one entry the node is its own type and the path is
					// empty.
					operand.TypeDefinitionId = (NodeId)references[references.Count - 1].NodeId;
					operand.AttributeId = ((references[0].NodeClass == NodeClass.Variable)?Attributes.Value:Attributes.NodeId);

					if (references.Count > 1)
					{
						// Entries from second-to-last down to 0 form the path. For example,
						// [Severity, BaseEventType] gives the path [Severity].
						for (int ii = references.Count - 2; ii >= 0; ii--)
						{
							operand.BrowsePath.Add(references[ii].BrowseName);
						}
					}

					// add new select clause.
					if (sender == SelectClauseLV)
					{
						// Appended with the next index as its label; the columns are not resized
						// here.
						AddSelectClause(SelectClauseLV.Items.Count, operand);
					}

					// add new where clause.
					if (sender == WhereClauseLV)
					{
						ContentFilterElement element = new ContentFilterElement();

						// check if operand is not an object type.
						// if the operand is an object type, must check it is equal to the type.
						if (references[0].NodeClass != NodeClass.ObjectType)
						{
							element.FilterOperator = FilterOperator.Equals;
							element.FilterOperands.Add(new ExtensionObject(operand));

                            element.FilterOperands.Add(new ExtensionObject(new LiteralOperand()
							{
								Value = new Variant(1)
							}));
						}
						else
						{
							element.FilterOperator = FilterOperator.OfType;

							element.FilterOperands.Add(new ExtensionObject(new LiteralOperand()
							{
								Value = new Variant((NodeId)references[0].NodeId)
							}));
						}

						// add element.
						AddWhereClause(WhereClauseLV.Items.Count, element);

						// add the join elements.
						if (WhereClauseLV.Items.Count > 1)
						{
							ContentFilterElement join = new ContentFilterElement();

							join.FilterOperator = FilterOperator.And;
							
							join.FilterOperands.Add(new ExtensionObject(new ElementOperand()
							{
								Index = (uint)(WhereClauseLV.Items.Count-2)
							}));

							join.FilterOperands.Add(new ExtensionObject(new ElementOperand()
							{
								Index = (uint)(WhereClauseLV.Items.Count-1)
							}));
							
							AddWhereClause(WhereClauseLV.Items.Count, join);								
						}						
					}
				}
			}
			catch
			{
				// Any failure while reading or building the clause ends here instead of
				// propagating out of the drop.
				MessageDialog.Show(this, "Do not recognize the data dropped in the control.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion

		#region SelectMenu Event Handlers
		private void Select_AddMI_Click(object sender, EventArgs e)
		{
			try
			{
				BrowseDlg dialog = new BrowseDlg();
				dialog.StartPosition = FormStartPosition.CenterParent;
				// The modal browser matches this form's width and is at least 400 pixels tall.
				dialog.Size = new System.Drawing.Size(Width, Math.Max(400, Height));
				dialog.Location = Location;

				List<ReferenceDescription> references = dialog.ShowDialog(m_session, ObjectTypeIds.BaseEventType, ReferenceTypeIds.HierarchicalReferences, (uint)(NodeClass.Object | NodeClass.Variable | NodeClass.ObjectType), null);

				// A null list means the browse dialog was cancelled.
				if (references == null)
				{
					return;
				}

				SimpleAttributeOperand operand = CreateSimpleAttributeOperandFromReferences(references);

				AddSelectClause(SelectClauseLV.Items.Count, operand);

				foreach (ColumnHeader column in SelectClauseLV.Columns)
				{
					column.Width = -2;
				}
			}
			catch (Exception exception)
			{
				ExceptionDlg.Show(Text, exception);
			}
		}

		private void Select_EditMI_Click(object sender, EventArgs e)
		{
			try
			{
				// Editing needs exactly one selected row; otherwise nothing happens.
				if (SelectClauseLV.SelectedItems.Count != 1)
				{
					return;
				}

				ListViewItem item = SelectClauseLV.SelectedItems[0];
				SimpleAttributeOperand operand = (SimpleAttributeOperand)item.Tag;

				EditComplexValueDlg dialog = new EditComplexValueDlg();

				dialog.ChangeSession(m_session);
				dialog.StartPosition = FormStartPosition.Manual;
				dialog.Size = Size;
				dialog.Location = Location;

				// A clone is edited so that cancelling leaves the row's operand untouched. The
				// result comes back wrapped in an ExtensionObject whose Body is the operand.
				object value = dialog.ShowDialog(null, (SimpleAttributeOperand)operand.Clone(), null, false);

				if (value != null)
				{
					// Reusing item.Index keeps the row's position label.
					UpdateSelectClause(item, item.Index, (SimpleAttributeOperand)((ExtensionObject)value).Body);

					foreach (ColumnHeader column in SelectClauseLV.Columns)
					{
						column.Width = -2;
					}
				}
			}
			catch (Exception exception)
			{
				ExceptionDlg.Show(Text, exception);
			}
		}

		private void Select_DeleteMI_Click(object sender, EventArgs e)
		{
			try
			{
				if (SelectClauseLV.SelectedItems.Count == 0)
				{
					return;
				}

				// The selection is copied first because removing items changes SelectedItems while
				// it is being enumerated.
				List<ListViewItem> items = new List<ListViewItem>();

				foreach (ListViewItem item in SelectClauseLV.SelectedItems)
				{
					items.Add(item);
				}

				foreach (ListViewItem item in items)
				{
					item.Remove();
				}
			}
			catch (Exception exception)
			{
				ExceptionDlg.Show(Text, exception);
			}
		}
		#endregion

		#region WhereMenu Event Handlers
		/// <summary>
		/// Adds a where clause through the modal browser, building the element and its And join the
		/// same way as a drop, but with the operand from
		/// CreateSimpleAttributeOperandFromReferences.
		/// </summary>
		private void Add_EditMI_Click(object sender, EventArgs e)
		{
			try
			{
				BrowseDlg dialog = new BrowseDlg();
				dialog.StartPosition = FormStartPosition.CenterParent;
				dialog.Size = new System.Drawing.Size(Width, Math.Max(400, Height));
				dialog.Location = Location;

				List<ReferenceDescription> references = dialog.ShowDialog(m_session, ObjectTypeIds.BaseEventType, ReferenceTypeIds.HierarchicalReferences, (uint)(NodeClass.Object | NodeClass.Variable | NodeClass.ObjectType), null);

				if (references == null)
				{
					return;
				}

				SimpleAttributeOperand operand = CreateSimpleAttributeOperandFromReferences(references);

				ContentFilterElement element = new ContentFilterElement();

				// check if operand is not an object type.
				// if the operand is an object type, must check it is equal to the type.
				if (references[0].NodeClass != NodeClass.ObjectType)
				{
					element.FilterOperator = FilterOperator.Equals;
					element.FilterOperands.Add(new ExtensionObject(operand));

					element.FilterOperands.Add(new ExtensionObject(new LiteralOperand()
					{
						Value = new Variant(1)
					}));
				}
				else
				{
					element.FilterOperator = FilterOperator.OfType;

					element.FilterOperands.Add(new ExtensionObject(new LiteralOperand()
					{
						Value = new Variant((NodeId)references[0].NodeId)
					}));
				}

				// add element.
				AddWhereClause(WhereClauseLV.Items.Count, element);

				// add the join elements.
				if (WhereClauseLV.Items.Count > 1)
				{
					ContentFilterElement join = new ContentFilterElement();

					join.FilterOperator = FilterOperator.And;
						
					join.FilterOperands.Add(new ExtensionObject(new ElementOperand()
					{
						Index = (uint)(WhereClauseLV.Items.Count-2)
					}));

					join.FilterOperands.Add(new ExtensionObject(new ElementOperand()
					{
						Index = (uint)(WhereClauseLV.Items.Count-1)
					}));
						
					AddWhereClause(WhereClauseLV.Items.Count, join);								
				}
			}
			catch (Exception exception)
			{
				ExceptionDlg.Show(Text, exception);
			}
		}

		private void Where_EditMI_Click(object sender, EventArgs e)
		{
			try
			{
				if (WhereClauseLV.SelectedIndices.Count != 1)
				{
					return;
				}

				ListViewItem item = WhereClauseLV.SelectedItems[0];

				// construct an content filter for display.
				ContentFilter filter = new ContentFilter();

				// Every element is put into one ContentFilter in row order, so the sub-dialog can
				// resolve element indexes against positions in the list.
				foreach (ListViewItem temp in WhereClauseLV.Items)
				{
					ContentFilterElement element = (ContentFilterElement)temp.Tag;
					filter.Elements.Add(element);
				}

				ContentFilterDlg dialog = new ContentFilterDlg();

				dialog.ChangeSession(m_session);
				dialog.StartPosition = FormStartPosition.Manual;
				dialog.Size = Size;
				dialog.Location = Location;

				// The selected position tells the sub-dialog which element to edit; a null result
				// means cancel.
				ContentFilterElement element2 = dialog.ShowDialog(filter, WhereClauseLV.SelectedIndices[0]);

				if (element2 != null)
				{
					// The returned element replaces the Tag of that row only; other rows are left
					// unchanged.
					UpdateWhereClause(item, item.Index, element2);

					foreach (ColumnHeader column in WhereClauseLV.Columns)
					{
						column.Width = -2;
					}
				}
			}
			catch (Exception exception)
			{
				ExceptionDlg.Show(Text, exception);
			}
		}

		private void Where_DeleteMI_Click(object sender, EventArgs e)
		{
			try
			{
				if (WhereClauseLV.SelectedItems.Count == 0)
				{
					return;
				}

				// Copied first for the same reason as in Select_DeleteMI_Click.
				List<ListViewItem> items = new List<ListViewItem>();

				foreach (ListViewItem item in WhereClauseLV.SelectedItems)
				{
					items.Add(item);
				}

				foreach (ListViewItem item in items)
				{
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
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are disposed only on an explicit dispose, not during finalization.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.BottomPN = new System.Windows.Forms.Panel();
            this.CancelBTN = new System.Windows.Forms.Button();
            this.OkBTN = new System.Windows.Forms.Button();
            this.ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.MainPN = new System.Windows.Forms.SplitContainer();
            this.SelectClauseGB = new System.Windows.Forms.GroupBox();
            this.SelectClauseLV = new System.Windows.Forms.ListView();
            this.SelectMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Select_AddMI = new System.Windows.Forms.ToolStripMenuItem();
            this.Select_EditMI = new System.Windows.Forms.ToolStripMenuItem();
            this.Select_DeleteMI = new System.Windows.Forms.ToolStripMenuItem();
            this.WhereClauseGB = new System.Windows.Forms.GroupBox();
            this.WhereClauseLV = new System.Windows.Forms.ListView();
            this.WhereMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.Add_EditMI = new System.Windows.Forms.ToolStripMenuItem();
            this.Where_EditMI = new System.Windows.Forms.ToolStripMenuItem();
            this.Where_DeleteMI = new System.Windows.Forms.ToolStripMenuItem();
            System.Windows.Forms.ColumnHeader columnHeader3 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeader1 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeader2 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeader5 = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.BottomPN.SuspendLayout();
            this.MainPN.Panel1.SuspendLayout();
            this.MainPN.Panel2.SuspendLayout();
            this.MainPN.SuspendLayout();
            this.SelectClauseGB.SuspendLayout();
            this.SelectMenu.SuspendLayout();
            this.WhereClauseGB.SuspendLayout();
            this.WhereMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // BottomPN
            // 
            this.BottomPN.Controls.Add(this.CancelBTN);
            this.BottomPN.Controls.Add(this.OkBTN);
            this.BottomPN.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.BottomPN.Location = new System.Drawing.Point(0, 333);
            this.BottomPN.Name = "BottomPN";
            this.BottomPN.Size = new System.Drawing.Size(384, 29);
            this.BottomPN.TabIndex = 0;
            // 
            // CancelBTN
            // 
            this.CancelBTN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelBTN.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBTN.Location = new System.Drawing.Point(310, 3);
            this.CancelBTN.Name = "CancelBTN";
            this.CancelBTN.Size = new System.Drawing.Size(70, 23);
            this.CancelBTN.TabIndex = 3;
            this.CancelBTN.Text = "Cancel";
            this.ToolTip.SetToolTip(this.CancelBTN, "Close the dialog.");
            this.CancelBTN.UseVisualStyleBackColor = true;
            // 
            // OkBTN
            // 
            this.OkBTN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.OkBTN.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkBTN.Location = new System.Drawing.Point(3, 3);
            this.OkBTN.Name = "OkBTN";
            this.OkBTN.Size = new System.Drawing.Size(70, 23);
            this.OkBTN.TabIndex = 0;
            this.OkBTN.Text = "OK";
            this.OkBTN.UseVisualStyleBackColor = true;
            // 
            // MainPN
            // 
            this.MainPN.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainPN.Location = new System.Drawing.Point(0, 0);
            this.MainPN.Name = "MainPN";
            this.MainPN.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // MainPN.Panel1
            // 
            this.MainPN.Panel1.Controls.Add(this.SelectClauseGB);
            this.MainPN.Panel1.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            // 
            // MainPN.Panel2
            // 
            this.MainPN.Panel2.Controls.Add(this.WhereClauseGB);
            this.MainPN.Size = new System.Drawing.Size(384, 333);
            this.MainPN.SplitterDistance = 209;
            this.MainPN.TabIndex = 1;
            // 
            // SelectClauseGB
            // 
            this.SelectClauseGB.Controls.Add(this.SelectClauseLV);
            this.SelectClauseGB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SelectClauseGB.Location = new System.Drawing.Point(0, 3);
            this.SelectClauseGB.Name = "SelectClauseGB";
            this.SelectClauseGB.Padding = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.SelectClauseGB.Size = new System.Drawing.Size(384, 206);
            this.SelectClauseGB.TabIndex = 22;
            this.SelectClauseGB.TabStop = false;
            this.SelectClauseGB.Text = "The Fields which are returned with each Event.";
            // 
            // SelectClauseLV
            // 
            this.SelectClauseLV.AllowDrop = true;
            this.SelectClauseLV.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnHeader3,
            columnHeader1,
            columnHeader2});
            this.SelectClauseLV.ContextMenuStrip = this.SelectMenu;
            this.SelectClauseLV.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SelectClauseLV.FullRowSelect = true;
            this.SelectClauseLV.Location = new System.Drawing.Point(3, 17);
            this.SelectClauseLV.Name = "SelectClauseLV";
            this.SelectClauseLV.Size = new System.Drawing.Size(378, 186);
            this.SelectClauseLV.TabIndex = 21;
            this.SelectClauseLV.UseCompatibleStateImageBehavior = false;
            this.SelectClauseLV.View = System.Windows.Forms.View.Details;
            this.SelectClauseLV.DoubleClick += new System.EventHandler(this.Select_EditMI_Click);
            this.SelectClauseLV.DragDrop += new System.Windows.Forms.DragEventHandler(this.EventFilterDlg_DragDrop);
            this.SelectClauseLV.DragEnter += new System.Windows.Forms.DragEventHandler(this.EventFilterDlg_DragEnter);
            // 
            // SelectMenu
            // 
            this.SelectMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Select_AddMI,
            this.Select_EditMI,
            this.Select_DeleteMI});
            this.SelectMenu.Name = "SelectMenu";
            this.SelectMenu.Size = new System.Drawing.Size(108, 70);
            // 
            // Select_AddMI
            // 
            this.Select_AddMI.Name = "Select_AddMI";
            this.Select_AddMI.Size = new System.Drawing.Size(107, 22);
            this.Select_AddMI.Text = "Add...";
            this.Select_AddMI.Click += new System.EventHandler(this.Select_AddMI_Click);
            // 
            // Select_EditMI
            // 
            this.Select_EditMI.Name = "Select_EditMI";
            this.Select_EditMI.Size = new System.Drawing.Size(107, 22);
            this.Select_EditMI.Text = "Edit...";
            this.Select_EditMI.Click += new System.EventHandler(this.Select_EditMI_Click);
            // 
            // Select_DeleteMI
            // 
            this.Select_DeleteMI.Name = "Select_DeleteMI";
            this.Select_DeleteMI.Size = new System.Drawing.Size(107, 22);
            this.Select_DeleteMI.Text = "Delete";
            this.Select_DeleteMI.Click += new System.EventHandler(this.Select_DeleteMI_Click);
            // 
            // WhereClauseGB
            // 
            this.WhereClauseGB.Controls.Add(this.WhereClauseLV);
            this.WhereClauseGB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WhereClauseGB.Location = new System.Drawing.Point(0, 0);
            this.WhereClauseGB.Name = "WhereClauseGB";
            this.WhereClauseGB.Padding = new System.Windows.Forms.Padding(3, 4, 3, 3);
            this.WhereClauseGB.Size = new System.Drawing.Size(384, 120);
            this.WhereClauseGB.TabIndex = 23;
            this.WhereClauseGB.TabStop = false;
            this.WhereClauseGB.Text = "The Criteria used to select which Events are returned.";
            // 
            // WhereClauseLV
            // 
            this.WhereClauseLV.AllowDrop = true;
            this.WhereClauseLV.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnHeader5,
            columnHeader4});
            this.WhereClauseLV.ContextMenuStrip = this.WhereMenu;
            this.WhereClauseLV.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WhereClauseLV.FullRowSelect = true;
            this.WhereClauseLV.Location = new System.Drawing.Point(3, 17);
            this.WhereClauseLV.Name = "WhereClauseLV";
            this.WhereClauseLV.Size = new System.Drawing.Size(378, 100);
            this.WhereClauseLV.TabIndex = 22;
            this.WhereClauseLV.UseCompatibleStateImageBehavior = false;
            this.WhereClauseLV.View = System.Windows.Forms.View.Details;
            this.WhereClauseLV.DoubleClick += new System.EventHandler(this.Where_EditMI_Click);
            this.WhereClauseLV.DragDrop += new System.Windows.Forms.DragEventHandler(this.EventFilterDlg_DragDrop);
            this.WhereClauseLV.DragEnter += new System.Windows.Forms.DragEventHandler(this.EventFilterDlg_DragEnter);
            // 
            // WhereMenu
            // 
            this.WhereMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.Add_EditMI,
            this.Where_EditMI,
            this.Where_DeleteMI});
            this.WhereMenu.Name = "WhereMenu";
            this.WhereMenu.Size = new System.Drawing.Size(108, 70);
            // 
            // Add_EditMI
            // 
            this.Add_EditMI.Name = "Add_EditMI";
            this.Add_EditMI.Size = new System.Drawing.Size(107, 22);
            this.Add_EditMI.Text = "Add...";
            this.Add_EditMI.Click += new System.EventHandler(this.Add_EditMI_Click);
            // 
            // Where_EditMI
            // 
            this.Where_EditMI.Name = "Where_EditMI";
            this.Where_EditMI.Size = new System.Drawing.Size(107, 22);
            this.Where_EditMI.Text = "Edit...";
            this.Where_EditMI.Click += new System.EventHandler(this.Where_EditMI_Click);
            // 
            // Where_DeleteMI
            // 
            this.Where_DeleteMI.Name = "Where_DeleteMI";
            this.Where_DeleteMI.Size = new System.Drawing.Size(107, 22);
            this.Where_DeleteMI.Text = "Delete";
            this.Where_DeleteMI.Click += new System.EventHandler(this.Where_DeleteMI_Click);
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "Type";
            columnHeader1.Width = 80;
            // 
            // columnHeader2
            // 
            columnHeader2.Text = "Browse Path";
            columnHeader2.Width = 127;
            // 
            // columnHeader3
            // 
            columnHeader3.Text = "";
            columnHeader3.Width = 11;
            // 
            // columnHeader4
            // 
            columnHeader4.Text = "Element";
            columnHeader4.Width = 182;
            // 
            // columnHeader5
            // 
            columnHeader5.Text = "";
            columnHeader5.Width = 11;
            // 
            // EventFilterDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 362);
            this.Controls.Add(this.MainPN);
            this.Controls.Add(this.BottomPN);
            this.Name = "EventFilterDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Event Filter";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EventFilterDlg_FormClosing);
            this.BottomPN.ResumeLayout(false);
            this.MainPN.Panel1.ResumeLayout(false);
            this.MainPN.Panel2.ResumeLayout(false);
            this.MainPN.ResumeLayout(false);
            this.SelectClauseGB.ResumeLayout(false);
            this.SelectMenu.ResumeLayout(false);
            this.WhereClauseGB.ResumeLayout(false);
            this.WhereMenu.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		#region Private Fields
		/// <summary>
		/// May stay null; display code then falls back to raw NodeIds, and child dialogs receive it
		/// as is.
		/// </summary>
		private Session m_session = null;
		/// <summary>
		/// The open modeless browser, if any; null after it closes.
		/// </summary>
		private BrowseDlg m_dialog = null;
		#endregion

		#region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public EventFilterDlg()
        {
            InitializeComponent();

            // Sets the form's icon.
            this.Icon = GuiUtils.GetDefaultIcon();

            // Makes Escape act as the Cancel button, which returns DialogResult.Cancel.
            CancelButton = this.CancelBTN;
        }
		#endregion
		
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel BottomPN;
		private System.Windows.Forms.Button CancelBTN;
		private System.Windows.Forms.Button OkBTN;
		private System.Windows.Forms.ToolTip ToolTip;
		private System.Windows.Forms.SplitContainer MainPN;
		/// <summary>
		/// Row order is select clause order, and each Tag holds that row's SimpleAttributeOperand.
		/// </summary>
		private System.Windows.Forms.ListView SelectClauseLV;
		/// <summary>
		/// Row order is element order, which the And joins' ElementOperand indexes refer to, and
		/// each Tag holds that row's ContentFilterElement.
		/// </summary>
		private System.Windows.Forms.ListView WhereClauseLV;
		private System.Windows.Forms.ContextMenuStrip SelectMenu;
		private System.Windows.Forms.ToolStripMenuItem Select_AddMI;
		private System.Windows.Forms.ToolStripMenuItem Select_EditMI;
		private System.Windows.Forms.ToolStripMenuItem Select_DeleteMI;
		private System.Windows.Forms.ContextMenuStrip WhereMenu;
		private System.Windows.Forms.ToolStripMenuItem Where_EditMI;
		private System.Windows.Forms.ToolStripMenuItem Where_DeleteMI;
		private System.Windows.Forms.ToolStripMenuItem Add_EditMI;
		private System.Windows.Forms.GroupBox SelectClauseGB;
		private System.Windows.Forms.GroupBox WhereClauseGB;
	}
}
