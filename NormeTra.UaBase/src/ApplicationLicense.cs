using System;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using System.Security.Cryptography;
using System.Globalization;


namespace NormeTra.UaBase
{
    /// <summary>
    /// Instances of ApplicationLicense describe the features for an application. The features
    /// are read from the license data when the license is deserialized.
    /// </summary>
    public sealed class ApplicationLicense : IFormattable
    {

        #region Public Properties

        /// <summary>
        /// A string that identifies the product to which this license relates.
        /// </summary>
        public string ProductId
        {
            get
            {
                return m_data.ProductId;
            }
        }

        /// <summary>
        /// An uuid used to identify the license
        /// </summary>
        public string Guid
        {
            get
            {
                return m_data.Guid;
            }

            set
            {
                m_data.Guid = value;
            }
        }

        /// <summary>
        /// The product owner.
        /// </summary>
        public string OwnerName
        {
            get
            {
                return m_data.OwnerName;
            }
        }

        /// <summary>
        /// The company name of the product onwer.
        /// </summary>
        public string OwnerCompanyName
        {
            get
            {
                return m_data.OwnerCompanyName;
            }
        }

        /// <summary>
        /// Some additional data
        /// </summary>
        public string AdditionalData
        {
            get
            {
                return m_data.AdditionalData;
            }
        }

        /// <summary>
        /// A list of Features
        /// </summary>
        public Feature[] Features
        {
            get
            {
                return m_data.Features;
            }
        }

        /// <summary>
        /// Returns true if the license contains a SDK that enables the Client SDK.
        /// </summary>
        public bool ClientSDK
        {
            get
            {
                return m_data.ClientSDK;
            }
        }

        /// <summary>
        /// Returns true if the license contains a SDK that enables the Server SDK.
        /// </summary>
        public bool ServerSDK
        {
            get
            {
                return m_data.ServerSDK;
            }
        }

        /// <summary>
        /// Returns true if the license contains a SDK that enables the PubSub SDK.
        /// </summary>
        public bool PubSubSDK
        {
            get
            {
                return m_data.PubSubSDK;
            }
        }

        /// <summary>
        /// Returns true if the license is a trial license.
        /// </summary>
        public bool IsTrial
        {
            get
            {
                return m_data.IsTrial;
            }
        }

        /// <summary>
        /// The expiry date.
        /// </summary>
        public DateTime ExpiryDate
        {
            get
            {
                return m_data.ExpiryDate;
            }
        }

        /// <summary>
        /// Returns the Client ProductUri for Client that is provided within the license
        /// </summary>
        public string ProductUriClient
        {
            get
            {
                return m_data.ProductUriClient;
            }
        }

        /// <summary>
        /// Returns the Server ProductUri for Server that is provided within the license
        /// </summary>
        public string ProductUriServer
        {
            get
            {
                return m_data.ProductUriServer;
            }
        }

        /// <summary>
        /// Returns the ProductExecutablePubSub ProductExecutable that is provided within the license
        /// </summary>
        public string ProductExecutablePubSub
        {
            get
            {
                return m_data.ProductExecutablePubSub;
            }
        }

