using System.Security.Claims;

namespace Evritor.Reviewer.Common.ApiToClientService
{
    /// <summary>
    /// Fixed strings the web service passes around: the language codes of the translation lookups,
    /// the name under which system jobs act, the placeholder result of an audit entry, the name of
    /// the default printing options and the role and claim names that are checked.
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// Language argument of ITranslations.Translate that asks for the browser language.
        /// </summary>
        public const string NONE = "none";
        public const string EN = "en";
        public const string DASH = "-";
        /// <summary>
        /// Id of the printing options that hold the defaults for every group.
        /// </summary>
        public const string DEFAULT = "Default";
        /// <summary>
        /// User name of the actions that no signed-in user starts (end-of-batch and scheduled prints).
        /// </summary>
        public const string SystemUser = "system";
        public const string ClaimsPrincipalNameIdentifierType = ClaimTypes.NameIdentifier;
        public const string CAN_ENABLE_DISABLE_PRINTDETAIL = "canenabledisableprintdetail";
    }
}
