using System.Net;
using System.Net.Sockets;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using NormeTra.UaServer;

namespace Reviewer.Tests;

/// <summary>
/// A NormeTra.UaServer ServerManager on one opc.tcp endpoint at 127.0.0.1 without security, with the
/// configuration as Evritor.Reviewer.OpcUa's OpcUaSetServerSettings builds it (shared by the OPC UA tests).
/// </summary>
internal sealed class UaTestServer : IDisposable
{
    private readonly string m_dataFolder;

    public UaTestServer(string name)
    {
        // Binding port 0 finds a free port; the listener stops so the server can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        EndpointUrl = $"opc.tcp://127.0.0.1:{port}";
        // A folder unique to each server, so instances do not share a certificate store; Dispose
        // deletes it.
        m_dataFolder = Path.Combine(Path.GetTempPath(), "reviewer-" + name + "-" + Guid.NewGuid().ToString("N"));

        var configuration = new ConfigurationInMemory
        {
            ApplicationName = name,
            ApplicationUri = "urn:127.0.0.1:" + name,
            ApplicationType = NormeTra.UaSchema.ApplicationType.Server_0,
            ProductName = name,
            SessionSettings = new SessionSettings { MaxHistoryDataValuesPerRead = 1000 },
        };
        // The certificate store sits under the data folder, and AutoCreateCertificate fills it on
        // start.
        configuration.SetSecurity(PlatformUtils.CombinePath(m_dataFolder, "pki"), "CN=" + name);
        configuration.BaseAddresses = new ListOfBaseAddresses { EndpointUrl };
        // Only the None policy is offered, so clients connect without security.
        configuration.SecurityProfiles = new ListOfSecurityProfiles
        {
            new SecurityProfile { ProfileUri = SecurityPolicies.None, Enabled = true },
        };
        configuration.ServerSettings = new NormeTra.UaSchema.ServerSettings { ProductName = name };

        var application = new ApplicationInstanceBase();
        application.SetApplicationSettings(configuration);
        application.AutoCreateCertificate = true;

        Server = new ServerManager();
        try
        {
            // A constructor that throws returns no object to dispose, so the manager is stopped
            // and the folder removed before rethrowing.
            application.Start(Server, null, Server);
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    public string EndpointUrl { get; }

    public ServerManager Server { get; }

    public void Dispose()
    {
        Server.Stop();
        Server.Dispose();

        // The folder may not exist if start failed before anything was written.
        if (Directory.Exists(m_dataFolder))
        {
            Directory.Delete(m_dataFolder, true);
        }
    }
}
