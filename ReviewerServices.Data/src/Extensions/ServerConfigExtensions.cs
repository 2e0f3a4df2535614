using Microsoft.Win32;
using Newtonsoft.Json;
using OpenSSL.Net;
using ReviewerServices.Data.Models;
using SslCertBinding.Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Threading;

namespace ReviewerServices.Data.Extensions
{
    public static class ServerConfigExtensions
    {
        /// <summary>
        /// Base name without extension; every path is the application base directory plus this name
        /// plus ".json", ".tmp" or ".old".
        /// </summary>
        public const string ConfigFileName = "ServerConfig";

        /// <summary>
        /// Value names under the settings key; the port is written as an int but read back through
        /// Convert.ToInt16.
        /// </summary>
        private const string PortRegistryKey = "ServicePort";
        private const string ProtocolRegistryKey = "ServiceProtocol";

        /// <summary>
        /// read and return ServerConfig.json (in executing assembly folder)
        /// </summary>
        /// <returns></returns>
        public static ServerConfig GetServerConfig(bool onlyRunning = false)
        {
            // With onlyRunning false, the staged .tmp wins when it exists, otherwise .json is
            // read; with onlyRunning true, .json is always read.
            string listConfigFilePath = AppDomain.CurrentDomain.BaseDirectory + ConfigFileName;
            var serverConfig = new ServerConfig();
            // Without this delete, the first-start block below would be skipped because .tmp
            // exists, and reading .json would then fail because that file is absent.
            if (onlyRunning && !File.Exists(listConfigFilePath + ".json") && File.Exists(listConfigFilePath + ".tmp"))
            {
                // if ServerConfig.json don't exist and only want to get the running one, and ServerConfig.tmp exist, then delete ServerConfig.tmp and return the ServerConfig.json
                DeleteTmpServerConfig();
            }
            // Runs only when neither file exists: start from HTTP on all hosts, port 8086, and let
            // the registry override that.
            if (!File.Exists(listConfigFilePath + ".json") && !File.Exists(listConfigFilePath + ".tmp"))
            {
                // default config for first time application start
                serverConfig.EnableHttp = true;
                serverConfig.HttpHost = "*";
                serverConfig.HttpPort = 8086;
                // if ServerConfig.json doesn't exist, then first check the registry
                RegistryKey hklm = Registry.LocalMachine;
                // On a 64-bit OS the 64-bit view is opened so a 32-bit process sees the same key
                // as 64-bit tools.
                if (Environment.Is64BitOperatingSystem)
                {
                    hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                }
                string reviewerRegistry = "Software\\Zallanex-Electric\\Reviewer settings";
                // Opened writable because the registry overload of GetServerConfig fills in
                // missing values.
                RegistryKey licenseSettingsKey = hklm.OpenSubKey(reviewerRegistry, true);
                if (licenseSettingsKey == null)
                {
                    // No key yet: create it and record the default port and "http" so later starts
                    // can rebuild the config from the registry.
                    licenseSettingsKey = Registry.LocalMachine.CreateSubKey(reviewerRegistry);
                    // Firewall need a port access set
                    licenseSettingsKey.SetValue(PortRegistryKey, serverConfig.HttpPort);
                    licenseSettingsKey.SetValue(ProtocolRegistryKey, "http");

                }
                else // Registry is found and that is used to compose a ServerConfig object
                {
                    // Any failure is swallowed and the 8086 defaults stay; for example, a stored
                    // port of 40000 overflows Convert.ToInt16 and throws.
                    try
                    {
                        serverConfig = GetServerConfig(licenseSettingsKey, serverConfig);
                    }
                    catch { }
                }
                // Persisting the seeded config means later calls read .json instead of reaching
                // this block again.
                File.WriteAllText(listConfigFilePath + ".json", JsonConvert.SerializeObject(serverConfig));
            }

            string configfilename = listConfigFilePath;
            if (onlyRunning)
            {
                configfilename += ".json";
            }
            else if (File.Exists(listConfigFilePath + ".tmp"))
            {
                configfilename += ".tmp";
            }
            else
            {
                configfilename += ".json";
            }
            ServerConfig result = JsonConvert.DeserializeObject<ServerConfig>(ReadFile(configfilename));

            // True exactly when no staged .tmp is waiting, so a caller can tell whether the
            // returned settings are already applied.
            result.IsRunningConfig = !File.Exists(listConfigFilePath + ".tmp");

            return result;
        }

