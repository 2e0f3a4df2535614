/*
 * Holds process-wide settings shared across the program: configuration and registry key names,
 * header and cookie names, numeric limits, and static semaphores that callers use to serialize or
 * cap concurrent work. The constants are fixed at compile time. The static fields further down are
 * shared mutable state that any code can change at run time, so a change made in one place is seen
 * everywhere in the process.
 */
using System.Threading;

namespace Evritor.Reviewer.Common
{
    public static class AppConstants
    {
        /// <summary>
        /// Used as both the initial and the maximum count of servicePushLock, so raising it lets
        /// more push requests run at once.
        /// </summary>
        public const int MAX_PUSH_REQUEST = 5;
        /// <summary>
        /// Sizes serviceFtpLock the same way.
        /// </summary>
        public const int MAX_FTP_REQUEST = 5;
        public const string SERILOG_SECTION_LEVEL = "Serilog:LogLevel";
        public const string CONSOLE_SECTION_LEVEL = "Logging";
        public const string DEFAULT_LOGGING = "Default";
        

        public const string HUB_NAME = "/PrintHub";
        public const string AUTHENTICATION_TYPE = "SharedSecret";
        public const int TOKEN_EXPIRATION = 60;
        public const string ANTIFORGERY_TOKEN_COOKIE_NAME = "XSRF-TOKEN";
        public const string ANTIFORGERY_TOKEN_HEADER_NAME = "X-XSRF-TOKEN";

        public const string HTTP = "http";
        public const string HTTPS = "https";

        public const ushort PORT_DEFAULT = 443;
        


        public const string SHORTCUT_FILE_NAME = "shortcut.url";
        public const string APPLICATION_NAME = "Reviewer Api";
        public const string PROTOCOL_REGISTRY_KEY = "Protocol";
        public const string FORCE_HSTS = "ForceHSTS";
        public const string CERTIFICATETHUMBPRINT = "CertificateThumbprint";
        public const string SENDWARNING = "SendWarning";
        public const string SENDWARNINGEMAIL = "SendWarningEmail";
        public const string HTTP_PORT_REGISTRY_KEY = "ServerPort";
        public const string REVIEWERSERVICE_ID_REGISTRY_KEY = "ServiceId";
        public const string REVIEWER_REGISTRY_KEY = "Software\\Zallanex-Electric\\Reviewer settings";
        public const int REVOKE_TOKEN_AFTER_SECONDS = 10;
        public const int MIN_FREE_DISK_SPACE = 5;
        public const int MIN_FREE_DISK_SPACE_WARNING = 20;
        public const int MIN_FREE_ELASTIC_SPACE_WARNING = 20;
        public const int MAX_DB_SIZE_FOR_TRIAL_OR_FOUNDATION = 60;
        public const string BUILTIN_AUTOLOGIN_ACCOUNT = "autologin";
        public const string QUARTZ_ID = "QuartzScheduler";
        public const string QUARTZ_QUARTZJOB_GROUP = "Quartz jobs";

        /// <summary>
        /// These fields are static but not const, so they can be reassigned at run time and every
        /// reader sees the latest value.
        /// </summary>
        public static string versionText = "5.3.0";
        public static bool LiveViewEnabled = false;
        /// <summary>
        /// A semaphore created with a count of one admits a single holder at a time. A caller must
        /// Wait or WaitAsync before the guarded work and Release afterwards, or every later waiter
        /// blocks.
        /// </summary>
        public static SemaphoreSlim serviceEFLock = new SemaphoreSlim(1, 1);
        public static SemaphoreSlim serviceTokenLock = new SemaphoreSlim(1, 1);
        
        /// <summary>
        /// The count comes from MAX_PUSH_REQUEST, so up to five callers can hold it together and
        /// the sixth waits until one releases.
        /// </summary>
        public static SemaphoreSlim servicePushLock = new(MAX_PUSH_REQUEST, MAX_PUSH_REQUEST);
        public static SemaphoreSlim serviceFtpLock = new(MAX_FTP_REQUEST, MAX_FTP_REQUEST);
        /// <summary>
        /// A readonly field cannot be replaced by a new semaphore instance; a replacement would let
        /// two callers each hold a different instance at once.
        /// </summary>
        public static readonly SemaphoreSlim LdapLock = new SemaphoreSlim(1, 1);
        public static SemaphoreSlim servicePushThreadLock = new(1, 1);
        public static SemaphoreSlim lmBrickLock = new SemaphoreSlim(1, 1);
        public static SemaphoreSlim identityOptionsLock = new SemaphoreSlim(1, 1);
        public static SemaphoreSlim revisionNumberLock = new SemaphoreSlim(1, 1);
        public static readonly SemaphoreSlim EndOfBatchLock = new SemaphoreSlim(1, 1);
        public static readonly SemaphoreSlim DatabaseManagementLock = new SemaphoreSlim(1, 1);
        public static readonly SemaphoreSlim ScheduledReportLock = new SemaphoreSlim(1, 1);
        public static readonly SemaphoreSlim GetUserFolderLock = new SemaphoreSlim(1, 5);
        public static SemaphoreSlim dreamReportsLock = new SemaphoreSlim(1, 1);
        public static SemaphoreSlim wwwLogLock = new SemaphoreSlim(1, 1);
        public static int DREAMREPORTS_CACHE_EXPIRATION = 10;
        public static int POLICY_TOKEN_EXPIRATION = 10;
        public static bool DisableAllBatches = false;
        public static string Refresh_Token = "refresh_token";
    }
}
