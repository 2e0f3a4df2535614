using System;
using System.Security.Principal;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The rights an access rule grants on the application.
    /// </summary>
    public enum AccessRight
    {
        /// <summary>May run the application.</summary>
        Run,

        /// <summary>May run, configure and manage the application.</summary>
        Administer
    }

    /// <summary>
    /// Grants a right to a user or group.
    /// </summary>
    public class AccessRule
    {
        #region Public Properties
        /// <summary>
        /// The user or group.
        /// </summary>
        public IdentityReference Identity { get; set; }

        /// <summary>
        /// The right granted.
        /// </summary>
        public AccessRight Right { get; set; }
        #endregion
    }

    /// <summary>
    /// A Windows user or group account.
    /// </summary>
    public class AccountInfo
    {
        #region Constructors
        /// <summary>
        /// Creates the account of a security identifier.
        /// </summary>
        private AccountInfo(SecurityIdentifier sid, string name)
        {
            m_sid = sid;
            Name = name;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The security identifier as a string (like "S-1-5-32-545").
        /// </summary>
        public string Sid
        {
            get { return m_sid.Value; }
        }

        /// <summary>
        /// The name the account was created from.
        /// </summary>
        public string Name { get; private set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Finds an account by its security identifier (S-1-...) or its name (DOMAIN\user or group).
        /// </summary>
        /// <param name="identity">The security identifier or name.</param>
        /// <returns>The account; null when the name cannot be resolved.</returns>
        public static AccountInfo Create(string identity)
        {
            if (String.IsNullOrEmpty(identity))
            {
                return null;
            }

            try
            {
                // A well-known identifier is taken as it stands: no lookup is needed for it.
                if (identity.StartsWith("S-", StringComparison.OrdinalIgnoreCase))
                {
                    return new AccountInfo(new SecurityIdentifier(identity), identity);
                }

                // Names are looked up in the account database, which only Windows has.
                SecurityIdentifier sid = (SecurityIdentifier)new NTAccount(identity).Translate(typeof(SecurityIdentifier));
                return new AccountInfo(sid, identity);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the identity used in access rules.
        /// </summary>
        public IdentityReference GetIdentityReference()
        {
            return m_sid;
        }

        /// <summary>
        /// Returns the name of the account.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        #endregion

        #region Private Fields
        private readonly SecurityIdentifier m_sid;
        #endregion
    }
}
