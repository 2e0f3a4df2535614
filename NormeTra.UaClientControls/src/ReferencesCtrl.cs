/*
 * Lists every reference of one node in a ListView. ChangeSession sets the session and clears the
 * list. DisplayNode then starts an asynchronous browse in both directions, and a node shown before
 * any session is set is not browsed. Each request carries a fresh state array, and the completion
 * callback drops results whose session or state array is no longer current. It also follows
 * continuation points so that large result sets arrive in batches. Dragging selected rows exports
 * them as DataContract XML, and double-click or the menu opens a single reference in an editor
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Runtime.Serialization;
using System.IO;
using System.Xml.XPath;
using System.Xml.Xsl;
using NormeTra.UaBase;
using NormeTra.UaClient;

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// A control which displays the references for a node.
    /// </summary>
    public partial class ReferencesCtrl : UserControl, ISessionControl
    {
        #region Public Methods
        /// <summary>
        /// Initializes the control.
        /// </summary>
        public ReferencesCtrl()
        {
            InitializeComponent();        
        }
        #endregion

        #region ISessionControl Members

        /// <summary>
        /// Sets the session to use.
        /// </summary>
        public void ChangeSession(Session session)
        {
            // Passing the current session again keeps the list and node as they are.
            if (Object.ReferenceEquals(session, m_session))
            {
                return;
            }

            ReferencesLV.Items.Clear();

            m_session = session;
            // The node is forgotten, so the caller must call DisplayNode again to fill the list
            // for the new session.
            m_nodeId = null;
        }
        
        /// <summary>
        /// Displays the references.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        public void DisplayNode(ExpandedNodeId nodeId)
        {
            try
            {
                ReferencesLV.Items.Clear();
                // Dropping the old state before any early return makes results still pending for
                // the previous node count as stale.
                m_browseState = null;

                // Null ids and absolute ids are rejected before the cast to NodeId, which leaves
                // the control empty with no node.
                if (NodeId.IsNull(nodeId) || nodeId.IsAbsolute)
                {
                    m_nodeId = null;
                    return;
                }

                m_nodeId = (NodeId)nodeId;

                if (m_session == null)
                {
                    return;
                }
                
                BrowseContext context = new BrowseContext();

                context.BrowseDirection = BrowseDirection.Both;
                context.ReferenceTypeId = ReferenceTypeIds.References;
                context.IncludeSubtypes = true;
                // In OPC UA browse semantics, a NodeClassMask of 0 means all node classes and a
                // MaxReferencesToReturn of 0 means no limit set by the client.
                context.NodeClassMask = 0;
                context.ResultMask = (uint)BrowseResultMask.All;
                context.MaxReferencesToReturn = 0;
                
                // The session is passed in a new state object so the callback can tell whether the
                // results belong to the current session and node.
                m_browseState = new object[] { m_session };
                // The server may still return only part of the result together with a continuation
                // point; the callback handles the remainder.
                m_session.BeginBrowse(m_nodeId, context, OnBrowseReferencesComplete, m_browseState);
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(null, exception);
            }
        }

        /// <summary>
        /// Called when the browse operation completes.
        /// </summary>
        private void OnBrowseReferencesComplete(IAsyncResult result)
        {
            if (InvokeRequired)
            {
                // The same result is re-posted to the UI thread so the ListView is filled on its
                // owning thread.
                BeginInvoke(new AsyncCallback(OnBrowseReferencesComplete), new object[] { result });
                return;
            }

            // The session is read from the request's state rather than from the field, so
            // EndBrowse runs on the session that started the call.
            object[] state = (object[])result.AsyncState;
            Session session = (Session)state[0];
            
            try
            {
                byte[] continuationPoint = null;
                List<ReferenceDescription> references = session.EndBrowse(result, out continuationPoint);

                // EndBrowse still completes the call first; results from a replaced session or
                // node are discarded.
                if (!Object.ReferenceEquals(session, m_session) || !Object.ReferenceEquals(state, m_browseState))
                {
                    return;
                }

                foreach (ReferenceDescription reference in references)
                {
                    // Reference type and type definition ids are turned into text through the
                    // session's cache.
                    ListViewItem lvi = new ListViewItem(m_session.Cache.GetDisplayText(reference.ReferenceTypeId));

                    lvi.SubItems.Add(reference.IsForward.ToString());
                    lvi.SubItems.Add(reference.ToString());
                    lvi.SubItems.Add(reference.NodeClass.ToString());
                    lvi.SubItems.Add(m_session.Cache.GetDisplayText(reference.TypeDefinition));
                    lvi.Tag = reference;
                    ReferencesLV.Items.Add(lvi);
                }

                foreach (ColumnHeader ch in ReferencesLV.Columns)
                {
                    // A width of -2 sizes each column to fit both its contents and its header;
                    // this runs again after every batch.
                    ch.Width = -2;
                }

                if (!ByteString.IsNull(continuationPoint))
                {
                    // The next batch reuses the same state array, so it passes the staleness check
                    // only while the node and session are unchanged. Each batch is appended to the
                    // rows already shown.
                    session.BeginBrowseNext(continuationPoint, OnBrowseReferencesComplete, state);
                }
            }
            catch (Exception e)
            {
                // Failures from a session that has since been replaced are not shown.
                if (Object.ReferenceEquals(session, m_session))
                {
                    ExceptionDlg.Show(null, e);
                }
            }
        }

        /// <summary>
        /// Called when the user drags an item in the references list.
        /// </summary>
        private void ReferencesLV_ItemDrag(object sender, ItemDragEventArgs e)
        {
            try
            {
                ReferenceDescriptionCollection references = new ReferenceDescriptionCollection();

                foreach (ListViewItem lvi in ReferencesLV.SelectedItems)
                {
                    references.Add((ReferenceDescription)lvi.Tag);
                }

                // With no rows selected, no drag starts.
                if (references.Count > 0)
                {
                    StringBuilder builder = new StringBuilder();

                    using (XmlWriter writer = XmlWriter.Create(builder))
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(ReferenceDescriptionCollection));
                        serializer.WriteObject(writer, references);
                    }

                    // The XML text is the drag payload, and only a copy is offered.
                    ReferencesLV.DoDragDrop(builder.ToString(), DragDropEffects.Copy);
                }
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(null, exception);
            }
        }

        /// <summary>
        /// Displays the read dialog for a reference.
        /// </summary>
        private void References_ReadMI_Click(object sender, EventArgs e)
        {
            try
            {
                if (ReferencesLV.SelectedItems.Count != 1)
                {
                    return;
                }

                ReferenceDescription reference = (ReferenceDescription)ReferencesLV.SelectedItems[0].Tag;

                // References whose target is null or absolute are not opened.
                if (NodeId.IsNull(reference.NodeId) || reference.NodeId.IsAbsolute)
                {
                    return;
                }

                // The caption names the node being displayed, using the session cache for its
                // text.
                string caption = "Reference from " + m_session.Cache.GetDisplayText(m_nodeId);

                new EditComplexValueDlg().ShowDialog(null, reference, caption, true);
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(null, exception);
            }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Set only by ChangeSession; null until then, in which case DisplayNode does not browse.
        /// </summary>
        private Session m_session;
        private NodeId m_nodeId;
        /// <summary>
        /// Identity token of the latest browse request; callbacks whose state is a different array
        /// are ignored.
        /// </summary>
        private object[] m_browseState;
        #endregion
    }
}
