using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A default implementation of the IScopeMapper interface.
    /// </summary>
    public class DefaultScopeMapper : IScopeMapper
    {
        #region Public Methods

        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        public DefaultScopeMapper()
        {
            // The order sets the ids: Anonymous is 0, Administrator is 1, SecurityAdmin is 2, and
            // so on. GetAdministratorScopes hard-codes 1 and 2, so the order must not change.
            m_scopes = new List<string>();
            m_scopes.Add("Anonymous");
            m_scopes.Add("Administrator");
            m_scopes.Add("SecurityAdmin");
            m_scopes.Add("ConfigurationAdmin");
            m_scopes.Add("Operator");
            m_scopes.Add("Observer");
        }
        #endregion

        #region IScopeMapper Methods
        /// <summary>
        /// Maps a system group or user name to a unique identifier.
        /// </summary>
        public uint GroupId(string name)
        {
            // Groups and users share one id space. The same name gets the same id whichever method
            // is used to look it up.
            return FromString(name);
        }

        /// <summary>
        /// Returns the identifiers of the administrator and security administrator scopes.
        /// </summary>
        public void GetAdministratorScopes(
            out uint administrator,
            out uint securityAdmin)
        {
            administrator = 1;
            securityAdmin = 2;
        }

        /// <summary>
        /// Maps a user name to a unique identifier.
        /// </summary>
        public uint UserId(
            string name)
        {
            return FromString(name);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Return a unique numeric identifier for name.
        /// </summary>
        private uint FromString(string name)
        {
            // An unknown name is appended and gets the next id. For example, the first new name
            // gets 6. The list only grows and is locked while it is read and extended.
            lock (m_scopes)
            {
                int scopeId = m_scopes.IndexOf(name);

                if (scopeId == -1)
                {
                    scopeId = m_scopes.Count;
                    m_scopes.Add(name);
                }

                return (uint)scopeId;
            }
        }
        #endregion

        #region Private Members
        private readonly List<string> m_scopes;
        #endregion
    }
}
