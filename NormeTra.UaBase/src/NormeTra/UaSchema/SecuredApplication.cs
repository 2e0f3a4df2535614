#region Using Directives
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaSchema
{
    #region SecuredApplication Class
    /// <summary>
    /// The security configuration of an application (the SecuredApplication schema of the OPC UA
    /// specification), with the stack's settings as XML extensions.
    /// </summary>
    [DataContract(Name = "SecuredApplication", Namespace = SchemaNamespaces.SecuredApplication)]
    public partial class SecuredApplication
    {
        #region Public Properties
        /// <summary>The application name.</summary>
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public string ApplicationName { get; set; }

        /// <summary>The application URI.</summary>
        [DataMember(Order = 2, EmitDefaultValue = false)]
        public string ApplicationUri { get; set; }

        /// <summary>The application type.</summary>
        [DataMember(Order = 3)]
        public ApplicationType ApplicationType { get; set; }

        /// <summary>The product name.</summary>
        [DataMember(Order = 4, EmitDefaultValue = false)]
        public string ProductName { get; set; }

        /// <summary>How the configuration is managed.</summary>
        [DataMember(Order = 5, EmitDefaultValue = false)]
        public string ConfigurationMode { get; set; }

        /// <summary>When the configuration was last exported.</summary>
        [DataMember(Order = 6)]
        public DateTime LastExportTime { get; set; }

        /// <summary>The path of the configuration file.</summary>
        [DataMember(Order = 7, EmitDefaultValue = false)]
        public string ConfigurationFile { get; set; }

        /// <summary>The path of the executable.</summary>
        [DataMember(Order = 8, EmitDefaultValue = false)]
        public string ExecutableFile { get; set; }

        /// <summary>The application certificate.</summary>
        [DataMember(Order = 9, EmitDefaultValue = false)]
        public CertificateIdentifier ApplicationCertificate { get; set; }

        /// <summary>The store of the trusted certificates.</summary>
        [DataMember(Order = 10, EmitDefaultValue = false)]
        public CertificateStoreIdentifier TrustedCertificateStore { get; set; }

        /// <summary>The store of the issuer certificates.</summary>
        [DataMember(Order = 12, EmitDefaultValue = false)]
        public CertificateStoreIdentifier IssuerCertificateStore { get; set; }

        /// <summary>The store of the rejected certificates.</summary>
        [DataMember(Order = 14, EmitDefaultValue = false)]
        public CertificateStoreIdentifier RejectedCertificatesStore { get; set; }

        /// <summary>The base addresses of the endpoints.</summary>
        [DataMember(Order = 15, EmitDefaultValue = false)]
        public ListOfBaseAddresses BaseAddresses { get; set; }

        /// <summary>The security profiles of the endpoints.</summary>
        [DataMember(Order = 16, EmitDefaultValue = false)]
        public ListOfSecurityProfiles SecurityProfiles { get; set; }

        /// <summary>The extensions (the stack's settings sections).</summary>
        [DataMember(Order = 17, EmitDefaultValue = false)]
        public ListOfExtensions Extensions { get; set; }
        #endregion

        #region Extension Methods
        /// <summary>
        /// Returns a settings extension read from <see cref="Extensions"/>; null when it is missing.
        /// </summary>
        public T Get<T>(bool silent = false, XmlQualifiedName name = null) where T : class, new()
        {
            lock (s_lock)
            {
                IndexExtensions();

                try
                {
                    return Utils.ParseExtension<T>(m_elements, name);
                }
                catch (Exception e)
                {
                    if (silent)
                    {
                        return null;
                    }

                    throw new StatusException(e, StatusCodes.BadDecodingError);
                }
            }
        }

        /// <summary>
        /// Writes a settings extension into <see cref="Extensions"/>; null removes it.
        /// </summary>
        public void Set<T>(T value, XmlQualifiedName name = null) where T : class
        {
            lock (s_lock)
            {
                if (m_elements == null)
                {
                    IndexExtensions();
                }

                if (name == null)
                {
                    name = EncodeableFactory.GetXmlName(typeof(T));
                }

                if (value == null)
                {
                    m_elements.Remove(name);
                }
                else
                {
                    Utils.UpdateExtension<T>(m_elements, name, value);
                }

                if (Extensions == null)
                {
                    Extensions = new ListOfExtensions();
                }

                // The element of the same name is replaced in place, so the order of the file stays.
                int index = Extensions.FindIndex(e => e != null && e.LocalName == name.Name && e.NamespaceURI == name.Namespace);

                if (value == null)
                {
                    if (index >= 0)
                    {
                        Extensions.RemoveAt(index);
                    }

                    return;
                }

                var document = new XmlDocument();

                using (var istrm = new System.IO.MemoryStream(m_elements[name]))
                {
                    document.Load(istrm);
                }

                var element = document.DocumentElement;

                // An element serialized under the type's own name is renamed to the requested one.
                if (element.LocalName != name.Name || element.NamespaceURI != name.Namespace)
                {
                    var renamed = document.CreateElement(name.Name, name.Namespace);

                    while (element.HasChildNodes)
                    {
                        renamed.AppendChild(element.FirstChild);
                    }

                    foreach (XmlAttribute attribute in element.Attributes)
                    {
                        renamed.SetAttribute(attribute.Name, attribute.NamespaceURI, attribute.Value);
                    }

                    element = renamed;
                }

                if (index >= 0)
                {
                    Extensions[index] = element;
                }
                else
                {
                    Extensions.Add(element);
                }
            }
        }

        /// <summary>
        /// Rebuilds the index of the extensions by their XML names from <see cref="Extensions"/>.
        /// </summary>
        protected void IndexExtensions()
        {
            lock (s_lock)
            {
                m_elements = new Dictionary<XmlQualifiedName, byte[]>();

                if (Extensions == null)
                {
                    return;
                }

                foreach (XmlElement element in Extensions)
                {
                    if (element == null)
                    {
                        continue;
                    }

                    var name = new XmlQualifiedName(element.LocalName, element.NamespaceURI);

                    // The first element of a name wins, as when the extensions are read directly.
                    if (!m_elements.ContainsKey(name))
                    {
                        m_elements[name] = System.Text.Encoding.UTF8.GetBytes(element.OuterXml);
                    }
                }
            }
        }
        #endregion

        #region Private Fields
        // The serializer creates instances without running constructors, so the lock is shared.
        private static readonly object s_lock = new object();


        private Dictionary<XmlQualifiedName, byte[]> m_elements;
        #endregion
    }
    #endregion

    #region SchemaNamespaces Class
    /// <summary>
    /// The XML namespaces of the configuration schemas.
    /// </summary>
    internal static class SchemaNamespaces
    {
        /// <summary>The namespace of the SecuredApplication schema.</summary>
        public const string SecuredApplication = "http://opcfoundation.org/UA/2011/03/SecuredApplication.xsd";
    }
    #endregion

    #region ApplicationType Enumeration
    /// <summary>
    /// The type of an application, as the SecuredApplication schema writes it.
    /// </summary>
    [DataContract(Namespace = SchemaNamespaces.SecuredApplication)]
    public enum ApplicationType
    {
        /// <remarks/>
        [EnumMember(Value = "Server_0")]
        Server_0 = 0,

        /// <remarks/>
        [EnumMember(Value = "Client_1")]
        Client_1 = 1,

        /// <remarks/>
        [EnumMember(Value = "ClientAndServer_2")]
        ClientAndServer_2 = 2,

        /// <remarks/>
        [EnumMember(Value = "DiscoveryServer_3")]
        DiscoveryServer_3 = 3
    }
    #endregion

    #region CertificateIdentifier Class
    /// <summary>
    /// Identifies a certificate in a store.
    /// </summary>
    [DataContract(Namespace = SchemaNamespaces.SecuredApplication)]
    public class CertificateIdentifier
    {
        /// <summary>The type of the store (like "Directory").</summary>
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public string StoreType { get; set; }

        /// <summary>The path of the store.</summary>
        [DataMember(Order = 2, EmitDefaultValue = false)]
        public string StorePath { get; set; }

        /// <summary>The subject name.</summary>
        [DataMember(Order = 3, EmitDefaultValue = false)]
        public string SubjectName { get; set; }

        /// <summary>The thumbprint.</summary>
        [DataMember(Order = 4, EmitDefaultValue = false)]
        public string Thumbprint { get; set; }

        /// <summary>The DER data of the certificate.</summary>
        [DataMember(Order = 5, EmitDefaultValue = false)]
        public byte[] RawData { get; set; }

        /// <summary>The validation checks that are suppressed.</summary>
        [DataMember(Order = 6, EmitDefaultValue = false)]
        public int ValidationOptions { get; set; }
    }
    #endregion

    #region CertificateStoreIdentifier Class
    /// <summary>
    /// Identifies a certificate store.
    /// </summary>
    [DataContract(Namespace = SchemaNamespaces.SecuredApplication)]
    public class CertificateStoreIdentifier
    {
        /// <summary>The type of the store (like "Directory").</summary>
        [DataMember(Order = 1, EmitDefaultValue = false)]
        public string StoreType { get; set; }

        /// <summary>The path of the store.</summary>
        [DataMember(Order = 2, EmitDefaultValue = false)]
        public string StorePath { get; set; }

        /// <summary>The validation checks that are suppressed.</summary>
        [DataMember(Order = 3, EmitDefaultValue = false)]
        public int ValidationOptions { get; set; }
    }
    #endregion

    #region SecurityProfile Class
    /// <summary>
    /// A security profile (policy) of the endpoints.
    /// </summary>
    [DataContract(Namespace = SchemaNamespaces.SecuredApplication)]
    public class SecurityProfile
    {
        /// <summary>The URI of the security policy.</summary>
        [DataMember(Order = 1)]
        public string ProfileUri { get; set; }

        /// <summary>Whether the profile is used.</summary>
        [DataMember(Order = 2)]
        public bool Enabled { get; set; }
    }
    #endregion

    #region Collections
    /// <summary>
    /// The base addresses of the endpoints.
    /// </summary>
    [CollectionDataContract(Name = "ListOfBaseAddresses", Namespace = SchemaNamespaces.SecuredApplication, ItemName = "BaseAddress")]
    public class ListOfBaseAddresses : List<string>
    {
    }

    /// <summary>
    /// The security profiles of the endpoints.
    /// </summary>
    [CollectionDataContract(Name = "ListOfSecurityProfiles", Namespace = SchemaNamespaces.SecuredApplication, ItemName = "SecurityProfile")]
    public class ListOfSecurityProfiles : List<SecurityProfile>
    {
    }

    /// <summary>
    /// The XML extensions of the configuration.
    /// </summary>
    [CollectionDataContract(Name = "ListOfExtensions", Namespace = SchemaNamespaces.SecuredApplication, ItemName = "Extension")]
    public class ListOfExtensions : List<XmlElement>
    {
    }
    #endregion
}
