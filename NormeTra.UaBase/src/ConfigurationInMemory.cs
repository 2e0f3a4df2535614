/*
 * Holds an application configuration entirely in memory, with no backing file. Twelve known
 * settings types live in ordinary properties, and any other settings type is kept in a private
 * dictionary keyed by qualified name. Get and Set pick between these two stores by comparing the
 * generic type argument, under one lock. SetSecurity fills the four certificate locations from one
 * root path. Save can't persist anything and always throws, so callers must keep the instance
 * alive instead of expecting a reload.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using NormeTra.UaBase;
using NormeTra.UaSchema;
namespace NormeTra.UaBase
{
    public class ConfigurationInMemory : IConfiguration
    {
        #region IConfiguration Members

        /// <summary>
        /// Plain auto-properties with no validation, and reads and writes to them take no lock. Get
        /// and Set read and write these same values for the twelve known settings types, so setting
        /// a property directly and calling Set are equivalent.
        /// </summary>
        public CertificateIdentifier ApplicationCertificate { get; set; }
        public string ApplicationName { get; set; }
        public UaSchema.ApplicationType ApplicationType { get; set; }
        public string ApplicationUri { get; set; }
        public ListOfBaseAddresses BaseAddresses { get; set; }
        public CertificateCheckSettings CertificateCheckSettings { get; set; }
        public ClientSettings ClientSettings { get; set; }
        public string ConfigurationFile { get; set; }
        public string ConfigurationMode { get; set; }
        public EndpointSettings EndpointSettings { get; set; }
        public string ExecutableFile { get; set; }
        public InstallationSettings InstallationSettings { get; set; }
        public CertificateStoreSettings CertificateStoreSettings { get; set; }
        public SessionSettings SessionSettings { get; set; }
        public SubscriptionSettings SubscriptionSettings { get; set; }
        public CertificateStoreIdentifier IssuerCertificateStore { get; set; }
        public DateTime LastExportTime { get; set; }
        public string ProductName { get; set; }
        public CertificateStoreIdentifier RejectedCertificatesStore { get; set; }
        public ListOfSecurityProfiles SecurityProfiles { get; set; }
        public ServerSettings ServerSettings { get; set; }
        public ThreadPoolSettings ThreadPoolSettings { get; set; }
        public TraceSettings TraceSettings { get; set; }
        public GdsSettings GdsSettings { get; set; }
        public TransportSettings TransportSettings { get; set; }
        public CertificateStoreIdentifier TrustedCertificateStore { get; set; }

        /// <summary>
        /// Serializes Get and Set against each other, mainly so the lazily created extension
        /// dictionary is built once and not mutated concurrently.
        /// </summary>
        private readonly object m_lock = new object();

        /// <summary>
        /// Stores settings of types outside the twelve known ones, as byte arrays keyed by
        /// qualified name; it starts null and is created on first Get or Set.
        /// </summary>
        IDictionary<XmlQualifiedName, byte[]> m_elements;

        /// <summary>
        /// Returns the matching property for a known settings type, or decodes an extension from
        /// the dictionary for any other type. For a known type the property is returned as is, so
        /// an unset one yields null rather than a new instance.
        /// </summary>
        public T Get<T>(bool silent = false, XmlQualifiedName name = null) where T : class, new()
        {
            lock (m_lock)
            {
                if (m_elements == null)
                {
                    m_elements = new Dictionary<XmlQualifiedName, byte[]>();
                }
                try
                {
                    // The check is an exact type match on T, not on the runtime object, so a
                    // subclass of a known settings type falls through to the extension dictionary.
                    if (typeof(T) == typeof(ServerSettings))
                    {
                        return ServerSettings as T;
                    }
                    if (typeof(T) == typeof(ClientSettings))
                    {
                        return ClientSettings as T;
                    }
                    if (typeof(T) == typeof(CertificateCheckSettings))
                    {
                        return CertificateCheckSettings as T;
                    }
                    if (typeof(T) == typeof(EndpointSettings))
                    {
                        return EndpointSettings as T;
                    }
                    if (typeof(T) == typeof(InstallationSettings))
                    {
                        return InstallationSettings as T;
                    }
                    if (typeof(T) == typeof(CertificateStoreSettings))
                    {
                        return this.CertificateStoreSettings as T;
                    }
                    if (typeof(T) == typeof(SubscriptionSettings))
                    {
                        return SubscriptionSettings as T;
                    }
                    if (typeof(T) == typeof(ThreadPoolSettings))
                    {
                        return ThreadPoolSettings as T;
                    }
                    if (typeof(T) == typeof(TraceSettings))
                    {
                        return TraceSettings as T;
                    }
                    if (typeof(T) == typeof(GdsSettings))
                    {
                        return GdsSettings as T;
                    }
                    if (typeof(T) == typeof(TransportSettings))
                    {
                        return TransportSettings as T;
                    }
                    if (typeof(T) == typeof(SessionSettings))
                    {
                        return SessionSettings as T;
                    }
                    // Only types outside the twelve known ones reach here; the optional name
                    // selects which stored entry to decode.
                    return Utils.ParseExtension<T>(m_elements, name);
                }
                catch (Exception e)
                {
                    // With silent set, any failure while reading returns null; otherwise it is
                    // rethrown wrapped in a StatusException carrying BadDecodingError.
                    if (silent)
                    {
                        return null;
                    }
                    throw new StatusException(e, StatusCodes.BadDecodingError);
                }
            }
        }

        /// <summary>
        /// Mirror of Get: stores a known settings type in its property, anything else in the
        /// extension dictionary under the optional name. Dispatch uses the static type T, so
        /// Set&lt;object&gt;(someServerSettings) goes to the dictionary, not to ServerSettings.
        /// </summary>
        public void Set<T>(T value, XmlQualifiedName name = null) where T : class
        {
            lock (m_lock)
            {
                if (m_elements == null)
                {
                    m_elements = new Dictionary<XmlQualifiedName, byte[]>();
                }
                // Because T equals the tested type here, the as cast can't fail, and a null value
                // simply clears the property.
                if (typeof(T) == typeof(ServerSettings))
                {
                    ServerSettings = value as ServerSettings;
                    return;
                }
                if (typeof(T) == typeof(ClientSettings))
                {
                    ClientSettings = value as ClientSettings;
                    return;
                }
                if (typeof(T) == typeof(CertificateCheckSettings))
                {
                    CertificateCheckSettings = value as CertificateCheckSettings;
                    return;
                }
                if (typeof(T) == typeof(EndpointSettings))
                {
                    EndpointSettings = value as EndpointSettings;
                    return;
                }
                if (typeof(T) == typeof(InstallationSettings))
                {
                    InstallationSettings = value as InstallationSettings;
                    return;
                }
                if (typeof(T) == typeof(CertificateStoreSettings))
                {
                    this.CertificateStoreSettings = value as CertificateStoreSettings;
                    return;
                }
                if (typeof(T) == typeof(SubscriptionSettings))
                {
                    SubscriptionSettings = value as SubscriptionSettings;
                    return;
                }
                if (typeof(T) == typeof(ThreadPoolSettings))
                {
                    ThreadPoolSettings = value as ThreadPoolSettings;
                    return;
                }
                if (typeof(T) == typeof(TraceSettings))
                {
                    TraceSettings = value as TraceSettings;
                    return;
                }
                if (typeof(T) == typeof(GdsSettings))
                {
                    GdsSettings = value as GdsSettings;
                    return;
                }
                if (typeof(T) == typeof(TransportSettings))
                {
                    TransportSettings = value as TransportSettings;
                    return;
                }
                if (typeof(T) == typeof(SessionSettings))
                {
                    SessionSettings = value as SessionSettings;
                    return;
                }
                Utils.UpdateExtension<T>(m_elements, name, value);
            }
        }

        /// <summary>
        /// Logs a configuration error before throwing NotSupportedException, so every call fails
        /// loudly and is traced.
        /// </summary>
        public virtual void Save()
        {
            TraceBase<TraceStackModuleInfo>.Error(new StatusCode(StatusCodes.BadConfigurationError, "Saving ConfigurationInMemory not possible"));
            throw new NotSupportedException();
        }

        /// <summary>
        /// Replaces all four certificate locations with Directory stores under one root,
        /// overwriting any earlier values. For a root of pki the own certificate goes under pki
        /// combined with own, and trusted, issuers and rejected stores follow the same pattern.
        /// CertificateStoreSettings is left untouched.
        /// </summary>
        public void SetSecurity(string commonStorePath, string certificateSubjectName)
        {
            ApplicationCertificate = new CertificateIdentifier
            {
                StoreType = "Directory",
                StorePath = PlatformUtils.CombinePath(commonStorePath, "own"),
                SubjectName = certificateSubjectName
            };
            TrustedCertificateStore = new CertificateStoreIdentifier
            {
                StoreType = "Directory",
                StorePath = PlatformUtils.CombinePath(commonStorePath, "trusted")
            };
            IssuerCertificateStore = new CertificateStoreIdentifier
            {
                StoreType = "Directory",
                StorePath = PlatformUtils.CombinePath(commonStorePath, "issuers")
            };
            RejectedCertificatesStore = new CertificateStoreIdentifier
            {
                StoreType = "Directory",
                StorePath = PlatformUtils.CombinePath(commonStorePath, "rejected")
            };
        }

        #endregion
    }
}
