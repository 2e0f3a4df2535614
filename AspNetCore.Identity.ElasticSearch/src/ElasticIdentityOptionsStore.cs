/*
 * Loads and saves the identity settings document in Elasticsearch. GetAsync holds a shared async
 * lock and searches by document type. It takes the highest-version hit or a built-in default,
 * fills in missing parts, and writes the document back through SetAsync if anything changed. When
 * no document was found, it calls itself again after releasing the lock, so the caller receives
 * the stored copy.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Elasticsearch.Net;
using Evritor.Reviewer.Common;
using Evritor.Reviewer.Common.EsMigration;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Options;
using Nest;

namespace AspNetCore.Identity.ElasticSearch
{
    public class ElasticIdentityOptionsStore<TUser, TRole> : ElasticBaseStore<TUser, TRole>
        where TUser : ElasticUser
        where TRole : ElasticRole
    {
        public ElasticIdentityOptionsStore(IElasticClient nestClient, IOptions<ElasticOptions> options) : base(
            nestClient, options)
        {
        }

        public ElasticIdentityOptionsStore(IElasticClient nestClient, ElasticOptions options,
            IdentityOptions identityOptions) : base(nestClient, options)
        {
        }

        public async Task<ElasticIdentityOptions> GetAsync()
        {
            // The lock is acquired before the try block, so the finally block only releases a lock
            // that was actually taken. SetAsync takes no lock, so calling it inside is fine.
            await AppConstants.identityOptionsLock.WaitAsync().ConfigureAwait(false);
            bool docExist = false;
            ElasticIdentityOptions config;
            try
            {
                // Each permission from the built-in policy becomes an item with all flags false.
                var signConfigTab = DefaultSecurityPolicy.DefaultBuiltInPolicy("21CFR");
                var signAuthConfig = signConfigTab
                    .Select(itm => new SignAuthConfigItem() {BuiltInPermission = itm}).ToList();

                var defaultIdentitySettings = new ElasticIdentityOptions()
                {
                    Lockout = new ElasticLockoutOption()
                    {
                        DefaultLockoutInMinute = 5,
                        MaxFailedAccessAttempts = 5
                    },
                    Password = new ElasticPasswordOption()
                    {
                        RequireDigit = 0,
                        RequiredLength = 12,
                        RequireLowercase = 0,
                        RequireNonAlphanumeric = 0,
                        RequireUppercase = 0,
                        PasswordExpirationInDays = 0,
                        PasswordHistoryStore = 0
                    },
                    SignIn = new ElasticSignInOption()
                    {
                        RequireConfirmedEmail = true
                    },
                    SessionTimeout = 20, // 20 minutes
                    TokenExpiration = 5, // 5 minutes to reset password
                    LogRetentionInDays = 0,
                    Smtp = new ElasticSmtpOption(),
                    Emails = new ElasticEmailTemplates()
                    {
                        AccountConfirmation = new EmailTemplate()
                        {
                            Title = "Confirm your email",
                            Message =
                                "Please confirm your email using this link #callbackUrl#. This link will expire in 2 hours."
                        },
                        ResetPassword = new EmailTemplate()
                        {
                            Title = "Reset your password",
                            Message =
                                "You can reset your password using this link #callbackUrl#. This link will expire in 2 hours."
                        },
                        ScheduledReport = new EmailTemplate()
                        {
                            Title = "Evritor Data Reviewer Scheduled Report #reportName#",
                            Message = "See attached scheduled report"
                        }
                    },
                    SignAuthConfig = signAuthConfig
                };

                // Matches on the keyword subfield of the document type. Version(true) is needed
                // for the ordering by version below.
                var res = await NestClient.SearchAsync<ElasticIdentityOptions>(r =>
                    r.Index(Options.Index).Query(q => q.Term(t => t.DocType.Suffix("keyword"), ElasticOptions.IdentityOptionType))
                        .Version(true)
                        .Take(ElasticOptions.DefaultQuerySize)).ConfigureAwait(false);
                // A 404, such as a missing index, is treated as "no document" and falls through to
                // the defaults. Any other failure throws.
                if (!res.IsValid && res.ApiCall?.HttpStatusCode != 404)
                    throw new InvalidOperationException("Identity settings search failed.", res.OriginalException);
                if (res.IsValid && res.Hits.Count > 0)
                {
                    // Picks the highest-version hit. The id comes from the hit metadata rather
                    // than the source, so a later SetAsync overwrites that same document.
                    config = res.Hits.OrderByDescending(x => x.Version).FirstOrDefault()?.Source;
                    config.Id = res.Hits.OrderByDescending(x => x.Version).FirstOrDefault()?.Id;
                    docExist = true;
                }
                else
                {
                    config = defaultIdentitySettings;
                }

                // Tracks upgrades, so an older stored document gains new fields and is written
                // back once.
                var changed = false;
                if (config.Smtp == null)
                {
                    config.Smtp = new ElasticSmtpOption();
                    changed = true;
                }

                if (config.SystemUseNotificationConfig == null)
                {
                    config.SystemUseNotificationConfig = new SystemUseNotification() {Active = false};
                    changed = true;
                }


                // A null Emails is left as it is; only a missing ScheduledReport template is
                // filled in.
                if ((config.Emails != null) && (config.Emails.ScheduledReport == null))
                {
                    config.Emails.ScheduledReport = new EmailTemplate()
                    {
                        Title = "Evritor Data Reviewer Scheduled Report #reportName#",
                        Message = "See attached scheduled report"
                    };
                    changed = true;
                }

                if (config.ForgotPasswordPeriod == 0)
                {
                    config.ForgotPasswordPeriod = 10;
                    changed = true;
                }

                if (config.SignAuthConfig == null)
                {
                    config.SignAuthConfig = new();
                    changed = true;
                }


                // Example with a stored list [A, X] and policy [A, B]: on the first pass A is
                // present and RemoveAll drops X, which sets changed; on the second pass B is
                // added, giving [A, B].
                foreach (var item in DefaultSecurityPolicy.DefaultBuiltInPolicy("21CFR"))
                {
                    if (!config.SignAuthConfig.Any(x => x.BuiltInPermission == item))
                    {
                        config.SignAuthConfig.Add(new SignAuthConfigItem() {BuiltInPermission = item});
                        changed = true;
                    }

                    if (config.SignAuthConfig.RemoveAll(x =>
                            !DefaultSecurityPolicy.DefaultBuiltInPolicy("21CFR")
                                .Contains(x.BuiltInPermission)) > 0)
                        changed = true;
                }

                // For the default settings, this write is what creates the document, using the
                // GUID id from ElasticBaseRecord.
                if (changed)
                    await SetAsync(config).ConfigureAwait(false);
            }
            finally
            {
                AppConstants.identityOptionsLock.Release();
            }

            // Re-reads after the lock is released, because GetAsync takes the lock again on entry.
            // The refreshed write makes the new document visible, so the second call finds it.
            if (!docExist)
                config = await GetAsync().ConfigureAwait(false);
            return config;
        }

        public async Task SetAsync(ElasticIdentityOptions doc)
        {
            // Refresh.True makes the write searchable immediately, which the re-read in GetAsync
            // relies on.
            var res = await NestClient.IndexAsync(doc, r => r.Index(Options.Index)
                .Refresh(Refresh.True)).ConfigureAwait(false);
            if (!res.IsValid)
                throw new InvalidOperationException("Identity settings write failed.", res.OriginalException);
        }
    }
}
