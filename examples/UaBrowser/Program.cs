using System;
using System.Windows.Forms;
using NormeTra.UaBase;

namespace NormeTra.UaClient.Controls.Examples
{
    /// <summary>
    /// Example of the OPC UA WinForms controls: connects to a server (an opc.tcp URL, by default
    /// the one on 127.0.0.1) and shows its address space, the attributes of the selected node and
    /// the state of the session.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            string url = (args.Length > 0) ? args[0] : "opc.tcp://127.0.0.1:4840";

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The client application: configuration, certificate and the SDK's licence check.
            ApplicationInstance application = new ApplicationInstance();
            application.AutoCreateCertificate = true;
            application.Start();

            Application.Run(new MainForm(application, url));
        }
    }
}
