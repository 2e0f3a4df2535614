/*
 * A user control that lists the attributes of one server node in a details list view. DisplayNode
 * clears the list, builds one read request for each attribute id from NodeId through
 * AccessLevelEx, and starts an asynchronous read on the current session. OnReadAttributesComplete
 * moves back to the UI thread, drops results from an outdated session or request, and adds one row
 * per attribute whose Tag is its ReadValueId, with the returned DataValue stored in UserData. The
 * drag handler and the Read menu item both work from those tags, and DisplayNode shows nothing
 * until ChangeSession has supplied a session.
 */
#nullable disable

#region Using Directives

using System;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.Serialization;

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// A control that browses all attributes on a node in the server namespace.
    /// </summary>
    public partial class AttributesCtrl : UserControl, ISessionControl
    {
        #region Private Fields
        private Session m_session;
        private NodeId m_nodeId;
        /// <summary>
        /// Marks the most recent outstanding read; a completion whose collection is a different
        /// instance is treated as outdated and ignored.
        /// </summary>
        private ReadValueIdCollection m_nodesToRead;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AttributesCtrl"/> class.
        /// </summary>
        public AttributesCtrl()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Changes the session used to read values.
        /// </summary>
        /// <param name="session">The new session.</param>
        public void ChangeSession(Session session)
        {
            // Passing the current session again keeps the list as it is; a different session, or
            // null, clears the rows and forgets the node, so DisplayNode has to be called again.
            if (ReferenceEquals(session, m_session))
            {
                return;
            }

            // clear display.
            AttributesLV.Items.Clear();

            m_session = session;
            m_nodeId = null;
        }

        /// <summary>
        /// Displays the node.
        /// </summary>
        /// <param name="nodeId">The node id.</param>
        public void DisplayNode(ExpandedNodeId nodeId)
        {
            try
            {
                AttributesLV.Items.Clear();
                // Clearing the pending request here means a read still running for the previous
                // node fails the reference check in the callback and adds no rows.
                m_nodesToRead = null;

                // Null and absolute ids are not read; the control forgets the node and leaves the
                // list empty.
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

                // must read all attributes - authentication and rights information are needed.
                ReadValueIdCollection nodesToRead = new ReadValueIdCollection();

                // The bounds are inclusive, so one ReadValueId is made for every id in the range;
                // attributes the node does not support come back as BadAttributeIdInvalid and are
                // skipped when rows are built.
                for (uint ii = Attributes.NodeId; ii <= Attributes.AccessLevelEx; ii++)
                {
                    nodesToRead.Add(new ReadValueId { NodeId = m_nodeId, AttributeId = ii });
                }

                m_nodesToRead = nodesToRead;
                // The state object carries the session and request used, so the callback can
                // compare them with the fields as they are when the reply arrives.
                m_session.BeginRead(
                    nodesToRead,
                    0,
                    OnReadAttributesComplete,
                    new AsyncState { Session = m_session, NodesToRead = nodesToRead });
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(null, exception);
            }
        }

        /// <summary>
        /// Handles the result of ta read attributes request.
        /// </summary>
        /// <param name="result"></param>
        private void OnReadAttributesComplete(IAsyncResult result)
        {
            // The read can complete on a worker thread; the callback is posted back to the UI
            // thread with the same result before any control is touched.
            if (InvokeRequired)
            {
                BeginInvoke(new AsyncCallback(OnReadAttributesComplete), result);
                return;
            }

            AsyncState state = (AsyncState)result.AsyncState;

            try
            {
                // EndRead runs before the staleness check, so every started read is ended even
                // when its results are thrown away.
                List<DataValue> results = state.Session.EndRead(result);

                // check if session and request still current.
                if (!ReferenceEquals(state.Session, m_session) || !ReferenceEquals(state.NodesToRead, m_nodesToRead))
                {
                    return;
                }

                // load results.
                for (int ii = 0; ii < state.NodesToRead.Count; ii++)
                {
                    if (results[ii].StatusCode == StatusCodes.BadAttributeIdInvalid)
                    {
                        continue;
                    }

                    ListViewItem item = new ListViewItem(Attributes.GetDisplayText(state.NodesToRead[ii].AttributeId));
                    item.SubItems.Add(Attributes.GetTypeInfo(state.NodesToRead[ii].AttributeId).ToString());

                    // The Value column shows the value for a good status and the status code text
                    // otherwise.
                    if (StatusCode.IsGood(results[ii].StatusCode))
                    {
                        item.SubItems.Add(results[ii].WrappedValue.ToString());
                    }
                    else
                    {
                        item.SubItems.Add(results[ii].StatusCode.ToString());
                    }

                    // Keeping the DataValue on the request lets the Read menu item show it without
                    // another server call.
                    state.NodesToRead[ii].UserData = results[ii];
                    item.Tag = state.NodesToRead[ii];
                    AttributesLV.Items.Add(item);
                }

                // resize all columns.
                foreach (ColumnHeader header in AttributesLV.Columns)
                {
                    // A width of -2 asks the list view to size each column to fit its header and
                    // contents.
                    header.Width = -2;
                }
            }
            catch (Exception exception)
            {
                // Errors from a session that has since been replaced are not shown.
                if (ReferenceEquals(state.Session, m_session))
                {
                    ExceptionDlg.Show(null, exception);
                }
            }
        }

        /// <summary>
        /// Handles a drag event.
        /// </summary>
        private void AttributesLV_ItemDrag(object sender, ItemDragEventArgs e)
        {
            try
            {
                ReadValueIdCollection nodesToRead = new ReadValueIdCollection();

                foreach (ListViewItem item in AttributesLV.SelectedItems)
                {
                    // Each row's Tag is the ReadValueId set when the row was loaded; the selected
                    // ones are serialized to XML text and dragged as a copy.
                    nodesToRead.Add((ReadValueId)item.Tag);
                }

                if (nodesToRead.Count > 0)
                {
                    StringBuilder buffer = new StringBuilder();

                    using (XmlWriter writer = XmlWriter.Create(buffer))
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(ReadValueIdCollection));
                        serializer.WriteObject(writer, nodesToRead);
                    }

                    AttributesLV.DoDragDrop(buffer.ToString(), DragDropEffects.Copy);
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
        private void Attributes_ReadMI_Click(object sender, EventArgs e)
        {
            try
            {
                // Only a single selected row opens the editor; no selection or several do nothing.
                if (AttributesLV.SelectedItems.Count != 1)
                {
                    return;
                }

                ReadValueId id = (ReadValueId)AttributesLV.SelectedItems[0].Tag;

                string context = "Attribute for " + m_session.Cache.GetDisplayText(id.NodeId);

                DataValue value = (DataValue)id.UserData;

                EditComplexValueDlg editor = new EditComplexValueDlg();
                editor.ShowDialog(Attributes.GetDisplayText(id.AttributeId), value.Value, context, true);
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(null, exception);
            }
        }
        #endregion

        #region AsyncState Class
        /// <summary>
        /// Ties an asynchronous read to the session and request collection it was started with.
        /// </summary>
        private class AsyncState
        {
            public Session Session { get; set; }
            public ReadValueIdCollection NodesToRead { get; set; }
        }
        #endregion
    }
}
