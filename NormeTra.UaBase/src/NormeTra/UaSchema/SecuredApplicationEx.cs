/*
 * Gives a SecuredApplication typed access to the settings objects stored as XML elements in its
 * Extensions list. Each settings property deserializes its matching element on first read and
 * keeps the result in a private field, which later reads return. SetConfigurationExtension goes
 * the other way: it serializes an object into Extensions and then reloads the cached field from
 * the new XML. UpdateXmlExtenions hands the cached fields back before a save, and subclasses
 * supply the storage by overriding Save. Elements are matched by the local name and namespace that
 * EncodeableFactory reports for the settings type, and each type's attributes pick XmlSerializer
 * or DataContractSerializer.
 */
#region Using Directives
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaSchema
{
    /// <summary>
    /// An derived class which exposes configuration extensions as properties.
    /// </summary>
    public abstract class SecuredApplicationEx : SecuredApplication, IConfiguration
    {
        #region Private Members
        /// <summary>
        /// These are lazily filled caches, one per settings type. A null field means the settings
        /// are not yet read or not present in Extensions, and the lookup is retried on the next
        /// property read.
        /// </summary>
        private CertificateCheckSettings m_certificateCheckSettings;
        private ClientSettings m_clientSettings;
        private EndpointSettings m_endpointSettings;
        private InstallationSettings m_installationSettings;
        private CertificateStoreSettings m_certificateStoreSettings;
        private SessionSettings m_sessionSettings;
        private SubscriptionSettings m_subsrciptionSettings;
        private ServerSettings m_serverSettings;
        private ThreadPoolSettings m_threadPoolSettings;
        private TraceSettings m_traceSettings;
        private GdsSettings m_gdsSettings;
        private TransportSettings m_transportSettings;
        #endregion

        #region Private Methods
        /// <summary>
        /// Gets the configuration extension.
        /// </summary>
        /// <typeparam name="T">The extension object to return.</typeparam>
        /// <returns>An extension object.</returns>
        protected T GetConfigurationExtension< T >() where T : class
        {
            // A null or empty Extensions list yields null, as does a list with no matching
            // element.
            if (Extensions == null)
            {
                return null;
            }

            if (Extensions.Count == 0)
            {
                return null;
            }

            T value = null;

            // Both the local name and the namespace must match. The first matching element wins,
            // and any later duplicates are ignored.
            XmlQualifiedName xmlName = EncodeableFactory.GetXmlName(typeof(T));

            for (int ii = 0; ii < Extensions.Count; ii++)
            {
                XmlElement extension = Extensions[ii];

                if (extension.LocalName != xmlName.Name)
                {
                    continue;
                }

                if (extension.NamespaceURI != xmlName.Namespace)
                {
                    continue;
                }

                using (XmlNodeReader reader = new XmlNodeReader(extension))
                {
                    try
                    {
                        // The serializer must match the one UpdateExtension used to write the
                        // element, so the same attribute test decides both.
                        if (UsesXmlSerialization(typeof(T)))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(T));
                            return (T)serializer.Deserialize(reader);
                        }

                        // The element's own name and namespace are passed as the root name, so the
                        // DataContractSerializer reads it without checking against the contract's
                        // default root name.
                        DataContractSerializer serializer2 = new DataContractSerializer(typeof(T), extension.LocalName, extension.NamespaceURI);
                        return (T)serializer2.ReadObject(reader);
                    }
                    finally
                    {
                        // The reader is closed whether or not deserialization throws. The
                        // exception itself is not caught here and reaches the caller.
                        reader.Close();
                    }
                }
            }

            // Reached only when no element matched, so the result is null.
            return value;
        }

        /// <summary>
        /// Uses the XmlSerializer instead of the DataContractSerializer.
        /// </summary>
        private static bool UsesXmlSerialization(Type systemType)
        {
            if (systemType == null)
            {
                return false;
            }

            // Inherited attributes are included. The first attribute that decides wins: a data
            // contract or collection data contract attribute selects DataContractSerializer, while
            // XmlType or XmlRoot selects XmlSerializer.
            object[] attributes = systemType.GetCustomAttributes(true);

            if (attributes != null)
            {
                for (int ii = 0; ii < attributes.Length; ii++)
                {
                    if (attributes[ii] is DataContractAttribute) return false;
                    if (attributes[ii] is CollectionDataContractAttribute) return false;
                    if (attributes[ii] is XmlTypeAttribute) return true;
                    if (attributes[ii] is XmlRootAttribute) return true;
                }
            }

            // A null type, or one with none of the deciding attributes, falls back to
            // DataContractSerializer.
            return false;
        }

        /// <summary>
        /// Sets a configuration extension.
        /// </summary>
        /// <typeparam name="T">The extension object to return.</typeparam>
        /// <param name="extension">The extension object. If null the extension is removed.</param>
        protected void SetConfigurationExtension< T >(T extension) where T: class
        {
            // UpdateExtension indexes Extensions directly, so the list has to exist first.
            if (Extensions == null)
            {
                Extensions = new ListOfExtensions();
            }

            // The object is stored as XML first, and the cache is then refilled by deserializing
            // that XML. The field therefore holds a fresh copy rather than the passed object, and
            // it becomes null when the extension was removed.
            UpdateExtension< T >(extension);

            // update cached copies.
            if (typeof(T) == typeof(CertificateCheckSettings))
            {
                m_certificateCheckSettings = GetConfigurationExtension< CertificateCheckSettings >();
                return;
            }

            if (typeof(T) == typeof(ClientSettings))
            {
                m_clientSettings = GetConfigurationExtension<ClientSettings>();
                return;
            }

            if (typeof(T) == typeof(EndpointSettings))
            {
                m_endpointSettings = GetConfigurationExtension<EndpointSettings>();
                return;
            }

            if (typeof(T) == typeof(InstallationSettings))
            {
                m_installationSettings = GetConfigurationExtension<InstallationSettings>();
                return;
            }

            if (typeof(T) == typeof(CertificateStoreSettings))
            {
                m_certificateStoreSettings = GetConfigurationExtension<CertificateStoreSettings>();
                return;
            }

            if (typeof(T) == typeof(SessionSettings))
            {
                m_sessionSettings = GetConfigurationExtension<SessionSettings>();
                return;
            }

            if (typeof(T) == typeof(SubscriptionSettings))
            {
                m_subsrciptionSettings = GetConfigurationExtension<SubscriptionSettings>();
                return;
            }

            if (typeof(T) == typeof(ServerSettings))
            {
                m_serverSettings = GetConfigurationExtension<ServerSettings>();
                return;
            }

            if (typeof(T) == typeof(ThreadPoolSettings))
            {
                m_threadPoolSettings = GetConfigurationExtension<ThreadPoolSettings>();
                return;
            }

            if (typeof(T) == typeof(TraceSettings))
            {
                m_traceSettings = GetConfigurationExtension<TraceSettings>();
                return;
            }

            if (typeof(T) == typeof(TransportSettings))
            {
                // For a type with no branch in this chain, the XML in Extensions is updated but no
                // cached field is refreshed.
                m_transportSettings = GetConfigurationExtension<TransportSettings>();
                return;
            }
        }

        /// <summary>
        /// Updates an extension.
        /// </summary>
        /// <param name="value">The value.</param>
        private void UpdateExtension< T >(object value)
        {
            // The value is serialized to a string and then parsed into its own XmlDocument, so
            // that DocumentElement is an XmlElement that can be stored in Extensions.
            XmlDocument document = new XmlDocument();
            StringBuilder widgetString = new StringBuilder();
            XmlWriter writer = XmlWriter.Create(widgetString);

            // For a null value nothing is serialized and the document stays empty; the call is
            // then used only to remove a matching element.
            if (value != null)
            {
                try
                {
                    if (UsesXmlSerialization(typeof(T)))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(T));
                        serializer.Serialize(writer, value);
                    }
                    else
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                        serializer.WriteObject(writer, value);
                    }
                }
                finally
                {
                    writer.Close();
                }

                document.InnerXml = widgetString.ToString();
            }
            
            // The lookup uses the same name and namespace as GetConfigurationExtension, so the
            // element written here is the one the getters will find.
            XmlQualifiedName xmlName = EncodeableFactory.GetXmlName(typeof(T));

            for (int ii = 0; ii < Extensions.Count; ii++)
            {
                // Only the first matching element is replaced or removed; any further duplicates
                // stay in the list.
                if (Extensions[ii] != null)
                {
                    if (Extensions[ii].LocalName == xmlName.Name)
                    {
                        if (Extensions[ii].NamespaceURI == xmlName.Namespace)
                        {
                            if (value == null)
                            {
                                // Returning right after the removal means the shifted indexes are
                                // never used.
                                Extensions.RemoveAt(ii);
                                return;
                            }

                            Extensions[ii] = document.DocumentElement;
                            return;
                        }
                    }
                }
            }

            // When nothing matched, a non-null value is appended, while a null value leaves the
            // list unchanged.
            if (value != null)
            {
                Extensions.Add(document.DocumentElement);
            }
        }
        #endregion

        #region Public Properties
        public CertificateCheckSettings CertificateCheckSettings
        {
            get
            { 
                // A null result is not remembered, so each read searches Extensions again until a
                // matching element exists.
                if (m_certificateCheckSettings == null)
                {
                    m_certificateCheckSettings = GetConfigurationExtension< CertificateCheckSettings >();
                }

                return m_certificateCheckSettings;
            }
        }

        public ClientSettings ClientSettings
        {
            get
            {
                if (m_clientSettings == null)
                {
                    m_clientSettings = GetConfigurationExtension<ClientSettings>();
                }

                return m_clientSettings;
            }
        }

        public EndpointSettings EndpointSettings
        {
            get
            {
                if (m_endpointSettings == null)
                {
                    m_endpointSettings = GetConfigurationExtension<EndpointSettings>();
                }

                return m_endpointSettings;
            }
            // The setter only replaces the cached object, and Extensions stays unchanged until
            // UpdateXmlExtenions runs. A later SetConfigurationExtension for this type overwrites
            // the field with the reloaded copy.
            set { m_endpointSettings = value; }
        }

        public InstallationSettings InstallationSettings
        {
            get
            {
                if (m_installationSettings == null)
                {
                    m_installationSettings = GetConfigurationExtension<InstallationSettings>();
                }

                return m_installationSettings;
            }
        }

        public CertificateStoreSettings CertificateStoreSettings
        {
            get
            {
                if (m_certificateStoreSettings == null)
                {
                    m_certificateStoreSettings = GetConfigurationExtension<CertificateStoreSettings>();
                }

                return m_certificateStoreSettings;
            }
        }

        public SessionSettings SessionSettings
        {
            get
            {
                if (m_sessionSettings == null)
                {
                    m_sessionSettings = GetConfigurationExtension<SessionSettings>();
                }

                return m_sessionSettings;
            }
        }

        public SubscriptionSettings SubscriptionSettings
        {
            get
            {
                if (m_subsrciptionSettings == null)
                {
                    m_subsrciptionSettings = GetConfigurationExtension<SubscriptionSettings>();
                }

                return m_subsrciptionSettings;
            }
        }

        public ServerSettings ServerSettings
        {
            get
            {
                if (m_serverSettings == null)
                {
                    m_serverSettings = GetConfigurationExtension<ServerSettings>();
                }

                return m_serverSettings;
            }
        }

        public ThreadPoolSettings ThreadPoolSettings
        {
            get
            {
                if (m_threadPoolSettings == null)
                {
                    m_threadPoolSettings = GetConfigurationExtension<ThreadPoolSettings>();
                }

                return m_threadPoolSettings;
            }
        }

        public TraceSettings TraceSettings
        {
            get
            {
                if (m_traceSettings == null)
                {
                    m_traceSettings = GetConfigurationExtension<TraceSettings>();
                }

                return m_traceSettings;
            }
            // As with EndpointSettings, assigning here changes only the cached object, not
            // Extensions.
            set { m_traceSettings = value; }
        }

        public GdsSettings GdsSettings
        {
            get
            {
                if (m_gdsSettings == null)
                {
                    m_gdsSettings = GetConfigurationExtension<GdsSettings>();
                }

                return m_gdsSettings;
            }
            // Only the cache changes here. No other method in this class reads or writes
            // m_gdsSettings except UpdateXmlExtenions.
            set { m_gdsSettings = value; }
        }

        public TransportSettings TransportSettings
        {
            get
            {
                if (m_transportSettings == null)
                {
                    m_transportSettings = GetConfigurationExtension<TransportSettings>();
                }

                return m_transportSettings;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Updates the extensions.
        /// </summary>
        protected void UpdateXmlExtenions()
        {
            IndexExtensions();

            // Only non-null fields, meaning settings read or assigned since load, are passed to
            // Set. Settings never touched keep the XML already in Extensions.
            if (m_certificateCheckSettings != null) { Set< CertificateCheckSettings >(m_certificateCheckSettings, null); }
            if (m_clientSettings != null) { Set<ClientSettings>(m_clientSettings, null); }
            if (m_endpointSettings != null) { Set<EndpointSettings>(m_endpointSettings, null); }
            if (m_installationSettings != null) { Set<InstallationSettings>(m_installationSettings, null); }
            if (m_certificateStoreSettings != null) { Set<CertificateStoreSettings>(m_certificateStoreSettings, null); }
            if (m_sessionSettings != null) { Set<SessionSettings>(m_sessionSettings, null); }
            if (m_subsrciptionSettings != null) { Set<SubscriptionSettings>(m_subsrciptionSettings, null); }
            if (m_serverSettings  != null) { Set<ServerSettings>(m_serverSettings, null); }
            if (m_threadPoolSettings != null) { Set<ThreadPoolSettings>(m_threadPoolSettings, null); }
            if (m_traceSettings != null) { Set<TraceSettings>(m_traceSettings, null); }
            if (m_transportSettings != null) { Set<TransportSettings>(m_transportSettings, null); }
            if (m_gdsSettings != null) { Set<GdsSettings>(m_gdsSettings, null); }
        }

        /// <summary>
        /// Saves the configuration to the source.
        /// </summary>
        public virtual void Save()
        {
            // Storage is supplied by subclasses; calling this on a class that does not override it
            // throws.
            throw new NotSupportedException();
        }
        #endregion
    }
}
