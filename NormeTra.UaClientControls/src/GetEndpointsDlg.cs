/*
 * Lets the user pick one endpoint of a server and returns it. The ShowDialog overload fills the
 * URL combo box from known endpoints, creates a discovery object and starts an asynchronous
 * endpoint request before the form is shown. The request runs in GetEndpointsBTN_Click, which also
 * runs again on the Refresh button, and its callback fills the list on the UI thread. When the
 * form closes, the discovery object is disposed, so the overload must have run first. The return
 * value is the description stored in the selected row's Tag, or null on cancel or when nothing is
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NormeTra.UaBase;

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// A dialog that displays the endpoints exposed by a server.
    /// </summary>
    public partial class GetEndpointsDlg : Form
    {
        #region Constructors
        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        public GetEndpointsDlg()
        {
            // The designer builds the controls before the icon and the closing handler are
            // attached.
            InitializeComponent();
            this.Icon = GuiUtils.GetDefaultIcon();
            // The handler disposes the discovery object that ShowDialog creates.
            this.FormClosing += new FormClosingEventHandler(Form_Closing);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets the endpoint for the server selected by the user.
        /// </summary>
        /// <param name="application">Specifies the local application to used. If null the default instance is used.</param>
        /// <param name="locales">The locales.</param>
        /// <param name="endpoint">The endpoint.</param>
        /// <param name="availableEndpoints">The available endpoints.</param>
        /// <returns>The endpoint selected by the user.</returns>
        public EndpointDescription ShowDialog(
            ApplicationInstance application, 
            IEnumerable<string> locales, 
            EndpointDescription endpoint, 
            IEnumerable<EndpointDescription> availableEndpoints)
        {
            // A null application falls back to ApplicationInstance.Default.
            if (application == null)
            {
                application = ApplicationInstance.Default;
            }

            m_application = application;
            // The list is copied so later changes to the caller's sequence do not reach the
            // discovery requests; null becomes an empty list.
            m_locales = locales != null ? new List<string>(locales) : new List<string>();

            if (availableEndpoints != null)
            {
                foreach (EndpointDescription availableEndpoint in availableEndpoints)
                {
                    // Only endpoints whose URL is a well-formed absolute URI go into the combo
                    // box; the rest are skipped silently.
                    if (Uri.IsWellFormedUriString(availableEndpoint.EndpointUrl, UriKind.Absolute))
                    {
                        EndpointUrlCB.Items.Add(new ListItem() {  Endpoint = availableEndpoint });
                    }
                }
            }

            if (endpoint != null)
            {
                ListItem item = new ListItem() {  Endpoint = endpoint };

                // ListItem equality compares only EndpointUrl, so an entry with the same URL
                // counts as a match even if other fields differ. For example, with entries A and B
                // already listed, an endpoint carrying B's URL selects index 1, and an unknown URL
                // is appended at index 2.
                int index = EndpointUrlCB.Items.IndexOf(item);

                if (index < 0)
                {
                    index = EndpointUrlCB.Items.Add(item);
                }

                // Setting SelectedIndex here means the first request below uses the selected
                // item's URL and transport profile.
                EndpointUrlCB.SelectedIndex = index;
            }
                
            m_discovery = new Discovery(m_application);
            // The first request starts before the form is visible, and its results arrive later
            // through OnGetEndpointsComplete.
            GetEndpointsBTN_Click(this, null);

            // The OK and Cancel buttons set DialogResult in the designer, so they close the form
            // through this modal call.
            if (ShowDialog() != DialogResult.OK)
            {
                return null;
            }

            if (EndpointsLV.SelectedItems.Count > 0)
            {
                EndpointDescription endpoint2 = (EndpointDescription)EndpointsLV.SelectedItems[0].Tag;

                // When the box is checked, the profile text "uasoapxml-uabinary" is rewritten to
                // "uasoapxml". This changes the description held in the list row's Tag, not a
                // copy.
                if (UseXmlCheckBox.Checked && endpoint2.TransportProfileUri.Contains("uasoapxml-uabinary"))
                {                    
                    endpoint2.TransportProfileUri = endpoint2.TransportProfileUri.Replace("uasoapxml-uabinary", "uasoapxml");
                }

                return endpoint2;
            }

            return null;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Called when the form is closed.
        /// </summary>
        private void Form_Closing(object sender, FormClosingEventArgs e)
        {
            // The field is cleared after disposal so no later call can use the disposed discovery
            // object.
            m_discovery.Dispose();
            m_discovery = null;
        }

        /// <summary>
        /// Called when user clicks the Get Endpoints button.
        /// </summary>
        private void GetEndpointsBTN_Click(object sender, EventArgs e)
        {
            try
            {
                // Old rows are cleared first, so an early return or a failure leaves the list
                // empty.
                EndpointsLV.Items.Clear();
                string endpointUrl = EndpointUrlCB.Text;
                string transportProfileUri = null;

                if (string.IsNullOrEmpty(endpointUrl))
                {
                    return;
                }

                // A selected entry gives both the URL and the transport profile; typed text gives
                // only a URL, and the profile stays null.
                if (EndpointUrlCB.SelectedIndex >= 0)
                {
                    ListItem item = (ListItem)EndpointUrlCB.SelectedItem;
                    endpointUrl = item.Endpoint.EndpointUrl;
                    transportProfileUri = item.Endpoint.TransportProfileUri;
                }

                // Constructing a Uri throws on text it cannot parse; the catch below shows that
                // failure in a dialog.
                endpointUrl = new Uri(endpointUrl).ToString();

                if (!Uri.IsWellFormedUriString(endpointUrl, UriKind.Absolute))
                {
                    throw new ArgumentException("The URL is not valid.", "endpointUrl");
                }

                // A typed URL is added and selected only when the combo box already holds entries,
                // so a later refresh finds it through SelectedIndex.
                if (EndpointUrlCB.Items.Count > 0 && EndpointUrlCB.SelectedIndex < 0)
                {
                    EndpointUrlCB.SelectedIndex = EndpointUrlCB.Items.Add(new ListItem(endpointUrl));
                }

                RequestSettings settings = new RequestSettings();
                settings.OperationTimeout = 5000;

                // The call returns at once; the completion callback may run on another thread.
                m_discovery.BeginGetEndpoints(
                    endpointUrl,
                    transportProfileUri,
                    m_locales,
                    null,
                    settings,
                    OnGetEndpointsComplete,
                    null);
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        /// <summary>
        /// Called when the get end points operation completes.
        /// </summary>
        private void OnGetEndpointsComplete(IAsyncResult result)
        {
            if (InvokeRequired)
            {
                // The completion is re-posted to the UI thread with the same result, because list
                // items may only be changed from the thread that owns the control.
                BeginInvoke(new AsyncCallback(OnGetEndpointsComplete), new object[] { result });
                return;
            }
            
            try
            {
                // EndGetEndpoints raises any failure of the request, and the catch below shows it
                // in the same way as a start-up error.
                EndpointDescriptionCollection endpointDescriptions = new EndpointDescriptionCollection(m_discovery.EndGetEndpoints(result));

                foreach (EndpointDescription endpointDescription in endpointDescriptions)
                {   
                    // make sure the EndpointUrl is valid.
                    endpointDescription.EndpointUrl = new Uri(endpointDescription.EndpointUrl).ToString();
                    
                    if (endpointDescription != null && Uri.IsWellFormedUriString(endpointDescription.EndpointUrl, UriKind.Absolute))
                    {
                        ListViewItem lvi = new ListViewItem();

                        lvi.Text = endpointDescription.EndpointUrl;
                        lvi.SubItems.Add(SecurityProfiles.GetDisplayName(endpointDescription.SecurityPolicyUri));
                        lvi.SubItems.Add(endpointDescription.SecurityMode.ToString());
                        lvi.SubItems.Add(TransportProfiles.GetDisplayName(endpointDescription.TransportProfileUri));
                        // The row keeps the full description, which ShowDialog returns and the
                        // double-click handler opens.
                        lvi.Tag = endpointDescription;
                        EndpointsLV.Items.Add(lvi);
                    }
                }

                foreach (ColumnHeader ch in EndpointsLV.Columns)
                {
                    // A width of -2 sizes each column to fit both its contents and its header
                    // text.
                    ch.Width = -2;
                }
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        /// <summary>
        /// Called when the user clicks the double on a server in the list.
        /// </summary>
        private void ServersLB_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                if (EndpointsLV.SelectedItems.Count > 0)
                {
                    EndpointDescription endpoint = (EndpointDescription)EndpointsLV.SelectedItems[0].Tag;
                    // Opens the selected description in EditComplexValueDlg; the last argument is
                    // passed as true.
                    new EditComplexValueDlg().ShowDialog(null, endpoint, null, true);
                }
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(this.Text, exception);
            }
        }

        /// <summary>
        /// Called when the user selects a different server in the list.
        /// </summary>
        private void ServersLV_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // OK is enabled only when exactly one row is selected. Since MultiSelect is false,
                // this means OK is disabled whenever no row is selected.
                OkBTN.Enabled = EndpointsLV.SelectedItems.Count == 1;
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(this.Text, exception);
            }
        }
        #endregion
        
        #region ListItem Class
        /// <summary>
        /// Wraps an endpoint for the combo box: ToString supplies the shown text, and Equals and
        /// GetHashCode let Items.IndexOf match entries by URL.
        /// </summary>
        private class ListItem
        {
            public ListItem()
            {
            }

            /// <summary>
            /// Used for URLs the user typed; the description carries only the URL.
            /// </summary>
            public ListItem(string endpointUrl)
            {
                Endpoint = new EndpointDescription() { EndpointUrl = endpointUrl };
            }

            public EndpointDescription Endpoint { get; set; }

            public override string ToString()
            {
                if (Endpoint == null || Endpoint.EndpointUrl == null)
                {
                    return string.Empty;
                }

                return Endpoint.EndpointUrl;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                if (Object.ReferenceEquals(obj, this))
                {
                    return true;
                }

                ListItem item = obj as ListItem;

                if (item == null)
                {
                    return false;
                }

                // When either side has no endpoint, the two are equal only if both are null.
                if (Endpoint == null || item.Endpoint == null)
                {
                    return Object.ReferenceEquals(item.Endpoint, Endpoint);
                }

                return Endpoint.EndpointUrl == item.Endpoint.EndpointUrl;
            }

            /// <summary>
            /// The hash matches Equals: items with the same URL hash alike, and a missing endpoint
            /// or URL hashes to 0.
            /// </summary>
            public override int GetHashCode()
            {
                if (Endpoint == null || Endpoint.EndpointUrl == null) 
                {
                    return 0;
                }

                return Endpoint.EndpointUrl.GetHashCode();
            }
        }
        #endregion

        #region Private Fields
        private ApplicationInstance m_application;
        /// <summary>
        /// Created in ShowDialog and disposed when the form closes; all requests from this dialog
        /// go through it.
        /// </summary>
        private Discovery m_discovery;
        /// <summary>
        /// Locales passed to every endpoint request made by this dialog.
        /// </summary>
        private List<string> m_locales;
        #endregion
    }
}
