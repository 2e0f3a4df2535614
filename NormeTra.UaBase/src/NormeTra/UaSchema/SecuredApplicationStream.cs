/*
 * Reads and writes a SecuredApplication as an XML document on a stream supplied by the caller.
 * Load deserializes the root element with a DataContractSerializer and copies the result into a
 * new instance through the private constructor. It turns every failure into a StatusException.
 * Save(Stream) builds a plain SecuredApplication from this instance's properties and pushes cached
 * settings into Extensions. It then serializes the result as indented UTF-8 without a byte order
 * mark. The parameterless Save inherited from the base class is not overridden here and still
 * throws.
 */
#region Using Directives
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Runtime.Serialization;
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaSchema
{
    /// <summary>
    /// An derived class which uses a stream to store configuration.
    /// </summary>
    public class SecuredApplicationStream : SecuredApplicationEx
    {
        #region Public Constructor
        /// <summary>
        /// Initializes an empty configuration.
        /// </summary>
        public SecuredApplicationStream()
        {
        }
        #endregion

        #region Internal Constructor
        /// <summary>
        /// Initializes the configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        private SecuredApplicationStream(SecuredApplication configuration)
        {
            // Properties are assigned, not deep-copied. A null here arises when deserialization
            // produced no SecuredApplication, and Load wraps the resulting exception.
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
        /// Loads the configuration from the stream.
        /// </summary>
        public static SecuredApplicationStream Load(Stream istrm)
        {
            // Reading starts at the stream's current position.
            using (XmlReader reader = XmlReader.Create(istrm, Utils.DefaultXmlReaderSettings()))
            {
                try
                {
                    DataContractSerializer serializer = new DataContractSerializer(typeof(SecuredApplication));
                    // Passing false skips the check of the root element's name and namespace, so a
                    // root whose name differs from the contract's is still read.
                    return new SecuredApplicationStream(serializer.ReadObject(reader, false) as SecuredApplication);
                }
                catch (Exception e)
                {
                    var error = new StatusCode(
                        e,
                        StatusCodes.BadConfigurationError,
                        "Application settings could not be loaded from stream. " + e.Message);
                    UaBase.Trace.Error(error);
                    // Unlike the app.config loader, there is no silent mode: every failure is
                    // logged and rethrown as a StatusException.
                    throw new StatusException(error);
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Saves the configuration to the stream.
        /// </summary>
        public virtual void Save(Stream istrm)
        {
            // UTF8Encoding(false) writes no byte order mark, and output is indented with four
            // spaces.
            using (XmlWriter writer = XmlWriter.Create(istrm,
                new XmlWriterSettings
                {
                    Indent = true,
                    IndentChars = "    ",
                    Encoding = new UTF8Encoding(false)
                }))
            {
                try
                {
                    // A plain base instance is serialized because a serializer built for
                    // SecuredApplication does not accept derived types it was not told about.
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

                    // Runs before Extensions is copied, so that the cached settings objects are
                    // reflected in the list that gets serialized.
                    UpdateXmlExtenions();
                    configuration2.Extensions = Extensions;

                    DataContractSerializer serializer = new DataContractSerializer(typeof(SecuredApplication));
                    serializer.WriteObject(writer, configuration2);
                }
                catch (Exception e)
                {
                    // Every failure is logged, and the original exception is carried inside the
                    // StatusCode of the StatusException that is thrown.
                    var error = new StatusCode(
                        e,
                        StatusCodes.BadConfigurationError,
                        "Application settings could not be saved to file. " + e.Message);
                    UaBase.Trace.Error(error);
                    throw new StatusException(error);
                }
            }
        }
        #endregion
    }
}
