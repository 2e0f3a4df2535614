/*
 * Holds one external login (provider, key and display name) for a user, with each field mapped as
 * a keyword so Elasticsearch matches whole values instead of analyzed text. It can be built empty,
 * from three strings, or copied from an Identity UserLoginInfo. Equality against either type
 * compares only provider and key and ignores the display name. The hash code uses the same two
 * fields, so logins that compare equal also hash alike.
 */
using System;
using Microsoft.AspNetCore.Identity;
using Nest;

namespace AspNetCore.Identity.ElasticSearch
{
    public class ElasticUserLogin : IEquatable<ElasticUserLogin>, IEquatable<UserLoginInfo>
    {
        public ElasticUserLogin()
        {
        }

        public ElasticUserLogin(string loginProvider, string providerKey, string providerDisplayName)
        {
            LoginProvider = loginProvider;
            ProviderKey = providerKey;
            ProviderDisplayName = providerDisplayName;
        }
        public ElasticUserLogin(UserLoginInfo loginInfo)
        {
            if (loginInfo == null)
            {
                throw new ArgumentNullException(nameof(loginInfo));
            }

            LoginProvider = loginInfo.LoginProvider;
            ProviderKey = loginInfo.ProviderKey;
            ProviderDisplayName = loginInfo.ProviderDisplayName;
        }

        [Keyword]
        public string LoginProvider { get; set; }

        [Keyword]
        public string ProviderKey { get; set; }

        [Keyword]
        public string ProviderDisplayName { get; set; }


     
        /// <summary>
        /// A display name that differs still counts as equal, because only provider and key are
        /// compared.
        /// </summary>
        public bool Equals(ElasticUserLogin other)
        {
            return other != null
                   && other.LoginProvider.Equals(LoginProvider)
                   && other.ProviderKey.Equals(ProviderKey);
        }

        public bool Equals(UserLoginInfo other)
        {
            return other != null
                   && other.LoginProvider.Equals(LoginProvider)
                   && other.ProviderKey.Equals(ProviderKey);
        }


        /// <summary>
        /// Only an ElasticUserLogin can match; a UserLoginInfo passed as object fails the cast and
        /// yields false.
        /// </summary>
        public override bool Equals(object o)
        {
            return Equals(o as ElasticUserLogin);
        }

        public override int GetHashCode()
        {
            // The provider hash is multiplied by 397 and XORed with the key hash, and a null field
            // adds 0. Unchecked lets the multiplication wrap instead of throwing in a checked
            // build.
            unchecked {
                return ((( LoginProvider != null ? LoginProvider.GetHashCode() : 0) * 397)
                       ^ ((ProviderKey != null ? ProviderKey.GetHashCode() : 0)));
            }
        }

        /// <summary>
        /// Only declared for ElasticUserLogin against UserLoginInfo, so two ElasticUserLogin
        /// operands use reference comparison. A null left side equals only a null right side.
        /// </summary>
        public static bool operator ==(ElasticUserLogin left, UserLoginInfo right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(ElasticUserLogin left, UserLoginInfo right)
        {
            return !(left == right);
        }
    }
}
