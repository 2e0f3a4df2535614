using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Xml.Serialization;
using NormeTra.UaBase;
using NormeTra.UaSchema;

namespace NormeTra.UaBase;

/// <summary>
/// Provides validation of certificates used for mutual authentication with an UA Server.
/// </summary>
public class DefaultCertificateValidator : ICertificateValidator, IDisposable
{
	/// <summary>
	/// Used to wrap information about a validated certificate.
	/// </summary>
	private class CertificateWrapper
	{
		/// <summary>
		/// The certificate that was accepted, kept so a later lookup by thumbprint can compare its
		/// raw bytes with the presented one.
		/// </summary>
		public ICertificate Certificate { get; set; }

		/// <summary>
		/// Every error the application accepted for this certificate. A cache hit checks this to
		/// avoid reporting a time error that was already accepted.
		/// </summary>
		public StatusCode ValidationError { get; set; }
	}

	private readonly object m_lock = new object();

	private bool m_disposed;

	/// <summary>
	/// Cache of accepted certificates keyed by thumbprint. Access it only under m_lock, because
	/// Validate, Accept and the RemoveAcceptance methods can run on different threads.
	/// </summary>
	private readonly Dictionary<string, CertificateWrapper> m_validatedCertificates = new Dictionary<string, CertificateWrapper>();

	/// <summary>
	/// The Security Provider used in this instance
	/// </summary>
	public ISecurityProvider SecurityProvider { get; }

	/// <summary>
	/// Get the Settings associated with this instance of the certificate validator.
	/// </summary>
	public CertificateValidatorSettings Settings { get; }

	/// <summary>
	/// If true the validator is intended to validate the certificate of a user. If false, the validator is intended to validate the certificate of used for a secure channel.
	/// </summary>
	public bool IsUserCertificateValidator { get; }

	/// <summary>
	/// Initializes the instance with a list of trusted certificate authority certificates.
	/// </summary>
	/// <param name="provider">The Security Provider to use</param>
	/// <param name="settings">Describe the  settings to use for certificate validation</param>
	/// <param name="isUserCertificateValidator">If true the validator will be used to validate certificates of users, if false the validator will be used to validate the certificate of session peers.</param>
	/// <exception cref="T:System.ArgumentNullException">Thrown when the given <paramref name="provider" /> equals null.</exception>
	/// <exception cref="T:System.ArgumentNullException">Thrown when the given <paramref name="settings" /> equals null.</exception>
	/// <exception cref="T:System.ArgumentException">Thrown when the given <paramref name="settings" /> does not contain a <see cref="P:NormeTra.UaBase.CertificateValidatorSettings.TrustedStore" /> or an <see cref="P:NormeTra.UaBase.CertificateValidatorSettings.IssuersStore" />.</exception>
	public DefaultCertificateValidator(ISecurityProvider provider, CertificateValidatorSettings settings, bool isUserCertificateValidator = false)
	{
		if (provider == null)
		{
			throw new ArgumentNullException("provider");
		}
		if (settings == null)
		{
			throw new ArgumentNullException("settings");
		}
		// Both stores are required, because issuer lookup and revocation checks search the trusted
		// store first and then the issuers store.
		if (settings.TrustedStore == null)
		{
			throw new ArgumentException("A TrustedStore must be provided.", "settings");
		}
		if (settings.IssuersStore == null)
		{
			throw new ArgumentException("A IssuersStore must be provided.", "settings");
		}
		SecurityProvider = provider;
		Settings = settings;
		IsUserCertificateValidator = isUserCertificateValidator;
	}

	/// <summary>
	/// Releases the resources held by this instance.
	/// </summary>
	/// <param name="disposing">True if the instance is being explicitly disposed (instead of being called from a destructor).</param>
	protected virtual void Dispose(bool disposing)
	{
		if (!m_disposed)
		{
			m_disposed = true;
		}
	}

	/// <summary>
	/// Releases the resources held by this instance and its base types.
	/// </summary>
	public void Dispose()
	{
		Dispose(disposing: true);
	}

	/// <summary>
	/// Called by the validator to check if a certificate should be accepted.
	/// </summary>
	public event EventHandler<CertificateValidationEventArgs> ValidationError;

	/// <summary>
	/// Specifies additional user data that can be set by the validating application.
	/// It may not have meaning to the validator but can be set to control the behavior of the validator and/or the validating application.
	/// Default is null.
	/// </summary>
	public object UserData { get; set; }

