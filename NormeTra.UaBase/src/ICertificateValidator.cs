using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Validates certificates against the trusted and issuer stores.
    /// </summary>
    public interface ICertificateValidator : IDisposable
    {
        /// <summary>Raised when a certificate fails the validation; a handler may accept it.</summary>
        event EventHandler<CertificateValidationEventArgs> ValidationError;

        /// <summary>The settings of the validator.</summary>
        CertificateValidatorSettings Settings { get; }

        /// <summary>Data the owner attaches to the validator.</summary>
        object UserData { get; set; }

        /// <summary>Validates a certificate with the chain that came with it; throws when it is not valid.</summary>
        void Validate(ICertificate certificate, IList<ICertificate> chain, string applicationUri = null, string endpointUrl = null, object connectionData = null);

        /// <summary>Validates a certificate; throws when it is not valid.</summary>
        void Validate(ICertificate certificate, string applicationUri = null, string endpointUrl = null);

        /// <summary>Replaces the application certificate of the settings.</summary>
        void ChangeApplicationCertificate(ICertificate certificate);

        /// <summary>Accepts a certificate despite the validation error.</summary>
        void Accept(ICertificate certificate, StatusCode validationError);

        /// <summary>Removes an acceptance.</summary>
        void RemoveAcceptance(ICertificate certificate);

        /// <summary>Removes an acceptance.</summary>
        void RemoveAcceptance(string thumbprint);

        /// <summary>Removes all acceptances and validation results.</summary>
        void RemoveAll();

        /// <summary>Returns the issuer chain of a certificate from the stores.</summary>
        IList<ICertificate> GetIssuers(ICertificate certificate);
    }
}
