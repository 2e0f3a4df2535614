/*
 * Loads and saves a SecuredApplication kept in the UaApplicationConfiguration section of the
 * running executable's config file. Load reads the section's raw XML and takes the first element
 * inside the section root. It deserializes that element with a DataContractSerializer and copies
 * the result into a new instance through the private constructor. Save does the reverse: it fills
 * a plain SecuredApplication from this instance's properties and pushes cached extension settings
 * into Extensions first. It then serializes to a string, replaces the section's inner XML and
 * saves the file. A missing section makes Load return null and makes Save throw.
 */
#region Using Directives
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Configuration;
using System.Runtime.Serialization;
#endregion

namespace NormeTra.UaSchema
{
    /// <summary>
    /// An derived class which uses the app.config to store configuration.
    /// </summary>
    public class SecuredApplicationAppConfig : SecuredApplicationEx
    {
        #region Private Constructor
        /// <summary>
        /// Prevent default instantiation.
        /// </summary>
        protected SecuredApplicationAppConfig()
        {
        }
        #endregion

        #region Internal Constructor
        /// <summary>
        /// Initializes the configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        private SecuredApplicationAppConfig(SecuredApplication configuration)
        {
            // Every value is a plain property assignment, so no deep copy is made. A null argument
            // is also what Load hits when the deserializer yields no SecuredApplication.
            if (configuration == null) throw new ArgumentNullException("configuration");

            ApplicationCertificate = configuration.ApplicationCertificate;
            ApplicationName = configuration.ApplicationName;
            ApplicationType = configuration.ApplicationType;
            ApplicationUri = configuration.ApplicationUri;
            BaseAddresses = configuration.BaseAddresses;
            ConfigurationFile = configuration.ConfigurationFile;
            ExecutableFile = configuration.ExecutableFile;
            Extensions = configuration.Extensions;
            IssuerCertificateStore = configuration.IssuerCertificateStore;
            LastExportTime = configuration.LastExportTime;
            ProductName = configuration.ProductName;
            RejectedCertificatesStore = configuration.RejectedCertificatesStore;
            SecurityProfiles = configuration.SecurityProfiles;
            TrustedCertificateStore = configuration.TrustedCertificateStore;
        }
        #endregion

        #region Public Static Methods
        /// <summary>
        /// Loads the configuration from the app.config file.
        /// </summary>
        /// <param name="silent">If set to <c>true</c> any exceptions are surpressed.</param>
        public static SecuredApplicationAppConfig Load(bool silent)
        {
            // Everything from opening the file to building the instance sits in one try. Any
            // failure is logged with BadConfigurationError and then either rethrown or turned into
            // a null result, depending on silent.
            try
            {
                ConfigurationSection section = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).GetSection("UaApplicationConfiguration");

                // A missing section is not treated as an error: null is returned without logging,
                // even when silent is false.
                if (section == null)
                {
                    return null;
                }

                XmlDocument xml = new XmlDocument();
                xml.InnerXml = section.SectionInformation.GetRawXml();
                // The section element is the document root. Comments and whitespace before the
                // settings element are skipped so the reader starts on the first element child.
                XmlNode node = xml.DocumentElement.FirstChild;

                while (node != null && !(node is XmlElement))
                {
                    node = node.NextSibling;
                }

                using (XmlNodeReader reader = new XmlNodeReader(node))
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(SecuredApplication));
                    // The as cast yields null for a nil result, and the constructor then throws
                    // ArgumentNullException, which the catch below handles like any other load
                    // failure.
                    return new SecuredApplicationAppConfig(serializer.ReadObject(reader) as SecuredApplication);
                }
            }
            catch (Exception e)
            {
                var error = new UaBase.StatusCode(
                    e, 
                    UaBase.StatusCodes.BadConfigurationError,
                    "Application settings could not be loaded from app.config." + e.Message);
                UaBase.TraceBase<UaBase.TraceStackModuleInfo>.Error(error);
                // throw; rethrows the original exception, not a StatusException. With silent set,
                // control falls through to return null.
                if (!silent) throw;
            }

            return null;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Saves the configuration to the app.config file.
        /// </summary>
        public override void Save()
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            ConfigurationSection section = configuration.GetSection("UaApplicationConfiguration");

            // This check is outside the try, so its StatusException is thrown as is rather than
            // being wrapped a second time below.
            if (section == null)
            {
                var error = new UaBase.StatusCode(UaBase.StatusCodes.BadConfigurationError, "Configuration section was not found.");
                UaBase.Trace.Error(error);
                throw new UaBase.StatusException(error);
            }

            try
            {
                // The timestamp is set on this instance before it is copied, so the saved XML and
                // the in-memory object carry the same UTC time.
                LastExportTime = DateTime.UtcNow;

                XmlWriterSettings settings = new XmlWriterSettings();
                // The output becomes the inner content of the section element, where an XML
                // declaration would not be allowed.
                settings.OmitXmlDeclaration = true;
                settings.Indent = true;
                settings.NewLineHandling = NewLineHandling.Entitize;
                StringBuilder widgetString = new StringBuilder();

                using (XmlWriter writer = XmlWriter.Create(widgetString, settings))
                {
                    // A plain base instance is serialized because a DataContractSerializer built
                    // for SecuredApplication rejects derived types it was not told about, such as
                    // this class.
                    SecuredApplication configuration2 = new SecuredApplication();
                    configuration2.ApplicationCertificate = ApplicationCertificate;
                    configuration2.ApplicationName = ApplicationName;
                    configuration2.ApplicationType = this.ApplicationType; 
                    configuration2.ApplicationUri = ApplicationUri;
                    configuration2.BaseAddresses = BaseAddresses;
                    configuration2.ConfigurationFile = ConfigurationFile;
                    configuration2.ExecutableFile = ExecutableFile;
                    configuration2.IssuerCertificateStore = IssuerCertificateStore;
                    configuration2.LastExportTime = LastExportTime;
                    configuration2.ProductName = ProductName;
                    configuration2.RejectedCertificatesStore = RejectedCertificatesStore;
                    configuration2.SecurityProfiles = SecurityProfiles;
                    configuration2.TrustedCertificateStore = TrustedCertificateStore;

                    // Must run before Extensions is copied, so that cached settings objects are
                    // reflected in the list that gets serialized.
                    UpdateXmlExtenions();
                    configuration2.Extensions = Extensions;

                    DataContractSerializer serializer = new DataContractSerializer(typeof(SecuredApplication));
                    serializer.WriteObject(writer, configuration2);
                }

                // The writer has been disposed by this point, so widgetString holds the complete
                // serialized text.
                XmlDocument xml = new XmlDocument();
                xml.InnerXml = section.SectionInformation.GetRawXml();
                // Only the root's children are replaced, which keeps the section element itself
                // and its attributes intact.
                xml.DocumentElement.InnerXml = widgetString.ToString();
                section.SectionInformation.SetRawXml(xml.OuterXml);

                configuration.Save(ConfigurationSaveMode.Modified);
                // Without the refresh, later ConfigurationManager reads in this process could
                // still see the section content from before the save.
                ConfigurationManager.RefreshSection("UaApplicationConfiguration");
            }
            catch (Exception e)
            {
                // Any failure during serialization or writing is logged and wrapped in a
                // StatusException carrying the original exception.
                var error = new UaBase.StatusCode(
                    e,
                    UaBase.StatusCodes.BadConfigurationError,
                    "Application settings could not be saved to app.config." + e.Message);
                UaBase.Trace.Error(error);
                throw new UaBase.StatusException(error);
            }
        }
        #endregion
    }
}