        /// <summary>
        /// Constructs and returns a status string for the license.
        /// </summary>
        /// <returns>The status string.</returns>
        public string GetStatusString()
        {
            StringBuilder result = new StringBuilder();

            result.Append("License: ");

            // An expired date is reported as TRIAL as well; MinValue means no ExpiryDate feature
            // was enabled, so it never counts as expired.
            if (IsTrial || ((ExpiryDate != DateTime.MinValue) && (ExpiryDate < DateTime.UtcNow)))
            {
                result.Append("***TRIAL***");
            }
            else
            {
                result.Append("***VALID***");
            }

            // Every present part ends with " - ", so the string ends with that separator when no
            // expiry date is set.
            result.Append(" ").Append(ProductId);
            result.Append(" - ");
            
            // licensed sdks
            if (ClientSDK)
            {
                result.Append("ClientSDK enabled");
                result.Append(" - ");
            }
            if (ServerSDK)
            {
                result.Append("ServerSDK enabled");
                result.Append(" - ");
            }
            if (PubSubSDK)
            {
                result.Append("PubSubSDK enabled");
                result.Append(" - ");
            }

            if ( !string.IsNullOrEmpty(OwnerName))
            {
                result.Append(OwnerName);
                result.Append(" - ");
            }
            if (!string.IsNullOrEmpty(OwnerCompanyName))
            {
                result.Append(OwnerCompanyName);
                result.Append(" - ");
            }
            if (!string.IsNullOrEmpty(ProductUriClient))
            {
                result.Append("ProductUriClient=");
                result.Append(ProductUriClient);
                result.Append(" - ");
            }
            if (!string.IsNullOrEmpty(ProductUriServer))
            {
                result.Append("ProductUriServer=");
                result.Append(ProductUriServer);
                result.Append(" - ");
            }
         

            // The date is written with yyyy-MM-dd only, for example "EXPIRY=2030-01-31", dropping
            // the time part.
            if (ExpiryDate != DateTime.MinValue)
            {
                result.Append("EXPIRY=");
                result.Append(ExpiryDate.ToString("yyyy-MM-dd"));
            }

            return result.ToString();
        }

        /// <summary>
        /// Returns the product id, owner and guid.
        /// </summary>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Returns a formatted string associated with the license. 
        /// Only a null or empty format string is supported.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Any non-empty format throws, so string.Format with a specifier such as "{0:G}" on
            // this object fails.
            if (!String.IsNullOrEmpty(format))
            {
                throw new FormatException("The format string is not supported. '" + format + "'");
            }

            StringBuilder buffer = new StringBuilder();

            buffer.Append("{Product=");
            buffer.Append(ProductId);
            buffer.Append("|Owner=");
            // The owner printed here is the company name, not OwnerName.
            buffer.Append(OwnerCompanyName);
            buffer.Append("|Guid=");
            buffer.Append(Guid);
            buffer.Append("}");

