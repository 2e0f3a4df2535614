using System;
using System.Drawing;
using System.Windows.Forms;
using NormeTra.UaBase;

namespace NormeTra.UaClient.Controls.Examples
{
    /// <summary>
    /// A browse tree, the attributes of the selected node and the session status.
    /// </summary>
    internal class MainForm : Form
    {
        private readonly ApplicationInstanceBase m_application;
        private readonly ControlManager m_controls = new ControlManager();
        private Session m_session;

        private TextBox UrlTB;
        private Button ConnectBTN;
        private SplitContainer MainSC;
        private BrowseCtrl BrowseCTRL;
        private AttributesCtrl AttributesCTRL;
        private SessionStatusCtrl SessionStatusCTRL;

        public MainForm(ApplicationInstanceBase application, string url)
        {
            m_application = application;

            UrlTB = new TextBox { Dock = DockStyle.Fill, Text = url };
            ConnectBTN = new Button { Dock = DockStyle.Right, Text = "Connect", Width = 80 };
            ConnectBTN.Click += ConnectBTN_Click;

            Panel top = new Panel { Dock = DockStyle.Top, Height = 24 };
            top.Controls.Add(UrlTB);
            top.Controls.Add(ConnectBTN);

            BrowseCTRL = new BrowseCtrl { Dock = DockStyle.Fill };
            AttributesCTRL = new AttributesCtrl { Dock = DockStyle.Fill };
            SessionStatusCTRL = new SessionStatusCtrl { Dock = DockStyle.Bottom, Height = 24 };
            BrowseCTRL.NodeSelected += BrowseCTRL_NodeSelected;

            MainSC = new SplitContainer { Dock = DockStyle.Fill };
            MainSC.Panel1.Controls.Add(BrowseCTRL);
            MainSC.Panel2.Controls.Add(AttributesCTRL);

            // WinForms docks the last-added control first. The status bar and the top panel
            // therefore claim their edges before the split container fills what is left. In the
            // top panel, the button takes the right edge before the text box fills the rest.
            Controls.Add(MainSC);
            Controls.Add(top);
            Controls.Add(SessionStatusCTRL);

            Text = "UA Browser";
            ClientSize = new Size(800, 560);
            MainSC.SplitterDistance = 300;

            m_controls.RegisterControl(BrowseCTRL);
            m_controls.RegisterControl(AttributesCTRL);
            m_controls.RegisterControl(SessionStatusCTRL);

            // Connecting waits until the form is first shown, and closing the form always releases
            // the session.
            Shown += (sender, e) => Connect();
            FormClosing += (sender, e) => Disconnect();
        }

        private void Connect()
        {
            try
            {
                // Any earlier session is closed first, so a second Connect replaces it.
                Disconnect();

                m_session = new Session(m_application);
                m_session.Connect(UrlTB.Text, SecuritySelection.None);
                m_controls.ChangeSession(m_session);
            }
            catch (Exception exception)
            {
                ExceptionDlg.Show(Text, exception);
            }
        }

        private void Disconnect()
        {
            if (m_session != null)
            {
                // The controls let go of the session before it is disconnected.
                m_controls.ChangeSession(null);
                m_session.Disconnect();
                m_session = null;
            }
        }

        private void ConnectBTN_Click(object sender, EventArgs e)
        {
            Connect();
        }

        private void BrowseCTRL_NodeSelected(object sender, NodeSelectedEventArgs e)
        {
            AttributesCTRL.DisplayNode(e.Reference.NodeId);
        }
    }
}
