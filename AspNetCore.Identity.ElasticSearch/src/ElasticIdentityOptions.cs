/*
 * Defines the identity settings document, stored under the "identityOptions" relation, and its
 * nested option classes. These cover password, sign-in, lockout, SMTP, email templates,
 * per-permission sign/auth flags and the system-use notice.
 */
using Nest;
using System.Collections.Generic;
using AspNetCore.Identity.ElasticSearch;


namespace AspNetCore.Identity.ElasticSearch
{
    [ElasticsearchType(RelationName = "identityOptions", IdProperty = "Id")]
    public class ElasticIdentityOptions : ElasticBaseRecord
    {
        public ElasticIdentityOptions()
        {
            // Starts with an empty permission list so callers can add items without a null check.
            // The store still fills in every built-in permission.
            SignAuthConfig = new List<SignAuthConfigItem>();
        }

        public bool? ActiveUserManagement { get; set; }
        public ElasticPasswordOption Password { get; set; }
        public ElasticSignInOption SignIn { get; set; }
        public ElasticLockoutOption Lockout { get; set; }

        /// <summary>
        /// Session timeout in minute
        /// </summary>
        public int SessionTimeout { get; set; }

        // Token expiration for forgot password
        public int TokenExpiration { get; set; }
        /// <summary>
        /// The store's default for a new document is 0.
        /// </summary>
        public int LogRetentionInDays { get; set; }
        public ElasticSmtpOption Smtp { get; set; }
        public ElasticEmailTemplates Emails { get; set; }
        public List<SignAuthConfigItem> SignAuthConfig { get; set; }

        /// <summary>
        /// The store treats 0 as unset and replaces it with 10 on load.
        /// </summary>
        public int ForgotPasswordPeriod { get; set; }
        public bool AllowMultipleUserSessions { get; set; }
        public SystemUseNotification SystemUseNotificationConfig { get; set; }

        public bool Dfmea_15_1 { get; set; }
        
        public bool FoundationRequiresPassword { get; set; }

        public bool? UsersCanBeRetired { get; set; }
    }

    public class ElasticPasswordOption
    {
        /// <summary>
        /// These are counts, not flags. The validator requires at least this many characters of
        /// each kind, and 0 skips the check.
        /// </summary>
        public int RequireDigit { get; set; }
        /// <summary>
        /// Minimum password length, which the store's default sets to 12.
        /// </summary>
        public int RequiredLength { get; set; }
        public int RequireLowercase { get; set; }
        public int RequireNonAlphanumeric { get; set; }
        public int RequireUppercase { get; set; }

        /// <summary>
        /// Number of previous passwords that cannot be reused
        /// </summary>
        public int PasswordHistoryStore { get; set; }
        public int PasswordExpirationInDays { get; set; }
        public int WarnUserOfPasswordExpirationInDays { get; set; }
    }

    public class ElasticSignInOption
    {
        public bool LoginIsEmail { get; set; }
        public bool RequireConfirmedEmail { get; set; }
    }

    public class ElasticLockoutOption
    {
        /// <summary>
        /// The store's default document sets both lockout values to 5.
        /// </summary>
        public int MaxFailedAccessAttempts { get; set; }
        public int DefaultLockoutInMinute { get; set; }
    }


    public class ElasticSmtpOption
    {
        public ElasticSmtpOption()
        {
        }

        public bool Enable { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public bool Authentication { get; set; }
        public bool SecureConnection { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public bool PasswordCryptoUpdated { get; set; }

        public string FromAddress { get; set; }
        public string ToTestAddress { get; set; }
        public bool ConfigIsValid { get; set; }
        public string LastConfigError { get; set; }
        public string CallbackAddress { get; set; }
    }

    public class ElasticEmailTemplates
    {
        /// <summary>
        /// The store's default messages contain #callbackUrl# and #reportName# placeholders.
        /// </summary>
        public EmailTemplate AccountConfirmation { get; set; }
        public EmailTemplate ResetPassword { get; set; }
        public EmailTemplate ScheduledReport { get; set; }
    }


    public class EmailTemplate
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }

    public class SignAuthConfigItem
    {
        /// <summary>
        /// Read-only mirror of BuiltInPermission; it has no backing field of its own.
        /// </summary>
        public string DescriptionForAudit => BuiltInPermission;

        /// <summary>
        /// The store adds an item for each missing permission from the "21CFR" built-in policy and
        /// removes items whose permission is not in that policy.
        /// </summary>
        public string BuiltInPermission { get; set; }

        public bool MustSign { get; set; }
        public bool MustAuth { get; set; }
        public bool SendEmail { get; set; }
    }

    public class SystemUseNotification
    {
        /// <summary>
        /// The store creates this with Active set to false when a loaded document lacks it.
        /// </summary>
        public bool Active { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