	/// <summary>
	/// Validates the specified certificate.
	/// </summary>
	/// <param name="certificate">The certificate to validate.</param>
	/// <param name="chain">The certificate chain to validate.</param>
	/// <param name="applicationUri">The expected application URI.</param>
	/// <param name="endpointUrl">The endpoint URL.</param>
	/// <param name="connectionData">Additional arbitrary connection related data to pass to validation event handlers.</param>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateTimeInvalid" /> if the certificate is expired or not yet valid.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateIssuerTimeInvalid" /> if an issuer certificate is expired, not yet valid or its validity time is not nested.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateRevocationUnknown" /> if the revocation status of the certificate is not known.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateIssuerRevocationUnknown" /> if the revocation status of an issuer certificate is not known.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateHostNameInvalid" /> if the certificate host name check does not match.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateInvalid" /> if anything is wrong with the certificate.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateIssuerUseNotAllowed" /> if certificate not allowed to use as issuer certificate.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateIssuerRevoked" /> if an issuer certificate is revoked.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateRevoked" /> if the certificate is revoked.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateUntrusted" /> if the certificate is not trusted and is not included in the trusted list "Certificate Authorities"</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateUriInvalid" /> if the Application URI check does not match.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateUseNotAllowed" /> if certificate not allowed to use.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateChainIncomplete" /> if the certificate chain is not correct complete. For example a intermediate certificate is missing.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadSecurityChecksFailed" /> if the certificate is neither trusted nor issued by a trusted issuer and its revocation status is bad or unknown.</exception>
	public void Validate(ICertificate certificate, IList<ICertificate> chain, string applicationUri = null, string endpointUrl = null, object connectionData = null)
	{
		if (certificate == null)
		{
			throw new ArgumentNullException("certificate");
		}
		SingleCertificateCheckSettings singleCertificateCheckSettings = null;
		// Per-certificate settings are keyed by thumbprint and replace the defaults completely.
		// They are not merged, so a per-certificate entry must set every flag it needs.
		if (Settings != null && (Settings.PerCertificateCheckSettings == null || !Settings.PerCertificateCheckSettings.TryGetValue(certificate.Thumbprint, out singleCertificateCheckSettings)))
		{
			singleCertificateCheckSettings = Settings.DefaultCheckSettings;
		}
		IList<ICertificate> certificates = null;
		StatusCode validationError = StatusCodes.Good;
		bool validationErrorSet = false;
		// Combines errors so that the leading code is the most severe one. BadSecurityChecksFailed
		// always goes first. BadCertificateUntrusted goes first unless BadSecurityChecksFailed
		// already leads. Any other error is appended behind the current one.
		void AddValidationError(StatusCode newError)
		{
			if (validationErrorSet)
			{
				if (newError == StatusCodes.BadSecurityChecksFailed || (newError == StatusCodes.BadCertificateUntrusted && validationError != StatusCodes.BadSecurityChecksFailed))
				{
					validationError = new StatusCode(newError, validationError);
				}
				else
				{
					validationError = new StatusCode(validationError, newError);
				}
			}
			else
			{
				validationError = newError;
				validationErrorSet = true;
			}
		}
		// Only a certificate whose leading error is exactly BadCertificateUntrusted is written to
		// the rejected store. Revoked, expired or otherwise broken certificates are only traced.
		void RejectCertificate()
		{
			TraceBase<TraceStackModuleInfo>.Error("Certificate '{0}' rejected. Reason={1}", certificate.SubjectName, validationError);
			if (validationError != StatusCodes.BadCertificateUntrusted)
			{
				return;
			}
			lock (m_lock)
			{
				if (Settings.RejectedStore != null)
				{
					TraceBase<TraceStackModuleInfo>.System("Writing rejected certificate to directory: {0}", Settings.RejectedStore.StorePath);
					Settings.RejectedStore.Add(certificate, true, false, null);
				}
			}
		}
		// A failure from InternalValidate becomes the starting error, so the URI and host checks
		// below can still add their own errors to it.
		try
		{
			certificates = InternalValidate(certificate, chain, singleCertificateCheckSettings);
		}
		catch (StatusException ex)
		{
			validationError = ex.StatusCode;
			validationErrorSet = true;
		}
		// Secure-channel validators require an application instance certificate. User validators
		// skip this check.
		if (!IsUserCertificateValidator && !certificate.IsApplicationCertificate)
		{
			AddValidationError(new StatusCode(StatusCodes.BadCertificateUseNotAllowed, "Certificate is not an ApplicationInstanceCertificate"));
		}
		if (singleCertificateCheckSettings == null || !singleCertificateCheckSettings.DisableApplicationUriCheck)
		{
			// A null applicationUri skips the URI check. An empty string is still compared.
			if (applicationUri != null)
			{
				string applicationUriFromCertficate = SecurityUtils.GetApplicationUriFromCertficate(certificate.InternalCertificate);
				if (applicationUriFromCertficate != applicationUri)
				{
					AddValidationError(new StatusCode(StatusCodes.BadCertificateUriInvalid, "Certificate Application URI is {0}. It does not match the expected URI.", applicationUriFromCertficate, applicationUri));
				}
			}
		}
		if (singleCertificateCheckSettings == null || !singleCertificateCheckSettings.DisableDomainCheck)
		{
			// A null or empty endpointUrl skips the host name check.
			if (!string.IsNullOrEmpty(endpointUrl))
			{
				if (!Uri.IsWellFormedUriString(endpointUrl, UriKind.Absolute))
				{
					AddValidationError(new StatusCode(StatusCodes.BadCertificateHostNameInvalid, "Cannot check certificate host name because the supplied endpoint URL is invalid: {0}", endpointUrl));
				}
				if (!SecurityUtils.DoesUrlMatchCertificate(certificate.InternalCertificate, new Uri(endpointUrl)))
				{
					IList<string> domainsFromCertficate = SecurityUtils.GetDomainsFromCertficate(certificate.InternalCertificate);
					AddValidationError(new StatusCode(StatusCodes.BadCertificateHostNameInvalid, "Certificate domains are {0}. They do not match the expected endpoint URL {1}.", new Variant(domainsFromCertficate), endpointUrl));
				}
			}
		}
		// Each flattened error is classified. Any error outside this list, for example a
		// revocation or an invalid certificate, throws at once, and the application is never asked
		// to accept it.
		if (validationErrorSet)
		{
			List<StatusCode> flattened = validationError.Flattened;
			foreach (StatusCode error in flattened)
			{
				if (error.IsGood())
				{
					continue;
				}
				switch (error.CodeBits)
				{
				case StatusCodes.BadCertificateTimeInvalid:
				case StatusCodes.BadCertificateIssuerTimeInvalid:
				case StatusCodes.BadCertificateHostNameInvalid:
				case StatusCodes.BadCertificateUriInvalid:
				case StatusCodes.BadCertificateUseNotAllowed:
				case StatusCodes.BadCertificateIssuerUseNotAllowed:
				case StatusCodes.BadCertificateUntrusted:
				case StatusCodes.BadCertificateRevocationUnknown:
				case StatusCodes.BadCertificateIssuerRevocationUnknown:
				case StatusCodes.BadCertificateChainIncomplete:
					continue;
				}
				throw new StatusException(validationError);
			}
			// The handler is copied to a local first, so a subscriber that detaches during
			// validation cannot null the event between the check and the call.
			EventHandler<CertificateValidationEventArgs> validationHandler = ValidationError;
			if (validationHandler != null)
			{
				flattened = validationError.Flattened;
				// The handler is called once for each non-good error. The first refusal rejects
				// the certificate and throws only that error. AcceptAll skips the remaining
				// errors.
				foreach (StatusCode error in flattened)
				{
					if (error.IsGood())
					{
						continue;
					}
					CertificateValidationEventArgs e = new CertificateValidationEventArgs(this, endpointUrl, Settings.TrustedStore, Settings.IssuersStore, error, certificate, certificates, connectionData);
					validationHandler(this, e);
					if (!e.Accept && !e.AcceptAll)
					{
						RejectCertificate();
						throw new StatusException(error);
					}
					if (e.AcceptAll)
					{
						break;
					}
				}
			}
			else
			{
				// With no handler attached, any acceptable error is still fatal.
				RejectCertificate();
				throw new StatusException(validationError);
			}
			lock (m_lock)
			{
				// An existing cache entry gets the new errors appended, so that later cache hits
				// know these errors were already accepted.
				if (m_validatedCertificates.TryGetValue(certificate.Thumbprint, out var value))
				{
					value.ValidationError = new StatusCode(value.ValidationError, validationError);
					return;
				}
				m_validatedCertificates[certificate.Thumbprint] = new CertificateWrapper
				{
					Certificate = certificate,
					ValidationError = validationError
				};
			}
		}
	}

