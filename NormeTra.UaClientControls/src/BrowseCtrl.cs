#nullable disable

#region Using Directives

using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Runtime.Serialization;

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// A control that displays the address space. 
    /// </summary>
    public partial class BrowseCtrl : UserControl, ISessionControl
    {
        #region Private Fields
        private Session m_session;
        private NodeId m_rootId;
        private NodeId m_referenceTypeId;
        private uint m_nodeClassMask;
        private ServerConnectionStatusUpdateEventHandler m_StatusUpdate;
        /// <summary>
        /// Selection path still to be walked once an expanded node's browse finishes. Index counts
        /// down to 0, which is the node to select.
        /// </summary>
        private SelectNodeAsyncData m_data;
        /// <summary>
        /// Set when the user asks for every page of a large browse, so later pages skip the filter
        /// dialog. It is reset at each expansion.
        /// </summary>
        private bool m_browseAll;
        private string m_filter;
        /// <summary>
        /// Hierarchy of the last selection, leaf first, which Reset uses to reselect the same node
        /// after a reconnect. It is cleared when the session changes.
        /// </summary>
        private List<ReferenceDescription> m_selectionContext;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="BrowseCtrl"/> class.
        /// </summary>
        public BrowseCtrl()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Events
        /// <summary>
        /// Raised when a new node is selected.
        /// </summary>
        public event NodeSelectedEventHandler NodeSelected;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the selected nodeId.
        /// </summary>
        /// <value>The selected nodeId.</value>
        public NodeId SelectedNodeId
        {
            get
            {
                if (BrowseTV.SelectedNode == null)
                {
                    return null;
                }

                ReferenceDescription reference = (ReferenceDescription)BrowseTV.SelectedNode.Tag;

                if (NodeId.IsNull(reference.NodeId) || (reference.NodeId.IsAbsolute && m_session == null))
                {
                    return null;
                }

                return reference.NodeId.ToNodeId(m_session.NamespaceUris);
            }
        }
        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Changes the session used to read values.
        /// </summary>
        /// <param name="session">The new session.</param>
        public void ChangeSession(Session session)
        {
            if (ReferenceEquals(session, m_session))
            {
                return;
            }

            if (m_session != null)
            {
                // Detach from the old session first so its status events can no longer reset a
                // tree that now belongs to the new one.
                m_session.ConnectionStatusUpdate -= m_StatusUpdate;
                m_session = null;
            }

            BrowseTV.Nodes.Clear();

            m_session = session;
            m_selectionContext = null;

            if (m_session != null)
            {
                // The delegate is created once and kept, so the instance added here is the one
                // removed when the session changes again.
                if (m_StatusUpdate == null)
                {
                    m_StatusUpdate = Session_ConnectionStatusUpdate;
                }

                // Only a connected session is browsed now. Otherwise the status handler builds the
                // tree when the session reports Connected.
                if (m_session.ConnectionStatus == ServerConnectionStatus.Connected)
                {
                    Reset();
                }

                m_session.ConnectionStatusUpdate += m_StatusUpdate;
            }
        }

        /// <summary>
        /// Resets the contents of the control using the parameters specified previously.
        /// </summary>
        private void Reset()
        {
            Reset(m_rootId, m_referenceTypeId, m_nodeClassMask);
        }

        /// <summary>
        /// Resets the contents of the control using the parameters specified.
        /// </summary>
        /// <param name="rootId">The root node to display.</param>
        /// <param name="referenceTypeId">The type of references to display.</param>
        /// <param name="nodeClassMask">The node class mask.</param>
        public void Reset(
            NodeId rootId,
            NodeId referenceTypeId,
            uint nodeClassMask)
        {
            BrowseTV.Nodes.Clear();

            // Parameters are stored before the connection check, so a later reconnect rebuilds the
            // tree with them.
            m_rootId = rootId;
            m_referenceTypeId = referenceTypeId;
            m_nodeClassMask = nodeClassMask;

            if (m_session == null || m_session.ConnectionStatus != ServerConnectionStatus.Connected)
            {
                return;
            }

            if (NodeId.IsNull(rootId))
            {
                // Only the local is defaulted. m_rootId keeps the caller's value, and the default
                // is chosen again on every reset.
                rootId = ObjectIds.ObjectsFolder;
            }

            if (NodeId.IsNull(referenceTypeId))
            {
                // The default goes into the field because BeforeExpand reads the reference type
                // from there.
                m_referenceTypeId = ReferenceTypeIds.HierarchicalReferences;
            }

            // create a node to represent root of tree.
            ReferenceDescription root = new ReferenceDescription();

            root.NodeId = rootId;
            // Read through the session cache; a missing name stays null and an unknown class
            // becomes Unspecified.
            root.BrowseName = m_session.Cache.GetAttribute<QualifiedName>(rootId, Attributes.BrowseName, null);
            root.DisplayName = m_session.Cache.GetAttribute<LocalizedText>(rootId, Attributes.DisplayName, null);
            root.NodeClass = m_session.Cache.GetAttribute<NodeClass>(rootId, Attributes.NodeClass, NodeClass.Unspecified);

            // add the root node to the tree.
            TreeNode node = new TreeNode(root.ToString());
            // An empty child with no text marks a node that has not been browsed yet. BeforeExpand
            // replaces it with the real children.
            node.Nodes.Add(new TreeNode());
            node.Tag = root;
            BrowseTV.Nodes.Add(node);

            // select the node.
            SelectNode(m_selectionContext);
        }

        /// <summary>
        /// Selects the node specified.
        /// </summary>
        /// <param name="references">The hierarchy of nodes returned by GetSelectedHeirarchy.</param>
        public void SelectNode(IList<ReferenceDescription> references)
        {
            bool found = false;

            if (references != null)
            {
                // Hierarchies are stored leaf first, so the walk starts at the last entry, which
                // is the topmost node.
                if (SelectNode(references, references.Count - 1, BrowseTV.Nodes))
                {
                    found = true;
                }
            }

            // select first node if selected node not found.
            if (!found)
            {
                // With nothing to restore, or the path no longer present, the root is selected and
                // expanded.
                if (BrowseTV.Nodes.Count > 0)
                {
                    BrowseTV.SelectedNode = BrowseTV.Nodes[0];
                    BrowseTV.SelectedNode.Expand();
                }
            }
        }

        /// <summary>
        /// Selects the specified node from a list of hierarchies returned by GetSelectedHeirarchy.
        /// </summary>
        /// <param name="references">The references.</param>
        /// <param name="index">The index of the reference to select.</param>
        /// <param name="nodes">The nodes that are children of the parent node of the reference being selected.</param>
        private bool SelectNode(IList<ReferenceDescription> references, int index, TreeNodeCollection nodes)
        {
            // Index counts down from the topmost ancestor to 0, the node to select. Each level is
            // looked up among the children of the previous match.
            if (references.Count <= index || nodes.Count == 0)
            {
                return false;
            }

            // check for match.
            for (int ii = 0; ii < nodes.Count; ii++)
            {
                // get the next node.
                TreeNode node = nodes[ii];

                // check if the nodeId matches.
                if (((ReferenceDescription)node.Tag).NodeId == references[index].NodeId)
                {
                    // nodeId matches, but may nave mulitple references to the same node.
                    BrowseTV.SelectedNode = node;

                    // Every matched ancestor is selected on the way down, so a partial match
                    // leaves the deepest node found selected.
                    if (index == 0)
                    {
                        return true;
                    }

                    // Children are not loaded yet, so remember where the walk stopped and expand.
                    // OnBrowseComplete resumes the walk after the last page arrives, and true is
                    // returned before the target is selected.
                    if (node.Nodes.Count == 1 && node.Nodes[0].Text.Length == 0)
                    {
                        m_data = new SelectNodeAsyncData();
                        m_data.References = references;
                        m_data.Index = index-1;
                        m_data.Node = node;
                        node.Expand();
                        return true;
                    }

                    // use next reference.
                    if (SelectNode(references, index - 1, node.Nodes))
                    {
                        return true;
                    }
                }
            }

            // node not found.
            return false;
        }

        /// <summary>
        /// Returns a list of the parents from the parent of the selected node up to the root.
        /// </summary>
        /// <param name="stopAtType">if set to <c>true</c> the list of parents end just above the first type node.</param>
        /// <returns>The list of parents up to the type.</returns>
        public ReferenceDescriptionCollection GetSelectedHierarchy(bool stopAtType)
        {
            ReferenceDescriptionCollection references = new ReferenceDescriptionCollection();

            // Entry 0 is the selected node, followed by its parents up towards the root.
            TreeNode leaf = BrowseTV.SelectedNode;
            ReferenceDescription current = (ReferenceDescription)leaf.Tag;
            references.Add(current);
            leaf = leaf.Parent;

            bool found = false;

            while (leaf != null)
            {
                // The walk continues only while the node was reached from its parent through a
                // forward hierarchical reference. Any other link ends the path.
                if (!current.IsForward || !m_session.Cache.IsTypeOf(current.ReferenceTypeId, ReferenceTypeIds.HierarchicalReferences))
                {
                    break;
                }

                current = (ReferenceDescription)leaf.Tag;
                references.Add(current);

                // Object, Variable and Method are instance classes. Any other node class ends the
                // path when stopAtType is set.
                if (((int)current.NodeClass & (int)(NodeClass.Object | NodeClass.Variable | NodeClass.Method)) == 0)
                {
                    found = true;

                    if (stopAtType)
                    {
                        break;
                    }
                }

                leaf = leaf.Parent;
            }

            // no type found
            if (stopAtType)
            {
                // Example: Objects > Pump (Object) > Speed (Variable), with Speed selected, has no
                // such node, so stopAtType leaves only [Speed]. Without it the result is [Speed,
                // Pump, Objects].
                if (!found)
                {
                    if (references.Count > 1)
                    {
                        references.RemoveRange(1, references.Count - 1);
                    }
                }
            }

            return references;
        }
        #endregion

        #region Private Methods
        private void Session_ConnectionStatusUpdate(Session sender, ServerConnectionStatusUpdateEventArgs e)
        {
            // Status events may arrive off the UI thread, so the handler re-posts itself before
            // touching the tree.
            if (InvokeRequired)
            {
                object[] args = [sender, e];
                BeginInvoke(new ServerConnectionStatusUpdateEventHandler(Session_ConnectionStatusUpdate), args);
                return;
            }

            try
            {
                if (e.Status == ServerConnectionStatus.Connected)
                {
                    Reset();
                }
            }
            catch (Exception exception)
            {
                // Errors are shown only for the current session while the control is visible.
                if (ReferenceEquals(sender, m_session) && Visible)
                {
                    ExceptionDlg.Show(Text, exception);
                }
            }
        }

        /// <summary>
        /// Tries to select a node when the user right clicks.
        /// </summary>
        private void BrowseTV_MouseDown(object sender, MouseEventArgs e)
        {
            // Selecting on mouse down makes the context menu act on the node under the pointer.
            TreeNode node = BrowseTV.GetNodeAt(e.Location);

            if (node != null && e.Button == MouseButtons.Right)
            {
                BrowseTV.SelectedNode = node;
            }
        }

        /// <summary>
        /// Sends a browse request when a node in the tree is expanded.
        /// </summary>
        private void BrowseTV_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                // Only the single empty placeholder triggers a browse. Nodes already loaded, or
                // nodes without it, are left as they are.
                if (e.Node.Nodes.Count != 1 || !String.IsNullOrEmpty(e.Node.Nodes[0].Text))
                {
                    return;
                }

                // get the reference that is the parent.
                ReferenceDescription reference = (ReferenceDescription)e.Node.Tag;

                // update the display.
                e.Node.Nodes.Clear();

                BrowseContext context = new BrowseContext();
                context.BrowseDirection = BrowseDirection.Forward;
                context.ReferenceTypeId = m_referenceTypeId;
                context.IncludeSubtypes = true;
                context.NodeClassMask = m_nodeClassMask;
                context.ResultMask = (uint)(BrowseResultMask.ReferenceTypeId | BrowseResultMask.IsForward | BrowseResultMask.NodeClass | BrowseResultMask.BrowseName | BrowseResultMask.DisplayName | BrowseResultMask.TypeDefinition);
                // Children come back in pages of at most 50. For example, 120 children arrive as
                // 50, 50 and 20, with a continuation point after each of the first two.
                context.MaxReferencesToReturn = 50;

                // Browse-all and the text filter apply to one expansion only and start fresh each
                // time.
                m_browseAll = false;
                m_filter = null;

                AsyncState state = new AsyncState();
                // The session is captured so the completion can tell whether it is still the
                // current one.
                state.Session = m_session;
                state.ParentNode = e.Node;

                state.Session.BeginBrowse(
                    (NodeId)reference.NodeId,
                    context,
                    OnBrowseComplete,
                    state);
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(null, exception);
            }
        }

        /// <summary>
        /// Handles the result of a browse request.
        /// </summary>
        /// <param name="result">The async result.</param>
        private void OnBrowseComplete(IAsyncResult result)
        {
            // Completions may arrive off the UI thread; the tree is only changed on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new AsyncCallback(OnBrowseComplete), result);
                return;
            }

            AsyncState state = (AsyncState)result.AsyncState;

            try
            {
                byte[] continuationPoint;

                List<ReferenceDescription> references = state.Session.EndBrowse(
                    result,
                    out continuationPoint);

                // check if session still valid.
                if (!ReferenceEquals(state.Session, m_session))
                {
                    // Results for a session that has since been replaced are dropped.
                    return;
                }

                // check if more references are available which means the display may need to be filtered.
                bool? action = null;

                if (m_browseAll)
                {
                    action = true;
                }
                else if (!ByteString.IsNull(continuationPoint))
                {
                    // More pages exist, so the dialog may set a filter. Null means no further
                    // pages are wanted, and true fetches all remaining pages without asking again.
                    // False fetches the next page and asks again.
                    action = new FilterBrowseDlg().ShowDialog(ref m_filter);

                    if (action.HasValue && action.Value)
                    {
                        m_browseAll = true;
                    }
                }

                // add references to tree.
                for (int ii = 0; ii < references.Count; ii++)
                {
                    ReferenceDescription reference = references[ii];

                    // filter by text.
                    if (!String.IsNullOrEmpty(m_filter))
                    {
                        // Case-insensitive substring match on the displayed text.
                        if (!reference.ToString().ToUpperInvariant().Contains(m_filter.ToUpperInvariant()))
                        {
                            continue;
                        }
                    }

                    bool found = false;

                    // check if reference aready exists in parent node.
                    foreach (TreeNode existingChild in state.ParentNode.Nodes)
                    {
                        // A node reached through several references, or repeated across pages, is
                        // added once per parent.
                        if (((ReferenceDescription)existingChild.Tag).NodeId == reference.NodeId)
                        {
                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        continue;
                    }

                    // create a child node.
                    TreeNode child = new TreeNode(reference.ToString());

                    // Property children get no placeholder, so they cannot be expanded.
                    if (reference.ReferenceTypeId != ReferenceTypeIds.HasProperty)
                    {
                        child.Nodes.Add(new TreeNode());
                    }

                    child.Tag = reference;

                    state.ParentNode.Nodes.Add(child);

                    child.EnsureVisible();
                }

                // fetch remaining references.
                if (!ByteString.IsNull(continuationPoint))
                {
                    // Pages left over are released on the server when no more are wanted;
                    // otherwise the next page is requested. Both complete through this same
                    // handler.
                    if (action == null)
                    {
                        state.Session.BeginReleaseBrowseContinuationPoint(
                            continuationPoint,
                            OnBrowseComplete,
                            state);
                    }
                    else
                    {
                        state.Session.BeginBrowseNext(
                            continuationPoint,
                            OnBrowseComplete,
                            state);
                    }
                }

                // check for selection case.
                else if (m_data != null)
                {
                    // A pending selection resumes only after the last page, when all children are
                    // in the tree.
                    SelectNodeAsyncData data = m_data;
                    m_data = null;
                    SelectNode(data.References, data.Index, data.Node.Nodes);
                }
            }
            catch (Exception exception)
            {
                if (ReferenceEquals(state.Session, m_session) && Visible)
                {
                    ExceptionDlg.Show(null, exception);
                }
            }
        }

        /// <summary>
        /// Handles a drag event.
        /// </summary>
        private void BrowseTV_ItemDrag(object sender, ItemDragEventArgs e)
        {
            try
            {
                // Drag data is the hierarchy up to the first type node, as XML from
                // DataContractSerializer, offered as a string copy.
                ReferenceDescriptionCollection references = GetSelectedHierarchy(true);

                if (references.Count > 0)
                {
                    StringBuilder buffer = new StringBuilder();

                    using (XmlWriter writer = XmlWriter.Create(buffer))
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(ReferenceDescriptionCollection));
                        serializer.WriteObject(writer, references);
                    }

                    BrowseTV.DoDragDrop(buffer.ToString(), DragDropEffects.Copy);
                }
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(null, exception);
            }
        }

        /// <summary>
        /// Reads the value of a variable.
        /// </summary>
        private void Browse_ReadMI_Click(object sender, EventArgs e)
        {
            try
            {
                if (BrowseTV.SelectedNode == null)
                {
                    return;
                }

                ReferenceDescription reference = (ReferenceDescription)BrowseTV.SelectedNode.Tag;

                if (NodeId.IsNull(reference.NodeId))
                {
                    return;
                }

                if (reference.NodeId.IsAbsolute)
                {
                    if (m_session == null)
                    {
                        return;
                    }
                }

                string context = null;

                if (BrowseTV.SelectedNode != null)
                {
                    ReferenceDescription parent = (ReferenceDescription)BrowseTV.SelectedNode.Tag;
                    context = m_session.Cache.GetDisplayText(parent.NodeId);
                }

                new EditComplexValueDlg().ShowDialog(null, reference, context, true);
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(null, exception);
            }
        }

        /// <summary>
        /// Refreshes the contents of a node.
        /// </summary>
        private void Browse_RefreshMI_Click(object sender, EventArgs e)
        {
            try
            {
                if (BrowseTV.SelectedNode == null)
                {
                    return;
                }

                // refresh children.
                BrowseTV.SelectedNode.Collapse();
                // Collapsing first, then restoring the placeholder, makes the next expand browse
                // the server again.
                BrowseTV.SelectedNode.Nodes.Clear();
                BrowseTV.SelectedNode.Nodes.Add(new TreeNode());
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(null, exception);
            }
        }

        /// <summary>
        /// Raised when a node is selected.
        /// </summary>
        private void BrowseTV_AfterSelect(object sender, TreeViewEventArgs e)
        {
            try
            {
                if (BrowseTV.SelectedNode == null)
                {
                    return;
                }

                // Saved so Reset can reselect this node after a reconnect.
                m_selectionContext = GetSelectedHierarchy(false);
                ReferenceDescription reference = (ReferenceDescription)BrowseTV.SelectedNode.Tag;

                if (NodeSelected != null)
                {
                    NodeSelected(this, new NodeSelectedEventArgs(reference));
                }
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(null, exception);
            }
        }
        #endregion

        #region AsyncState Class
        private class AsyncState
        {
            public Session Session { get; set; }
            public TreeNode ParentNode { get; set; }
        }
        #endregion

        #region SelectNodeAsyncData Class
        /// <summary>
        /// State carried across the asynchronous expand that SelectNode starts.
        /// </summary>
        private class SelectNodeAsyncData
        {
            public IList<ReferenceDescription> References { get; set; }
            public int Index { get; set; }
            public TreeNode Node { get; set; }
        }
        #endregion
    }

    /// <summary>
    /// Contains Information about the selected node.
    /// </summary>
    public class NodeSelectedEventArgs : EventArgs
    {
        #region Constructors
        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        public NodeSelectedEventArgs(ReferenceDescription reference)
        {
            Reference = reference;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the reference to selected node.
        /// </summary>
        /// <value>The reference description.</value>
        public ReferenceDescription Reference { get; private set; }
        #endregion
    }
}
