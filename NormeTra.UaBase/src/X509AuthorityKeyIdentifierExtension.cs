using System;
using System.Formats.Asn1;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The authority key identifier extension: names the key (and optionally the serial number)
    /// of the certificate that signed a certificate.
    /// </summary>
    public class X509AuthorityKeyIdentifierExtension : X509Extension
    {
        #region Constructors
        /// <summary>
        /// Reads the extension of a certificate.
        /// </summary>
        public X509AuthorityKeyIdentifierExtension(AsnEncodedData encodedExtension, bool critical)
            : base(encodedExtension, critical)
        {
            Decode(RawData);
        }
        #endregion

        #region Public Properties
        /// <summary>The key identifier of the issuer as upper case hex string; null when missing.</summary>
        public string KeyId { get; private set; }

        /// <summary>The serial number of the issuer certificate as upper case hex string; null when missing.</summary>
        public string SerialNumber { get; private set; }
        #endregion

        #region Private Methods
        private void Decode(byte[] data)
        {
            // SEQUENCE { [0] keyIdentifier, [1] authorityCertIssuer, [2] authorityCertSerialNumber }
            var reader = new AsnReader(data, AsnEncodingRules.DER);
            var sequence = reader.ReadSequence();

            while (sequence.HasData)
            {
                var tag = sequence.PeekTag();

                if (tag.TagClass == TagClass.ContextSpecific && tag.TagValue == 0)
                {
                    KeyId = BitConverter.ToString(sequence.ReadOctetString(tag)).Replace("-", "");
                }
                else if (tag.TagClass == TagClass.ContextSpecific && tag.TagValue == 2)
                {
                    // The serial number is the big endian integer, as X509Certificate2.SerialNumber shows it.
                    SerialNumber = BitConverter.ToString(sequence.ReadIntegerBytes(tag).ToArray()).Replace("-", "");
                }
                else
                {
                    sequence.ReadEncodedValue();
                }
            }
        }
        #endregion
    }
}
