/*
 * Reads and writes application settings as XML through DataContractSerializer. Load opens the file
 * for shared reading, deserializes a SecuredApplication, records the path in ConfigurationFile and
 * copies every property into a new instance through the private constructor. Save goes the other
 * way: it builds a fresh SecuredApplication from this object's properties and writes it, indented
 * and UTF-8, back to ConfigurationFile. Both trace any serialization failure and rethrow it as a
 * StatusException carrying BadConfigurationError. Save needs ConfigurationFile to be set, which
 * Load does.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using NormeTra.UaBase;

namespace NormeTra.UaSchema
{
    /// <summary>
    /// A class that stores the application settings in a configuration file.
    /// </summary>
    public class SecuredApplicationFile : SecuredApplicationEx
    {
        /// <summary>
        /// Initializes an instance of a secured application file.
        /// </summary>
        public SecuredApplicationFile()
        {
        }

        /// <summary>
        /// Initializes an instance of a secured application file.
        /// </summary>
        private SecuredApplicationFile(SecuredApplication configuration)
        {
            // A null configuration is rejected before any property is read, so a half-filled
            // instance is never produced.
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            ApplicationCertificate      = configuration.ApplicationCertificate;
            ApplicationName             = configuration.ApplicationName;
            ApplicationType             = configuration.ApplicationType;
            ApplicationUri              = configuration.ApplicationUri;
            BaseAddresses               = configuration.BaseAddresses;
            ConfigurationFile           = configuration.ConfigurationFile;
            ExecutableFile              = configuration.ExecutableFile;
            Extensions                  = configuration.Extensions;
            IssuerCertificateStore      = configuration.IssuerCertificateStore;
            LastExportTime              = configuration.LastExportTime;
            ProductName                 = configuration.ProductName;
            RejectedCertificatesStore   = configuration.RejectedCertificatesStore;
            SecurityProfiles            = configuration.SecurityProfiles;
            TrustedCertificateStore     = configuration.TrustedCertificateStore;
        }

        /// <summary>
        /// Loads the configuration from the specified file.
        /// </summary>
        public static SecuredApplicationFile Load(string filename)
        {
            // The null check runs outside the try block, so it raises a plain
            // ArgumentNullException rather than a StatusException.
            if (filename == null) throw new ArgumentNullException("filename");

            Stream ostrm = null;
            // The file is opened outside the try block, so a missing file or an access error
            // reaches the caller as the raw IO exception, without the BadConfigurationError
            // wrapping.
            FileStream fs = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
            ostrm = fs;
            // Disposing the stream here closes the file even when deserialization throws.
            using (fs)
            {
                XmlReader reader = XmlReader.Create(ostrm, Utils.DefaultXmlReaderSettings());

                // ReadObject is called with verifyObjectName set to false, so the root element
                // name is not checked before reading.
                try
                {
                    // read the file contents.
                    SecuredApplication configuration = new DataContractSerializer(typeof(SecuredApplication)).ReadObject(reader, false) as SecuredApplication;
                    // The path is stored on the loaded object so that a later Save writes back to
                    // the same file.
                    configuration.ConfigurationFile = filename;
                    return new SecuredApplicationFile(configuration);
                }
                catch (Exception e)
                {
                    // The original exception is passed in as the cause, then traced, so callers
                    // catch a single StatusException type while the inner error is kept.
                    StatusCode error = new StatusCode(e, StatusCodes.BadConfigurationError, "Application settings could not be loaded from stream. " + e.Message);
                    TraceBase<TraceStackModuleInfo>.Error(error);
                    throw new StatusException(error);
                }
                finally
                {
                    // The reader is closed whether or not deserialization succeeded.
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Saves the application settings to the earlier specified configuration file.
        /// </summary>
        public override void Save()
        {
            // check that the destination file was provided.
            if (ConfigurationFile == null)
            {
                // Save has no default destination, so it fails before touching the file system
                // when no path was set by Load or by the caller.
                throw new ArgumentNullException("ConfigurationFile");
            }

            // open the file.
            Stream ostrm = null;
            // FileMode.Create replaces any existing file, and FileShare.Read still lets other
            // readers open it while it is being written.
            FileStream fs = File.Open(ConfigurationFile, FileMode.Create, FileAccess.Write, FileShare.Read);
            ostrm = fs;
            using (fs)
            {
                // Four-space indentation keeps the file readable by hand, and UTF8Encoding(false)
                // leaves out the byte-order mark.
                XmlWriter writer = XmlWriter.Create(ostrm, new XmlWriterSettings() { Indent = true, IndentChars = "    ", Encoding = new UTF8Encoding(false) });

                // The writer is disposed before the outer file stream, so buffered XML is flushed
                // to the file before it is closed.
                using (writer)
                {
                    try
                    {
                        // create the serialized configuration.
                        SecuredApplication configuration = new SecuredApplication();

                        configuration.ApplicationCertificate        = ApplicationCertificate;
                        configuration.ApplicationName               = ApplicationName;
                        configuration.ApplicationType               = ApplicationType;
                        configuration.ApplicationUri                = ApplicationUri;
                        configuration.BaseAddresses                 = BaseAddresses;
                        configuration.ConfigurationFile             = ConfigurationFile;
                        configuration.ExecutableFile                = ExecutableFile;
                        configuration.IssuerCertificateStore        = IssuerCertificateStore;
                        configuration.LastExportTime                = LastExportTime;
                        configuration.ProductName                   = ProductName;
                        configuration.RejectedCertificatesStore     = RejectedCertificatesStore;
                        configuration.SecurityProfiles              = SecurityProfiles;
                        configuration.TrustedCertificateStore       = TrustedCertificateStore;

                        // This call comes before Extensions is read, so any change it makes to
                        // Extensions is written out.
                        UpdateXmlExtenions();
                        configuration.Extensions = Extensions;

                        // write the file contents.
                        new DataContractSerializer(typeof(SecuredApplication)).WriteObject(writer, configuration);
                        // Returning from inside the using blocks still disposes the writer and
                        // then the stream, in that order.
                        return;
                    }
                    catch (Exception e)
                    {
                        StatusCode error = new StatusCode(e, StatusCodes.BadConfigurationError, "Application settings could not be saved to file. " + e.Message);
                        TraceBase<TraceStackModuleInfo>.Error(error);
                        throw new StatusException(error);
                    }
                }
            }
        }
    }
}
