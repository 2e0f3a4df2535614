/*
 * Holds the identity a client presented, built from a user-name token, an X.509 token or nothing.
 * The constructor chooses the token type and copies its credentials; DisplayName, Equals and
 * GetHashCode all branch on that type. Equality compares user names or certificate thumbprints,
 * and any two anonymous identities are equal.
 */
namespace NormeTra.UaServer
{
	#region Using Directives
	using System.Collections.Generic;
	using System.Security;

	using NormeTra.UaBase;
	#endregion

	/// <remarks />
	public class UserIdentity
	{
		#region Public Methods
		/// <remarks />
		public UserIdentity()
		{
			TokenType = UserTokenType.Anonymous;
			m_groupIds = new List<uint>();
		}

		/// <remarks />
		public UserIdentity(UserIdentityToken token)
			: this(token, false)
		{
		}

		/// <remarks />
		public UserIdentity(UserIdentityToken token, bool isAdministrator)
		{
			TokenType = UserTokenType.Anonymous;
			IsAdministrator = isAdministrator;
			m_groupIds = new List<uint>();

			if (isAdministrator)
			{
				// Administrators start with scope id 1 in the list exposed through ScopeIds; other
				// users start with an empty list.
				m_groupIds.Add(1u);
			}

			var userNameIdentity = token as UserNameIdentityToken;

			if (userNameIdentity != null)
			{
				TokenType = UserTokenType.UserName;
				UserName = userNameIdentity.UserName;
				// Stores the token's decrypted password, not its encrypted form.
				Password = userNameIdentity.DecryptedPassword;
			}

			var x509Identity = token as X509IdentityToken;

			// A null token, or one of neither type, leaves TokenType as Anonymous with no
			// credentials set.
			if (x509Identity != null)
			{
				TokenType = UserTokenType.Certificate;
				Certificate = x509Identity.Certificate;
			}
		}
		#endregion

		#region Public Properties
		/// <remarks />
		public UserTokenType TokenType { get; set; }
		/// <remarks />
		public string DisplayName { get
			{
				if (UserName != null      && TokenType == UserTokenType.UserName)
				{
					return UserName;
				}
				if (Certificate != null   && TokenType == UserTokenType.Certificate)
				{
					return Certificate.CommonName;
				}
				// Falls back to the enum name, for example "Anonymous", when the matching
				// credential is null.
				return TokenType.ToString();
			}
		}
		/// <remarks />
		public string UserName { get; set; }
		/// <remarks />
		public string Password { get; set; }
		/// <remarks />
		public bool IsAdministrator { get; set; }
		/// <remarks />
		public ICertificate Certificate { get; set; }
		/// <remarks />
		public List<uint> ScopeIds {
			get { return m_groupIds; }
		}
		/// <remarks />
		public uint[] RoleIds { get; set; }
		/// <remarks />
		public bool MustChangePassword { get; set; }
		#endregion

		#region Private Fields
		readonly List<uint> m_groupIds;
		#endregion

		#region Public Methods

		/// <remarks />
		public bool Equals(UserIdentity other)
		{
			if (ReferenceEquals(other, this))
			{
				return true;
			}
			if (other == null)
			{
				return false;
			}

			if (other.TokenType != TokenType)
			{
				return false;
			}

			if (TokenType == UserTokenType.Anonymous)
			{
				return true;
			}

			if (TokenType == UserTokenType.UserName)
			{
				return other.UserName == UserName;
			}

			if (TokenType == UserTokenType.Certificate)
			{
				if (other.Certificate == null || Certificate == null)
				{
					// If either certificate is null, they match only when both are null.
					return other.Certificate == Certificate;
				}

				return other.Certificate.Thumbprint == Certificate.Thumbprint;
			}

			// Any other token type counts as equal once the types match.
			return true;
		}

		/// <remarks />
		public override bool Equals(object obj)
		{
			return Equals(obj as UserIdentity);
		}

		/// <remarks />
		public override int GetHashCode()
		{
			var hash = TokenType.GetHashCode();

			if (TokenType == UserTokenType.UserName && UserName != null)
			{
				// The hash is the name's hash alone, so equal user-name identities hash alike.
				hash = UserName.GetHashCode();
			}

			if (TokenType == UserTokenType.Certificate && Certificate != null)
			{
				// Adds the thumbprint's hash to the token type's hash, matching the thumbprint
				// comparison in Equals.
				hash += Certificate.Thumbprint.GetHashCode();
			}

			return hash;
		}
		#endregion
	}
}
