/*
 * Builds the server's identity and runtime options from the configuration extension, filling gaps
 * from application settings, entry assembly attributes, the file system and fixed defaults.
 * Everything happens in the constructor of ServerSettings, which reads the configured values first
 * and derives fallbacks only where those values are empty. Configured values then override the
 * derived ones near the end. The product URI is settled and pushed into every endpoint description
 * before those overrides run, so the overrides never change it. Registration timing is clamped
 * last, after the section with the discovery URL has been read.
 */
namespace NormeTra.UaServer
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Reflection;
    using System.Net;
    using System.Xml;

    using NormeTra.UaBase;
    using NormeTra.UaSchema;
    using System.Diagnostics;

    #endregion                

    /// <summary>
    /// Holds resolved settings as plain mutable properties; every value is fixed by the
    /// constructor, and nothing afterwards recomputes or validates a later assignment.
    /// </summary>
    public class ServerSettings
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="ServerSettings"/> class.
        /// </summary>
        /// <param name="application">The application.</param>
        public ServerSettings(ApplicationInstanceBase application)
        {
            // The application supplies every input, including configuration, endpoints and URIs,
            // so a null argument cannot be handled.
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }

            // Get extended server settings
            UaSchema.ServerSettings serverSettings = application.GetConfigurationExtension<UaSchema.ServerSettings>(true, (XmlQualifiedName)null);
            // A missing configuration extension is replaced by an empty settings object, so every
            // later read sees empty strings, nulls or DateTime.MinValue and falls through to the
            // derived defaults.
            if (serverSettings == null)
            {
                serverSettings = new UaSchema.ServerSettings();
            }

            // Set default values:
            ProductName = application.ApplicationSettings.ProductName;
            // ProductName precedence so far is application settings, then application name; the
            // entry assembly's product attribute is used only if both are empty, and a configured
            // ProductName still overrides all of them further down.
            if (String.IsNullOrEmpty(ProductName))
            {
                ProductName = application.ApplicationName;
            }
            // Assembly attributes are scanned only when at least one of the four configured
            // identity fields is empty; configured non-empty values replace whatever is found here
            // once the overrides run.
            if (String.IsNullOrEmpty(serverSettings.ProductName) ||
                String.IsNullOrEmpty(serverSettings.ManufacturerName) ||
                String.IsNullOrEmpty(serverSettings.SoftwareVersion) ||
                String.IsNullOrEmpty(serverSettings.BuildNumber))
            {
                var entryAssembly = Assembly.GetEntryAssembly();
                if (entryAssembly != null)
                {
                    // Determine values automatically from Application Assembly
                    foreach (object attr in entryAssembly.GetCustomAttributes(true))
                    {
                        if (attr is AssemblyProductAttribute productAttr && !String.IsNullOrEmpty(productAttr.Product))
                        {
                            if (String.IsNullOrEmpty(ProductName))
                            {
                                ProductName = productAttr.Product;
                            }
                        }
                        else if (attr is AssemblyCompanyAttribute companyAttr)
                        {
                            // An empty company attribute is assigned as is; there is no emptiness
                            // check here.
                            ManufacturerName = companyAttr.Company;
                        }
                        else if (attr is AssemblyFileVersionAttribute versionAttr)
                        {
                            // The first three dot-separated parts become SoftwareVersion and any
                            // remaining parts become BuildNumber, for example "1.2.3.4.5" gives
                            // "1.2.3" and "4.5", while "1.2" gives "1.2" and an empty BuildNumber.
                            string[] versionComponents = versionAttr.Version.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                            // Both fields are reset before the loop, so the += appends below start
                            // from empty text.
                            SoftwareVersion = String.Empty;
                            BuildNumber = String.Empty;
                            for (int i = 0; i < versionComponents.Length; i++)
                            {
                                if (i > 2)
                                {
                                    if (!String.IsNullOrEmpty(BuildNumber))
                                    {
                                        BuildNumber += ".";
                                    }
                                    BuildNumber += versionComponents[i];
                                }
                                else
                                {
                                    if (!String.IsNullOrEmpty(SoftwareVersion))
                                    {
                                        SoftwareVersion += ".";
                                    }
                                    SoftwareVersion += versionComponents[i];
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without an entry assembly, placeholder identity values are assigned instead,
                    // replacing any ProductName set from the application above.
                    TraceBase<TraceServerModuleInfo>.Warning("Setting value for ProductName, ManufacturerName, SoftwareVersion and BuildNumber from entry assembly failed, since Assembly.GetEntryAssembly() returns null.");

                    ProductName = "ProductName";
                    ManufacturerName = "ManufacturerName";
                    SoftwareVersion = string.Empty;
                    BuildNumber = string.Empty;
                }
            }
            // ProductUri precedence is the application's ProductUri, then the configured one, then
            // a value derived from the ApplicationUri below.
            ProductUri = application.ProductUri;
            if (String.IsNullOrEmpty(ProductUri))
            {
                ProductUri = serverSettings.ProductUri;
            }
            if (String.IsNullOrEmpty(ProductUri))
            {
                // Use url from applicationUri
                ProductUri = application.ApplicationUri;
                string hostname = Dns.GetHostName();
                // The manufacturer in the derived URI prefers the configured name over the
                // assembly company, with spaces turned into underscores, for example "Some Maker"
                // becomes "Some_Maker".
                string manufacturerName = (string.IsNullOrEmpty(serverSettings.ManufacturerName) ? ManufacturerName : serverSettings.ManufacturerName)?.Replace(' ', '_');
                // Case-sensitive match on the host name; every occurrence is replaced, for example
                // "urn:plc01:Demo" on host "plc01" becomes "urn:Some_Maker:Demo".
                if (ProductUri.Contains(hostname))
                {
                    ProductUri = ProductUri.Replace(hostname, manufacturerName);
                    // If the manufacturer name is empty, the removal of the host leaves an empty
                    // segment, so "urn:plc01:Demo" would become "urn::Demo" and is collapsed to
                    // "urn:Demo".
                    ProductUri = ProductUri.Replace("::", ":"); // make sure no double : occures
                }
                // try to search for hostname in uppercase (for example on machines suffix is upper case) 
                string hostnameUpperCase = Dns.GetHostName().ToUpperInvariant();
                // This second pass triggers only if the upper-cased host name appears verbatim,
                // and then replaces just its first occurrence, found by a case-insensitive scan.
                if (ProductUri.Contains(hostnameUpperCase))
                {
                    for (int i = 0; i < ProductUri.Length; i++)
                    {
                        // Each position is tested in turn, so i ends at the start index of the
                        // match used to splice in the manufacturer name.
                        if (ProductUri.Substring(i).StartsWith(hostnameUpperCase, StringComparison.OrdinalIgnoreCase))
                        {
                            string tmp = ProductUri;
                            ProductUri = tmp.Substring(0, i);
                            ProductUri += manufacturerName;
                            ProductUri += tmp.Substring(i + hostnameUpperCase.Length);
                            ProductUri = ProductUri.Replace("::", ":"); // make sure no double : occures
                            break;
                        }
                    }
                }
            }
            // The file timestamp is looked up only when the configuration has no BuildDate; a
            // configured date is applied in the overrides below.
            if (serverSettings.BuildDate == DateTime.MinValue)
            {
                // Use last write timestamp of the assembly as build date
                var entryAssembly = Assembly.GetEntryAssembly();
                if (entryAssembly != null)
                {
                    string filePath = entryAssembly.Location;
                    // When the assembly reports no file location, the main module path of the
                    // current process is tried instead.
                    if (String.IsNullOrEmpty(filePath))
                    {
                        filePath = Process.GetCurrentProcess().MainModule?.FileName;
                    }
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        FileInfo fileInfo = new FileInfo(filePath);
                        // If no existing file is found, BuildDate remains DateTime.MinValue.
                        if (fileInfo.Exists)
                        {
                            BuildDate = fileInfo.LastWriteTimeUtc;
                        }
                    }
                }
            }
            // Override ProductUri in endpoint descriptions (see OPC UA Part 4, 14, Version Endpoint and Discovery)s
            foreach (var endpoint in application.Endpoints)
            {
                // Every endpoint description advertises the same ProductUri resolved above.
                endpoint.Server.ProductUri = ProductUri;
            }


            // Configured non-empty identity values win over every value derived above.
            ProductName = String.IsNullOrEmpty(serverSettings.ProductName) ? ProductName : serverSettings.ProductName;
            ManufacturerName = String.IsNullOrEmpty(serverSettings.ManufacturerName) ? ManufacturerName : serverSettings.ManufacturerName;
            SoftwareVersion = String.IsNullOrEmpty(serverSettings.SoftwareVersion) ? SoftwareVersion : serverSettings.SoftwareVersion;
            BuildNumber = String.IsNullOrEmpty(serverSettings.BuildNumber) ? BuildNumber : serverSettings.BuildNumber;
            // DateTime.MinValue is the marker for no configured build date.
            BuildDate = serverSettings.BuildDate == DateTime.MinValue ? BuildDate : serverSettings.BuildDate;
            IsAuditActivated = serverSettings.IsAuditActivated;
            // A configured locale list is used as given, even if empty; only a missing list falls
            // back to English.
            if (serverSettings.AvailableLocaleIds != null)
            {
                AvailableLocaleIds = serverSettings.AvailableLocaleIds;
            }
            else
            {
                AvailableLocaleIds = new string[] { "en-US" };
            }
            if (serverSettings.AvailableServerProfiles != null)
            {
                AvailableServerProfiles = serverSettings.AvailableServerProfiles;
            }
            else
            {
                // Default server profiles advertised when the configuration names none.
                AvailableServerProfiles = new[] 
                { 
                   "http://opcfoundation.org/UA-Profile/Server/StandardUA",
                   "http://opcfoundation.org/UA-Profile/Server/DataAccess",
                   "http://opcfoundation.org/UA-Profile/Server/Methods",
                   "http://opcfoundation.org/UA-Profile/Server/StandardEventSubscription"
                };
            }
            // Registration is on by default; without a DiscoveryRegistration section the interval
            // stays 0 and is raised to 30 by the clamp below.
            RegistrationEnabled = true;
            if (serverSettings.DiscoveryRegistration != null)
            {
                RegistrationEnabled = serverSettings.DiscoveryRegistration.Enabled;
                RegistrationInterval = serverSettings.DiscoveryRegistration.RegistrationInterval;
                DisableRegisterServer2 = serverSettings.DiscoveryRegistration.DisableRegisterServer2;
                if (!String.IsNullOrEmpty(serverSettings.DiscoveryRegistration.Url))
                {
                    // A malformed or relative URL is logged and ignored, leaving
                    // DiscoveryServerUrl null so that the local default is applied further down.
                    if (!Uri.IsWellFormedUriString(serverSettings.DiscoveryRegistration.Url, UriKind.Absolute))
                    {
                        TraceBase<TraceServerInternalModuleInfo>.Error("DiscoveryRegistration.Url is not a valid URL. Using default URL. ({0})", serverSettings.DiscoveryRegistration.Url);
                    }
                    else
                    {
                        DiscoveryServerUrl = new Uri(serverSettings.DiscoveryRegistration.Url);
                    }
                }
            }
            if (serverSettings.Capabilities != null)
            {
                Capabilities = serverSettings.Capabilities;
            }
            else
            {
                // A missing capability list yields a single default entry; a configured list, even
                // empty, is kept as is.
                Capabilities = new string[1] { "DA" };
            }
            DisableUseLeafCertificateOnlyForSignature = serverSettings.DisableUseLeafCertificateOnlyForSignature;
            AllowDepreciatedPolicies = serverSettings.AllowDepreciatedPolicies;
            // The default targets the discovery server on the local machine at its standard port.
            if (DiscoveryServerUrl == null)
            {
                DiscoveryServerUrl = new Uri("opc.tcp://localhost:4840");
            }
            // The interval is clamped to 30 to 600, for example 900 becomes 600 and 10 becomes 30,
            // each with an info message; 0 also becomes 30, but without a message because of the
            // non-zero checks.
            if ((RegistrationInterval != 0) && (RegistrationInterval > 600))
            {
                TraceBase<TraceServerModuleInfo>.Info("Overriding RegistrationInterval Setting with maximum of {0}.", 600);
            }
            RegistrationInterval = Math.Min(600, RegistrationInterval);
            if ((RegistrationInterval != 0) && (RegistrationInterval < 30))
            {
                TraceBase<TraceServerModuleInfo>.Info("Overriding RegistrationInterval Setting with minimum of {0}.", 30);
            }
            RegistrationInterval = Math.Max(30, RegistrationInterval);

            // A missing or empty list leaves SupportedPollingIntervals null rather than an empty
            // array.
            if (serverSettings.SupportedPollingIntervals != null && serverSettings.SupportedPollingIntervals.Length > 0)
            {
                SupportedPollingIntervals = serverSettings.SupportedPollingIntervals;
            }

            // Copied without validation; it may be null or empty.
            RoleConfigurationsFilePath = serverSettings.RoleConfigurationsFilePath;

            // Without a configured value, RedundancyCapabilities stays null.
            if (serverSettings.RedundancyCapabilities != null)
            {
                RedundancyCapabilities = serverSettings.RedundancyCapabilities;
            }

            // Without a configured UserIdentity section, UserIdentitySettings stays null.
            if (serverSettings.UserIdentity != null)
            {
                UserIdentitySettings = serverSettings.UserIdentity;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// ProductUri.
        /// </summary>
        public String ProductUri { get; set; }

        /// <summary>
        /// ProductName.
        /// </summary>
        public String ProductName { get; set; }

        /// <summary>
        /// ManufacturerName.
        /// </summary>
        public String ManufacturerName { get; set; }

        /// <summary>
        /// SoftwareVersion.
        /// </summary>
        public String SoftwareVersion { get; set; }

        /// <summary>
        /// BuildNumber.
        /// </summary>
        public String BuildNumber { get; set; }

        /// <summary>
        /// DateTime of the build Release.
        /// </summary>
        public DateTime BuildDate { get; set; }

        /// <summary>
        /// Is applicationt audited > enables the AuditChannelEvents
        /// </summary>
        public bool IsAuditActivated { get; set; }

        /// <summary>
        /// AvailableLocaleIds.
        /// </summary>
        public String[] AvailableLocaleIds { get; set; }

        /// <summary>
        /// AvailableServerProfiles.
        /// </summary>
        public String[] AvailableServerProfiles { get; set; }

        /// <summary>
        /// Capabilities.
        /// </summary>
        public String[] Capabilities { get; set; }

        /// <summary>
        /// SupportedPollingIntervals.
        /// </summary>
        public uint[] SupportedPollingIntervals { get; set; }

        /// <summary>
        /// Flag that indicates whether the ServerCertificate should only be used for the signature (AsymmetricSignature) part of the SecurityPolicy, but not for the KeyExchange part.
        /// However, if this flag is set, then the communication might fail if the client is configured to use the ServerCertificate not just for the signature, but also for the key exchange (UseLeafCertificateOnlyForSignature=false).
        /// </summary>
        public bool DisableUseLeafCertificateOnlyForSignature { get; set; }

        /// <summary>
        /// Flag that indicates whether the SecurityPolicies (for example RSA 1024 Bit) should also be enabled when they have been depreciated or are not considered to be sufficiently secure anymore.  
        /// This is not recommended for new applications and might be only necessary to support legacy products with no migration path available.
        /// </summary>
        public bool AllowDepreciatedPolicies { get; set; }

        /// <summary>
        /// DiscoveryServerUrl.
        /// </summary>
        public Uri DiscoveryServerUrl { get; set; }

        /// <summary>
        /// RegistrationEnabled.
        /// </summary>
        public bool RegistrationEnabled { get; set; }

        /// <summary>
        /// RegistrationInterval.
        /// </summary>
        public int RegistrationInterval { get; set; }

        /// <summary>
        /// DisableRegisterServer2.
        /// </summary>
        public bool DisableRegisterServer2 { get; set; }

        /// <summary>
        /// RoleConfigurationsFilePath.
        /// </summary>
        public String RoleConfigurationsFilePath { get; set; }

        /// <summary>
        /// RedundancyCapabilities.
        /// </summary>
        public RedundancyCapabilities RedundancyCapabilities { get; set; }
        /// <summary>
        /// Settings for the User Identity.
        /// </summary>
        public UserIdentitySettings UserIdentitySettings { get; set; }

        #endregion
    }
}
