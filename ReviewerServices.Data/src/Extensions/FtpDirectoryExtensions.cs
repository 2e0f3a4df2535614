namespace ReviewerServices.Data.Extensions
{
    /// <summary>
    /// Helpers for the '/'-separated directory paths that FTP and SFTP listings give.
    /// </summary>
    public static class FtpDirectoryExtensions
    {
        /// <summary>
        /// The directory above the given one, without a trailing '/': "/history/inst1/" and
        /// "/history/inst1" both give "/history", "/inst1" gives "/", and a path with no '/' (or
        /// null) gives an empty string.
        /// </summary>
        public static string GetParent(this string directory)
        {
            if (string.IsNullOrEmpty(directory))
            {
                return string.Empty;
            }

            var trimmed = directory.TrimEnd('/');
            var index = trimmed.LastIndexOf('/');
            if (index < 0)
            {
                return string.Empty;
            }

            return index == 0 ? "/" : trimmed.Substring(0, index);
        }
    }
}
