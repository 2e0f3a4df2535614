using System;
using System.Collections.Generic;
using Evritor.Reviewer.Common;
using Microsoft.AspNetCore.Identity;
using Newtonsoft.Json;
using Nest;

namespace AspNetCore.Identity.ElasticSearch
{
    /// <summary>
    /// Represents a user in the user store.
    /// </summary>
    [ElasticsearchType(RelationName = "users", IdProperty = nameof(Id))]
    public class ElasticUser : ElasticBaseRecord
    {
        /// <summary>
        /// Chooses the serialized shape: true writes the encrypted fields for the index, false
        /// writes the plain ones; it is not itself serialized.
        /// </summary>
        [JsonIgnore]
        public bool ForElastic= false;


        /// <summary>
        /// Gets or sets all the logins of this user.
        /// </summary>
        [PropertyName("logins")]
        public List<ElasticUserLogin> Logins { get; set; } = new List<ElasticUserLogin>();

        /// <summary>
        /// Constructs a new instance of <see cref="ElasticUser"/>.
        /// </summary>
        public ElasticUser()
        {
            // Passwords and Sites start empty so callers can add to them without a null check;
            // Groups, OffRolesId and OnRolesId stay null.
            Passwords= new List<ElasticPasswordHistory>();
            Sites = new List<ElasticUserSiteOption>();
            ForElastic = false;
        }


        private string _userName;
        [JsonProperty]
        public string UserName
        {
            get
            {
                // The plain name is decrypted on first read only when empty, and every read also
                // resets Normalized from it, which re-encrypts EncryptedNormalized.
                if (string.IsNullOrEmpty(_userName))
                    _userName=Utils.Decrypt(EncryptedUserName, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));
                Normalized= _userName?.GenerateSlug();
                return _userName;
            }
            set
            {
                _userName = value;
                // Setting the name keeps EncryptedUserName in step; it does not touch Normalized
                // until the next read of UserName.
                EncryptedUserName=Utils.Encrypt(value, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));
            }
        }

        /// <summary>
        /// Newtonsoft calls ShouldSerialize{Property}; the plain user name is left out of documents
        /// written for the index.
        /// </summary>
        public virtual bool ShouldSerializeUserName()
        {
            return !ForElastic;
        }


        private string _normalize;

        [Keyword]
        public override string Normalized
        {
            get
            {
                // Decrypted lazily from EncryptedNormalized, as with UserName, so a loaded
                // document only needs the encrypted field.
                if (string.IsNullOrEmpty(_normalize))
                    _normalize=Utils.Decrypt(EncryptedNormalized, Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));
                return _normalize;
            }
            set
            {
                _normalize = value;
                EncryptedNormalized=Utils.Encrypt(value,Utils.EncryptDecrypt(Utils.GetConst("kjhgkj")));
            }
        }
        public virtual bool ShouldSerializeNormalized()
        {
            return !ForElastic;
        }


        [Text]
        public string EncryptedNormalized { get; set; }
        /// <summary>
        /// Newtonsoft only honours ShouldSerialize{PropertyName}, and this name does not match
        /// EncryptedNormalized, so the property is written in both modes.
        /// </summary>
        public virtual bool ShouldSerializeEncryptedEncryptedNormalized()
        {
            return ForElastic;
        }

        [Text]
        public string EncryptedUserName { get; set; }
        /// <summary>
        /// Same name mismatch as above, so EncryptedUserName is written whatever ForElastic holds.
        /// </summary>
        public virtual bool ShouldSerializeEncryptedEncryptedUserName()
        {
            return ForElastic;
        }



        [Object]
        public ElasticConfirmation Email { get; set; }

        [Object]
        public ElasticConfirmation PhoneNumber { get; set; }

        /// <summary>
        /// Gets or sets the hashed password of the user.
        /// </summary>
        [Keyword]
        public string PasswordHash { get; set; }

        /// <summary>
        /// A random value that should change whenever a users password is changed.
        /// </summary>
        [Keyword]
        public string SecurityStamp { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if two factor authentication is enabled for this user.
        /// </summary>
        [Boolean]
        public bool IsTwoFactorEnabled { get; set; }

        /// <summary>
        /// Gets or sets the number of failed login attempts for the current user.
        /// </summary>
        [Number(NumberType.Integer)]
        public int AccessFailedCount { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the user could be locked out.
        /// </summary>
        [Boolean]
        public bool IsLockoutEnabled { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the user is Locked.
        /// </summary>
        [Boolean]
        public bool IsLocked { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the user Retired.
        /// </summary>
        [Boolean]
        public bool Retired { get; set; }

        /// <summary>
        /// Gets or sets a retirement date for the user.
        /// </summary>
        [Date]
        public DateTime? RetirementDate { get; set; }

        /// <summary>
        /// Gets or sets the date and time, in UTC, when any user lockout ends.
        /// </summary>
        [Date]
        public DateTimeOffset? LockoutEndDate { get; set; }

        /// <summary>
        /// Date and time, in UTC, when  set password.
        /// </summary>
        [Date]
        public DateTimeOffset? SetPasswordDate { get; set; }
        /// <summary>
        /// Date and time, in UTC, when  change password.
        /// </summary>
        [Date]
        public DateTimeOffset? ChangePasswordDate { get; set; }

        /// <summary>
        /// Nested mapping keeps each history entry's fields together when queried, unlike the
        /// Object mapping used for Groups.
        /// </summary>
        [Nested(Enabled = true)]
        public List<ElasticPasswordHistory> Passwords { get; set; }

        /// <summary>
        /// Gets or sets the System time of last login.
        /// </summary>
        public DateTimeOffset? LastLogin { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the user is Super admin.
        /// </summary>
        public bool IsSuperAdmin { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the user is Auto login.
        /// </summary>
        public bool IsAutologin { get; set; }
        /// <summary>
        /// Gets or sets a flag indicating if the user is External login.
        /// </summary>
        public bool IsExternalLogin { get; set; }

        /// <summary>
        /// Date and time, in UTC, when  Forget password.
        /// </summary>
        [Date]
        public DateTimeOffset? ForgetPasswordDate { get; set; }

        /// <summary>
        /// the number of forget password if > 0 user have to open and reset password from elastic Users.
        /// </summary>
        public int ForgetPasswordCount { get; set; }

        [Object]
        public List<ElasticUserRoleGroup> Groups { get; set; }

        [Nested]
        public List<ElasticUserSiteOption> Sites { get; set; }

        public List<string> OffRolesId { get; set; }
        [Text(Ignore=true)]
        public List<string> OnRolesId { get; set; }

        /// <summary>
        /// True when ChangePasswordDate is set and already past local now, unless
        /// PasswordNeverExpires applies with a date other than MinValue. With PasswordNeverExpires
        /// and MinValue it is still true, since MinValue is always past.
        /// </summary>
        public bool MustChangePassword =>
            !(PasswordNeverExpires && ChangePasswordDate!=null && ChangePasswordDate!=DateTimeOffset.MinValue)
            && (ChangePasswordDate!=null && ChangePasswordDate<DateTime.Now);

        /// <summary>
        /// Gets or sets a flag indicating if the user is password NeverExpires.
        /// </summary>

        [Boolean]
        public bool PasswordNeverExpires { get; set; }
        /// <summary>
        /// JsonProperty keeps Thumbprint serialized in both ForElastic modes.
        /// </summary>
        [JsonProperty]
        public string Thumbprint { get; set; }
    }
}