	/// <summary>
	/// Convenience overload with no issuer chain and no connection data.
	/// </summary>
	public void Validate(ICertificate certificate, string applicationUri = null, string endpointUrl = null)
	{
		Validate(certificate, null, applicationUri, endpointUrl, null);
	}

	/// <summary>
	/// Applies a new application certificate after validation.
	/// </summary>
	/// <param name="certificate">The new application certificate.</param>
	public void ChangeApplicationCertificate(ICertificate certificate)
	{
		Settings.ApplicationCertificate = certificate;
	}

	/// <summary>
	/// Adds the application certificate to the list of certificates that is know to be good.
	/// </summary>
	public void Accept(ICertificate certificate, StatusCode validationError)
	{
		// Accept only caches when CacheAfterValidation is set. Otherwise the call only writes a
		// trace.
		if (certificate == null)
		{
			throw new ArgumentNullException("certificate");
		}
		lock (m_lock)
		{
			if (Settings.CacheAfterValidation)
			{
				m_validatedCertificates[certificate.Thumbprint] = new CertificateWrapper
				{
					Certificate = certificate,
					ValidationError = validationError
				};
			}
		}
		TraceBase<TraceStackModuleInfo>.System("Certificate has been programmatically added to the validation list. Certificate={0}/{1}", certificate.SubjectName, certificate.Thumbprint);
	}

	/// <summary>
	/// Removes the application certificate from the list of certificates that is know to be good.
	/// </summary>
	public void RemoveAcceptance(ICertificate certificate)
	{
		if (certificate == null)
		{
			throw new ArgumentNullException("certificate");
		}
		lock (m_lock)
		{
			if (m_validatedCertificates.Remove(certificate.Thumbprint))
			{
				TraceBase<TraceStackModuleInfo>.System("Certificate has been programmatically removed from the validation list. Certificate={0}/{1}", certificate.SubjectName, certificate.Thumbprint);
			}
		}
	}

	/// <summary>
	/// Removes the application certificate from the list of certificates that is know to be good.
	/// </summary>
	public void RemoveAcceptance(string thumbprint)
	{
		if (thumbprint == null)
		{
			throw new ArgumentNullException("thumbprint");
		}
		lock (m_lock)
		{
			if (m_validatedCertificates.Remove(thumbprint))
			{
				TraceBase<TraceStackModuleInfo>.System("Certificate has been programmatically removed from the validation list. Thumbprint={0}", thumbprint);
			}
		}
	}

	/// <summary>
	/// Removes all certificates from the list of certificates that is know to be good.
	/// </summary>
	public void RemoveAll()
	{
		lock (m_lock)
		{
			m_validatedCertificates.Clear();
		}
	}

	/// <summary>
	/// Find Issuer certificates for the certificate type CertificateIdentifier or for a certificate
	/// </summary>
	/// <param name="certificate">Certificate for which to find the issuer certificates</param>
	public IList<ICertificate> GetIssuers(ICertificate certificate)
	{
		if (certificate == null)
		{
			throw new ArgumentNullException("certificate");
		}
		List<ICertificate> list = new List<ICertificate>();
		// A self-signed certificate is its own root and has no issuers to look up.
		if (certificate.IsSelfSigned)
		{
			return list;
		}
		while (certificate != null)
		{
			X500DistinguishedName issuer = certificate.Issuer;
			string keyId = null;
			string serialNumber = null;
			X509AuthorityKeyIdentifierExtension x509AuthorityKeyIdentifierExtension = FindAuthorityKeyIdentifier(certificate);
			if (x509AuthorityKeyIdentifierExtension != null)
			{
				keyId = x509AuthorityKeyIdentifierExtension.KeyId;
				serialNumber = x509AuthorityKeyIdentifierExtension.SerialNumber;
			}
			StatusCode revocationUnknownStatus = StatusCodes.Good;
			// The trusted store is searched before the issuers store, so a certificate held in
			// both counts as trusted. Revocation is not checked here, so this list describes the
			// chain and is no verdict on trust.
			ICertificate issuerCertificate = GetIssuer(certificate, Settings.TrustedStore, issuer, keyId, serialNumber, checkRevocationStatus: false, null, ref revocationUnknownStatus);
			if (issuerCertificate == null)
			{
				issuerCertificate = GetIssuer(certificate, Settings.IssuersStore, issuer, keyId, serialNumber, checkRevocationStatus: false, null, ref revocationUnknownStatus);
			}
			if (issuerCertificate != null)
			{
				// A repeated issuer means the chain loops back on itself. Stopping here keeps the
				// walk finite.
				if (list.Contains(issuerCertificate))
				{
					break;
				}
				list.Add(issuerCertificate);
				if (issuerCertificate.IsSelfSigned)
				{
					break;
				}
				certificate = issuerCertificate;
				continue;
			}
			break;
		}
		return list;
	}

