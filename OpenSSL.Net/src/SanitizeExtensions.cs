/*
 * Strips shell-sensitive characters from values before they are placed in PowerShell command
 * lines.
 */
namespace OpenSSL.Net
{
    public static class SanitizeExtensions
    {
        private static readonly string[] UnsafeTokens = { ";", "|", "&", "`", "$", "\"", "\u201C", "\u201D", "\u201E", "(", ")", "<", ">", "\r", "\n" };

        /// <summary>
        /// Null or empty input gives empty; otherwise each token is removed, so a;b|c becomes abc.
        /// </summary>
        public static string Sanitize(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            foreach (string token in UnsafeTokens)
            {
                value = value.Replace(token, "");
            }
            return value;
        }
    }
}
