/*
 * Runs an OPC UA server as a hosted service and exposes calls to manage it at runtime. StartAsync
 * resolves the configuration service and then calls Start, which builds a new server manager and
 * application instance and applies settings and user identity stores before starting them. The
 * rest of the class updates the address space, reads and writes real-time node values, raises
 * events and lists sessions. It also moves or deletes application certificates in the SDK stores
 * and user certificates as files under ProgramDataFolder. A static lock is shared by Start and the
 * tree updates, so a tree change cannot overlap a server rebuild.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.OpcUa.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using NormeTra.UaServer;
using ServerState = NormeTra.UaBase.ServerState;
using LocalizedText = NormeTra.UaBase.LocalizedText;
using EndpointConfiguration = NormeTra.UaSchema.EndpointConfiguration;
using ServerSettings = NormeTra.UaSchema.ServerSettings;
using TraceLevel = NormeTra.UaSchema.TraceLevel;

namespace Evritor.Reviewer.OpcUa;

public class OpcUaService : IDisposable, IOpcUaService, IHostedService
{
    #region Fields

    /// <summary>
    /// Static, so every instance of this class shares one lock. Start holds it while the server is
    /// replaced, and UpdateOpcTree and UpdateLiveTree wait on it.
    /// </summary>
    private static readonly object locker = new();

    /// <summary>
    /// Set once in StartAsync. Start reads it without a null check, so Start only works after
    /// StartAsync has assigned it.
    /// </summary>
    private IOpcUaServerConfigService _opcServerConfigService;

    private IServiceProvider _serviceProvider;

    /// <summary>
    /// Replaced by each call to Start. Most public methods check it for null and otherwise do
    /// nothing or return an empty result.
    /// </summary>
    private OpcUaServerManager _server;
    private readonly OpcUaServerSettings _settings;

    /// <summary>
    /// Static and recreated on each Start. OpcUaSetServerSettings and
    /// SetUserIdentityToServerSettings write their settings into this field.
    /// </summary>
    private static ApplicationInstanceBase _application;

    #endregion

    #region Public Methods

    public OpcUaService(IServiceProvider serviceProvider, OpcUaServerSettings settings)
    {
        _serviceProvider = serviceProvider;
        _settings = settings;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        try
        {
            // The configuration service is resolved inside a scope that is disposed right after,
            // and the reference is kept in the field for later calls to Start.
            using (var scope = _serviceProvider.CreateScope())
            {
                _opcServerConfigService = scope.ServiceProvider.GetService<IOpcUaServerConfigService>();
            }

            NormeTra.UaBase.ApplicationLicenseManager.AddProcessLicenses(PlatformUtils.GetAssembly(typeof(OpcUaService)), "License.lic");

            _server = new OpcUaServerManager(_serviceProvider);

            // Any exception from license loading or from building the server is caught and logged
            // here, so the host keeps running without an OPC UA server.
            Start();
        }
        catch (Exception ex)
        {
            Log.Error($"OPC UA Server did not start: {ex.Message}");
        }
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        if (_server != null && _server.DefaultRequestContext != null)
        {
            Log.Information("OPC UA disabled");
            // Requests a Shutdown state change with a message to clients. The server itself is
            // only disposed after the delay below.
            _server.RequestServerStateChange(_server.DefaultRequestContext, null,
                ServerState.Shutdown, DateTime.MinValue, 5, new LocalizedText("Reviewer is stoping"), false);

            // Waits a fixed 8000 ms after the shutdown request and then disposes the server.
            // Callers such as NewApplicationCertificate therefore block for at least that long.
            await Task.Delay(8000).ContinueWith(_ => { _server.Dispose(); });
        }
    }

    public void Start()
    {
        // When ServerCanStart returns false, the method returns without logging and leaves the
        // current server as it is.
        if (_opcServerConfigService.ServerCanStart())
        {
            lock (locker)
            {
                try
                {
                    // A running server is stopped and disposed before the new manager takes its
                    // place, so two servers never hold the endpoints at the same time.
                    if (_server != null && _server.IsRunning)
                    {
                        _server.Stop();
                        _server.Dispose();
                    }

                    _server = new OpcUaServerManager(_serviceProvider);

                    _application = new ApplicationInstanceBase();

                    // do not start Real Time Server if not enabled
                    var config = _opcServerConfigService.GetConfig();
                    // When the config is null or disabled, _server is still replaced by a fresh
                    // manager that is never started. Later calls then see a non-null server with
                    // no running application.
                    if (config != null && config.Enable)
                    {
                        // set new OPC configuration to settings
                        OpcUaSetServerSettings(_application, _settings, config);

                        // set user access to settings
                        SetUserIdentityToServerSettings(_settings);

                        _application.SecurityProvider = new BouncyCastleSecurityProvider();
                        _application.AutoCreateCertificate = true;
                        // Both handlers are attached before Start so that they see the certificate
                        // checks and the settings-loaded event that follow.
                        _application.UntrustedCertificate += Application_UntrustedCertificate;
                        _application.ApplicationSettingsLoaded += Application_ApplicationSettingsLoaded;

                        // The same manager object is passed in two argument positions of the
                        // application start call.
                        _application.Start(_server, null, _server);

                        // Only reached when Start has not thrown. PrintEndpoints uses Application
                        // with a null-forgiving operator and depends on this.
                        PrintEndpoints(_server);
                    }
                    else
                    {
                        Log.Information(string.Empty);
                        Log.Information("OPC UA disabled");
                    }
                }
                catch (Exception ex)
                {
                    Log.Information(string.Empty);
                    Log.Error($"OPC UA Start Exception: {ex.Message}");
                }
            }
        }
    }

    public void Dispose()
    {
        if (_server != null)
        {
            _server.Dispose();
        }
    }

    public ApplicationInstanceBase GetApplicationInstanceBase()
    {
        return _application;
    }

    /// <summary>
    /// Looks up the first configured event whose node is of type T and whose UId equals Uid. When
    /// nothing matches, or no server exists, nothing is raised and no error is reported.
    /// </summary>
    public void RaiseEvent<T>(string Uid, string offset, string description, object data, EventSeverity severity)
    {
        if (_server != null)
        {
            var events = OpcUaServerConfigBase.GetEventList();
            if (events != null)
            {
                var gevent = events.FirstOrDefault(x => x.Node is T && x.Node.UId == Uid);
                if (gevent != null)
                {
                    _server.RaiseEvent(gevent, description, data, severity);
                }
            }
        }
    }

    /// <summary>
    /// Every node of type T whose UpdateId equals Uid receives the same value, stamped with the
    /// current UTC time. Failures are logged together with the offset instead of being thrown.
    /// </summary>
    public void SetRealtimeValue<T>(string Uid, string offset, Variant value) where T : IOpcUaNode
    {
        try
        {
            var nodes = OpcUaServerConfigBase.GetNodes();
            if (nodes != null)
            {
                var gnodes = nodes.Where(x => x is T && x.UpdateId == Uid);
                if (gnodes != null)
                {
                    foreach (var node in gnodes)
                    {
                        node.SetRealTimeValue(offset, new DataValue(value, DateTime.UtcNow));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error("Unable to set OPCUA realtime value for offset " + offset + ": " + ex.Message);
        }
    }

    /// <summary>
    /// Returns the value of the first matching node only. The loop exits on its first iteration,
    /// and null comes back when nothing matches.
    /// </summary>
    public DataValue GetRealtimeValue<T>(string Uid, string offset) where T : IOpcUaNode
    {
        var nodes = OpcUaServerConfigBase.GetNodes();
        if (nodes != null)
        {
            var gnodes = nodes.Where(x => x is T && x.UpdateId == Uid);
            if (gnodes != null)
            {
                foreach (var node in gnodes)
                {
                    return node.GetRealTimeValue(offset);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Holds the shared lock, so the tree update waits while Start is replacing the server.
    /// </summary>
    public void UpdateOpcTree(string type)
    {
        lock (locker)
        {
            if (_server != null)
            {
                _server.UpdateOpcTree(type);
            }
        }
    }

    public void UpdateLiveTree(string tree)
    {
        lock (locker)
        {
            if (_server != null)
            {
                _server.UpdateLiveTree(tree);
            }
        }
    }

    public void UpdateNodeTree(NodeId nodeId, ModelChangeStructureVerbMask verb, bool withEvent)
    {
        _server.UpdateNodeTree(nodeId, verb, withEvent);
    }

    public void UpdateNodeBrowserName(NodeId nodeId, string name)
    {
        if (_server != null)
        {
            _server.UpdateNodeBrowserName(nodeId, name);
        }
    }

    public void DeleteObjectNode<T>(string Uid) where T : IOpcUaNode
    {
        var node = GetObjectNode<T>(Uid);
    }

    public void UpdateUsersScopes()
    {
        if (_server != null)
        {
            _server.UpdateUsersScopes();
        }
    }

    /// <summary>
    /// Returns null for a null certificate. DomainName takes the first domain name, or an empty
    /// string when the certificate lists none.
    /// </summary>
    private OpcUaCertificate ToModelCertificate(ICertificate certificate)
    {
        if (certificate != null)
        {
            OpcUaCertificate model = new OpcUaCertificate
            {
                ApplicationUri = certificate.ApplicationUri,
                CommonName = certificate.CommonName,
                DomainName = certificate.DomainNames.Count() > 0 ? certificate.DomainNames.First() : string.Empty,
                IssuerName = certificate.IssuerName,
                IsSelfSigned = certificate.IsSelfSigned,
                ValidTo = certificate.ValidTo,
                Thumbprint = certificate.Thumbprint
            };

            return model;
        }
        return null;
    }

    /// <summary>
    /// Returns an empty list when there is no server or application. Otherwise it holds one model
    /// per entry in the SDK's rejected store.
    /// </summary>
    public List<OpcUaCertificate> GetRejectedCertificates()
    {
        List<OpcUaCertificate> certificates = new List<OpcUaCertificate>();
        if (_server != null)
        {
            if (_server.Application != null)
            {
                foreach (var certificate in _server.Application!.RejectedStore)
                {
                    certificates.Add(ToModelCertificate(certificate));
                }
            }
        }
        return certificates;
    }

    public List<OpcUaCertificate> GetTrustedCertificates()
    {
        List<OpcUaCertificate> certificates = new List<OpcUaCertificate>();
        if (_server != null)
        {
            if (_server.Application != null)
            {
                foreach (var certificate in _server.Application!.TrustedStore)
                {
                    certificates.Add(ToModelCertificate(certificate));
                }
            }
        }
        return certificates;
    }

    /// <summary>
    /// Returns null when there is no server or application yet.
    /// </summary>
    public OpcUaCertificate GetApplicationCertificate()
    {
        if (_server != null)
        {
            if (_server.Application != null)
            {
                return ToModelCertificate(_server.Application.ApplicationCertificate);
            }
        }
        return null;
    }

    public List<OpcUaCertificate> GetRejectedUserCertificates()
    {
        List<OpcUaCertificate> certificates = new List<OpcUaCertificate>();

        // Only files in the certs subfolder are listed. Each file is expected to parse as a
        // certificate, and a file that does not parse throws out of the whole listing. A store
        // folder not made yet (a fresh install) is made here, and lists no certificate.
        DirectoryInfo rejectedDir = Directory.CreateDirectory(PlatformUtils.CombinePath(_settings.ProgramDataFolder, "pkiuser", "rejected", "certs"));
        foreach (FileInfo fi in rejectedDir.GetFiles())
        {
            // Loads the certificate from the raw file bytes. Only the subject, issuer, thumbprint
            // and expiry date are copied, so ApplicationUri, DomainName and IsSelfSigned keep
            // their default values.
            var crt = new X509Certificate2(File.ReadAllBytes(fi.FullName));
            OpcUaCertificate certificate = new OpcUaCertificate
            {
                CommonName = crt.SubjectName.Name,
                IssuerName = crt.IssuerName.Name,
                Thumbprint = crt.Thumbprint,
                ValidTo = crt.NotAfter
            };
            certificates.Add(certificate);
        }

        return certificates;
    }
    /// <summary>
    /// Works the same way as the rejected listing, but on the trusted certs folder that
    /// SetUserIdentityToServerSettings uses as the user trusted store. A missing folder is created
    /// and yields an empty list.
    /// </summary>
    public List<OpcUaCertificate> GetTrustedUserCertificates()
    {
        List<OpcUaCertificate> certificates = new List<OpcUaCertificate>();

        DirectoryInfo trustedDir = Directory.CreateDirectory(PlatformUtils.CombinePath(_settings.ProgramDataFolder, "pkiuser", "trusted", "certs"));
        foreach (FileInfo fi in trustedDir.GetFiles())
        {
            var crt = new X509Certificate2(File.ReadAllBytes(fi.FullName));
            OpcUaCertificate certificate = new OpcUaCertificate
            {
                CommonName = crt.SubjectName.Name,
                IssuerName = crt.IssuerName.Name,
                Thumbprint = crt.Thumbprint,
                ValidTo = crt.NotAfter
            };
            certificates.Add(certificate);
        }

        return certificates;
    }

    /// <summary>
    /// Moves the first file in the rejected user certs folder whose thumbprint matches into the
    /// trusted certs folder, keeping its file name. The comparison is exact, and
    /// X509Certificate2.Thumbprint is upper-case hex, so a lower-case argument returns false.
    /// </summary>
    public bool TrustUserCertificate(string thumbprint)
    {
        // Unlike the listing methods, this does not create the folder, so GetFiles throws when it
        // is missing. File.Move also throws when a file with the same name already exists in the
        // trusted folder.
        DirectoryInfo rejectedDir = new DirectoryInfo(PlatformUtils.CombinePath(_settings.ProgramDataFolder, "pkiuser", "rejected", "certs"));
        foreach (FileInfo fi in rejectedDir.GetFiles())
        {
            var crt = new X509Certificate2(File.ReadAllBytes(fi.FullName));
            if (crt.Thumbprint == thumbprint)
            {
                File.Move(fi.FullName, PlatformUtils.CombinePath(_settings.ProgramDataFolder, "pkiuser", "trusted", "certs", fi.Name));
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Mirrors TrustUserCertificate: it moves the first matching file from the trusted certs folder
    /// to the rejected one and returns false when none matches.
    /// </summary>
    public bool RejectUserCertificate(string thumbprint)
    {
        DirectoryInfo trustedDir = new DirectoryInfo(PlatformUtils.CombinePath(_settings.ProgramDataFolder, "pkiuser", "trusted", "certs"));
        foreach (FileInfo fi in trustedDir.GetFiles())
        {
            var crt = new X509Certificate2(File.ReadAllBytes(fi.FullName));
            if (crt.Thumbprint == thumbprint)
            {
                File.Move(fi.FullName, PlatformUtils.CombinePath(_settings.ProgramDataFolder, "pkiuser", "rejected", "certs", fi.Name));
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Searches the trusted folder first and then the rejected one. It deletes only the first file
    /// found and returns at once, so a copy in the other folder is left in place.
    /// </summary>
    public bool DeleteUserCertificate(string thumbprint)
    {
        DirectoryInfo trustedDir = new DirectoryInfo(PlatformUtils.CombinePath(_settings.ProgramDataFolder, "pkiuser", "trusted", "certs"));
        foreach (FileInfo fi in trustedDir.GetFiles())
        {
            var crt = new X509Certificate2(File.ReadAllBytes(fi.FullName));
            if (crt.Thumbprint == thumbprint)
            {
                File.Delete(fi.FullName);
                return true;
            }
        }

        DirectoryInfo rejectedDir = new DirectoryInfo(PlatformUtils.CombinePath(_settings.ProgramDataFolder, "pkiuser", "rejected", "certs"));
        foreach (FileInfo fi in rejectedDir.GetFiles())
        {
            var crt = new X509Certificate2(File.ReadAllBytes(fi.FullName));
            if (crt.Thumbprint == thumbprint)
            {
                File.Delete(fi.FullName);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Stops the server, empties the application certificate store folder, including subfolders,
    /// and starts again. Start sets AutoCreateCertificate and GenerateCertificateIfNone, so the new
    /// start has no stored certificate to reuse.
    /// </summary>
    public async Task<bool> NewApplicationCertificate()
    {
        bool ok = false;
        if (_server != null)
        {
            if (_server.Application != null)
            {
                try
                {
                    // StopAsync waits 8000 ms before disposing, so this method takes at least that
                    // long.
                    await StopAsync(default(CancellationToken));

                    // The store path is read from the application after the stop, so it names the
                    // folder of the certificate that is being replaced.
                    DirectoryInfo di = new DirectoryInfo(_server.Application.ApplicationCertificate.StorePath);

                    foreach (FileInfo file in di.GetFiles())
                    {
                        file.Delete();
                    }

                    foreach (DirectoryInfo subDirectory in di.GetDirectories())
                    {
                        subDirectory.Delete(true);
                    }

                    // Start builds a new server manager and application. References to the old
                    // server or application obtained earlier no longer point to the running one.
                    Start();

                    ok = true;
                }
                catch { }
            }
        }
        return ok;
    }

    /// <summary>
    /// Checks both stores. The result is true when the thumbprint was removed from either one, and
    /// each loop stops at its first match.
    /// </summary>
    public bool DeleteCertificate(string thumbprint)
    {
        bool ok = false;
        if (_server != null)
        {
            if (_server.Application != null)
            {
                foreach (var certificate in _server.Application!.RejectedStore)
                {
                    if (certificate.Thumbprint == thumbprint)
                    {
                        // The break right after Remove leaves the loop, so enumeration does not go
                        // on over the store that has just changed.
                        _server.Application!.RejectedStore.Remove(thumbprint);
                        ok = true;
                        break;
                    }
                }
                foreach (var certificate in _server.Application!.TrustedStore)
                {
                    if (certificate.Thumbprint == thumbprint)
                    {
                        _server.Application!.TrustedStore.Remove(thumbprint);
                        ok = true;
                        break;
                    }
                }
            }
        }
        return ok;
    }

    public bool TrustCertificate(string thumbprint)
    {
        bool ok = false;
        if (_server != null)
        {
            if (_server.Application != null)
            {
                foreach (var certificate in _server.Application!.RejectedStore)
                {
                    if (certificate.Thumbprint == thumbprint)
                    {
                        // The certificate is added to the trusted store before it is removed from
                        // the rejected one, so it is never missing from both stores.
                        _server.Application!.TrustedStore.Add(certificate);
                        _server.Application!.RejectedStore.Remove(thumbprint);
                        ok = true;
                        break;
                    }
                }
            }
        }
        return ok;
    }

    /// <summary>
    /// Mirrors TrustCertificate: the first matching entry in the trusted store is copied to the
    /// rejected store and then removed from the trusted one.
    /// </summary>
    public bool RejectCertificate(string thumbprint)
    {
        bool ok = false;
        if (_server != null)
        {
            if (_server.Application != null)
            {
                foreach (var certificate in _server.Application!.TrustedStore)
                {
                    if (certificate.Thumbprint == thumbprint)
                    {
                        _server.Application!.RejectedStore.Add(certificate);
                        _server.Application!.TrustedStore.Remove(thumbprint);
                        ok = true;
                        break;
                    }
                }
            }
        }
        return ok;
    }

    /// <summary>
    /// Returns an empty list when no server exists, so callers never receive null.
    /// </summary>
    public List<Session> GetSessions()
    {
        if (_server != null)
        {
            return _server.GetSessions();
        }
        return new List<Session>();
    }

    public void CloseSession(NodeId sessionId)
    {
        if (_server != null)
        {
            _server.CloseSession(sessionId);
        }
    }

    /// <summary>
    /// Returns the ObjectNode of the first node of type T whose UpdateId equals Uid, or null when
    /// none matches.
    /// </summary>
    public ObjectNode GetObjectNode<T>(string Uid) where T : IOpcUaNode
    {
        var nodes = OpcUaServerConfigBase.GetNodes();
        if (nodes != null)
        {
            var node = nodes.FirstOrDefault(x => x is T && x.UpdateId == Uid);
            if (node != null)
            {
                return node.Node;
            }
        }
        return null;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Only logs the rejected certificate and the folders to move it between. The certificate
    /// itself is not trusted here, so an operator or TrustCertificate has to move it.
    /// </summary>
    private static void Application_UntrustedCertificate(object sender, UntrustedCertificateEventArgs e)
    {
        Log.Information("Untrusted Certificate: {0}, {1}", e.Certificate.CommonName, e.Certificate.SubjectName);
        Log.Information("Move certificate {0} [{1}].der from {2}\\certs to {3}\\certs to accept", e.Certificate.CommonName, e.Certificate.Thumbprint, e.Application.RejectedStore.StorePath, e.Application.TrustedStore.StorePath);
    }

    private static void PrintEndpoints(OpcUaServerManager server)
    {
        Log.Information(string.Empty);
        Log.Information("Listening at the following endpoints:");

        // Logs each endpoint together with its current status, as reported by the application
        // after start.
        foreach (var endpoint in server.Application!.Endpoints)
        {
            var status = server.Application.GetEndpointStatus(endpoint);
            Log.Information("   {0}: Status={1}", endpoint, status.ToString(true));
        }
    }

    /// <summary>
    /// Builds the whole in-memory server configuration from the static settings and the per-install
    /// config, then applies it to the application.
    /// </summary>
    public static void OpcUaSetServerSettings(ApplicationInstanceBase application,
        OpcUaServerSettings settings, OpcUaConfig config)
    {
        var configuration = new ConfigurationInMemory {
            ApplicationName = settings.ApplicationName,
            ApplicationUri = settings.ApplicationUri,
            ApplicationType = NormeTra.UaSchema.ApplicationType.Server_0,
            ProductName = settings.ProductName,
            SessionSettings = new SessionSettings {
                MaxHistoryDataValuesPerRead = settings.MaxHistoryDataValuesPerRead
            }
        };
        configuration.SetSecurity(PlatformUtils.CombinePath(settings.ProgramDataFolder, "pki"), settings.ServerCertificateCN);
        // The port is appended as text to the BaseAddresses prefix. For example, a prefix ending
        // in a colon plus port 4840 gives a single address ending in ":4840", so the prefix must
        // already end where the port belongs.
        configuration.BaseAddresses = new ListOfBaseAddresses {
            settings.BaseAddresses + config.Port.ToString()
        };
        // Each enabled flag adds one profile. When no flag is set the list stays empty.
        configuration.SecurityProfiles = new ListOfSecurityProfiles();
        if (config.SecurityPolicy_None)
        {
            configuration.SecurityProfiles.Add(new SecurityProfile
            {
                ProfileUri = "http://opcfoundation.org/UA/SecurityPolicy#None",
                Enabled = true
            });
        }
        if (config.SecurityPolicy_Basic256Sha256)
        {
            configuration.SecurityProfiles.Add(new SecurityProfile
            {
                ProfileUri = "http://opcfoundation.org/UA/SecurityPolicy#Basic256Sha256",
                Enabled = true
            });
        }
        if (config.SecurityPolicy_Aes128_Sha256_RsaOaep)
        {
            configuration.SecurityProfiles.Add(new SecurityProfile
            {
                ProfileUri = "http://opcfoundation.org/UA/SecurityPolicy#Aes128_Sha256_RsaOaep",
                Enabled = true
            });
        }
        if (config.SecurityPolicy_Aes256_Sha256_RsaPss)
        {
            configuration.SecurityProfiles.Add(new SecurityProfile
            {
                ProfileUri = "http://opcfoundation.org/UA/SecurityPolicy#Aes256_Sha256_RsaPss",
                Enabled = true
            });
        }

        // Endpoint security modes are only set when at least one signing policy is enabled and
        // MessageSecurityMode is nonzero. Otherwise the endpoint keeps the SDK defaults.
        if (config.SecurityPolicy_Basic256Sha256 || config.SecurityPolicy_Aes128_Sha256_RsaOaep || config.SecurityPolicy_Aes256_Sha256_RsaPss)
        {
            if (config.MessageSecurityMode != 0)
            {
                bool enableSignOnly = false;
                bool disableSignAndEncrypt = false;
                // With Sign, only sign-only is offered. With SignPlusSignAndEncrypt, both modes
                // are offered. Any other nonzero mode leaves sign-only off and sign-and-encrypt
                // on.
                if (config.MessageSecurityMode == OpcUaConfig.MessageSecurityModeType.Sign)
                {
                    enableSignOnly = true;
                    disableSignAndEncrypt = true;
                }
                else if (config.MessageSecurityMode == OpcUaConfig.MessageSecurityModeType.SignPlusSignAndEncrypt)
                {
                    enableSignOnly = true;
                    disableSignAndEncrypt = false;
                }
                configuration.EndpointSettings = new EndpointSettings {
                    Endpoint = new EndpointConfiguration[] {
                        new EndpointConfiguration {
                            // Uses the only base address built above.
                            EndpointUrl = configuration.BaseAddresses[0],
                            EnableSignOnly = enableSignOnly,
                            DisableSignAndEncrypt = disableSignAndEncrypt
                        }
                    }
                };
            }
        }
        TraceSettings traceSettings = new TraceSettings();
        traceSettings.MasterTraceEnabled = true;
        traceSettings.DefaultTraceLevel = TraceLevel.ProgramFlow;
        // The Logs folder is created first, because the trace file below is placed inside it.
        System.IO.Directory.CreateDirectory(PlatformUtils.CombinePath(settings.ProgramDataFolder, "Logs"));
        // The application name is passed through MakeValidFileName, so characters that are not
        // allowed in file names cannot break the trace file path.
        traceSettings.TraceFile = PlatformUtils.CombinePath(settings.ProgramDataFolder,"Logs", FilePathUtils.MakeValidFileName(configuration.ApplicationName) + ".log.txt");
        traceSettings.MaxLogFileBackups = 3;
        traceSettings.ModuleSettings = 
        [
            new ModuleTraceSettings
            {
                ModuleName = "NormeTra.Stack",
                TraceEnabled = true
            },
            new ModuleTraceSettings
            {
                ModuleName = "NormeTra.Server",
                TraceEnabled = true
            }
        ];
        configuration.Set<TraceSettings>(traceSettings);
        InstallationSettings installationSettings = new InstallationSettings();
        installationSettings.GenerateCertificateIfNone = true;
        installationSettings.DeleteCertificateOnUninstall = true;
        configuration.Set<InstallationSettings>(installationSettings);

        // Server specific configuration.
        configuration.ServerSettings = new ServerSettings {
            ProductName = settings.ProductName,
            DiscoveryRegistration = new DiscoveryRegistrationSettings {
                Enabled = true
            }
        };
        // These subscription limits are fixed in code and are not read from the settings or the
        // config.
        SubscriptionSettings subscrConfig = new SubscriptionSettings();
        subscrConfig.MinPublishingInterval = 50;
        subscrConfig.PublishingIntervalResolution = 50;
        subscrConfig.MaxSubscriptionCount = 500;
        subscrConfig.MaxSubscriptionsPerSession = 100;
        subscrConfig.MaxNotificationsPerPublish = 25000;
        subscrConfig.MaxMessageQueueSize = 100;
        configuration.Set<SubscriptionSettings>(subscrConfig);

        // Applied to the static _application. Start passes this same instance in as the
        // application argument.
        _application.SetApplicationSettings(configuration);
    }

    /// <summary>
    /// Creating a crypto provider for the RSA-PSS profile serves as a capability probe. The
    /// provider is disposed immediately, and only an exception matters.
    /// </summary>
    private static void Application_ApplicationSettingsLoaded(object sender, EventArgs e)
    {
        ApplicationInstanceBase application = sender as ApplicationInstanceBase;

        if (application != null)
        {
            // check if Aes256_Sha256_RsaPss is supported by the crypto library. 
            // The BouncyCastle provider does not yet support Aes256_Sha256_RsaPss.
            ISecurityProvider securityProvider = application.SecurityProvider;
            try
            {
                using ICryptoProvider cryptoProvider = securityProvider.CreateCryptoProvider(new CryptoProviderSettings() { SecurityProfileUri = "http://opcfoundation.org/UA/SecurityPolicy#Aes256_Sha256_RsaPss" });
            }

            catch (Exception)
            {
                // Disable this profile simply by changing its enable flag.
                var profile = application.ApplicationSettings.SecurityProfiles.FirstOrDefault(p => p.ProfileUri == "http://opcfoundation.org/UA/SecurityPolicy#Aes256_Sha256_RsaPss");
                if (profile != null)
                {
                    // On failure the profile stays in the list but is disabled, so endpoints are
                    // not offered with a policy the provider cannot handle.
                    profile.Enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Must run after OpcUaSetServerSettings, because it reads ServerSettings from the application
    /// settings that method created.
    /// </summary>
    private static void SetUserIdentityToServerSettings(OpcUaServerSettings settings)
    {
        ServerSettings serverSetting = _application.ApplicationSettings.ServerSettings;
        // set which user tokens should be supported.
        var si = new UserIdentitySettings();

        // Anonymous, user name and certificate tokens are all enabled regardless of the config.
        si.EnableAnonymous = true;
        si.EnableUserName = true;
        si.EnableCertificate = true;
        // These store roots are the parents of the certs folders that the user certificate methods
        // list, move and delete.
        si.UserIssuerCertificateStore = PlatformUtils.CombinePath(settings.ProgramDataFolder, "pkiuser", "issuers");
        si.UserRejectedCertificateStore = PlatformUtils.CombinePath(settings.ProgramDataFolder, "pkiuser", "rejected");
        si.UserTrustedCertificateStore = PlatformUtils.CombinePath(settings.ProgramDataFolder, "pkiuser", "trusted");

        serverSetting.UserIdentity = si;
    }
    #endregion
}
