using System;
using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Event arguments for the method call for WriteTrustListDelegate
    /// </summary>
    public class WriteTrustListEventArgs : EventArgs
    {
        /// <summary>
        /// Initialize Event Arguments
        /// </summary>
        public WriteTrustListEventArgs(TrustListModel model, RequestContext context, TrustListDataType trustList)
        {
            // The handler receives the decoded trust list that the client wrote through the file
            // handle. It reports its outcome through StatusCode and RestartRequired.
            Model = model;
            Context = context;
            // This is the list exactly as the client encoded it. It replaces the whole group, so
            // the handler should not merge it with the current contents.
            TrustList = trustList;
        }

        /// <summary>
        /// The model for the delegate
        /// </summary>
        public TrustListModel Model { get; private set; }

        /// <summary>
        /// Gets the request context.
        /// </summary>
        public RequestContext Context { get; private set; }

        /// <summary>
        /// The TrustList of the Certificate Group
        /// </summary>
        public TrustListDataType TrustList { get; private set; }

        /// <summary>
        /// The service result for the assignment.
        /// </summary>
        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// Accessor for a flag that indicates that the application should restart.
        /// </summary>
        public bool RestartRequired { get; set; }

    }

    /// <summary>
    /// Event arguments for the method call for AddCertificateDelegate
    /// </summary>
    public class CertificateAddedEventArgs : EventArgs
    {
        /// <summary>
        /// Initialize Event Arguments
        /// </summary>
        public CertificateAddedEventArgs(TrustListModel model, RequestContext context, ICertificate certificate, bool isTrusted)
        {
            // The certificate has already been parsed from DER by the time this is built, and its
            // Thumbprint is non-null.
            Model = model;
            Context = context;
            Certificate = certificate;
            // True targets the trusted store and false targets the issuer store.
            IsTrusted = isTrusted;
        }

        /// <summary>
        /// The model for the delegate
        /// </summary>
        public TrustListModel Model { get; private set; }

        /// <summary>
        /// Gets the request context.
        /// </summary>
        public RequestContext Context { get; private set; }

        /// <summary>
        /// Certificate that is to be added to the TrustListModel
        /// </summary>
        public ICertificate Certificate { get; private set; }

        /// <summary>
        /// Value that determines if the certificate is to be trusted
        /// </summary>
        public bool IsTrusted { get; private set; }

        /// <summary>
        /// The service result for the assignment.
        /// </summary>
        public StatusCode StatusCode { get; set; }
    }

    /// <summary>
    /// Event arguments for the method call for RemoveCertificateDelegate
    /// </summary>
    public class RemoveCertificateEventArgs : EventArgs
    {
        /// <summary>
        /// Initialize Event Arguments
        /// </summary>
        public RemoveCertificateEventArgs(TrustListModel model, RequestContext context, string thumbprint, bool isTrusted)
        {
            Model = model;
            Context = context;
            // This is passed through as the client sent it. It may be null when the call argument
            // was null.
            Thumbprint = thumbprint;
            // This selects which store the removal applies to, trusted or issuer. It does not
            // change how the thumbprint is matched.
            IsTrusted = isTrusted;
        }

        /// <summary>
        /// The model for the delegate
        /// </summary>
        public TrustListModel Model { get; private set; }

        /// <summary>
        /// Gets the request context.
        /// </summary>
        public RequestContext Context { get; private set; }

        /// <summary>
        /// Hex encoded string that represents the Thumbprint of a Certificate, used to pick which Certificate to delete from the TrustListModel
        /// </summary>
        public string Thumbprint { get; private set; }

        /// <summary>
        /// Value to determine if we want to delete from a trusted/un-trusted list
        /// </summary>
        public bool IsTrusted { get; private set; }

        /// <summary>
        /// The service result for the assignment.
        /// </summary>
        public StatusCode StatusCode { get; set; }
    }    
}
