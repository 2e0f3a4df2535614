/*
 * Plain configuration holder: a named group pairs a trusted store and an issuers store with the
 * certificate types it contains, and each type gives an identifier, store path, subject,
 * thumbprint, domains, and key and hash algorithms.
 */
namespace NormeTra.UaBase
{
    using System.Collections.Generic;

    public class CertificateGroup
    {
        public string Name { get; set; }

        public string TrustedStoreLocation { get; set; }

        public string IssuersStoreLocation { get; set; }

        public IList<CertificateType> CertificateTypes { get; set; }

        public class CertificateType
        {
            public NodeId Id { get; set; }

            public string StorePath { get; set; }

            public string SubjectName { get; set; }

            public string Thumbprint { get; set; }

            public IList<string> Domains { get; set; }

            public PublicKeyAlgorithm PublicKeyAlgorithm { get; set; }

            public HashAlgorithm HashAlgorithm { get; set; }
        }
    }
}
