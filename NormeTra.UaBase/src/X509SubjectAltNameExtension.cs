/*
 * Builds and parses the subject alternative name extension of a certificate. The constructor that
 * takes a URI and domain names encodes them with Encode and then decodes its own RawData, so both
 * constructors fill the same three lists in the same way. Encode adds the application URI first
 * and sorts each domain name into an IP or DNS entry. Decode walks the DER sequence and files each
 * entry by its context tag.
 */
using System;
using System.Collections.Generic;
using System.Formats.Asn1;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The subject alternative name extension of an application instance certificate: the
    /// application URI and the domain names (or IP addresses) of the host.
    /// </summary>
    public class X509SubjectAltNameExtension : X509Extension
    {
        #region Constants
        /// <summary>The OID of the subject alternative name extension.</summary>
        public const string SubjectAltName2Oid = "2.5.29.17";

        /// <summary>The obsolete OID of the subject alternative name extension.</summary>
        public const string SubjectAltNameOid = "2.5.29.7";
        #endregion

        #region Constructors
        /// <summary>
        /// Creates the extension for an application URI and domain names.
        /// </summary>
        public X509SubjectAltNameExtension(string applicationUri, IEnumerable<string> domainNames)
            : base(new Oid(SubjectAltName2Oid, "Subject Alternative Name"), Encode(applicationUri, domainNames), false)
        {
            // Decoding the freshly built bytes makes the lists show exactly what was encoded, with
            // text that parses as an IP address listed under IPAddresses rather than DomainNames.
            Decode(RawData);
        }

        /// <summary>
        /// Reads the extension of a certificate.
        /// </summary>
        public X509SubjectAltNameExtension(AsnEncodedData encodedExtension, bool critical)
            : base(encodedExtension, critical)
        {
            Decode(RawData);
        }
        #endregion

        #region Public Properties
        /// <summary>The URIs (the first is the application URI).</summary>
        public IList<string> Uris => m_uris;

        /// <summary>The DNS names.</summary>
        public IList<string> DomainNames => m_domainNames;

        /// <summary>The IP addresses.</summary>
        public IList<string> IPAddresses => m_ipAddresses;
        #endregion

        #region Private Methods
        private static byte[] Encode(string applicationUri, IEnumerable<string> domainNames)
        {
            var builder = new SubjectAlternativeNameBuilder();

            if (!string.IsNullOrEmpty(applicationUri))
            {
                // new Uri throws UriFormatException for a relative or malformed string such as
                // "myapp", so an invalid application URI fails construction.
                builder.AddUri(new Uri(applicationUri));
            }

            if (domainNames != null)
            {
                foreach (var domainName in domainNames)
                {
                    if (string.IsNullOrEmpty(domainName))
                    {
                        // Null and empty names are skipped rather than encoded.
                        continue;
                    }

                    if (IPAddress.TryParse(domainName, out IPAddress address))
                    {
                        builder.AddIpAddress(address);
                    }
                    else
                    {
                        builder.AddDnsName(domainName);
                    }
                }
            }

            return builder.Build().RawData;
        }

        private void Decode(byte[] data)
        {
            var reader = new AsnReader(data, AsnEncodingRules.DER);
            var names = reader.ReadSequence();

            while (names.HasData)
            {
                var tag = names.PeekTag();

                // Entries that are not context specific are consumed whole; skipping the read
                // would leave PeekTag returning the same tag and the loop would never end.
                if (tag.TagClass != TagClass.ContextSpecific)
                {
                    names.ReadEncodedValue();
                    continue;
                }

                switch (tag.TagValue)
                {
                    case 2: // dNSName
                        m_domainNames.Add(names.ReadCharacterString(UniversalTagNumber.IA5String, tag));
                        break;
                    case 6: // uniformResourceIdentifier
                        m_uris.Add(names.ReadCharacterString(UniversalTagNumber.IA5String, tag));
                        break;
                    case 7: // iPAddress
                        m_ipAddresses.Add(new IPAddress(names.ReadOctetString(tag)).ToString());
                        break;
                    // Other name forms, such as rfc822Name or directoryName, are consumed and
                    // dropped.
                    default:
                        names.ReadEncodedValue();
                        break;
                }
            }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// The lists are filled only by Decode, which each constructor runs once.
        /// </summary>
        private readonly List<string> m_uris = new List<string>();
        private readonly List<string> m_domainNames = new List<string>();
        private readonly List<string> m_ipAddresses = new List<string>();
        #endregion
    }
}
