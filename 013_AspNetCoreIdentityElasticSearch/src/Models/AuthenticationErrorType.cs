namespace AspNetCore.Identity.ElasticSearch.Models
{
    /// <summary>
    /// Success is the default value 0, and AuthenticationError serializes these by name, so
    /// renaming a member changes the output.
    /// </summary>
    public enum AuthenticationErrorType
    {
        Success,
        Error,
        Locked,
        ExternalLocked,
        NotAllowed,
        Deleted,
        Retired,
        EmailNotConfirmed,
        UserMustChangePassword,
        UserMustSetHisFirstPassword,
        ExternalUserMustChangePassword,
        ExternalAccountExpired,
        ExternalError,
        SessionExpires,
        InvalidRefreshToken,
        TokenAlreadyExists,
        InvalidPassword,
        ExternalLoginFailsButContinue,
        LoginFails,
        ForbiddenMultipleSession
    }
}
