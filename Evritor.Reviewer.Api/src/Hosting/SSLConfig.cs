using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Domain;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.Win32;
using Newtonsoft.Json;
using OpenSSL.Net;
using Serilog;

namespace Evritor.Reviewer.Services
{
  /// <summary>
  /// The web server's settings in ServerConfig beside the program: ".json" is the running
  /// configuration, ".tmp" the pending one that a restart switches to, ".old" the previous one kept
  /// until the new one is confirmed. Certificates come from the local machine store where there is
  /// one, otherwise from the .pfx files beside the program.
  /// </summary>
  public class SSLConfig : ISSLConfig
  {
    public const string ConfigFileName = "ServerConfig";

    private const string ReviewerRegistry = "Software\\Zallanex-Electric\\Reviewer settings";
    private const string PortRegistryKey = "ServerPort";
    private const string ProtocolRegistryKey = "Protocol";

    private static string ConfigPath => AppDomain.CurrentDomain.BaseDirectory + ConfigFileName;

    #region Server configuration file

    /// <summary>
    /// The running configuration (onlyRunning) or the pending one when there is one. On the first
    /// start a configuration is written that listens over HTTP on every address, on the port the
    /// registry holds.
    /// </summary>
    public static ServerConfigModel GetServerConfig(bool onlyRunning)
    {
      if (onlyRunning && !File.Exists(ConfigPath + ".json") && File.Exists(ConfigPath + ".tmp"))
      {
        RemoveTmpServerConfig();
      }

      if (!File.Exists(ConfigPath + ".json") && !File.Exists(ConfigPath + ".tmp"))
      {
        var defaultConfig = new ServerConfigModel
        {
          UseHttp = true,
          HttpBindings = new List<ServerBindingModel>
          {
            new ServerBindingModel
            {
              Protocol = UrlProtocol.Http,
              IpBinding = "*",
              Port = Utils.ReadPortFromRegistryKey(ReviewerRegistry, PortRegistryKey),
              IsReviewerServiceDefault = true
            }
          },
          HttpsBindings = new List<ServerBindingModel>()
        };
        File.WriteAllText(ConfigPath + ".json", JsonConvert.SerializeObject(defaultConfig, Formatting.Indented));
      }

      string fileName = ConfigPath + (!onlyRunning && File.Exists(ConfigPath + ".tmp") ? ".tmp" : ".json");
      var config = JsonConvert.DeserializeObject<ServerConfigModel>(File.ReadAllText(fileName));
      config.HttpBindings ??= new List<ServerBindingModel>();
      config.HttpsBindings ??= new List<ServerBindingModel>();
      config.IsRunningConfig = !File.Exists(ConfigPath + ".tmp");
      return config;
    }

    /// <summary>
    /// Writes the configuration under the extension (".json" or ".tmp"). The users' report folders
    /// kept in the same file stay as they are when the configuration brings none.
    /// </summary>
    public static void SetServerConfig(ServerConfigModel config, string extension)
    {
      if (config.UsersFolders == null && (File.Exists(ConfigPath + ".json") || File.Exists(ConfigPath + ".tmp")))
      {
        config.UsersFolders = GetServerConfig(false).UsersFolders;
      }

      File.WriteAllText(ConfigPath + extension, JsonConvert.SerializeObject(config, Formatting.Indented));
    }

    /// <summary>
    /// The previous configuration, or null when none is kept.
    /// </summary>
    public static ServerConfigModel GetRevertConfig()
    {
      if (!File.Exists(ConfigPath + ".old"))
      {
        return null;
      }

      return JsonConvert.DeserializeObject<ServerConfigModel>(File.ReadAllText(ConfigPath + ".old"));
    }

    public static void RemoveTmpServerConfig()
    {
      File.Delete(ConfigPath + ".tmp");
    }

    public static bool IsOldConfig()
    {
      return File.Exists(ConfigPath + ".old");
    }

    public static void RemoveOldServerConfig()
    {
      File.Delete(ConfigPath + ".old");
    }

    /// <summary>
    /// Applies the pending configuration (the running one is kept as ".old"); without one, goes back
    /// to the previous configuration (the running one becomes the pending one). The registry is
    /// updated with the port and protocol of the configuration that now runs.
    /// </summary>
    public static void SwitchServerConfig()
    {
      if (File.Exists(ConfigPath + ".tmp"))
      {
        if (File.Exists(ConfigPath + ".json"))
        {
          File.Copy(ConfigPath + ".json", ConfigPath + ".old", true);
        }
        File.Copy(ConfigPath + ".tmp", ConfigPath + ".json", true);
        File.Delete(ConfigPath + ".tmp");
      }
      else if (File.Exists(ConfigPath + ".old"))
      {
        if (File.Exists(ConfigPath + ".json"))
        {
          File.Copy(ConfigPath + ".json", ConfigPath + ".tmp", true);
        }
        File.Copy(ConfigPath + ".old", ConfigPath + ".json", true);
        File.Delete(ConfigPath + ".old");
      }
      else
      {
        return;
      }

      SetConfigInRegistery(GetServerConfig(true));
    }

