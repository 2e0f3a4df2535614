using System;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	/// <summary>
	/// Called whenever a new user identity is ready to impersonate for a particular session.
	/// </summary>
	public class ImpersonateEventArgs : EventArgs
	{
		/// <summary>
		/// Initializes the event arguments.
		/// </summary>
		public ImpersonateEventArgs(UserIdentityToken newIdentity, UserTokenPolicy userTokenPolicy)
		{
			// NewIdentity and UserTokenPolicy are fixed here. Identity, EffectiveIdentity and
			// IdentityValidationError are set by the handler and read back by SessionManager.
			m_newIdentity = newIdentity;
			m_userTokenPolicy = userTokenPolicy;
		}

		/// <summary>
		/// The identity assigned by the client. 
		/// </summary>
		public UserIdentityToken NewIdentity
		{
			get { return m_newIdentity; }
		}

		/// <summary>
		/// The validated identity received from the client.
		/// </summary>
		public UserIdentity Identity
		{
			// When this is left null, SessionManager uses EffectiveIdentity in its place.
			get { return m_identity; }

			set { m_identity = value; }
		}

		/// <summary>
		/// The effective identity that the application must impersonate for the session while processing requests.
		/// </summary>
		public UserIdentity EffectiveIdentity
		{
			get { return m_effectiveIdentity; }

			set { m_effectiveIdentity = value; }
		}

		/// <summary>
		/// Sets whether a new identity is acceptable and returns the specific error status code if not.
		/// </summary>
		public StatusCode IdentityValidationError
		{
			// SessionManager reads this after the handler returns, and a bad code rejects the
			// activation.
			get { return m_identityValidationError; }

			set { m_identityValidationError = value; }
		}

		/// <summary>
		/// The policy to which the token must comply.
		/// </summary>
		public UserTokenPolicy UserTokenPolicy
		{
			get { return m_userTokenPolicy; }
		}

		#region Private Fields
        private readonly UserIdentityToken m_newIdentity;
        private StatusCode m_identityValidationError;
        private UserIdentity m_identity;
        private UserIdentity m_effectiveIdentity;
        private readonly UserTokenPolicy m_userTokenPolicy;
        #endregion
    }
}
