using System.Text;

namespace AspNetCore.Identity.ElasticSearch
{
    /// <summary>
    /// Turns user and role names into the Normalized form the stores match on.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// The name in lower case, trimmed, with each run of white space as one '-'. Letters and
        /// digits of any script and the characters '-', '_', '.' and '\' that user names may hold
        /// are kept; any other character is dropped. "DOM\Ann Lee" gives "dom\ann-lee", and
        /// "CanManageUserViews" gives "canmanageuserviews".
        /// </summary>
        public static string GenerateSlug(this string phrase)
        {
            var slug = new StringBuilder(phrase.Length);
            var pendingSpace = false;
            foreach (var c in phrase.Trim().ToLowerInvariant())
            {
                if (char.IsWhiteSpace(c))
                {
                    pendingSpace = slug.Length > 0;
                }
                else if (char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == '.' || c == '\\')
                {
                    if (pendingSpace)
                    {
                        slug.Append('-');
                    }
                    slug.Append(c);
                    pendingSpace = false;
                }
            }
            return slug.ToString();
        }
    }
}
