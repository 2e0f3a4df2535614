/*
 * Starts an OPC UA server for the browser example. An in-memory configuration with one opc.tcp
 * base address and only the None security profile goes to the application object before Start is
 * called. The main thread then waits on an event that the Ctrl+C handler sets. After that the
 * server is stopped, and both it and the event are disposed.
 */
using System;
using System.IO;
using System.Threading;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using NormeTra.UaServer;

namespace NormeTra.UaClient.Controls.Examples
{
    /// <summary>
    /// The server the UaBrowser example connects to: a NormeTra.UaServer ServerManager on one opc.tcp endpoint at
    /// 127.0.0.1 without security (port 4840 unless one is given), until Ctrl+C.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string url = "opc.tcp://127.0.0.1:" + ((args.Length > 0) ? args[0] : "4840");

            ConfigurationInMemory configuration = new ConfigurationInMemory
            {
                ApplicationName = "UaBrowserServer",
                ApplicationUri = "urn:127.0.0.1:UaBrowserServer",
                ApplicationType = NormeTra.UaSchema.ApplicationType.Server_0,
                ProductName = "UaBrowserServer",
            };
            configuration.SetSecurity(PlatformUtils.CombinePath(Path.GetTempPath(), "uabrowser-server", "pki"), "CN=UaBrowserServer");
            configuration.BaseAddresses = new ListOfBaseAddresses { url };
            configuration.SecurityProfiles = new ListOfSecurityProfiles
            {
                new SecurityProfile { ProfileUri = SecurityPolicies.None, Enabled = true },
            };
            configuration.ServerSettings = new NormeTra.UaSchema.ServerSettings { ProductName = "UaBrowserServer" };

            ApplicationInstanceBase application = new ApplicationInstanceBase();
            application.SetApplicationSettings(configuration);
            application.AutoCreateCertificate = true;

            using (ServerManager server = new ServerManager())
            using (ManualResetEventSlim stop = new ManualResetEventSlim())
            {
                application.Start(server, null, server);
                Console.WriteLine("Serving " + url + " (Ctrl+C stops)");

                // Setting Cancel keeps Ctrl+C from ending the process, so Wait returns and
                // server.Stop and the disposals still run.
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
                server.Stop();
            }
        }
    }
}