	private ICertificate GetTrustedCertificate(ICertificate certificate)
	{
		if (Settings.TrustedStore != null)
		{
			ICertificate trustedCertificate = Settings.TrustedStore.Find(certificate.Thumbprint, false);
			// The thumbprint only selects the candidate. The full raw data must also match before
			// the certificate counts as explicitly trusted.
			if (trustedCertificate != null && TypeUtils.IsEqual(trustedCertificate.GetRawData(false), certificate.GetRawData(false)))
			{
				return certificate;
			}
		}
		return null;
	}

	private X509AuthorityKeyIdentifierExtension FindAuthorityKeyIdentifier(ICertificate certificate)
	{
		for (int i = 0; i < certificate.Extensions.Count; i++)
		{
			X509Extension x509Extension = certificate.Extensions[i];
			string value = x509Extension.Oid.Value;
			// Matches both the older and the current Authority Key Identifier extension OIDs.
			if (value == "2.5.29.1" || value == "2.5.29.35")
			{
				return new X509AuthorityKeyIdentifierExtension(x509Extension, x509Extension.Critical);
			}
		}
		return null;
	}

	private X509SubjectKeyIdentifierExtension FindSubjectKeyIdentifierExtension(ICertificate certificate)
	{
		for (int i = 0; i < certificate.Extensions.Count; i++)
		{
			if (certificate.Extensions[i] is X509SubjectKeyIdentifierExtension result)
			{
				return result;
			}
		}
		return null;
	}