            return buffer.ToString();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Writes the data to filestream.
        /// </summary>
        internal void Serialize(Stream ostrm)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(XmlData));
            serializer.Serialize(ostrm, m_data);
        }

        /// <summary>
        /// Reads the license from a stream.
        /// </summary>
        public static ApplicationLicense Deserialize(Stream istrm)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(XmlData));
            // XmlSerializer does not run updateFeatures, so the derived flags and values stay at
            // their defaults until the call below.
            ApplicationLicense L = new ApplicationLicense { m_data = (XmlData)serializer.Deserialize(istrm) };

            // Must run exactly once after deserialization; the flags are only ever set to true,
            // never reset.
            L.m_data.updateFeatures();

            return L;
        }
        #endregion


        #region Private Fields
        /// <summary>
        /// A license built with the constructor has empty data, so every flag is false and
        /// ExpiryDate is MinValue.
        /// </summary>
        private XmlData m_data = new XmlData();


        #endregion

        #region Helper class

        /// <summary>
        /// A class used to serialize/deserialize the license.
        /// </summary>
        [XmlRoot(Namespace = "http://www.normetra.com/licensing/", ElementName = "ApplicationLicense")]
        public class XmlData
        {
            #region Public Properties

            /// <summary>
            /// A string that identifies the product to which this license relates.
            /// </summary>
            [XmlElement(ElementName = "ProductId")]
            public string ProductId
            {
                get; set;
            }

            /// <summary>
            /// An uuid used to identify the license
            /// </summary>
            [XmlElement(ElementName = "Guid")]
            public string Guid
            {
                get;
                set;
            }

            /// <summary>
            /// The product owner
            /// </summary>
            [XmlElement(ElementName = "OwnerName")]
            public string OwnerName
            {
                get; set;
            }
            /// <summary>
            /// The company name of the product owner.
            /// </summary>
            [XmlElement(ElementName = "OwnerCompanyName")]
            public string OwnerCompanyName
            {
                get;set;
            }

            /// <summary>
            /// Some additional data
            /// </summary>
            [XmlElement(ElementName = "AdditionalData")]
            public string AdditionalData
            {
                get;
                set;
            }


            /// <summary>
            /// A list of Features
            /// </summary>
            [XmlElement(ElementName = "Feature")]
            public Feature[] Features
            {
                get; set;
            }

            /// <summary>
            /// Parses the features and determine the licensed SDK and enabled features
            /// </summary>
            public void updateFeatures()
            {
                // Throws if the license XML has no Feature element, because Features is then null.
                foreach (var feature in Features)
                {
                    // Names are matched case-sensitively; unknown names, including identifier-only
                    // features, are ignored.
                    switch (feature.name)
                    {
                        case "ClientSDK":
                            {
                                // A disabled feature leaves the flag as it is, so one enabled
                                // entry anywhere in the list turns it on.
                                if (feature.isEnabled)
                                {
                                    m_ClientSDK = true;
                                }
                                break;
                            }
                        case "ServerSDK":
                            {
                                if (feature.isEnabled)
                                {
                                    m_ServerSDK = true;
                                }
                                break;
                            }
                        case "PubSubSDK":
                            {
                                if (feature.isEnabled)
                                {
                                    m_PubSubSDK = true;
                                }
                                break;
                            }
                        case "IsTrial":
                            {
                                if (feature.isEnabled)
                                {
                                    m_IsTrial = true;
                                }
                                break;
                            }
                        case "ExpiryDate":
                            {
                                if (feature.isEnabled)
                                {
                                    // Only the exact layout with dots in the date is accepted, for
                                    // example "2030.01.31T00:00:00Z"; any other layout throws
                                    // FormatException out of Deserialize. The Z is matched as a
                                    // literal and no time zone conversion is applied.
                                    m_ExpiryDate = DateTime.ParseExact(feature.value, "yyyy.MM.ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);

                                }
                                break;
                            }
                        case "ProductUriClient":
                            {
                                if (feature.isEnabled)
                                {
                                    // When a name repeats among enabled features, the last one
                                    // wins.
                                    m_ProductUriClient = feature.value;                                    
                                }
                                break;
                            }
                        case "ProductUriServer":
                            {
                                if (feature.isEnabled)
                                {
                                    m_ProductUriServer = feature.value;
                                }
                                break;
                            }
                        case "ProductExecutablePubSub":
                            {
                                if (feature.isEnabled)
                                {
                                    m_ProductExecutablePubSub = feature.value;
                                }
                                break;
                            }
                    }
                }
            }

            /// <summary>
            /// Returns true if the license contains a SDK that enables the Client SDK.
            /// </summary>
            public bool ClientSDK
            {
                get
                {
                    return m_ClientSDK;
                }
            }
            /// <summary>
            /// The derived values below have no setters, so XmlSerializer neither writes nor reads
            /// them; they exist only after updateFeatures.
            /// </summary>
            private bool m_ClientSDK;

            /// <summary>
            /// Returns true if the license contains a SDK that enables the Server SDK.
            /// </summary>
            public bool ServerSDK
            {
                get
                {
                    return m_ServerSDK;
                }
            }
            private bool m_ServerSDK;

            /// <summary>
            /// Returns true if the license contains a SDK that enables the PubSub SDK.
            /// </summary>
            public bool PubSubSDK
            {
                get
                {
                    return m_PubSubSDK;
                }
            }
            private bool m_PubSubSDK;



            /// <summary>
            /// Returns true if the license is marked as a trial license.
            /// </summary>
            public bool IsTrial
            {
                get
                {
                    return m_IsTrial;
                }
            }
            private bool m_IsTrial;

            /// <summary>
            /// The expiry date.
            /// </summary>
            public DateTime ExpiryDate
            {
                get
                {
                    return m_ExpiryDate;
                }
            }

            /// <summary>
            /// MinValue is the marker for "no expiry" tested in GetStatusString.
            /// </summary>
            private DateTime m_ExpiryDate = DateTime.MinValue;

            /// <summary>
            /// The Client ProductUri which is binded to this license.
            /// </summary>
            public string ProductUriClient
            {
                get
                {
                    return m_ProductUriClient;
                }
            }
            private string m_ProductUriClient;

            /// <summary>
            /// The Server ProductUri which is binded to this license.
            /// </summary>
            public string ProductUriServer
            {
                get
                {
                    return m_ProductUriServer;
                }
            }
            private string m_ProductUriServer;

            /// <summary>
            /// The ProductExecutable PubSub which is binded to this license.
            /// </summary>
            public string ProductExecutablePubSub
            {
                get
                {
                    return m_ProductExecutablePubSub;
                }
            }
            private string m_ProductExecutablePubSub;



            #endregion
        }

        /// <summary>
        /// License features
        /// </summary>
        [XmlRoot(Namespace = "http://www.normetra.com/licensing/", ElementName = "Feature")]
        public class Feature
        {
            /// <summary>
            /// Feature name.
            /// </summary>
            [XmlAttribute(AttributeName = "name")]
            public string name
            {
                get; set;
            }

            /// <summary>
            /// Description of the feature.
            /// </summary>
            [XmlAttribute(AttributeName = "description")]
            public string description
            {
                get; set;
            }

            /// <summary>
            /// Whether the feature is enabled.
            /// </summary>
            [XmlAttribute(AttributeName = "isEnabled")]
            public bool isEnabled
            {
                get; set;
            }

            /// <summary>
            /// Whether the feature is only an identificator for sales and so forth.
            /// </summary>
            [XmlAttribute(AttributeName = "isIdentifier")]
            public bool isIdentifier
            {
                get; set;
            }


            /// <summary>
            /// The price of the feature.
            /// </summary>
            [XmlAttribute(AttributeName = "price")]
            public string price
            {
                get; set;
            }

            /// <summary>
            /// The maintenance price of the feature.
            /// </summary>
            [XmlAttribute(AttributeName = "maintenancePrice")]
            public string maintenancePrice
            {
                get; set;
            }

            /// <summary>
            /// A value off a feature. i.e. connections
            /// </summary>
            [XmlAttribute(AttributeName = "value")]
            public string value
            {
                get; set;
            }
        }

        #endregion

    } //class ApplicationLicense


    /// <summary>
    /// An class used to serialize/deserialize encypted values.
    /// </summary>
    [XmlRoot(Namespace = "http://www.normetra.com/licensing/", ElementName = "EncryptedLicense")]
    public sealed class EncryptedLicense
    {
        
        #region Public Properties

        /// <summary>
        /// A string that identifies the product to which this license relates.
        /// </summary>
        [XmlElement]
        public string ProductId { get; set; }

        /// <summary>
        /// An key used to decrypt the data
        /// </summary>
        [XmlElement]
        public string ProductKey
        {
            get; set;
        } = null;

        /// <summary>
        /// The encrypted data.
        /// </summary>
        [XmlElement]
        public string EncryptedData { get; set; }

        #endregion
    }


    /// <summary>
    /// Exception indicating license problems
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "http://www.normetra.com/licensing/")]
    public class ApplicationLicenseException : ApplicationException
    {
        /// <summary>
        /// No product is attached, so ProductName and ProductVendorName stay null.
        /// </summary>
        public ApplicationLicenseException(string message) : this(null, message)
        {
        }


        public ApplicationLicenseException(LicensedProduct product, string message) :
            base(message)
        {
            // A null product is allowed and leaves both names null.
            if (product != null)
            {
                ProductName = product.ProductId;
                ProductVendorName = product.ProductVendorName;
                
            }
        }

 
        public ApplicationLicenseException(LicensedProduct product, string message, Exception innerException) : 
            base(message, innerException)
        {
            if (product != null)
            {
                ProductName = product.ProductId;
                ProductVendorName = product.ProductVendorName;
            }
        }

        /// <summary>
        /// Stores the name of the License which was the root cause of the exception.
        /// </summary>
        public String ProductName { get; private set; }

        /// <summary>
        /// Stores the vendor name of the License which was the root cause of the exception.
        /// </summary>
        public String ProductVendorName { get; private set; }

      
    } //LicenseException

    

} // namespace NormeTra.UaBase
