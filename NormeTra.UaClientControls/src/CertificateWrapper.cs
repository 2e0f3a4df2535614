using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaClient.Controls
{
    /// <summary>
    /// Wrapper for a Certificate which can be serialized to display in a dialog.
    /// </summary>
    [DataContract]
    internal class CertificateWrapper
    {
        #region Private Fields

        private readonly UaBase.ICertificate m_certificate;

        #endregion

        #region Public Members

        /// <summary>
        /// Initializes the wrapper with a certificate.
        /// </summary>
        public CertificateWrapper(UaBase.ICertificate certificate)
        {
            // Rejecting null here means the getters need no null checks.
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            m_certificate = certificate;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the 'Common Name' (CN) from the subject.
        /// </summary>
        [DataMember(Order = 1)]
        public string CommonName
        {
            // Every member reads through to the certificate on each access, so serializing shows
            // the certificate as it is at that moment.
            get { return m_certificate.CommonName; }
        }
        
        /// <summary>
        /// Gets the X509 subject name.
        /// </summary>
        [DataMember(Order = 2)]
        public string SubjectName
        {
            get { return m_certificate.SubjectName; }
        }

        /// <summary>
        /// Gets the X509 issuer name.
        /// </summary>
        [DataMember(Order = 3)]
        public string IssuerName
        {
            get { return m_certificate.IssuerName; }
        }

        /// <summary>
        /// Gets the SHA1 thumbprint of the certificate.
        /// </summary>
        [DataMember(Order = 4)]
        public string Thumbprint
        { 
            get { return m_certificate.Thumbprint; }
        }
        
        /// <summary>
        /// Gets the serial number of the certificate.
        /// </summary>
        [DataMember(Order = 5)]
        public string SerialNumber
        {
            get { return m_certificate.SerialNumber; }
        }
        
        /// <summary>
        /// Gets the expiration date/time.
        /// </summary>
        [DataMember(Order = 6)]
        public DateTime ValidTo
        {
            get { return m_certificate.ValidTo; }
        }
        
        /// <summary>
        /// Gets the effective date/time.
        /// </summary>
        [DataMember(Order = 7)]
        public DateTime ValidFrom
        {
            get { return m_certificate.ValidFrom; }
        }

        /// <summary>
        /// Gets the application uri for the certificate.
        /// </summary>
        [DataMember(Order = 8)]
        public string ApplicationUri
        {
            // ApplicationUri and DomainNames share Order 8. DataContractSerializer writes members
            // of equal order alphabetically, so ApplicationUri comes first.
            get { return m_certificate.ApplicationUri; }
        }

        /// <summary>
        /// Gets the domain names for the certificate.
        /// </summary>
		[DataMember(Order = 8)]
#pragma warning disable CA1819 // Properties should not return arrays
        public string[] DomainNames
#pragma warning restore CA1819 // Properties should not return arrays
        {
            // A fresh array is built on each read, so changes by a caller do not reach the
            // certificate's list.
            get { return new List<string>(m_certificate.DomainNames).ToArray(); }
        }

        /// <summary>
        /// Returns <c>true</c> if the private key is present.
        /// </summary>
        [DataMember(Order = 9)]
        public bool HasPrivateKey
        {
            get { return m_certificate.HasPrivateKey; }
        }

        /// <summary>
        /// Gets the path to the store that contains the certificate.
        /// </summary>
        [DataMember(Order = 10)]
        public string StorePath
        {
            get { return m_certificate.StorePath; }
        }
        #endregion
    }
}