	private bool IsIssuer(ICertificate certificate, X500DistinguishedName subjectName, string serialNumber, string authorityKeyId)
	{
		if (certificate == null)
		{
			return false;
		}
		for (int i = 0; i < certificate.Extensions.Count; i++)
		{
			// A Basic Constraints extension with cA false rules a certificate out as issuer. A
			// certificate without that extension is still allowed.
			if (certificate.Extensions[i] is X509BasicConstraintsExtension x509BasicConstraintsExtension && !x509BasicConstraintsExtension.CertificateAuthority)
			{
				return false;
			}
		}
		if (!SecurityUtils.CompareDistinguishedName(certificate.Subject, subjectName))
		{
			return false;
		}
		// Serial number and key identifier are only enforced when the child's Authority Key
		// Identifier provides them. A candidate without a Subject Key Identifier passes the key
		// check.
		if (!string.IsNullOrEmpty(serialNumber) && certificate.SerialNumber != serialNumber)
		{
			return false;
		}
		if (!string.IsNullOrEmpty(authorityKeyId))
		{
			X509SubjectKeyIdentifierExtension x509SubjectKeyIdentifierExtension = FindSubjectKeyIdentifierExtension(certificate);
			if (x509SubjectKeyIdentifierExtension != null && x509SubjectKeyIdentifierExtension.SubjectKeyIdentifier != authorityKeyId)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Find issuer certificates for an certificate list
	/// </summary>
	/// <param name="certificate">Certificate for which the issuers must be found</param>
	/// <param name="issuers">List of Certificates to add the issuers to</param>
	/// <param name="chain">A list of issuers candidates for the certificate to validate. This places no restriction on certificates this list could contain. Usually the IssuersStore and TrustedStore are used to prefilter the candidates.</param>
	/// <param name="chainIndex">The index in the chain parameter where the issuer certificate for certificate is expected to be stored.</param>
	/// <param name="settings">The settings to use for the evaluation.</param>
	/// <param name="firstTrustedCertificate">Stores the first of all validated and trusted issuer</param>
	/// <param name="revocationUnknownStatus">The revocation status of the issuer certificate chain</param>
	protected bool GetIssuers(ICertificate certificate, List<ICertificate> issuers, IList<ICertificate> chain, int chainIndex, SingleCertificateCheckSettings settings, ref ICertificate firstTrustedCertificate, ref StatusCode revocationUnknownStatus)
	{
		// Returns true when any issuer on the walk came from the trusted store. The first such
		// issuer is reported through firstTrustedCertificate. revocationUnknownStatus collects the
		// first revocation problem along the chain.
		bool result = false;
		while (true)
		{
			if (certificate.IsSelfSigned)
			{
				break;
			}
			X500DistinguishedName issuer = certificate.Issuer;
			string keyId = null;
			string serialNumber = null;
			X509AuthorityKeyIdentifierExtension x509AuthorityKeyIdentifierExtension = FindAuthorityKeyIdentifier(certificate);
			if (x509AuthorityKeyIdentifierExtension != null)
			{
				keyId = x509AuthorityKeyIdentifierExtension.KeyId;
				serialNumber = x509AuthorityKeyIdentifierExtension.SerialNumber;
			}
			ICertificate issuerCertificate;
			// Entries of the supplied chain are used in order while each one really issued the
			// previous certificate.
			if (chain != null && chain.Count > 0 && chain.Count > chainIndex)
			{
				issuerCertificate = chain[chainIndex];
				if (IsIssuer(issuerCertificate, issuer, serialNumber, keyId))
				{
					issuerCertificate = CheckRevocationStatus(null, issuerCertificate, certificate, checkRevocationStatus: true, settings, ref revocationUnknownStatus);
				}
				else
				{
					// On the first mismatch the chain index is pushed past the end, so every later
					// step searches the stores instead of the supplied chain.
					chainIndex = chain.Count;
					continue;
				}
				chainIndex++;
			}
			else
			{
				issuerCertificate = GetIssuer(certificate, Settings.TrustedStore, issuer, keyId, serialNumber, checkRevocationStatus: true, settings, ref revocationUnknownStatus);
				if (issuerCertificate == null)
				{
					issuerCertificate = GetIssuer(certificate, Settings.IssuersStore, issuer, keyId, serialNumber, checkRevocationStatus: true, settings, ref revocationUnknownStatus);
				}
			}
			if (issuerCertificate == null)
			{
				break;
			}
			// Trust is decided by store path, so an issuer counts as trusted only when it resolved
			// to an entry of the trusted store.
			if (issuerCertificate.StorePath == Settings.TrustedStore.StorePath)
			{
				if (firstTrustedCertificate == null)
				{
					firstTrustedCertificate = issuerCertificate;
				}
				result = true;
			}
			// A cycle makes the whole chain untrusted, even if a trusted issuer was already seen
			// on the walk.
			if (issuers.Contains(issuerCertificate))
			{
				if (TraceBase<TraceStackModuleInfo>.IncludeWarning)
				{
					TraceBase<TraceStackModuleInfo>.Warning("Cycle detected in issuer certificates when validating certificate (SubjectName {certificateToValidate.SubjectName}, Thumbprint {certificateToValidate.Thumbprint}).");
				}
				return false;
			}
			issuers.Add(issuerCertificate);
			certificate = issuerCertificate;
		}
		return result;
	}

	private ICertificate CheckRevocationStatus(ICertificateStore store, ICertificate issuer, ICertificate certificate, bool checkRevocationStatus, SingleCertificateCheckSettings settings, ref StatusCode revocationUnknownStatus)
	{
		// A certificate taken from the supplied chain has no store path. It is resolved to the
		// stored copy by thumbprint, so that trust and revocation data come from the stores.
		if (string.IsNullOrEmpty(issuer.StorePath))
		{
			ICertificate storedIssuer = Settings.TrustedStore.Find(issuer.Thumbprint, false);
			if (storedIssuer == null)
			{
				storedIssuer = Settings.IssuersStore.Find(issuer.Thumbprint, false);
				if (storedIssuer == null)
				{
					// When the issuer is in neither store, revocation cannot be checked. The
					// unknown status is recorded, unless an earlier problem was already recorded,
					// and the unresolved issuer is returned.
					if (revocationUnknownStatus.IsGood())
					{
						if (certificate.IsCertificateAuthority)
						{
							if (settings == null || !settings.DisableCertificateIssuerRevocationUnknown)
							{
								revocationUnknownStatus = new StatusCode(StatusCodes.BadCertificateIssuerRevocationUnknown, "No certificate validation list (CRL) is available for the issuer SubjectName=" + certificate.SubjectName);
							}
						}
						else if (settings == null || !settings.DisableCertificateRevocationUnknown)
						{
							revocationUnknownStatus = new StatusCode(StatusCodes.BadCertificateRevocationUnknown, "No certificate validation list (CRL) is available for the certificate SubjectName=" + certificate.SubjectName);
						}
					}
					return issuer;
				}
			}
			issuer = storedIssuer;
		}
		if (store == null)
		{
			// The store holding the issuer is opened from its path, so that revocation is checked
			// against that store's lists.
			store = SecurityProvider.CreateCertificateStore(issuer.StorePath, true, false);
		}
		if (checkRevocationStatus)
		{
			StatusCode revocationStatus = store.IsRevoked(issuer, certificate);
			// BadNotSupported means the store cannot answer revocation queries, so it is not
			// treated as an error.
			if (StatusCode.IsBad(revocationStatus) && revocationStatus != StatusCodes.BadNotSupported)
			{
				// An actual revocation or any other bad result replaces what was recorded before.
				// Unknown status only fills an empty slot, and only if the settings do not
				// suppress it.
				if (revocationStatus != StatusCodes.BadCertificateRevocationUnknown)
				{
					revocationUnknownStatus = revocationStatus;
				}
				else if (revocationUnknownStatus.IsGood())
				{
					if (certificate.IsCertificateAuthority)
					{
						if (settings == null || !settings.DisableCertificateIssuerRevocationUnknown)
						{
							revocationUnknownStatus = new StatusCode(StatusCodes.BadCertificateIssuerRevocationUnknown, "No certificate validation list (CRL) is available for the issuer SubjectName=" + certificate.SubjectName);
						}
					}
					else if (settings == null || !settings.DisableCertificateRevocationUnknown)
					{
						revocationUnknownStatus = new StatusCode(StatusCodes.BadCertificateRevocationUnknown, "No certificate validation list (CRL) is available for the certificate SubjectName=" + certificate.SubjectName);
					}
				}
			}
		}
		return issuer;
	}

	private ICertificate GetIssuer(ICertificate target, ICertificateStore storeToSearch, X500DistinguishedName expectedSubjectName, string expectedKeyId, string exceptedSerialNumber, bool checkRevocationStatus, SingleCertificateCheckSettings settings, ref StatusCode revocationUnknownStatus)
	{
		if (storeToSearch != null)
		{
			foreach (ICertificate item in storeToSearch)
			{
				if (item != null && IsIssuer(item, expectedSubjectName, exceptedSerialNumber, expectedKeyId))
				{
					// The first matching candidate in the store wins. Other certificates with the
					// same subject are not considered.
					return CheckRevocationStatus(storeToSearch, item, target, checkRevocationStatus, settings, ref revocationUnknownStatus);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Processes the certificate and returns the issuer certificates
	/// </summary>
	/// <param name="certificate">The certificate, the validation should be applied on</param>
	/// <param name="certificateChain">A list of issuers candidates for the certificate to validate. This places no restriction on certificates this list could contain. Usually the IssuersStore and TrustedStore are used to prefilter the candidates.</param>
	/// <param name="settings">The settings to use for the evaluation.</param>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateTimeInvalid" /> if the certificate is expired or not yet valid.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateIssuerTimeInvalid" /> if an issuer certificate is expired, not yet valid or its validity time is not nested.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateInvalid" /> if anything is wrong with the certificate.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateIssuerRevocationUnknown" /> if the revocation status of an issuer certificate is not known.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateIssuerUseNotAllowed" /> if certificate not allowed to use as issuer certificate.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateIssuerRevoked" /> if an issuer certificate is revoked.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateRevocationUnknown" /> if the revocation status of the certificate is not known.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateRevoked" /> if the certificate is revoked.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateUntrusted" /> if the certificate is not trusted and is not included in the trusted list "Certificate Authorities"</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateUseNotAllowed" /> if certificate not allowed to use.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadCertificateChainIncomplete" /> if the certificate chain is not correct complete. For example a intermediate certificate is missing.</exception>
	/// <exception cref="T:NormeTra.UaBase.StatusException">Thrown with error code <see cref="F:NormeTra.UaBase.StatusCodes.BadSecurityChecksFailed" /> if the certificate is neither trusted nor issued by a trusted issuer and its revocation status is bad or unknown.</exception>
	protected virtual IList<ICertificate> InternalValidate(ICertificate certificate, IList<ICertificate> certificateChain, SingleCertificateCheckSettings settings)
	{
		if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
		{
			TraceBase<TraceStackModuleInfo>.InterfaceCall("=> DefaultCertificateValidator.InternalValidate");
		}
		try
		{
			// The whole validation runs under m_lock, so the cache cannot change between lookup
			// and use, and concurrent validations run one after another.
			lock (m_lock)
			{
				ICertificate cachedCertificate = null;
				StatusCode validationError = StatusCodes.Good;
				bool validationErrorSet = false;
				void AddValidationError(StatusCode newError)
				{
					if (validationErrorSet)
					{
						if (newError == StatusCodes.BadSecurityChecksFailed || (newError == StatusCodes.BadCertificateUntrusted && validationError != StatusCodes.BadSecurityChecksFailed))
						{
							validationError = new StatusCode(newError, validationError);
						}
						else
						{
							validationError = new StatusCode(validationError, newError);
						}
					}
					else
					{
						validationError = newError;
						validationErrorSet = true;
					}
				}
				// A self-signed certificate that is also a CA could vouch for other certificates.
				// It is refused when revocation checks are switched off or when
				// TreatSelfSignedCaFlagAsError is set. Otherwise it is only traced.
				if (certificate.IsSelfSigned && certificate.IsCertificateAuthority)
				{
					bool reject = false;
					string message = null;
					if (settings != null)
					{
						if (settings.DisableCertificateRevocationUnknown || settings.DisableCertificateIssuerRevocationUnknown)
						{
							reject = true;
							message = "SelfSigned certificates with cA flag 'true' must not get accepted if revocation checks are disabled.";
						}
						if (settings.TreatSelfSignedCaFlagAsError)
						{
							message = "SelfSigned certificates with cA flag 'true' cannot be used if TreatSelfSignedCaFlagAsError is 'true'.";
							reject = true;
						}
					}
					if (reject)
					{
						AddValidationError(new StatusCode(StatusCodes.BadCertificateUseNotAllowed, message));
					}
					else if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
					{
						TraceBase<TraceStackModuleInfo>.Info("cA flag of self signed Certificate " + certificate.SubjectName + " is 'true'");
					}
				}
				if (m_validatedCertificates.TryGetValue(certificate.Thumbprint, out var value))
				{
					cachedCertificate = value.Certificate;
					// A cache hit skips the chain checks entirely. Only expiry of the certificate
					// and of the supplied chain is rechecked, because it may have passed since
					// acceptance. An error that was already accepted is not raised again.
					if (TypeUtils.IsEqual(cachedCertificate.GetRawData(false), certificate.GetRawData(false)))
					{
						StatusCode statusCode = StatusCodes.Good;
						StatusCode previousError;
						if (cachedCertificate.ValidTo < DateTime.Now)
						{
							previousError = value.ValidationError;
							if (!previousError.Flattened.Contains((StatusCode)StatusCodes.BadCertificateTimeInvalid))
							{
								statusCode = new StatusCode(StatusCodes.BadCertificateTimeInvalid, "The certificate has expired at {0:G}", cachedCertificate.ValidTo);
							}
						}
						if (certificateChain != null)
						{
							previousError = value.ValidationError;
							if (!previousError.Flattened.Contains((StatusCode)StatusCodes.BadCertificateIssuerTimeInvalid))
							{
								foreach (ICertificate chainCertificate in certificateChain)
								{
									if (chainCertificate.ValidTo < DateTime.Now)
									{
										StatusCode issuerError = new StatusCode(StatusCodes.BadCertificateIssuerTimeInvalid, "An issuer certificate has expired at {0:G}", chainCertificate.ValidTo);
										statusCode = statusCode.IsGood() ? issuerError : new StatusCode(statusCode, issuerError);
									}
								}
							}
						}
						if (statusCode.IsGood())
						{
							TraceBase<TraceStackModuleInfo>.System("Certificate is trusted because it was previously verified. Certificate={0}/{1}", certificate.SubjectName, certificate.Thumbprint);
							// A null return means the certificate was taken from the cache, so
							// callers receive no issuer list in that case.
							return null;
						}
						throw new StatusException(statusCode);
					}
				}
				ICertificate trustedCertificate = GetTrustedCertificate(certificate);
				List<ICertificate> list = new List<ICertificate>();
				ICertificate firstTrustedCertificate = null;
				StatusCode revocationUnknownStatus = StatusCodes.Good;
				bool chainTrusted = GetIssuers(certificate, list, certificateChain, 0, settings, ref firstTrustedCertificate, ref revocationUnknownStatus);
				// A revoked certificate or issuer is always reported. If neither the certificate
				// nor its chain is trusted, the code becomes BadSecurityChecksFailed, which
				// Validate never lets the application accept.
				if (revocationUnknownStatus.CodeBits == StatusCodes.BadCertificateRevoked || revocationUnknownStatus.CodeBits == StatusCodes.BadCertificateIssuerRevoked)
				{
					if (trustedCertificate == null && !chainTrusted)
					{
						revocationUnknownStatus = StatusCodes.BadSecurityChecksFailed;
					}
					AddValidationError(new StatusCode(revocationUnknownStatus.Code, "Certificate is not trusted AND revoked. SubjectName={0} Thumbprint={1}", certificate.SubjectName, certificate.Thumbprint));
					// Cleared after reporting, so the same problem is not added again at the end
					// of the method.
					revocationUnknownStatus = StatusCodes.Good;
				}
				if (revocationUnknownStatus.CodeBits == StatusCodes.BadCertificateIssuerRevocationUnknown)
				{
					if (trustedCertificate == null && !chainTrusted)
					{
						revocationUnknownStatus = StatusCodes.BadSecurityChecksFailed;
					}
					AddValidationError(new StatusCode(revocationUnknownStatus.Code, "Certificate Issuer Revocation Unknown. SubjectName={0} Thumbprint={1}", certificate.SubjectName, certificate.Thumbprint));
					revocationUnknownStatus = StatusCodes.Good;
				}
				// Revocation is not checked by the platform here because the store checks above
				// already did it. The chain is built only for its status flags, with the issuers
				// found earlier as extra candidates.
				X509ChainPolicy x509ChainPolicy = new X509ChainPolicy
				{
					RevocationFlag = X509RevocationFlag.EntireChain,
					RevocationMode = X509RevocationMode.NoCheck,
					VerificationFlags = X509VerificationFlags.NoFlag
				};
				foreach (ICertificate issuer in list)
				{
					x509ChainPolicy.ExtraStore.Add(issuer.InternalCertificate);
				}
				X509Chain x509Chain = new X509Chain
				{
					ChainPolicy = x509ChainPolicy
				};
				x509Chain.Build(certificate.InternalCertificate);
				// Reports a chain that needed certificates outside the issuers found locally, that
				// loops or is partial, or that does not end in a self-signed root.
				if (!IsChainCorrectAndComplete(certificate, list, x509Chain))
				{
					AddValidationError(new StatusCode(StatusCodes.BadCertificateChainIncomplete, "The certificate chain is not correct and complete. SubjectName={0} Thumbprint={1}", certificate.SubjectName, certificate.Thumbprint));
				}
				ICertificate currentCertificate = trustedCertificate;
				if (currentCertificate == null)
				{
					currentCertificate = certificate;
				}
				// The application's own certificate is never reported as untrusted, even when it
				// is not in the trusted store.
				if (trustedCertificate == null && !chainTrusted)
				{
					if (Settings.ApplicationCertificate == null || !TypeUtils.IsEqual(Settings.ApplicationCertificate.GetRawData(false), certificate.GetRawData(false)))
					{
						if (TraceBase<TraceStackModuleInfo>.IncludeSystem)
						{
							if (Settings.ApplicationCertificate == null)
							{
								TraceBase<TraceStackModuleInfo>.System("Settings.ApplicationCertificate == null");
							}
							else
							{
								TraceBase<TraceStackModuleInfo>.System("Settings.ApplicationCertificate != certificate, {0} != {1}", Settings.ApplicationCertificate.Thumbprint, certificate.Thumbprint);
							}
						}
						AddValidationError(new StatusCode(StatusCodes.BadCertificateUntrusted, "Certificate is not trusted. SubjectName={0} Thumbprint={1}", certificate.SubjectName, certificate.Thumbprint));
					}
					else if (TraceBase<TraceStackModuleInfo>.IncludeSystem)
					{
						TraceBase<TraceStackModuleInfo>.System("Settings.ApplicationCertificate == certificate, {0}", certificate.Thumbprint);
					}
				}
				else if (trustedCertificate != null)
				{
					TraceBase<TraceStackModuleInfo>.System("Certificate is Trusted explicitly. Certificate={0}/{1}", trustedCertificate.SubjectName, trustedCertificate.Thumbprint);
				}
				else if (firstTrustedCertificate != null)
				{
					TraceBase<TraceStackModuleInfo>.System("Certificate chain is Trusted. Issuer={0}/{1}.", firstTrustedCertificate.SubjectName, firstTrustedCertificate.Thumbprint);
				}
				// Chain element i is checked against the certificate reached so far. Element 0 is
				// the certificate itself. Each later element is judged as an issuer, so its
				// failures use the issuer error codes.
				for (int i = 0; i < x509Chain.ChainElements.Count; i++)
				{
					X509ChainElement chainElement = x509Chain.ChainElements[i];
					ICertificate issuerCertificate = null;
					if (i < list.Count)
					{
						issuerCertificate = list[i];
					}
					foreach (X509ChainStatus chainStatus in chainElement.ChainElementStatus)
					{
						StatusCode chainStatusError = CheckChainStatus(chainStatus, currentCertificate, issuerCertificate, i != 0, settings);
						if (StatusCode.IsBad(chainStatusError))
						{
							if (TraceBase<TraceStackModuleInfo>.IncludeSystem)
							{
								TraceBase<TraceStackModuleInfo>.System("ChainStatus is Bad: {0}", chainStatusError);
							}
							AddValidationError(chainStatusError);
						}
					}
					if (issuerCertificate != null)
					{
						currentCertificate = issuerCertificate;
					}
				}
				// A revocation-unknown status that is still pending is added last, after the chain
				// errors.
				if (revocationUnknownStatus.IsBad())
				{
					AddValidationError(revocationUnknownStatus);
				}
				if (validationErrorSet)
				{
					throw new StatusException(validationError);
				}
				return list;
			}
		}
		finally
		{
			if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
			{
				TraceBase<TraceStackModuleInfo>.InterfaceCall("<= DefaultCertificateValidator.InternalValidate");
			}
		}
	}

	/// <summary>
	/// True only if every element of the built chain is the target itself or one of the given
	/// issuers, for example target, intermediate and root all found locally.
	/// </summary>
	private static bool IsChainBuiltWithLocalIssuers(ICertificate certificate, List<ICertificate> issuers, X509Chain chain)
	{
		bool result = false;
		foreach (X509ChainElement element in chain.ChainElements)
		{
			bool found = false;
			if (TypeUtils.IsEqual(element.Certificate.RawData, certificate.GetRawData(false)))
			{
				found = true;
			}
			else
			{
				foreach (ICertificate issuer in issuers)
				{
					if (TypeUtils.IsEqual(issuer.GetRawData(false), element.Certificate.RawData))
					{
						found = true;
						break;
					}
				}
			}
			if (!found)
			{
				result = true;
				break;
			}
		}
		return !result;
	}

	private static bool IsChainCorrectAndComplete(ICertificate certificate, List<ICertificate> issuers, X509Chain chain)
	{
		if (!IsChainBuiltWithLocalIssuers(certificate, issuers, chain))
		{
			return false;
		}
		foreach (X509ChainStatus chainStatus in chain.ChainStatus)
		{
			X509ChainStatusFlags status = chainStatus.Status;
			if (status == X509ChainStatusFlags.Cyclic || status == X509ChainStatusFlags.PartialChain)
			{
				return false;
			}
		}
		// A non-empty issuer list must end in a self-signed root. Without issuers, the certificate
		// itself must be self-signed.
		if (issuers.Count > 0 && !issuers[issuers.Count - 1].IsSelfSigned)
		{
			return false;
		}
		if (issuers.Count == 0 && !certificate.IsSelfSigned)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Maps a single chain status of a certificate to a status code.
	/// </summary>
	/// <param name="status">The X509ChainStatus of the certificate to validate.</param>
	/// <param name="id">The certificate the chain status belongs to.</param>
	/// <param name="issuer">The issuer certificate to consider in this validation.</param>
	/// <param name="isIssuer">true if the certificate to validate is the certificate issuer, otherwise false.</param>
	/// <param name="settings">The check settings to apply.</param>
	private static StatusCode CheckChainStatus(X509ChainStatus status, ICertificate id, ICertificate issuer, bool isIssuer, SingleCertificateCheckSettings settings)
	{
		if (settings != null && TraceBase<TraceStackModuleInfo>.IncludeData)
		{
			TraceBlock traceBlock = TraceBase<TraceStackModuleInfo>.StartDataBlock();
			TraceBase<TraceStackModuleInfo>.Data(traceBlock, "CheckChainStatus.Status={0}", status.Status);
			TraceBase<TraceStackModuleInfo>.Data(traceBlock, "CheckChainStatus.Settings {");
			TraceBase<TraceStackModuleInfo>.Data(traceBlock, "    DisableApplicationUriCheck={0}", settings.DisableApplicationUriCheck);
			TraceBase<TraceStackModuleInfo>.Data(traceBlock, "    DisableDomainCheck={0}", settings.DisableDomainCheck);
			TraceBase<TraceStackModuleInfo>.Data(traceBlock, "    DisableCertificateTimeInvalid={0}", settings.DisableCertificateTimeInvalid);
			TraceBase<TraceStackModuleInfo>.Data(traceBlock, "    DisableCertificateIssuerTimeInvalid={0}", settings.DisableCertificateIssuerTimeInvalid);
			TraceBase<TraceStackModuleInfo>.Data(traceBlock, "    DisableCertificateRevocationUnknown={0}", settings.DisableCertificateRevocationUnknown);
			TraceBase<TraceStackModuleInfo>.Data(traceBlock, "    DisableCertificateIssuerRevocationUnknown={0}", settings.DisableCertificateIssuerRevocationUnknown);
			TraceBase<TraceStackModuleInfo>.Data(traceBlock, "}");
			TraceBase<TraceStackModuleInfo>.EndDataBlock(traceBlock);
		}
		// UntrustedRoot, PartialChain and InvalidBasicConstraints are ignored here because trust
		// and completeness are judged separately from the stores. OfflineRevocation is ignored
		// because revocation comes from the stores as well.
		switch (status.Status)
		{
		case X509ChainStatusFlags.NoError:
		case X509ChainStatusFlags.UntrustedRoot:
		case X509ChainStatusFlags.InvalidBasicConstraints:
		case X509ChainStatusFlags.PartialChain:
		case X509ChainStatusFlags.OfflineRevocation:
			return StatusCodes.Good;
		case X509ChainStatusFlags.NotValidForUsage:
			return new StatusCode(isIssuer ? StatusCodes.BadCertificateIssuerUseNotAllowed : StatusCodes.BadCertificateUseNotAllowed, "Certificate may not be used as an application instance certificate. {0}: {1}", status.Status, status.StatusInformation);
		case X509ChainStatusFlags.RevocationStatusUnknown:
			// With a known issuer, DisableCertificateRevocationUnknown suppresses this status for
			// every element of the chain, including issuers.
			if (issuer != null && settings != null && settings.DisableCertificateRevocationUnknown)
			{
				return StatusCodes.Good;
			}
			// Self-signed certificates have no issuer that could publish a revocation list, so
			// unknown revocation is not an error for them.
			if (id.IsSelfSigned || (settings != null && ((isIssuer && settings.DisableCertificateIssuerRevocationUnknown) || (!isIssuer && settings.DisableCertificateRevocationUnknown))))
			{
				return StatusCodes.Good;
			}
			if (isIssuer)
			{
				return new StatusCode(StatusCodes.BadCertificateIssuerRevocationUnknown, "Certificate revocation status cannot be verified. {0}: {1}", status.Status, status.StatusInformation);
			}
			return new StatusCode(StatusCodes.BadCertificateRevocationUnknown, "Certificate revocation status cannot be verified. {0}: {1}", status.Status, status.StatusInformation);
		case X509ChainStatusFlags.Revoked:
			if (isIssuer)
			{
				return new StatusCode(StatusCodes.BadCertificateIssuerRevoked, "Certificate has been revoked. {0}: {1}", status.Status, status.StatusInformation);
			}
			return new StatusCode(StatusCodes.BadCertificateRevoked, "Certificate has been revoked. {0}: {1}", status.Status, status.StatusInformation);
		case X509ChainStatusFlags.NotTimeNested:
			if (settings != null && settings.DisableCertificateIssuerTimeInvalid)
			{
				return StatusCodes.Good;
			}
			return new StatusCode(StatusCodes.BadCertificateIssuerTimeInvalid, "Certificate issuer validatity time does not overhas is expired or not yet valid. {0}: {1}", status.Status, status.StatusInformation);
		case X509ChainStatusFlags.NotTimeValid:
			if (settings != null && ((isIssuer && settings.DisableCertificateIssuerTimeInvalid) || (!isIssuer && settings.DisableCertificateTimeInvalid)))
			{
				return StatusCodes.Good;
			}
			return new StatusCode(isIssuer ? StatusCodes.BadCertificateIssuerTimeInvalid : StatusCodes.BadCertificateTimeInvalid, "Certificate has is expired or not yet valid. {0}: {1}", status.Status, status.StatusInformation);
		// Any status flag not handled above is mapped to BadCertificateInvalid, which Validate
		// never lets the application accept.
		default:
			return new StatusCode(StatusCodes.BadCertificateInvalid, "Certificate validation failed. {0}: {1}", status.Status, status.StatusInformation);
		}
	}
}