        private static ServerConfig GetServerConfig(RegistryKey key, ServerConfig config)
        {
            if (key.GetValue(ProtocolRegistryKey) == null)
            {
                key.SetValue(ProtocolRegistryKey, "http");
            }
            if (key.GetValue(PortRegistryKey) == null)
            {
                key.SetValue(PortRegistryKey, config.HttpPort);
            }
            string protocol = key.GetValue(ProtocolRegistryKey).ToString();
            // Int16 limits the readable port to 32767; larger stored values throw here.
            short port = Convert.ToInt16(key.GetValue(PortRegistryKey));
            if (protocol.ToLowerInvariant() == "https")
            {
                return new ServerConfig()
                {
                    EnableHttps = true,
                    HttpsHost = "*",
                    HttpsPort = port,
                    CertificateThumbprint = GetBindedCertificate(port)
                };
            }
            else
            {
                return new ServerConfig()
                {
                    EnableHttp = true,
                    HttpHost = "*",
                    HttpPort = port
                };
            }
        }

        /// <summary>
        /// delete the ServerConfigs.tmp in executing folder
        /// </summary>
        public static void DeleteTmpServerConfig()
        {
            // Discards staged changes; File.Delete does nothing when the file is absent.
            File.Delete(AppDomain.CurrentDomain.BaseDirectory + ConfigFileName + ".tmp");
        }

        public static void SaveTmpServerConfig(ServerConfig config)
        {
            // Overwrites any earlier staged file; GetServerConfig(false) returns this config with
            // IsRunningConfig false until SwitchServerConfig promotes it.
            File.WriteAllText(AppDomain.CurrentDomain.BaseDirectory + ConfigFileName + ".tmp", JsonConvert.SerializeObject(config));
        }

