/*
 * Exposes application settings to the service and data layers by reading keys from named sections
 * of the configuration root, so one object serves both the services IConfiguration interface and
 * IDataConfiguration. Every property reads the configuration again on each access, so nothing is
 * cached and values follow whatever the root currently holds. String properties return the raw
 * value, which is null for a missing key. Integer properties go through GetIntSetting, which turns
 * missing or blank values into a default.
 */
using Evritor.Reviewer.Data.Interfaces;
using Evritor.Reviewer.Services.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System;

namespace Evritor.Reviewer.Api.Hosting
{
    /// <summary>
    /// The services IConfiguration is fully qualified because Microsoft.Extensions.Configuration,
    /// imported above, also defines a type named IConfiguration.
    /// </summary>
    public class ApiConfiguration: Evritor.Reviewer.Services.Interfaces.IConfiguration, IDataConfiguration
    {
        /// <summary>
        /// Kept for the lifetime of this object and queried by every property. The constructor does
        /// not check it for null, so a null root surfaces as an exception on the first property
        /// read.
        /// </summary>
        IConfigurationRoot _configuration;

        public ApiConfiguration(IConfigurationRoot configuration)
        {
            _configuration = configuration;
        }
        


        public string ArchivePath
        {
            get
            {
                return _configuration.GetSection("Import")["ArchivePath"];
            }
        }

        public string RejectPath
        {
            get
            {
                return _configuration.GetSection("Import")["RejectPath"];
            }
        }

        public string EnterpriseHttpPort
        {
            get
            {
                return _configuration.GetSection("ConnectionSettings")["EnterpriseHttpPort"];
            }
        }

        public string PdfConverterLicenseKey
        {
            get
            {
                return _configuration.GetSection("Pdf")["License"];
            }
        }

        public int MaxPoints
        {
            get
            {
                // With MaxPoints set to "250" under GroupSample this gives 250; with the key
                // absent or empty it gives 0.
                return GetIntSetting(_configuration.GetSection("GroupSample")["MaxPoints"], 0);
            }
        }

        public string DataPath
        {
            get
            {
                return _configuration.GetSection("Data")["DataPath"];
            }
        }

        public string ESLocation
        {
            get
            {
                return _configuration.GetSection("Data")["ESLocation"];
            }
        }

        public int OrganisationId
        {
            get
            {
                return this.GetIntSetting(_configuration.GetSection("Data")["OrganisationId"], 0);
            }
        }

        public int MaxElasticResults
        {
            get
            {
                return GetIntSetting(_configuration.GetSection("Data")["MaxElasticResults"], 0);
            }
        }

        public int NumberOfReplicas
        {
            get
            {
                return GetIntSetting(_configuration.GetSection("Data")["NumberOfReplicas"], 0);
            }
        }

        public int NumberOfShards
        {
            get
            {
                return GetIntSetting(_configuration.GetSection("Data")["NumberOfShards"], 0);
            }
        }

        public string UserInterfaceVersion
        {
            get
            {
                return _configuration.GetSection("UserInterface")["Version"];
            }
        }

        public bool UserInterfaceDebug
        {
            get
            {
                // The Debug key must be present, because a missing key yields null and
                // ToLowerInvariant then throws. "true" in any casing, such as "TRUE", gives true;
                // any other text, such as "yes" or "1", gives false.
                return _configuration.GetSection("UserInterface")["Debug"].ToLowerInvariant() == "true";
            }
        }

        public string ApiRootPath
        {
            get
            {
                // Plain string concatenation with no separator added, so RootFolder "C:\web" and
                // ApiRootPath "api" give "C:\webapi". A missing part concatenates as an empty
                // string.
                return _configuration.GetSection("UserInterface")["RootFolder"] + _configuration.GetSection("UserInterface")["ApiRootPath"];
            }
        }
        

        public string SSLCertificatesPath
        {
            get
            {
                return _configuration.GetSection("SSL")["CertificatesPath"];
            }
        }

        public string RootFolder
        {
            get
            {
                return _configuration.GetSection("UserInterface")["RootFolder"];
            }
        }

        /// <summary>
        /// Converts string settings read from config file into integers.
        /// If the value is empty, the default value is returned to the caller.
        /// If no default value is passed, the default value is 0.
        /// </summary>
        /// <param name="value">string to convert to int</param>
        /// <param name="defaultValue">default value to give back to the caller</param>
        /// <returns>int value</returns>
        private int GetIntSetting(string value, int defaultValue = 0)
        {
            int convertedValue = defaultValue;

            if (String.IsNullOrEmpty(value) == false)
            {
                // The result of TryParse is ignored. On a non-numeric value such as "abc",
                // TryParse sets convertedValue to 0, so the result is 0 whatever defaultValue is;
                // every caller in this class passes 0.
                int.TryParse(value, out convertedValue);
            }

            return convertedValue;
        }
    }
}