    /// <summary>
    /// Stores the default binding's port and protocol where the service and the shortcut read
    /// them: HTTPS when it is in use, otherwise HTTP. Only Windows has that registry; elsewhere
    /// nothing is stored and the readers fall back to their defaults.
    /// </summary>
    public static void SetConfigInRegistery(ServerConfigModel config)
    {
      var binding = config.UseHttps && config.HttpsBindings != null && config.HttpsBindings.Any()
        ? config.HttpsBindings.FirstOrDefault(x => x.IsReviewerServiceDefault) ?? config.HttpsBindings.First()
        : config.HttpBindings?.FirstOrDefault(x => x.IsReviewerServiceDefault) ?? config.HttpBindings?.FirstOrDefault();
      if (binding == null)
      {
        return;
      }

      if (!OperatingSystem.IsWindows())
      {
        Log.Logger.Information("No registry on this system; port {Port} ({Protocol}) is not stored there", binding.Port, binding.Protocol);
        return;
      }

      using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ReviewerRegistry))
      {
        key.SetValue(PortRegistryKey, (int)binding.Port);
        key.SetValue(ProtocolRegistryKey, binding.Protocol.ToString().ToLowerInvariant());
      }
    }

    #endregion

    #region Certificates

    /// <summary>
    /// Makes sure the configuration names a self-signed certificate for HTTPS on port 443 and that
    /// its .pfx exists beside the program, so HTTPS can be switched on later without a certificate
    /// of the customer's. HTTPS itself is not switched on here.
    /// </summary>
    public static void GenerateSSCForFoundation(ServerConfigModel config)
    {
      config.HttpsBindings ??= new List<ServerBindingModel>();
      var binding = config.HttpsBindings.FirstOrDefault();
      if (binding == null)
      {
        binding = new ServerBindingModel
        {
          Protocol = UrlProtocol.Https,
          IpBinding = "*",
          Port = 443,
          IsReviewerServiceDefault = true
        };
        config.HttpsBindings.Add(binding);
      }

      if (string.IsNullOrEmpty(binding.CertificateName))
      {
        binding.CertificateName = "ReviewerCert";
      }

      if (!File.Exists(PfxPath(binding.CertificateName)))
      {
        binding.CertificateThumbprint = GenSelfSignedCert(binding.CertificateName).Thumbprint;
      }

      SetServerConfig(config, ".json");
    }

    /// <summary>
    /// A new self-signed certificate for the name (and this machine), valid five years, written
    /// beside the program as a .pfx without password and added to the local machine store where
    /// there is one.
    /// </summary>
    public static X509Certificate2 GenSelfSignedCert(string name)
    {
      using (RSA rsa = RSA.Create(2048))
      {
        var request = new CertificateRequest("CN=" + name, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var san = new SubjectAlternativeNameBuilder();
        san.AddDnsName("localhost");
        san.AddDnsName(Environment.MachineName);
        san.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(san.Build());
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
        request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, false));
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));

        using (var created = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(5)))
        {
          byte[] pfx = created.Export(X509ContentType.Pfx, string.Empty);
          File.WriteAllBytes(PfxPath(name), pfx);
          var cert = X509CertificateLoader.LoadPkcs12(pfx, string.Empty, X509KeyStorageFlags.Exportable);
          AddToStore(cert);
          return cert;
        }
      }
    }

    /// <summary>
    /// The certificate with the thumbprint, from the local machine store or the .pfx files beside
    /// the program; null when neither holds it.
    /// </summary>
    public static X509Certificate2 GetCertificatByThumb(string thumbprint)
    {
      X509Certificate2 cert = null;
      try
      {
        cert = Utils.GetHttpsCertificateFromStore(thumbprint);
      }
      catch (Exception e)
      {
        Log.Logger.Warning("Certificate store not readable: " + e.Message);
      }

      return cert ?? LoadPfxFiles().FirstOrDefault(x => string.Equals(x.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase));
    }

    private static string PfxPath(string name)
    {
      return AppDomain.CurrentDomain.BaseDirectory + CertificateTools.SanitizeFileName(name) + ".pfx";
    }

    private static List<X509Certificate2> LoadPfxFiles()
    {
      var certs = new List<X509Certificate2>();
      foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.pfx"))
      {
        try
        {
          certs.Add(X509CertificateLoader.LoadPkcs12FromFile(file, string.Empty, X509KeyStorageFlags.Exportable));
        }
        catch (CryptographicException)
        {
          // A .pfx with a password is not one of the files written here.
        }
      }
      return certs;
    }

    private static List<X509Certificate2> StoreCertificates()
    {
      if (!OperatingSystem.IsWindows())
      {
        return new List<X509Certificate2>();
      }

      using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
      {
        store.Open(OpenFlags.ReadOnly);
        return store.Certificates.Cast<X509Certificate2>().ToList();
      }
    }

    private static void AddToStore(X509Certificate2 cert)
    {
      if (!OperatingSystem.IsWindows())
      {
        return;
      }

      try
      {
        using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
        {
          store.Open(OpenFlags.ReadWrite);
          store.Add(cert);
        }
      }
      catch (Exception e)
      {
        Log.Logger.Warning("Certificate not added to the store: " + e.Message);
      }
    }

    #endregion

    #region ISSLConfig

    public List<SSLConfigModel> GetAll()
    {
      var running = GetServerConfig(true);
      return StoreCertificates().Concat(LoadPfxFiles())
        .GroupBy(x => x.Thumbprint)
        .Select(x => x.First())
        .Select(cert => new SSLConfigModel
        {
          FriendlyName = CertificateTools.GetCNFromSubject(cert.Subject),
          StoreName = StoreName.My.ToString(),
          Thumbprint = cert.Thumbprint,
          ExpirationDate = cert.NotAfter,
          IsLocal = true,
          IsValid = CertificateTools.CheckCertificate(cert),
          IsInUse = running.HttpsBindings.Any(b => string.Equals(b.CertificateThumbprint, cert.Thumbprint, StringComparison.OrdinalIgnoreCase))
        }).ToList();
    }

    public string GetBindedCertificate(int port)
    {
      return GetServerConfig(true).HttpsBindings.FirstOrDefault(x => x.Port == port)?.CertificateThumbprint;
    }

    /// <summary>
    /// Binds the certificate to the HTTPS binding on the port in the pending configuration.
    /// </summary>
    public void SetBindedCertificate(string certificateThumbprint, int port)
    {
      var config = GetServerConfig(false);
      var binding = config.HttpsBindings.FirstOrDefault(x => x.Port == port);
      if (binding == null)
      {
        binding = new ServerBindingModel { Protocol = UrlProtocol.Https, IpBinding = "*", Port = (ushort)port };
        config.HttpsBindings.Add(binding);
      }
      binding.CertificateThumbprint = certificateThumbprint;
      var cert = GetCertificatByThumb(certificateThumbprint);
      if (cert != null)
      {
        binding.CertificateName = CertificateTools.GetCNFromSubject(cert.Subject);
      }
      SetServerConfig(config, ".tmp");
    }

    public void CreateSelfSignedCertificate(string name)
    {
      GenSelfSignedCert(name);
    }

    /// <summary>
    /// Removes the certificate of that name: its .pfx beside the program and its copy in the local
    /// machine store.
    /// </summary>
    public void DelCertificate(string certificateName)
    {
      File.Delete(PfxPath(certificateName));
      if (!OperatingSystem.IsWindows())
      {
        return;
      }

      using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
      {
        store.Open(OpenFlags.ReadWrite);
        foreach (var cert in store.Certificates.Cast<X509Certificate2>().Where(x => CertificateTools.GetCNFromSubject(x.Subject) == certificateName).ToList())
        {
          store.Remove(cert);
        }
      }
    }

    /// <summary>
    /// Keeps an uploaded .pfx (opened with its password) beside the program and in the store, and
    /// returns its thumbprint.
    /// </summary>
    public async Task<string> UploadCertificate(IFormFile file, string password)
    {
      using (var stream = new MemoryStream())
      {
        await file.CopyToAsync(stream).ConfigureAwait(false);
        var cert = X509CertificateLoader.LoadPkcs12(stream.ToArray(), password, X509KeyStorageFlags.Exportable);
        File.WriteAllBytes(PfxPath(CertificateTools.GetFileNameFromSubject(cert.Subject)), cert.Export(X509ContentType.Pfx, string.Empty));
        AddToStore(cert);
        return cert.Thumbprint;
      }
    }

    /// <summary>
    /// A port of the running configuration counts as free, since the server's own listener holds it;
    /// any other port is free when nothing listens on it.
    /// </summary>
    public bool IsTcpIpPortFree(int port)
    {
      var config = GetServerConfig(true);
      if ((config.UseHttp && config.HttpBindings.Any(x => x.Port == port))
        || (config.UseHttps && config.HttpsBindings.Any(x => x.Port == port)))
      {
        return true;
      }

      IPEndPoint[] endPoints = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
      return endPoints == null || !endPoints.Any(x => x.Port == port);
    }

    #endregion
  }
}