        public static bool IsOldConfig()
        {
            // The .old file exists between a switch and RemoveOldServerConfig, meaning a previous
            // configuration can still be restored.
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + ConfigFileName + ".old"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// With a .tmp present, this promotes it and keeps the replaced .json as .old; otherwise,
        /// with a .old present, it restores .old and keeps the replaced .json as .tmp. Repeated
        /// calls therefore alternate between the two configurations until one side is deleted.
        /// Registry and binding are updated before any file moves.
        /// </summary>
        public static void SwitchServerConfig()
        {
            string listConfigFilePath = AppDomain.CurrentDomain.BaseDirectory + ConfigFileName;

            //"switch from the tmp file to the config file"
            if (File.Exists(listConfigFilePath + ".tmp"))
            {
                ServerConfig config = null;

                config = JsonConvert.DeserializeObject<ServerConfig>(ReadFile(listConfigFilePath + ".tmp"));

                if (config != null)
                {
                    // HTTPS is recorded only when it is enabled with a host, a port and a
                    // thumbprint. Example: EnableHttps true, HttpsPort 443 and an empty thumbprint
                    // record HttpPort with "http".
                    if (config.EnableHttps && !string.IsNullOrEmpty(config.HttpsHost))
                    {
                        if (config.HttpsPort != null && !string.IsNullOrEmpty(config.CertificateThumbprint))
                        {
                            SetPortInRegistery(config.HttpsPort ?? 0, "https");
                        }
                        else
                        {
                            // Requires HttpPort to have a value; a null HttpPort throws
                            // InvalidOperationException here before any file is touched.
                            SetPortInRegistery(config.HttpPort.Value, "http");
                        }
                    }
                    else
                    {
                        SetPortInRegistery(config.HttpPort.Value, "http");
                    }
                }

                if (config != null)
                {
                    // The binding is replaced only under the same full HTTPS conditions; an
                    // HTTP-only config leaves existing bindings untouched.
                    if (config.EnableHttps && config.EnableHttps && !string.IsNullOrEmpty(config.HttpsHost))
                    {
                        if (config.HttpsPort != null && !string.IsNullOrEmpty(config.CertificateThumbprint))
                        {
                            SetBindedCertificate(config.CertificateThumbprint, config.HttpsPort ?? 0);
                        }
                    }
                }

                // The previous backup is dropped so the current .json can take its place as .old.
                if (File.Exists(listConfigFilePath + ".old"))
                {
                    File.Delete(listConfigFilePath + ".old");
                }
                //Update ServerConfig file and make sure it's done by the time the server reboots.
                if (File.Exists(listConfigFilePath + ".json"))
                {
                    // BlockingFileCopySync returns only after the copied file's write time stops
                    // changing.
                    BlockingFileCopySync(listConfigFilePath + ".json", listConfigFilePath + ".old");
                }
                BlockingFileCopySync(listConfigFilePath + ".tmp", listConfigFilePath + ".json");


                //There's still a lock on the file, let's force a garbage collection and clean up and then delete it, maybe it'll be unlocked by then.
                GC.Collect();
                // After the collection, one delete attempt is made, then one retry after a second.
                // A second failure is ignored and leaves .tmp in place, so GetServerConfig keeps
                // reporting IsRunningConfig false.
                GC.WaitForPendingFinalizers();
                try
                {
                    File.Delete(listConfigFilePath + ".tmp");
                }
                catch (IOException)
                {
                    Thread.Sleep(1000);
                    try
                    {
                        File.Delete(listConfigFilePath + ".tmp");
                    }
                    catch { }
                }
            }

            //"switch from the old config file to the config file"
            else if (File.Exists(listConfigFilePath + ".old"))
            {
                // Rollback branch: reached only when there is no staged .tmp.
                ServerConfig config = null;

                using (StreamReader r = new StreamReader(listConfigFilePath + ".old"))
                {
                    config = JsonConvert.DeserializeObject<ServerConfig>(r.ReadToEnd());
                }

                if (config != null)
                {
                    // The restored config goes through the same registry rules as a promoted one.
                    if (config.EnableHttps && !string.IsNullOrEmpty(config.HttpsHost))
                    {
                        if (config.HttpsPort != null && !string.IsNullOrEmpty(config.CertificateThumbprint))
                        {
                            SetPortInRegistery(config.HttpsPort ?? 0, "https");
                        }
                        else
                        {
                            SetPortInRegistery(config.HttpPort.Value, "http");
                        }
                    }
                    else
                    {
                        SetPortInRegistery(config.HttpPort.Value, "http");
                    }
                }

                if (config != null)
                {
                    if (config.EnableHttps && config.EnableHttps && !string.IsNullOrEmpty(config.HttpsHost))
                    {
                        if (config.HttpsPort != null && !string.IsNullOrEmpty(config.CertificateThumbprint))
                        {
                            SetBindedCertificate(config.CertificateThumbprint, config.HttpsPort ?? 0);
                        }
                    }
                }

                // .tmp was absent when this branch was chosen, so this only removes one created
                // since then.
                if (File.Exists(listConfigFilePath + ".tmp"))
                {
                    File.Delete(listConfigFilePath + ".tmp");
                }
                //Update ServerConfig file and make sure it's done by the time the server reboots.
                if (File.Exists(listConfigFilePath + ".json"))
                {
                    // The configuration being replaced becomes the staged .tmp, so a later
                    // SwitchServerConfig would apply it again.
                    BlockingFileCopySync(listConfigFilePath + ".json", listConfigFilePath + ".tmp");
                }
                BlockingFileCopySync(listConfigFilePath + ".old", listConfigFilePath + ".json");

                //There's still a lock on the file, let's force a garbage collection and clean up and then delete it, maybe it'll be unlocked by then.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                try
                {
                    // Same single retry as above; if it fails, .old remains and IsOldConfig still
                    // returns true.
                    File.Delete(listConfigFilePath + ".old");
                }
                catch (IOException)
                {
                    Thread.Sleep(1000);
                    try
                    {
                        File.Delete(listConfigFilePath + ".old");
                    }
                    catch { }
                }
            }
        }

        public static void RemoveOldServerConfig()
        {
            // Afterwards IsOldConfig returns false, and SwitchServerConfig does nothing unless a
            // .tmp is staged.
            string listConfigFilePath = AppDomain.CurrentDomain.BaseDirectory + ConfigFileName;

            if (File.Exists(listConfigFilePath + ".old"))
            {
                File.Delete(listConfigFilePath + ".old");
            }
        }

        /// <summary>
        /// Returns one model per certificate in the LocalMachine Personal store, opened read-only,
        /// with no filtering.
        /// </summary>
        public static List<SSLConfigModel> GetSslList()
        {
            List<SSLConfigModel> sslConfigs = new List<SSLConfigModel>();

            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            var certificateCollectionEnum = store.Certificates.GetEnumerator();
            while (certificateCollectionEnum.MoveNext())
            {
                X509Certificate2 cert = certificateCollectionEnum.Current;
                sslConfigs.Add(ToModel(cert));
            }

            return sslConfigs;
        }

        public static string GetBindedCertificate(int port)
        {
            ICertificateBindingConfiguration certificateConfiguration = new CertificateBindingConfiguration();
            IPEndPoint ipEndpoint = new IPEndPoint(IPAddress.Parse("0.0.0.0"), port);
            CertificateBinding[] pBindings = certificateConfiguration.Query(ipEndpoint);
            if (pBindings != null && pBindings.Length > 0)
            {
                return certificateConfiguration.Query(ipEndpoint)[0].Thumbprint;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Clears the existing binding first, then binds the certificate from the Personal store.
        /// If Bind fails, for example without admin rights, the error is swallowed and the port can
        /// be left with no binding.
        /// </summary>
        public static void SetBindedCertificate(string certificateThumbprint, int port)
        {
            DelBindedCertificate(port);

            ICertificateBindingConfiguration certificateConfiguration = new CertificateBindingConfiguration();
            IPEndPoint ipEndpoint = new IPEndPoint(IPAddress.Parse("0.0.0.0"), port);
            // Every binding this code creates carries this same application id.
            Guid applicationId = Guid.Parse("214124cd-d05b-4309-9af9-9caa44b2b74a");
            try
            {
                certificateConfiguration.Bind(new CertificateBinding(certificateThumbprint, StoreName.My, ipEndpoint, applicationId));
            }
            catch { } // no restult is Ok (in non admin)
        }

        public static void DelBindedCertificate(int port)
        {
            // A delete is attempted only when a binding exists; delete failures are swallowed.
            if (GetBindedCertificate(port) != null)
            {
                ICertificateBindingConfiguration certificateConfiguration = new CertificateBindingConfiguration();
                IPEndPoint ipEndpoint = new IPEndPoint(IPAddress.Parse("0.0.0.0"), port);
                try
                {
                    certificateConfiguration.Delete(ipEndpoint);
                }
                catch { } // no restult is Ok (in non admin)
            }
        }

        /// <summary>
        /// Called by SwitchServerConfig to record the active protocol and port; creates the key
        /// when it is missing. The int is stored as a DWORD, which the Int16 read accepts only up
        /// to 32767.
        /// </summary>
        public static void SetPortInRegistery(int port, string protocol)
        {
            RegistryKey hklm = Registry.LocalMachine;
            if (Environment.Is64BitOperatingSystem)
            {
                hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            }
            string reviewerRegistry = "Software\\Zallanex-Electric\\Reviewer settings";
            RegistryKey licenseSettingsKey = hklm.OpenSubKey(reviewerRegistry, true);
            if (licenseSettingsKey == null)
            {
                licenseSettingsKey = Registry.LocalMachine.CreateSubKey(reviewerRegistry);
            }

            licenseSettingsKey.SetValue(PortRegistryKey, port);
            licenseSettingsKey.SetValue(ProtocolRegistryKey, protocol);
        }

        /// <summary>
        /// Removes only the two values and keeps the key, so the next first start writes defaults
        /// back through the registry overload of GetServerConfig.
        /// </summary>
        public static void RemovePortInRegistery()
        {
            RegistryKey hklm = Registry.LocalMachine;
            if (Environment.Is64BitOperatingSystem)
            {
                hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            }
            string reviewerRegistry = "Software\\Zallanex-Electric\\Reviewer settings";
            RegistryKey licenseSettingsKey = hklm.OpenSubKey(reviewerRegistry, true);
            // RegistryKey.DeleteValue(name) throws when the value is absent, hence each existence
            // check below.
            if (licenseSettingsKey != null)
            {
                if (licenseSettingsKey.GetValue(PortRegistryKey) != null)
                {
                    licenseSettingsKey.DeleteValue(PortRegistryKey);
                }
                if (licenseSettingsKey.GetValue(ProtocolRegistryKey) != null)
                {
                    licenseSettingsKey.DeleteValue(ProtocolRegistryKey);
                }
            }
        }

        /// <summary>
        /// StoreName is always "My", matching the only store GetSslList reads.
        /// </summary>
        public static SSLConfigModel ToModel(X509Certificate2 cert)
        {
            if (cert == null)
            {
                throw new ArgumentNullException("Missing argument");
            }
            return new SSLConfigModel
            {
                FriendlyName = CertificateTools.GetCNFromSubject(cert.Subject),
                StoreName = StoreName.My.ToString(),
                Thumbprint = cert.Thumbprint
            };
        }

        #region Fileaccess

        private static string ReadFile(string fileName)
        {
            string result = string.Empty;
            // FileShare.ReadWrite lets the read succeed while another handle has the file open for
            // writing; a missing file still throws.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    result = sr.ReadToEnd();
                }
            }
            return result;
        }
        /// <summary>
        /// Copies with overwrite, then blocks until a LastWrite change in the destination's folder
        /// has been seen and the destination's write time holds steady across a 100 ms sample. It
        /// returns only after at least one Changed event has been handled.
        /// </summary>
        private static void BlockingFileCopySync(string from, string to)
        {
            var fromPath = new FileInfo(from);
            var copyPath = new FileInfo(to);
            var watcher = new FileSystemWatcher();
            watcher.NotifyFilter = NotifyFilters.LastWrite;
            watcher.Path = copyPath.Directory.FullName;
            // Matches by extension only, so any ".json" change in the folder triggers the handler,
            // not just this file.
            watcher.Filter = "*" + copyPath.Extension;
            watcher.EnableRaisingEvents = true;
            bool fileReady = false;
            bool firsttime = true;
            DateTime previousLastWriteTime = new DateTime();
            int waitTimeMs = 100;
            // Runs on a watcher thread: take a first sample, sleep, then compare. Example: T1 then
            // T1 again sets fileReady after about 100 ms; T1 then T2 re-samples.
            watcher.Changed += (sender, e) =>
            {
                while (!fileReady) // repeat until the last write time stops changing
                {
                    if (firsttime)
                    {
                        previousLastWriteTime = File.GetLastWriteTime(copyPath.FullName);
                        firsttime = false;
                        Thread.Sleep(waitTimeMs);
                    }
                    else
                    {
                        DateTime currentLastWriteTime = File.GetLastWriteTime(copyPath.FullName);
                        if (currentLastWriteTime != previousLastWriteTime)
                        {
                            previousLastWriteTime = currentLastWriteTime;
                            Thread.Sleep(waitTimeMs);
                        }
                        else
                        {
                            fileReady = true;
                            break; // the file is fully written, stop the while loop                            
                        }
                    }
                }
            };
            File.Copy(fromPath.FullName, copyPath.FullName, true);
            // The caller's thread polls the flag the handler sets.
            while (!fileReady)
            {
                Thread.Sleep(waitTimeMs); // wait until the file is copied (ready when the event stop the loop)            
            }
        }

        #endregion Fileaccess

        /// <summary>
        /// Ports already held by the running config count as free, because this server itself is
        /// listening on them. Example: with running HTTP on 8086, port 8086 returns true, while
        /// 8087 returns false if anything listens on it.
        /// </summary>
        public static bool IsTcpIpPortFree(int port)
        {
            // Get the running config to avoid using HttpPort of Https port as free
            ServerConfig config = GetServerConfig(true);
            if (config.EnableHttp)
            {
                if (config.HttpPort != null)
                {
                    if (port == config.HttpPort)
                    {
                        return true;
                    }
                }
            }
            if (config.EnableHttps)
            {
                if (config.HttpsPort != null)
                {
                    if (port == config.HttpsPort)
                    {
                        return true;
                    }
                }
            }

            // Checks listeners on every local address, so any listener on the port makes it
            // unavailable.
            IPEndPoint[] endPoints = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners();
            return endPoints == null || !endPoints.Any(x => x.Port == port);
        }
    }
}
